using Dalneza.FrontEnd.ClientStation.Modules.OrderLeg;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Makes the ticket's leg rows: a view model over each leg model.
    /// </summary>
    public class MultiLegOrdersSubComponentFactory : IMultiLegOrdersSubComponentFactory
    {
        public IOrderLegViewModel CreateOrderLegViewModel(object model)
        {
            return new OrderLegViewModel((IOrderLegModel)model);
        }
    }
}
