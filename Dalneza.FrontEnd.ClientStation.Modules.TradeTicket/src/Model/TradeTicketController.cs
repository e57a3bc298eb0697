/*
 * Picks and switches the trade adapter that serves the selected instrument and wires the four tab
 * models to that adapter. Adapters are made lazily by GetAdapter and kept in _adapters for reuse.
 * The no-instrument adapter is held apart so that the broadcast methods and their loops never
 * reach it. Selecting an adapter suspends the previous one, and SetCurrentTradeInterfaceType then
 * gives the new adapter's interface to the matching tab model. Suspend and Resume nest through a
 * counter. Model trade-state events are re-raised as the controller's own TradeStateUpdated, and
 * Dispose undoes the subscriptions before it disposes the models and adapters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    /// <summary>
    /// Controls the ticket: keeps one trade adapter per instrument family, makes the one that
    /// trades the chosen instrument current, and hands its trade interfaces to the tab models.
    /// </summary>
    public class TradeTicketController : NotifyPropertyChangedBase, ITradeTicketController
    {
        private readonly ISynchronizeInvoke _synchronizeInvoke;
        private readonly IShell _shell;
        private readonly IServiceProviderExt _serviceProvider;
        /// <summary>
        /// Field initializers run before the constructor body, so these factories are ready when
        /// the constructor calls CreateAdapter.
        /// </summary>
        private readonly IAdapterFactory _adapterFactory = new AdapterFactory();
        private readonly ITradeInterfaceFactory _tradeInterfaceFactory = new TradeInterfaceFactory();
        private readonly ITradeLogicFactory _tradeLogicFactory = new TradeLogicFactory();
        private readonly IPositionsAndOrdersCache _cache;

        /// <summary>
        /// The adapters made so far; the first whose basic types include the instrument's type
        /// trades it.
        /// </summary>
        private readonly List<IInstrumentTradeAdapter> _adapters = new List<IInstrumentTradeAdapter>();
        /// <summary>
        /// Made once in the constructor and never added to _adapters, so Dispose disposes it on its
        /// own.
        /// </summary>
        private readonly IInstrumentTradeAdapter _noInstrumentAdapter;
        /// <summary>
        /// Depth of nested Suspend calls; logic is suspended at 0→1 and brought back at 1→0.
        /// </summary>
        private int _suspendCount;

        public TradeTicketController(ISynchronizeInvoke synchronizeInvoke, IModelFactory modelFactory,
            ITradeTicketModuleProperties moduleProperties, IShell shell, IServiceProviderExt serviceProvider)
        {
            _synchronizeInvoke = synchronizeInvoke;
            _shell = shell;
            _serviceProvider = serviceProvider;
            ModuleProperties = moduleProperties;
            ClientInformation = serviceProvider.GetService<IClientInformation>();
            _cache = serviceProvider.GetService<IPositionsAndOrdersCache>();

            var alerterFactory = new InstrumentAlerterFactory(shell, serviceProvider);
            SpotTradeModel = modelFactory.CreateSpotTradeModel(alerterFactory, moduleProperties, shell, _adapterFactory, ClientInformation);
            OrderModel = modelFactory.CreateOrderModel(alerterFactory, moduleProperties, _cache, shell, _adapterFactory, ClientInformation, synchronizeInvoke);
            ForexOptionModel = modelFactory.CreateForexOptionModel(alerterFactory, moduleProperties, shell, ClientInformation);
            AlgorithmicOrderModel = modelFactory.CreateAlgorithmicOrderModel(alerterFactory, moduleProperties, shell, ClientInformation);
            // The models must exist before this loop; Models builds its array from the properties
            // just set, and a null entry would throw here.
            foreach (var model in Models)
                model.TradeStateUpdated += ModelTradeStateUpdated;

            _noInstrumentAdapter = CreateAdapter<NoInstrumentSelectedTradeAdapter>();
            // The ticket always has an adapter, so callers can use CurrentInstrumentTradeAdapter
            // without a null check.
            CurrentInstrumentTradeAdapter = _noInstrumentAdapter;
            CanEditOrder = true;
        }

        public IClientInformation ClientInformation { get; private set; }
        public ITradeTicketModuleProperties ModuleProperties { get; private set; }
        public ISpotTradeModel SpotTradeModel { get; private set; }
        public IOrderModel OrderModel { get; private set; }
        public IForexOptionModel ForexOptionModel { get; private set; }
        public IAlgorithmicOrderModel AlgorithmicOrderModel { get; private set; }
        public IInstrumentTradeAdapter CurrentInstrumentTradeAdapter { get; private set; }

        /// <summary>
        /// Instrument and account can be chosen except while an order is edited.
        /// </summary>
        public bool IsSelectionEnabled
        {
            // A nonzero OrderId means an existing order is being edited.
            get { return ModuleProperties.OrderId == 0; }
        }

        /// <summary>
        /// Set without PropertyChanged; listeners learn of changes through CacheUpdated, raised
        /// after every order lookup.
        /// </summary>
        public bool CanEditOrder { get; private set; }

        public event EventHandler CacheUpdated;
        public event EventHandler TradeStateUpdated;

        private IEnumerable<IAllocationModel> Models
        {
            // A new array on every read, always in the order spot, order, forex option,
            // algorithmic order.
            get { return new IAllocationModel[] { SpotTradeModel, OrderModel, ForexOptionModel, AlgorithmicOrderModel }; }
        }

        private IInstrumentTradeAdapter CreateAdapter<T>() where T : IInstrumentTradeAdapter, new()
        {
            var adapter = _adapterFactory.CreateTradeAdapter<T>(_shell, _serviceProvider, _synchronizeInvoke, _tradeInterfaceFactory, _tradeLogicFactory);
            // The no-instrument adapter is kept out of the list so that the broadcast loops and
            // the adapter search skip it.
            if (!(adapter is NoInstrumentSelectedTradeAdapter))
                _adapters.Add(adapter);
            return adapter;
        }

        /// <summary>
        /// The adapter for the instrument type, made on first use; the no-instrument adapter
        /// for a type no family trades.
        /// </summary>
        private IInstrumentTradeAdapter GetAdapter(InstrumentTypes instrumentType)
        {
            // None never creates an adapter.
            if (instrumentType == InstrumentTypes.None)
                return _noInstrumentAdapter;
            // A share is the stock adapter's (the CFD adapter's Equity names the same type bit).
            if ((instrumentType & InstrumentTypes.Stock) != 0)
                return _adapters.OfType<StockTradeAdapter>().FirstOrDefault() ?? CreateAdapter<StockTradeAdapter>();

            // Reuse comes before creation, so each family gets at most one adapter; the Stock
            // check runs first, or a CFD adapter made earlier could match the shared bit here.
            var adapter = _adapters.FirstOrDefault(a => (a.BasicInstrumentTypesSupported & instrumentType) != 0
                || (a is ForexTradeAdapter && (instrumentType & (InstrumentTypes.Forex | InstrumentTypes.ForexOption)) != 0));
            if (adapter != null)
                return adapter;

            // The order of these checks decides mixed flags: a type with both the FuturesOption
            // and Future bits gets a ContractOptionsTradeAdapter, because the option test runs
            // before the Future test.
            if ((instrumentType & (InstrumentTypes.Forex | InstrumentTypes.ForexOption)) != 0)
                return CreateAdapter<ForexTradeAdapter>();
            if ((instrumentType & InstrumentTypes.FuturesStrategy) != 0)
                return CreateAdapter<FuturesStrategiesTradeAdapter>();
            if ((instrumentType & (InstrumentTypes.Option | InstrumentTypes.FuturesOption | InstrumentTypes.ContractOption)) != 0)
                return CreateAdapter<ContractOptionsTradeAdapter>();
            if ((instrumentType & InstrumentTypes.Future) != 0)
                return CreateAdapter<FuturesTradeAdapter>();
            if ((instrumentType & (InstrumentTypes.Cfd | InstrumentTypes.Equity | InstrumentTypes.Cash)) != 0)
                return CreateAdapter<CfdTradeAdapter>();
            // A type no family claims falls back to the no-instrument adapter instead of throwing.
            return _noInstrumentAdapter;
        }

        public void SelectInstrumentTradeAdapter(InstrumentTypes instrumentType, bool resetProperties = true)
        {
            var adapter = GetAdapter(instrumentType);
            // Choosing the same family again neither resets defaults nor raises PropertyChanged.
            if (ReferenceEquals(adapter, CurrentInstrumentTradeAdapter))
                return;

            // The old adapter is suspended before the switch so its logic stops working in the
            // background; its state is kept for reuse.
            CurrentInstrumentTradeAdapter.SuspendAllTradeLogics();
            CurrentInstrumentTradeAdapter = adapter;
            if (resetProperties)
                adapter.SetDefaultValues(ModuleProperties);
            OnPropertyChanged("CurrentInstrumentTradeAdapter");
        }

        /// <summary>
        /// Picks the adapter of the edited order's instrument; an order the cache does not know
        /// cannot be edited.
        /// </summary>
        public void SelectInstrumentTradeAdapter(int orderId)
        {
            // A missing cache, client information or client info counts as an unknown order, so
            // CanEditOrder ends false and the current adapter stays.
            OrderInfo order = _cache == null || ClientInformation == null || ClientInformation.ClientInfo == null
                ? null
                : _cache.GetOrderInfo(orderId, ClientInformation.ClientInfo.ClientId, true);
            CanEditOrder = order != null && order.Instrument != null;
            if (CanEditOrder)
                SelectInstrumentTradeAdapter(order.Instrument.Type, false);
            // Raised whether or not the order was found, so the view rereads CanEditOrder either
            // way.
            CacheUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Makes the screen type current in the adapter and gives its trade interface to the tab
        /// model of that type.
        /// </summary>
        public void SetCurrentTradeInterfaceType(TradeInterfaceType tradeInterfaceType)
        {
            var adapter = CurrentInstrumentTradeAdapter;
            // The adapter is told first, so the Get*TradeInterface calls below return the
            // interface for this type; enum values not listed update no model.
            adapter.SetCurrentTradeInterfaceType(tradeInterfaceType);
            switch (tradeInterfaceType)
            {
                case TradeInterfaceType.SpotTrade:
                    // A null interface is replaced by an empty Null* implementation, so the tab
                    // model always holds a non-null interface.
                    SpotTradeModel.SetTradeInterface(adapter.GetSpotTradeInterface() ?? new NullSpotTradeInterface());
                    break;
                case TradeInterfaceType.Order:
                    OrderModel.SetTradeInterface(adapter.GetOrderTradeInterface() ?? new NullOrderTradeInterface());
                    break;
                case TradeInterfaceType.Option:
                    ForexOptionModel.SetTradeInterface(adapter.GetOptionTradeInterface() ?? new NullForexOptionTradeInterface());
                    break;
                case TradeInterfaceType.AlgorithmicOrder:
                    AlgorithmicOrderModel.SetTradeInterface(adapter.GetAlgorithmicOrderTradeInterface() ?? new NullAlgorithmicOrderTradeInterface());
                    break;
            }
        }

        public void Suspend()
        {
            // Post-increment: only the first of nested calls suspends. For example, Suspend,
            // Suspend, Resume, Resume suspends once and resumes on the last Resume.
            if (_suspendCount++ == 0)
                CurrentInstrumentTradeAdapter.SuspendAllTradeLogics();
        }

        /// <summary>
        /// The last Resume makes the current screen's logic live again.
        /// </summary>
        public void Resume()
        {
            // A Resume with the counter already at 0 is ignored. The interface is handed out again
            // only when the adapter still supports its current type.
            if (_suspendCount > 0 && --_suspendCount == 0 && CurrentInstrumentTradeAdapter.SupportedTradeInterfaceTypes.Contains(CurrentInstrumentTradeAdapter.CurrentTradeInterfaceType))
                SetCurrentTradeInterfaceType(CurrentInstrumentTradeAdapter.CurrentTradeInterfaceType);
        }

        public void UpdateTradingEnabled()
        {
            // Only adapters made so far are updated; one made later starts from its own state.
            foreach (var adapter in _adapters)
                adapter.UpdateTradingEnabled();
        }

        public void UpdateTradingSafetySettings()
        {
            foreach (var adapter in _adapters)
                adapter.UpdateTradingSafetySettings();
        }

        public void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule)
        {
            foreach (var adapter in _adapters)
                adapter.PreTradedeDisclaimersChanged(rule);
        }

        public void SetAccount(Account selectedAccount)
        {
            // Only the current adapter gets the account; the others keep theirs.
            CurrentInstrumentTradeAdapter.SetAccount(selectedAccount);
            OnPropertyChanged("Account");
        }

        public void SetAllocatedAccounts(List<Account> accounts)
        {
            CurrentInstrumentTradeAdapter.SetAllocatedAccounts(accounts);
        }

        public void NotifyLocaleChanged()
        {
            foreach (ITabModel model in Models)
                model.NotifyLocaleChanged();
        }

        private void ModelTradeStateUpdated(object sender, EventArgs e)
        {
            // Re-raised with the controller as sender, so the original model and arguments do not
            // reach listeners.
            TradeStateUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Unsubscribes before disposing, so a model that raises TradeStateUpdated while
            // disposing does not call back into the controller.
            foreach (var model in Models)
                model.TradeStateUpdated -= ModelTradeStateUpdated;
            ((IDisposable)SpotTradeModel).Dispose();
            OrderModel.Dispose();
            ForexOptionModel.Dispose();
            AlgorithmicOrderModel.Dispose();
            foreach (var adapter in _adapters)
                adapter.Dispose();
            _noInstrumentAdapter.Dispose();
        }
    }
}
