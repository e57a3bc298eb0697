using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// A multi-leg order shown for approval: the order and its legs.
    /// </summary>
    public sealed class MultiLegOrderApprovalData
    {
        public MultiLegOrderApprovalData(OrderTradeData order, IList<IStrategyLeg> orderLegs)
        {
            Order = order;
            OrderLegs = orderLegs;
        }

        public OrderTradeData Order { get; private set; }

        public IList<IStrategyLeg> OrderLegs { get; private set; }
    }
}
