/*
 * An alerter over NetOrdersDetails subscribed by InstrumentContract, exposing orders and a
 * write-only order id to exclude.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
    public interface INetOrdersAlerter : INetAlerterBase<NetOrdersDetails, InstrumentContract> {
        int ExcludeOrderId { set; }
        IEnumerable<OrderInfo> Orders { get; }
    }
}
