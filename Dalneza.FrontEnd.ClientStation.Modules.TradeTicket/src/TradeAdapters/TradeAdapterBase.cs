/*
 * Keeps one trade interface per interface type, creates each one lazily and relays the events of
 * its trade logic as this view model's own notifications. Initialize must run first, because it
 * stores the shell and factories that every later call uses. Account, allocation and instrument
 * setters cache their values in fields and push them into the current typed trade logic. When a
 * different logic becomes current, the cached values are replayed into it between BeginInit and
 * EndInit. Subclasses decide how an incoming instrument is converted and which interface types it
 * allows. Dispose unhooks every logic's events and disposes every interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public abstract partial class TradeAdapterBase<TTradeLogic, TTradeInterface> : ViewModelBase
        where TTradeLogic : TradeLogic
        where TTradeInterface : ITradeInterface, new()
    {

        /// <summary>
        /// Stored by Initialize and passed unchanged to the interface factory each time
        /// CreateTradeInterface runs.
        /// </summary>
        private IServiceProviderExt _serviceProvider;
        private ISynchronizeInvoke _synchronize;
        private ITradeInterfaceFactory _tradeInterfaceFactory;
        private ITradeLogicFactory _tradeLogicFactory;

        /// <summary>
        /// The converted instrument last handed to the trade logic. It can be null when neither the
        /// instrument nor its option root was tradable, and it is replayed when the current logic
        /// changes.
        /// </summary>
        private InstrumentData _instrument;

        /// <summary>
        /// Holds the contract parameters exactly as SetInstrument received them, before
        /// ConfigureContractParameters, so a replay configures them afresh.
        /// </summary>
        private ContractParameters _contractParameters;

        /// <summary>
        /// Only overwritten by an account with a non-empty id, or by a non-empty list, so the last
        /// valid values survive ignored calls.
        /// </summary>
        private Account _account;
        private List<Account> _allocatedAccountList;

        /// <summary>
        /// At most one interface per type. Entries are only added, never replaced, until Dispose
        /// clears the dictionary.
        /// </summary>
        private readonly Dictionary<TradeInterfaceType, ITradeInterface> _tradeInterfaces =
            new Dictionary<TradeInterfaceType, ITradeInterface>();

        /// <summary>
        /// May receive null, because SetInstrument passes null when nothing tradable was found.
        /// </summary>
        protected abstract Collection<TradeInterfaceType> GetSupportedTradeInterfaceTypes(InstrumentData id);

        protected abstract InstrumentData ChangeInstrumentToAcceptableType(InstrumentData instrument);

        protected abstract InstrumentData ChangeInstrumentToTradableType(InstrumentData instrument);

        protected IShell Shell { get; private set; }

        /// <summary>
        /// Every argument is checked before any field is assigned, so a failing call changes
        /// nothing.
        /// </summary>
        public virtual void Initialize(IShell shell,
                                       IServiceProviderExt serviceProvider,
                                       ISynchronizeInvoke synchronizeInvoke,
                                       ITradeInterfaceFactory tradeInterfaceFactory,
                                       ITradeLogicFactory tradeLogicFactory)
        {
            if (shell == null)
                throw new ArgumentNullException("shell");
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            if (synchronizeInvoke == null)
                throw new ArgumentNullException("synchronizeInvoke");
            if (tradeInterfaceFactory == null)
                throw new ArgumentNullException("tradeInterfaceFactory");
            if (tradeLogicFactory == null)
                throw new ArgumentNullException("tradeLogicFactory");

            Shell = shell;
            _serviceProvider = serviceProvider;
            _synchronize = synchronizeInvoke;
            _tradeInterfaceFactory = tradeInterfaceFactory;
            _tradeLogicFactory = tradeLogicFactory;

            // Starts empty, so SetCurrentTradeInterfaceType accepts no type until SetAccount or
            // SetInstrument has computed the supported set.
            SupportedTradeInterfaceTypes = new Collection<TradeInterfaceType>();
        }
        public string RestoredView { get; set; }
        /// <summary>
        /// A duplicate type is ignored: the new interface is neither stored nor wired. The Order
        /// logic gets no safety settings here and keeps its allocation key after a trade, while
        /// every other type takes the shell's safety settings and resets the key. The four handlers
        /// attached here are detached again in Dispose.
        /// </summary>
        private void RegisterTradeInterface(TradeInterfaceType tradeInterfaceType, ITradeInterface tradeInterface)
        {
            if (!_tradeInterfaces.ContainsKey(tradeInterfaceType))
            {
                _tradeInterfaces.Add(tradeInterfaceType, tradeInterface);
                ITradeLogic tradeLogic = tradeInterface.TradeLogic;
                if (tradeLogic != null)
                {
                    tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                    if (tradeInterfaceType != TradeInterfaceType.Order)
                    {
                        tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                        tradeLogic.ResetAllocationKeyAfterTrade = true;
                    }
                    else
                    {
                        tradeLogic.ResetAllocationKeyAfterTrade = false;
                    }
                    tradeLogic.TradeFeedUpdate += TradeLogicOnTradeFeedUpdate;
                    tradeLogic.TradeStateUpdated += TradeLogicTradeStateUpdated;
                    tradeLogic.TradeDataUpdated += TradeLogicTradeDataUpdated;
                    tradeLogic.PropertyChanged += TradeLogicPropertyChanged;
                }
            }
        }

        /// <summary>
        /// These handlers are attached to every registered logic, so events from non-current logics
        /// are relayed too.
        /// </summary>
        private void TradeLogicOnTradeFeedUpdate(object sender, TradeFeedUpdateEventArgs tradeFeedUpdateEventArgs)
        {
            OnTradeFeedUpdate(tradeFeedUpdateEventArgs);
        }

        /// <summary>
        /// Returns null when no interface of that type has been registered.
        /// </summary>
        protected ITradeInterface GetTradeInterface(TradeInterfaceType tradeInterfaceType)
        {
            ITradeInterface value;
            _tradeInterfaces.TryGetValue(tradeInterfaceType, out value);
            return value;
        }

        private void TradeLogicTradeStateUpdated(object sender, EventArgs e)
        {
            OnTradeStateUpdated();
        }

        private void TradeLogicTradeDataUpdated(object sender, EventArgs e)
        {
            OnTradeDataUpdated();
        }

        /// <summary>
        /// Only these four property names are re-raised under the same name; any other change from
        /// a logic is dropped.
        /// </summary>
        protected virtual void TradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Instrument":
                    OnPropertyChanged("Instrument");
                    break;
                case "Account":
                    OnPropertyChanged("Account");
                    break;
                case "PriceDelay":
                case "LastUpdated":
                    OnPropertyChanged(e.PropertyName);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Overridable creation hook; it forwards the stored factories, shell and synchronizer to
        /// the interface factory for TTradeInterface.
        /// </summary>
        protected virtual ITradeInterface CreateTradeInterface(TradeInterfaceType tradeInterfaceType)
        {
            return _tradeInterfaceFactory.CreateTradeInterface<TTradeInterface>(_tradeLogicFactory, tradeInterfaceType, Shell, _serviceProvider, _synchronize);
        }

        /// <summary>
        /// Called by DoSetInstrument inside the logic's BeginInit/EndInit, before the instrument is
        /// assigned; empty by default.
        /// </summary>
        protected virtual void SetTradeSpecificParameters(TradeInterfaceType tradeInterfaceType, ContractParameters parameters)
        {
        }

        public TradeInterfaceType CurrentTradeInterfaceType { get; private set; }

        public ICollection<TradeInterfaceType> SupportedTradeInterfaceTypes { get; private set; }

        /// <summary>
        /// Returns the cached account even when no trade logic is current.
        /// </summary>
        public Account Account
        {
            get { return _account; }
        }

        public ITradeLogic CurrentTradeLogic
        {
            get
            { return (ITradeLogic)CurrentTypedTradeLogic; }
        }

        /// <summary>
        /// Set only by SetCurrentTradeLogic; null until a logic has been made current.
        /// </summary>
        protected TTradeLogic CurrentTypedTradeLogic { get; private set; }

        /// <summary>
        /// Returns the NoInstrument sentinel rather than null when no logic is current, although a
        /// current logic's own instrument can still be null.
        /// </summary>
        public InstrumentData Instrument
        {
            get
            {
                if (CurrentTypedTradeLogic == null)
                    return InstrumentData.NoInstrument;

                return CurrentTypedTradeLogic.Instrument;
            }
        }

        public virtual InstrumentData DisplayInstrument
        {
            get { return Instrument; }
        }

        public virtual string InstrumentDescription
        {
            get { return UIHelper.GetInstrumentDescriptionDisplayTextWithType(Instrument); }
        }

        /// <summary>
        /// Requires a current trade logic; unlike Instrument, it has no null guard.
        /// </summary>
        public double Amount
        {
            get { return CurrentTypedTradeLogic.Amount; }
            set { CurrentTypedTradeLogic.Amount = value; }
        }

        /// <summary>
        /// Returns null in the base, so KeepCurrentInstrument there only matches when the new
        /// parameters are null as well.
        /// </summary>
        public virtual ContractParameters ContractParameters
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the instrument actually subscribed, which can differ from Instrument until the
        /// logic applies it.
        /// </summary>
        protected InstrumentData ActualInstrument
        {
            get { return _instrument; }
        }

        /// <summary>
        /// Already suspended logics are skipped, so Suspend is not called twice.
        /// </summary>
        public void SuspendAllTradeLogics()
        {
            foreach (ITradeInterface tradeInterface in _tradeInterfaces.Values)
            {
                ITradeLogic tradeLogic = tradeInterface.TradeLogic;
                if (tradeLogic != null && !tradeLogic.IsSuspended)
                    tradeLogic.Suspend();
            }
        }

        /// <summary>
        /// RegisterTradeInterface copies the shell flag only once, so this pushes its current value
        /// into every registered logic.
        /// </summary>
        public void UpdateTradingEnabled()
        {
            foreach (ITradeInterface tradeInterface in _tradeInterfaces.Values)
            {
                ITradeLogic tradeLogic = tradeInterface.TradeLogic;
                if (tradeLogic != null)
                    tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
            }
        }

        /// <summary>
        /// Mirrors RegisterTradeInterface. For the Order type the settings go to its order trade
        /// logic instead, and only when the main logic is non-null.
        /// </summary>
        public void UpdateTradingSafetySettings()
        {
            foreach (KeyValuePair<TradeInterfaceType, ITradeInterface> keyValuePair in _tradeInterfaces)
            {
                TradeInterfaceType tradeInterfaceType = keyValuePair.Key;
                ITradeInterface tradeInterface = keyValuePair.Value;
                ITradeLogic tradeLogic = tradeInterface.TradeLogic;
                IOrderTradeLogic orderTradeLogic = tradeInterface.OrderTradeLogic;
                if (tradeLogic != null)
                {
                    if (tradeInterfaceType != TradeInterfaceType.Order)
                        tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    else if (orderTradeLogic != null)
                        orderTradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                }
            }
        }

        /// <summary>
        /// A logic with no instrument, or not matching the rule, is skipped; the other interfaces
        /// are still notified.
        /// </summary>
        public void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule)
        {
            foreach (KeyValuePair<TradeInterfaceType, ITradeInterface> keyValuePair in _tradeInterfaces)
            {
                ITradeLogic tradeLogic = keyValuePair.Value.TradeLogic;
                if (tradeLogic == null || tradeLogic.Instrument == null)
                    continue;

                // A null rule notifies every logic. A logic is skipped only when both its type and
                // its sub type are incompatible, so a match on either is enough.
                if (rule != null && !rule.IsCompatibleInstrumentTypes(tradeLogic.Instrument.Type) && !rule.IsCompatibleSubTypes(tradeLogic.Instrument.SubType))
                    continue;

                tradeLogic.PreTradedeDisclaimersChanged();
            }
        }

        /// <summary>
        /// Passing the logic that is already current does nothing and raises no event. The old
        /// logic is suspended before it is replaced.
        /// </summary>
        private void SetCurrentTradeLogic(TTradeLogic newTradeLogic)
        {
            if (!ReferenceEquals(CurrentTypedTradeLogic, newTradeLogic))
            {
                if (CurrentTypedTradeLogic != null)
                {
                    CurrentTypedTradeLogic.Suspend();
                }

                CurrentTypedTradeLogic = newTradeLogic;

                // Cached account, allocation and instrument are replayed in that order. The
                // finally block ensures EndInit runs even if a setter throws. SetInstrument opens
                // its own BeginInit/EndInit inside this one.
                try
                {
                    // Ensure that all necessary information has been passed to the tradelogics so that the price can be safely subscribed to
                    if (CurrentTypedTradeLogic != null)
                        CurrentTypedTradeLogic.BeginInit();

                    // Replaying the account also recomputes SupportedTradeInterfaceTypes from the
                    // new logic's instrument.
                    if (_account != null)
                        SetAccount(_account);

                    if (_allocatedAccountList != null)
                        SetAllocatedAccounts(_allocatedAccountList);

                    // KeepCurrentInstrument compares against the new logic's instrument, so the
                    // cached instrument is reapplied unless the new logic already holds it.
                    if (_instrument != null)
                        SetInstrument(_instrument, _contractParameters);
                }
                finally
                {
                    if (CurrentTypedTradeLogic != null)
                        CurrentTypedTradeLogic.EndInit();
                }

                OnPropertyChanged("CurrentTradeLogic");
            }
        }

        /// <summary>
        /// A type outside the supported set is silently ignored; otherwise its interface is created
        /// if missing and then initialized as current.
        /// </summary>
        public void SetCurrentTradeInterfaceType(TradeInterfaceType tradeInterfaceType)
        {
            if (SupportedTradeInterfaceTypes.Contains(tradeInterfaceType))
            {
                LazyCreateTradeInterfaceType(tradeInterfaceType);
                InitializeCurrentTradeInterfaceType(tradeInterfaceType);
            }
        }

        /// <summary>
        /// A null account or an empty account id is ignored and the previous account is kept.
        /// </summary>
        public void SetAccount(Account value)
        {
            if (value != null && !string.IsNullOrEmpty(value.AccountId))
            {
                _account = value;

                // Set the account for the current tradelogic
                if (CurrentTypedTradeLogic != null)
                {
                    if (Instrument != null)
                        SupportedTradeInterfaceTypes = GetSupportedTradeInterfaceTypes(Instrument);

                    // The id is assigned only when it differs, which avoids redundant setter calls
                    // on the logic.
                    if (value.AccountId != CurrentTypedTradeLogic.Account)
                        CurrentTypedTradeLogic.Account = value.AccountId;
                }
            }
        }

        /// <summary>
        /// A null or empty list is ignored. The list reference itself is stored and handed to the
        /// logic, not a copy.
        /// </summary>
        public void SetAllocatedAccounts(List<Account> value)
        {
            if (value != null && value.Count > 0)
            {
                _allocatedAccountList = value;
                if (CurrentTypedTradeLogic != null)
                    CurrentTypedTradeLogic.AllocatedAccounts = _allocatedAccountList;
            }
        }

        /// <summary>
        /// Returns the current Instrument untouched for null input. The raw parameters are cached
        /// before they are configured, so _contractParameters is updated even when the instrument
        /// is kept.
        /// </summary>
        public InstrumentData SetInstrument(InstrumentData instrument, ContractParameters contractParameters = null)
        {
            if (instrument == null)
                return Instrument;

            _contractParameters = contractParameters;

            if (contractParameters != null)
                contractParameters = ConfigureContractParameters(contractParameters, instrument.Type);

            // Change the received instrument (received from GUI) to another instrument.
            // For example, when user selects a non-tradable instrument in blotter or fx rates window,
            // then change it to the tradable instrument here.
            instrument = ChangeInstrumentToTradableType(instrument);

            // Change the received instrument again to another instrument.
            // This basically happens when the current TL doe not support the received instrument.
            // For example, the current TL does not support Option but the received instrument is an Option,
            // then an instrument which is acceptable by the current TL will be returned from here.
            instrument = ChangeInstrumentToAcceptableType(instrument);

            // When the converted instrument and configured parameters match the current ones,
            // nothing is re-subscribed and DisplayInstrument is returned.
            if (KeepCurrentInstrument(instrument, contractParameters))
                return DisplayInstrument;

            InstrumentData optionRoot = null;
            if (instrument != null)
            {
                // For a forex option or currency, the Forex instrument is looked up from the
                // instrument's persist data, including non-tradable instruments.
                if (Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(instrument.Type) || instrument.Type == InstrumentTypes.Currency)
                {
                    optionRoot = Shell.Instruments.GetInstrument(instrument.GetPersistData(),
                                                                 InstrumentTypes.Forex,
                                                                 InstrumentOptions.IncludeNonTradableInstruments);
                }
            }

            // For Option or FuturesOption types, the option root lookup replaces any forex result
            // found above.
            if (instrument != null && (instrument.Type & (InstrumentTypes.Option | InstrumentTypes.FuturesOption)) != InstrumentTypes.Unknown)
            {
                optionRoot = Shell.Instruments.GetOptionRoot(instrument.OptionRootId, instrument.Type);
            }

            // we only can use tradable instruments for this.
            // Instruments subscriptions will only be started for
            // options roots or tradable instruments.
            // Option series will be configured with the option root instrument  data (eg symbol, maturity date...etc)
            bool instrumentIsTradable = instrument != null && instrument.IsTradable;
            bool optionRootIsTradable = optionRoot != null && optionRoot.IsTradable;
            // Example: a non-tradable option series with a tradable root subscribes the root. A
            // tradable option subscribes itself. When neither is tradable, null is subscribed and
            // the supported types are computed for null.
            InstrumentData instrumentToSubscribe;
            if (instrumentIsTradable)
                instrumentToSubscribe = instrument;
            else if (optionRootIsTradable)
                instrumentToSubscribe = optionRoot;
            else
                instrumentToSubscribe = null;

            SupportedTradeInterfaceTypes = GetSupportedTradeInterfaceTypes(instrumentToSubscribe);

            DoSetInstrument(instrumentToSubscribe, contractParameters);
            _instrument = instrumentToSubscribe;

            // Callers get the option root when one was found, otherwise the converted instrument,
            // which is not necessarily the one subscribed.
            return optionRoot ?? instrument;
        }

        /// <summary>
        /// Compares by ==, against the logic's instrument and against this adapter's
        /// ContractParameters.
        /// </summary>
        protected virtual bool KeepCurrentInstrument(InstrumentData newInstrument, ContractParameters newContractParameters)
        {
            return newInstrument == Instrument && newContractParameters == ContractParameters;
        }

        /// <summary>
        /// Set the instrument to TradeLogic object
        /// </summary>
        protected virtual void DoSetInstrument(InstrumentData instrument, ContractParameters contractParameters = null)
        {
            // Does nothing without a current logic; a null instrument is still assigned to the
            // logic.
            if (CurrentTypedTradeLogic != null)
            {
                try
                {
                    // Ensure that all necessary information has been passed to the tradelogics so that the price can be safely subscribed to
                    CurrentTypedTradeLogic.BeginInit();

                    // Set TradeLogic's Trade Interface
                    SetTradeSpecificParameters(CurrentTradeInterfaceType, contractParameters);
                   
                    // Set TradeLogic's Instrument
                    if (CurrentTypedTradeLogic.Instrument != instrument)
                        CurrentTypedTradeLogic.Instrument = instrument;

                }
                finally
                {
                    CurrentTypedTradeLogic.EndInit();
                }
            }
        }

        /// <summary>
        /// Keeps only ForwardDate from the given parameters; a null argument yields fresh
        /// parameters with no forward date copied.
        /// </summary>
        protected virtual ContractParameters ConfigureContractParameters(ContractParameters contractParams, InstrumentTypes type)
        {
            ContractParameters result = new ContractParameters();

            if (contractParams != null)
                result.ForwardDate = contractParams.ForwardDate;

            return result;
        }


        /// <summary>
        /// False when no trade logic is current.
        /// </summary>
        public bool IsDmaPrice
        {
            get
            {
                if (CurrentTradeLogic == null)
                    return false;

                return CurrentTradeLogic.IsDmaPrice;
            }
            }

        /// <summary>
        /// Returns null when no SpotTrade interface is registered or the registered one lacks the
        /// spot interface; the three getters below follow the same rule for their types.
        /// </summary>
        public ISpotTradeInterface GetSpotTradeInterface()
        {
            ITradeInterface tradeInterface;
            _tradeInterfaces.TryGetValue(TradeInterfaceType.SpotTrade, out tradeInterface);
            if (!(tradeInterface is ISpotTradeInterface))
                return null;

            return (ISpotTradeInterface)tradeInterface;
        }

        public IOrderTradeInterface GetOrderTradeInterface()
        {
            ITradeInterface tradeInterface;
            _tradeInterfaces.TryGetValue(TradeInterfaceType.Order, out tradeInterface);
            if (!(tradeInterface is IOrderTradeInterface))
                return null;

            return (IOrderTradeInterface)tradeInterface;
        }

        public IForexOptionTradeInterface GetOptionTradeInterface()
        {
            ITradeInterface tradeInterface;
            _tradeInterfaces.TryGetValue(TradeInterfaceType.Option, out tradeInterface);
            if (!(tradeInterface is IForexOptionTradeInterface))
                return null;

            return (IForexOptionTradeInterface)tradeInterface;
        }

        public IAlgorithmicOrderTradeInterface GetAlgorithmicOrderTradeInterface()
        {
            ITradeInterface tradeInterface;
            _tradeInterfaces.TryGetValue(TradeInterfaceType.AlgorithmicOrder, out tradeInterface);
            if (!(tradeInterface is IAlgorithmicOrderTradeInterface))
                return null;

            return (IAlgorithmicOrderTradeInterface)tradeInterface;
        }

        /// <summary>
        /// Creates and registers an interface only when none exists for the type, so repeated
        /// selection reuses the first instance.
        /// </summary>
        private void LazyCreateTradeInterfaceType(TradeInterfaceType tradeInterfaceType)
        {
            ITradeInterface tradeInterface = GetTradeInterface(tradeInterfaceType);
            if (tradeInterface == null)
            {
                tradeInterface = CreateTradeInterface(tradeInterfaceType);
                RegisterTradeInterface(tradeInterfaceType, tradeInterface);
            }
        }

        /// <summary>
        /// Base defaults collapse the information panel and expand the related orders panel;
        /// subclasses may override them.
        /// </summary>
        public virtual void SetDefaultValues(ITradeTicketModuleProperties moduleProperties)
        {
            moduleProperties.InformationPanelCollapsed = true;
            moduleProperties.RelatedOrdersPanelCollapsed = false;
        }

        /// <summary>
        /// Returns null when no trade logic is current.
        /// </summary>
        public InstrumentContract GetInstrumentContract()
        {
            if (CurrentTradeLogic == null)
                return null;

            return CurrentTradeLogic.GetInstrumentContract();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Handlers are detached before each interface is disposed. Every registered interface must
        /// implement IDisposable, or the cast throws.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(!disposing)
                return;
         
            foreach (ITradeInterface tradeInterface in _tradeInterfaces.Values)
            {
                ITradeLogic tradeLogic = tradeInterface.TradeLogic;
                if (tradeLogic != null)
                {
                    tradeLogic.TradeFeedUpdate -= TradeLogicOnTradeFeedUpdate;
                    tradeLogic.TradeStateUpdated -= TradeLogicTradeStateUpdated;
                    tradeLogic.TradeDataUpdated -= TradeLogicTradeDataUpdated;
                    tradeLogic.PropertyChanged -= TradeLogicPropertyChanged;
                }
                ((IDisposable)tradeInterface).Dispose();
            }
            // Clearing the dictionary leaves later loops and lookups with no interfaces.
            _tradeInterfaces.Clear();
        }
    }
}
