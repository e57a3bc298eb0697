/*
 * Adapts a trade ticket to CFD, equity and cash instruments by supplying the hooks the base
 * adapter calls while it sets an instrument. It first swaps a non-tradable instrument for a
 * tradable one with the same symbol. It then swaps any instrument of an unsupported type for one
 * restricted to the three supported types. Finally it decides which trade interfaces the chosen
 * instrument allows. Spot and order trading are always offered, and algorithmic orders only when
 * the instrument supports at least one algorithmic order type.
 */
using System.Collections.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using InstrumentTypes = Dalneza.Mits2.Communication.InstrumentTypes;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public class CfdTradeAdapter : TradeAdapterBase<CfdTradeLogic, CfdTradeInterface>, IInstrumentTradeAdapter
    {
        public new TradeInterfaceType DefaultTradeInterfaceType
        {
            get { return TradeInterfaceType.Order; }
        }

        public new InstrumentTypes BasicInstrumentTypesSupported
        {
            get { return (InstrumentTypes.Cfd | InstrumentTypes.Equity | InstrumentTypes.Cash); }
        }

        /// <summary>
        /// Example: an instrument that supports only TWAP yields SpotTrade, Order and
        /// AlgorithmicOrder, while a null instrument yields just SpotTrade and Order.
        /// </summary>
        protected override Collection<TradeInterfaceType> GetSupportedTradeInterfaceTypes(InstrumentData id)
        {
            Collection<TradeInterfaceType> supportedTradeInterfaces = new Collection<TradeInterfaceType>
                {
                    TradeInterfaceType.SpotTrade,
                    TradeInterfaceType.Order
                };

            if (AreAlgorithmicOrdersSupported(id))
                supportedTradeInterfaces.Add(TradeInterfaceType.AlgorithmicOrder);

            return supportedTradeInterfaces;
        }

        /// <summary>
        /// The lookup keeps the symbol but narrows to the CFD, equity and cash types, and allows
        /// only tradable results.
        /// </summary>
        protected override InstrumentData ChangeInstrumentToTradableType(InstrumentData instrument)
        {
            if (!instrument.IsTradable) 
            {
                // if instrument is not tradable then get 
                // the tradable instrument so that trade can 
                // be returned to trade on it.
                instrument = Shell.Instruments.GetInstrument(
                    instrument.Symbol,
                    BasicInstrumentTypesSupported,
                    InstrumentOptions.None);
            }
            return instrument;
        }

        protected override InstrumentData ChangeInstrumentToAcceptableType(InstrumentData instrument)
        {
            // When masking the type with the CFD, equity and cash flags gives Unknown, none of
            // those types applies, so the lookup is asked for a related instrument restricted to
            // them; otherwise the instrument passes through untouched.
            if ((instrument.Type & (InstrumentTypes.Cfd | InstrumentTypes.Equity | InstrumentTypes.Cash)) == InstrumentTypes.Unknown) 
            {
                // if instrument is not supported, convert to one
                // that is supported.
                instrument = Shell.Instruments.GetInstrument(
                    instrument,
                    BasicInstrumentTypesSupported,
                    InstrumentOptions.None);
            }
            return instrument;
        }

        /// <summary>
        /// False whenever no trade logic is current; otherwise it reflects whether the current
        /// logic allows a quick sell trade.
        /// </summary>
        public bool PriceAskVisible
        {
            get
            {
                if (CurrentTypedTradeLogic == null)
                    return false;

                return CurrentTypedTradeLogic.CanQuickTrade(BuySellType.Sell);
            }
        }

        private bool IsLevel2Supported(InstrumentData id)
        {
            if (id == null)
                return false;

            return (id.Type != InstrumentTypes.Bond &&
                    id.Type != InstrumentTypes.Cash);
        }

        /// <summary>
        /// True if any one of VWAP, POV or TWAP is supported with no sub type; a null instrument
        /// never qualifies.
        /// </summary>
        private bool AreAlgorithmicOrdersSupported(InstrumentData id)
        {
            if (id == null)
                return false;

            return id.SupportsOrderType(OrderType.VWAP, TradeSubTypes.None) ||
                   id.SupportsOrderType(OrderType.POV, TradeSubTypes.None) ||
                   id.SupportsOrderType(OrderType.TWAP, TradeSubTypes.None);
        }
    }
}
