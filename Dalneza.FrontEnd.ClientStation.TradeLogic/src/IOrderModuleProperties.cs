/*
 * Declares an order module's settings: mode, account, instrument, order and related order
 * identifiers and three OrderProperties groups, with ImportParameters taking ModuleParameters and
 * ResetParameters taking none.
 */
using Dalneza.Mits2.Communication.Clients;
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IOrderModuleProperties
    {
        OrderTradeLogicMode OrderMode { get; set; }
        String AccountId { get; set; }
        InstrumentData Instrument { get; set; }
        int OrderId { get; set; }
        int RelatedOrderId { get; set; }
        int RelatedSecondOrderId { get; set; }
        bool CopyTradingModeRequested { get; }

        OrderProperties OrderPrimary { get; }
        OrderProperties OrderRelatedLimit { get; }
        OrderProperties OrderRelatedStop { get; }

        void ImportParameters(ModuleParameters parameters);
        void ResetParameters();
    }
}
