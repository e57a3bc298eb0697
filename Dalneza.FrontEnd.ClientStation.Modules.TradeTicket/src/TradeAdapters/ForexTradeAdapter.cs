/*
 * Forex trade adapter built on the generic base, using the forex trade logic and forex trade
 * interface types. Spot and order ticket types are always offered. Option is added only when the
 * options feature was on at Initialize, an account is set, and the instrument and account share a
 * forex option or spot-future type. Incoming instruments are resolved to plain Forex in spot and
 * order mode and to ForexOption in option mode. Selected trade-logic property changes are
 * re-raised on the adapter itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using TradeInterfaceType = Dalneza.FrontEnd.ClientStation.Modules.Model.TradeInterfaceType;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public class ForexTradeAdapter : TradeAdapterBase<ForexTradeLogic, ForexTradeInterface>, Interfaces.IInstrumentTradeAdapter
    {
        private bool _isOptionsEnabled;

        #region IInstrumentTradeAdapter implementation

        /// <summary>
        /// The feature flag is read once, after base initialization; later calls to
        /// GetSupportedTradeInterfaceTypes use this cached value.
        /// </summary>
        public override void Initialize(IShell shell, IServiceProviderExt serviceProvider,
            System.ComponentModel.ISynchronizeInvoke synchronizeInvoke, ITradeInterfaceFactory tradeInterfaceFactory, ITradeLogicFactory tradeLogicFactory)
        {
            base.Initialize(shell, serviceProvider, synchronizeInvoke, tradeInterfaceFactory, tradeLogicFactory);

            _isOptionsEnabled = Shell.IsFeatureEnabled(ClientStationFeature.OptionsEnabled);
        }

        public TradeInterfaceType DefaultTradeInterfaceType {get { return TradeInterfaceType.SpotTrade; } }

        /// <summary>
        /// Empty for a missing or invalid instrument. In option mode it describes the option trade
        /// logic's instrument, or is empty when no such logic exists.
        /// </summary>
        public override string InstrumentDescription
        {
            get
            {
                if (Instrument == null || !Instrument.IsValid)
                    return string.Empty;

                if (CurrentTradeInterfaceType == TradeInterfaceType.Option)
                {
                    var option = GetTradeLogic(TradeInterfaceType.Option);
                    if (option != null)
                        return UIHelper.GetInstrumentDescriptionDisplayTextWithType(option.Instrument);

                    return string.Empty;
                }

                return base.InstrumentDescription;
            }
        }

        /// <summary>
        /// For Forward, builds new parameters carrying only ForwardDate, so every other field is
        /// dropped. All other types get the parameters back unchanged.
        /// </summary>
        protected override ContractParameters ConfigureContractParameters(ContractParameters contractParams, InstrumentTypes type)
        {
            if (type == InstrumentTypes.Forward)
            {
                return new ContractParameters{ ForwardDate = contractParams.ForwardDate };
            }

            return contractParams;
        }

        /// <summary>
        /// Follows the current ticket type: ForexOption in option mode, Forex otherwise.
        /// </summary>
        public InstrumentTypes BasicInstrumentTypesSupported 
        { 
            get 
            {
                if(CurrentTradeInterfaceType == TradeInterfaceType.Option)
                    return InstrumentTypes.ForexOption;

                return InstrumentTypes.Forex;
            } 
        }

        protected override Collection<TradeInterfaceType> GetSupportedTradeInterfaceTypes(InstrumentData id)
        {
            Collection<TradeInterfaceType> result = new Collection<TradeInterfaceType>()
                {TradeInterfaceType.SpotTrade, TradeInterfaceType.Order};

            if (OptionInstrumentsSupported(id))
            {
                result.Add(TradeInterfaceType.Option);
            }
            
            return result;
        }

        /// <summary>
        /// The base class handles the change first; only the option and forward fields named here
        /// are then re-raised under the same name.
        /// </summary>
        protected override void TradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.TradeLogicPropertyChanged(sender, e);

            if (e.PropertyName == "ForwardDate" || e.PropertyName == "LowerBarrier" || e.PropertyName == "UpperBarrier" || e.PropertyName == "PutCallType" ||
                e.PropertyName == "Strike" || e.PropertyName == "ExpiryDate")
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Intersects three flag sets: the instrument's tradable types, the account's legal types
        /// and the ForexOption|ForexSpotFuture mask. For example, if the instrument is tradable as
        /// Forex|ForexOption and the account allows ForexOption, the result is ForexOption, which
        /// is non-None, so options are offered.
        /// </summary>
        private bool OptionInstrumentsSupported(InstrumentData id)
        {
            return _isOptionsEnabled && Account != null && id != null && (id.TradableInstrumentTypes & Account.LegalInstrumentTypes & (InstrumentTypes.ForexOption | InstrumentTypes.ForexSpotFuture)) != InstrumentTypes.None;
        }

        /// <summary>
        /// Only SpotTrade and Option forward the parameters, and only when the interface really is
        /// a ForexTradeInterface. Order and other types are ignored.
        /// </summary>
        protected override void SetTradeSpecificParameters(TradeInterfaceType tradeInterfaceType, ContractParameters contractParameters)
        {
            switch (tradeInterfaceType)
            {
                case TradeInterfaceType.SpotTrade:
                case TradeInterfaceType.Option:
                    ForexTradeInterface forexTradeInterface = GetTradeInterface(tradeInterfaceType) as ForexTradeInterface;
                    if(forexTradeInterface != null)
                        forexTradeInterface.SetTradeSpecificParameters(contractParameters);
                    break;
            }
        }

        /// <summary>
        /// Always shows the plain Forex form: the instrument itself if it is already Forex,
        /// otherwise a lookup by instrument; null when no instrument is set.
        /// </summary>
        public override InstrumentData DisplayInstrument
        {
            get
            {
                if (Instrument != null)
                {
                    if (Instrument.Type == InstrumentTypes.Forex)
                        return Instrument;
                    return Shell.Instruments.GetInstrument(Instrument, InstrumentTypes.Forex, InstrumentOptions.None);
                }
                return null;
            }
        }

        /// <summary>
        /// A non-tradable instrument is replaced by the Forex instrument with the same symbol.
        /// </summary>
        protected override InstrumentData ChangeInstrumentToTradableType(InstrumentData instrument) {
            if (!instrument.IsTradable) 
            {
                instrument = Shell.Instruments.GetInstrument(instrument.Symbol, InstrumentTypes.Forex,
                    InstrumentOptions.None);
            }
            return instrument;
        }

        /// <summary>
        /// Outside option mode, the instrument is re-fetched as Forex if it carries the Forex flag
        /// combined with others, if it is a forex option, or whenever the mode is Order, even when
        /// it is already plain Forex. In option mode, a non-option instrument is swapped for
        /// ActualInstrument if that is an option on the same symbol, so the chosen contract is
        /// kept; otherwise a ForexOption is fetched.
        /// </summary>
        protected override InstrumentData ChangeInstrumentToAcceptableType(InstrumentData instrument)
        {
            if (CurrentTradeInterfaceType != TradeInterfaceType.Option)
            {
                if (((instrument.Type & InstrumentTypes.Forex) != InstrumentTypes.None &&
                     instrument.Type != InstrumentTypes.Forex)
                    || (Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(instrument.Type) ||
                        CurrentTradeInterfaceType == TradeInterfaceType.Order))
                {
                    instrument = Shell.Instruments.GetInstrument(instrument, InstrumentTypes.Forex, InstrumentOptions.FetchCache);
                }
            }
            else
            {
                if (!Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(instrument.Type))
                {
                    if (ActualInstrument != null && Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(ActualInstrument.Type) && instrument.Symbol == ActualInstrument.Symbol)
                    {
                        instrument = ActualInstrument;
                    }
                    else
                    {
                        instrument = Shell.Instruments.GetInstrument(instrument, InstrumentTypes.ForexOption, InstrumentOptions.FetchCache);
                    }
                }
            }

            return instrument;
        }

        /// <summary>
        /// Reads from the typed trade logic, returning null when no typed trade logic is current.
        /// </summary>
        public override ContractParameters ContractParameters => CurrentTypedTradeLogic?.GetContractParameters();

        /// <summary>
        /// True only when the typed trade logic allows a quick Sell trade; false when there is no
        /// typed logic.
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

        #endregion
    }
}
