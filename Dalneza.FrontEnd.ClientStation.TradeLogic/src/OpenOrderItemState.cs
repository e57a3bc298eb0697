/*
 * Four states an open order item can be in, numbered 0 to 3.
 */
namespace Dalneza.FrontEnd.ClientStation 
{ 
    public enum OpenOrderItemState
    {
        Edit,
        Processing,
        Processed,
        CorrectRelations
    }
}
