/*
 * Stock trade adapter built on the generic base. It defaults to the Order ticket type, reports
 * Stock as its basic type and offers spot and order tickets. An algorithmic ticket is added when
 * the instrument supports iceberg, algorithmic or user-defined orders. Instruments are resolved to
 * Stock: by symbol when not tradable, and by a cached lookup when their type lacks the Stock flag.
 */
using System.Collections.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using InstrumentData = Dalneza.Mits2.Communication.Clients.InstrumentData;
using TradeInterfaceType = Dalneza.FrontEnd.ClientStation.Modules.Model.TradeInterfaceType;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public class StockTradeAdapter : TradeAdapterBase<StockTradeLogic, StockTradeInterface>, Interfaces.IInstrumentTradeAdapter
    {
        #region IInstrumentTradeAdapter implementation

        public TradeInterfaceType DefaultTradeInterfaceType { get { return TradeInterfaceType.Order; } }

        public InstrumentTypes BasicInstrumentTypesSupported { get { return InstrumentTypes.Stock; } }

         /// <summary>
         /// Starts from spot and order and adds AlgorithmicOrder only when
         /// AreAlgorithmicOrdersSupported passes for the given instrument.
         /// </summary>
         protected override Collection<TradeInterfaceType> GetSupportedTradeInterfaceTypes(InstrumentData id)
         {
             Collection<TradeInterfaceType> result = new Collection<TradeInterfaceType>(){ TradeInterfaceType.SpotTrade, TradeInterfaceType.Order};

             if (AreAlgorithmicOrdersSupported(id))
             {
                 result.Add(TradeInterfaceType.AlgorithmicOrder);
             }
             return result;
         }

         protected override InstrumentData ChangeInstrumentToTradableType(InstrumentData instrument) 
         {
             if (!instrument.IsTradable)
             {
                 instrument = Shell.Instruments.GetInstrument(instrument.Symbol, BasicInstrumentTypesSupported,
                     InstrumentOptions.None);
             }
             return instrument;
         }

         protected override InstrumentData ChangeInstrumentToAcceptableType(InstrumentData instrument) 
         {
             // A bitwise test, so any type that includes the Stock flag is kept as is; only types
             // with no Stock bit are re-fetched.
             if ((instrument.Type & BasicInstrumentTypesSupported) == InstrumentTypes.None)
             {
                 instrument = Shell.Instruments.GetInstrument(instrument, BasicInstrumentTypesSupported, InstrumentOptions.FetchCache);
             }

             return instrument;
         }

         /// <summary>
         /// Ties ask-price visibility to whether the current logic allows a ShortMarket advanced
         /// trade; false with no trade logic.
         /// </summary>
         public bool PriceAskVisible
         {
             get
             {
                 if (CurrentTradeLogic == null)
                     return false;

                 return CurrentTradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.ShortMarket);
                 
             }
         }

         /// <summary>
         /// False for a null instrument. Each order type is checked with TradeSubTypes.NotSet, and
         /// one supported type is enough.
         /// </summary>
         private bool AreAlgorithmicOrdersSupported(InstrumentData id)
         {
             return id != null && (id.SupportsOrderType(OrderType.IcebergOrder, TradeSubTypes.NotSet) ||
                     id.SupportsOrderType(OrderType.Algorithmic, TradeSubTypes.NotSet) || 
                     id.SupportsOrderType(OrderType.UserDefined, TradeSubTypes.NotSet));
         }

        #endregion
    }
}
