/*
 * Kinds of trade interface. None is 0, the default, followed by spot trade, order, option and
 * algorithmic order.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    public enum TradeInterfaceType
    {
        None, SpotTrade, Order, Option, AlgorithmicOrder
    }
}
