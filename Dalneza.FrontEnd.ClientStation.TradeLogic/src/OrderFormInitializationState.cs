/*
 * Five order form initialization states, numbered 0 to 4 in declared order.
 */
namespace Dalneza.FrontEnd.ClientStation 
{ 
    public enum OrderFormInitializationState
    {
        Uninitialized, 
        WaitingForOpenOrdersList, 
        WaitingForOpenPositionsList,
        Ready,
        Working
    }
}
