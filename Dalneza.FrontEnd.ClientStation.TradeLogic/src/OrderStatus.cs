/*
 * Marks an order as existing or new; Open is another name for ExistingOrder.
 */
namespace Dalneza.FrontEnd.ClientStation 
{ 
    public enum OrderStatus
    {
        ExistingOrder,
        NewOrder,
        Open = ExistingOrder
    }
}
