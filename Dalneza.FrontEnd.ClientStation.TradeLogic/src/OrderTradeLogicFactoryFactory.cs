/*
 * Picks the order trade logic factory that matches an instrument category, so each family of
 * instruments gets its own factory type. Index, Spot and Tenor all share the forex factory, and
 * ContractOption and ICFD share the contract options factory.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public static  class OrderTradeLogicFactoryFactory
    {


        /// <summary>
        /// Builds a new factory on every call. A category that the switch does not list falls to
        /// default and returns null, so callers must check the result before they use it.
        /// </summary>
        public static OrderTradeLogicFactory CreateTypedOrderTradeLogicFactory(InstrumentCategory instrumentCategory)
        {
            OrderTradeLogicFactory orderTradeLogicFactory = null;
            switch (instrumentCategory)
            {
                case InstrumentCategory.Index:
                case InstrumentCategory.Spot:
                case InstrumentCategory.Tenor:
                    orderTradeLogicFactory = new ForexOrderTradeLogicFactory();
                    break;
                case InstrumentCategory.Futures:
                    orderTradeLogicFactory = new FuturesOrderTradeLogicFactory();
                    break;
                case InstrumentCategory.Cfd:
                    orderTradeLogicFactory = new CfdOrderTradeLogicFactory();
                    break;
                case InstrumentCategory.Stock:
                    orderTradeLogicFactory = new StockOrderTradeLogicFactory();
                    break;
                case InstrumentCategory.ContractOption:
                case InstrumentCategory.ICFD:
                    orderTradeLogicFactory = new ContractOptionsOrderTradeLogicFactory();
                    break;
                default:
                    break;
            }
            return orderTradeLogicFactory;
        }
    }
}
