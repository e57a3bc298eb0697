/*
 * Connects the trade ticket to futures strategy instruments: only the FuturesStrategy type is
 * accepted. Each instrument gets the Order interface, and also AlgorithmicOrder when it supports
 * at least one algorithmic order type. Incoming instruments are converted to the supported type
 * and then to a tradable one through the shell's instrument lookup. The ask price is never shown.
 */
using System;
using System.Collections.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Security;
using System.Security.Permissions;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public class FuturesStrategiesTradeAdapter : TradeAdapterBase<FuturesStrategiesTradeLogic, FuturesStrategiesTradeInterface>, IInstrumentTradeAdapter
    {
        #region IInstrumentTradeAdapter implementation
        public TradeInterfaceType DefaultTradeInterfaceType
        {
            get
            {
                return TradeInterfaceType.Order;
            }
        }

        public Dalneza.Mits2.Communication.InstrumentTypes BasicInstrumentTypesSupported
        {
            get { return InstrumentTypes.FuturesStrategy; }
        }

        /// <summary>
        /// Order always comes first. AlgorithmicOrder is appended after it, so the list holds one
        /// or two entries.
        /// </summary>
        protected override Collection<TradeInterfaceType> GetSupportedTradeInterfaceTypes(InstrumentData id)
        {
            Collection<TradeInterfaceType> tradeInterfaceTypes;
            tradeInterfaceTypes = new Collection<TradeInterfaceType>()
            {
                TradeInterfaceType.Order
            };

            if (AreAlgorithmicOrdersSupported(id))
            {
                tradeInterfaceTypes.Add(TradeInterfaceType.AlgorithmicOrder);
            }

            return tradeInterfaceTypes;
        }

        protected override Dalneza.Mits2.Communication.Clients.InstrumentData ChangeInstrumentToTradableType(Dalneza.Mits2.Communication.Clients.InstrumentData instrument)
        {
            // A non-tradable instrument is replaced by a lookup on its symbol, limited to futures
            // strategies that are tradable.
            if (!instrument.IsTradable)
            {
                instrument = Shell.Instruments.GetInstrument(instrument.Symbol, BasicInstrumentTypesSupported, InstrumentOptions.TradableOnly);
            }
            return instrument;
        }

        protected override InstrumentData ChangeInstrumentToAcceptableType(InstrumentData instrument)
        {
            // An AND result of Undefined means the type lacks the FuturesStrategy bit; a related
            // futures strategy is then looked up.
            if ((instrument.Type & BasicInstrumentTypesSupported) == InstrumentTypes.Undefined)
            {
                instrument = Shell.Instruments.GetInstrument(instrument, BasicInstrumentTypesSupported, InstrumentOptions.None);
            }
            return instrument;
        }

        /// <summary>
        /// Always false, whatever the current trade logic allows.
        /// </summary>
        public bool PriceAskVisible { get { return false; } }
        #endregion

        /// <summary>
        /// A null instrument gives false. Otherwise one supported type is enough, each checked
        /// without a sub type. Example: an instrument supporting only AlgorithmicStop gives true.
        /// </summary>
        private bool AreAlgorithmicOrdersSupported(InstrumentData id)
        {
            return id != null && (id.SupportsOrderType(OrderType.AlgorithmicLimit, TradeSubTypes.None)
                                    || id.SupportsOrderType(OrderType.AlgorithmicPassive, TradeSubTypes.None)
                                    || id.SupportsOrderType(OrderType.AlgorithmicStop, TradeSubTypes.None));
        }
    }
}
