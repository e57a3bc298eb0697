/*
 * Declares four hooks that set up UI controls for the primary, profit, loss and OCO order item
 * adapters.
 */
namespace Dalneza.FrontEnd.ClientStation 
{ 
    public interface IUIControlDelegation
    {
        void SetupPrimaryUIControls(IOpenOrderItemUIAdapter adapter);
        void SetupProfitUIControls(IOpenOrderItemUIAdapter adapter);
        void SetupLossUIControls(IOpenOrderItemUIAdapter adapter);
        void SetupOcoUIControls(IOpenOrderItemUIAdapter adapter);
    }
}
