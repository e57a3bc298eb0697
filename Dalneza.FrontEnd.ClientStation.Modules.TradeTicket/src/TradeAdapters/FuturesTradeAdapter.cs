/*
 * Adapts a trade ticket to futures by supplying the hooks the base adapter calls while it sets an
 * instrument. A non-tradable instrument is replaced by a tradable future with the same symbol. An
 * instrument of any other type is then replaced by a related future. Spot and order trading are
 * always offered, and algorithmic orders only when the instrument supports VWAP, POV or TWAP.
 */
using System.Collections.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

using InstrumentTypes = Dalneza.Mits2.Communication.InstrumentTypes;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public class FuturesTradeAdapter : TradeAdapterBase<FuturesTradeLogic, FuturesTradeInterface>, IInstrumentTradeAdapter
    {
        public new TradeInterfaceType DefaultTradeInterfaceType
        {
            get { return TradeInterfaceType.Order; }
        }

        public new InstrumentTypes BasicInstrumentTypesSupported
        {
            get { return InstrumentTypes.Future; }
        }

        /// <summary>
        /// The list is rebuilt on each call; a null instrument gives only SpotTrade and Order.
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

        protected override InstrumentData ChangeInstrumentToTradableType(InstrumentData instrument)
        {
            // The lookup keeps the symbol but restricts the result to futures.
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
            // A masked result of Unknown means the instrument has no future flag, so a related
            // future is looked up in its place.
            if ((instrument.Type & BasicInstrumentTypesSupported) == InstrumentTypes.Unknown)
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
        /// False without a current trade logic; otherwise it shows whether the logic can place a
        /// timed market order.
        /// </summary>
        public bool PriceAskVisible
        {
            get
            {
                if (CurrentTradeLogic == null)
                    return false;
                return CurrentTradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.TimedMarketOrder);
            }
        }

        /// <summary>
        /// Any one of the three algorithmic order types, checked with no sub type, is enough; a
        /// null instrument never qualifies.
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
