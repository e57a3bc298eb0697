/*
 * Four related order stages, numbered 0 to 3 in declared order.
 */
namespace Dalneza.FrontEnd.ClientStation 
{ 
    public enum RelatedOrderStatus
    {
        None,
        NotPlacedYet,
        PlacedButNotFilled,
        Filled
    }
}
