/*
 * Serves the trade ticket window by passing calls to the controller and mapping trade interface
 * types to view names in both directions. The current view name, the account and the allocated
 * accounts are kept here. Choosing a view, or setting an instrument, calls
 * SetCurrentTradeInterfaceType so that the matching interface's logic becomes the live one.
 * Controller property changes, cache updates and the tab models' shell messages are re-raised with
 * this object as sender. Dispose detaches all of these handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// Top-level view model of the ticket over its controller. Each view (tab) trades through the
    /// current adapter's trade interface of its type; choosing a view makes that interface's
    /// logic the live one.
    /// </summary>
    public class TradeTicketViewModel : NotifyPropertyChangedBase, ITradeTicketViewModel
    {
        /// <summary>
        /// Trade interface types missing from this map have no view, so GetSupportedViews leaves
        /// them out. Lookups by view name scan the values.
        /// </summary>
        private static readonly Dictionary<TradeInterfaceType, string> s_viewNames = new Dictionary<TradeInterfaceType, string>
        {
            { TradeInterfaceType.SpotTrade, TradeTicketViewConstants.SpotTradeView },
            { TradeInterfaceType.Order, TradeTicketViewConstants.OrderView },
            { TradeInterfaceType.Option, TradeTicketViewConstants.OptionView },
            { TradeInterfaceType.AlgorithmicOrder, TradeTicketViewConstants.AlgorithmicOrderView }
        };

        /// <summary>
        /// Null until a view is chosen; CurrentView falls back to the adapter's default view
        /// meanwhile.
        /// </summary>
        private string _currentView;
        /// <summary>
        /// Last values passed to SetAccount and SetAllocatedAccounts, kept so that
        /// RefreshAllocationData can send them again.
        /// </summary>
        private Account _account;
        private List<Account> _allocatedAccounts;

        public TradeTicketViewModel(ITradeTicketController controller)
        {
            if (controller == null)
                throw new ArgumentNullException("controller");

            Controller = controller;
            Controller.PropertyChanged += ControllerPropertyChanged;
            Controller.CacheUpdated += ControllerCacheUpdated;
            // Subscribes to the four tab models the controller returns at construction; Dispose
            // detaches from the ones returned at that later time.
            foreach (var model in TabModels)
                model.ShellMessageChanged += ModelShellMessageChanged;
        }

        public ITradeTicketController Controller { get; private set; }

        public IInstrumentTradeAdapter CurrentInstrumentTradeAdapter
        {
            get { return Controller.CurrentInstrumentTradeAdapter; }
        }

        public IClientInformation ClientInformation
        {
            get { return Controller.ClientInformation; }
        }

        public bool InstrumentSelectorEnabled
        {
            get { return Controller.IsSelectionEnabled; }
        }

        public bool AccountSelectorEnabled
        {
            get { return Controller.IsSelectionEnabled; }
        }

        public event EventHandler CacheUpdated;
        public event EventHandler<ShellMessageEventArgs> ShellMessageChanged;

        private IEnumerable<ITabModel> TabModels
        {
            // Builds a new array on each read, always in the order spot, order, option,
            // algorithmic.
            get { return new ITabModel[] { Controller.SpotTradeModel, Controller.OrderModel, Controller.ForexOptionModel, Controller.AlgorithmicOrderModel }; }
        }

        public void SelectInstrumentTradeAdapter(InstrumentTypes instrumentType, bool resetProperties)
        {
            Controller.SelectInstrumentTradeAdapter(instrumentType, resetProperties);
        }

        public void SuspendAll()
        {
            Controller.Suspend();
        }

        public void Resume()
        {
            Controller.Resume();
        }

        public bool IsTradeLogicPropertyChangeAllowed()
        {
            var tradeLogic = CurrentInstrumentTradeAdapter.CurrentTradeLogic;
            // With no current trade logic, property changes are allowed.
            return tradeLogic == null || tradeLogic.IsPropertyChangeAllowed;
        }

        public void UpdateTradingEnabled()
        {
            Controller.UpdateTradingEnabled();
        }

        public void UpdateTradingSafetySettings()
        {
            Controller.UpdateTradingSafetySettings();
        }

        public void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule)
        {
            Controller.PreTradedeDisclaimersChanged(rule);
        }

        public void SetAccount(Account selectedAccount)
        {
            _account = selectedAccount;
            Controller.SetAccount(selectedAccount);
        }

        public void SetAllocatedAccounts(List<Account> accounts)
        {
            _allocatedAccounts = accounts;
            Controller.SetAllocatedAccounts(accounts);
        }

        /// <summary>
        /// Sets the instrument on the current adapter, then makes the trade interface of every
        /// view it supports, ending with the current view's so that its logic is the live one.
        /// </summary>
        public InstrumentData SetInstrument(InstrumentData instrument, ContractParameters contractParameters = null)
        {
            var result = CurrentInstrumentTradeAdapter.SetInstrument(instrument, contractParameters);
            var types = CurrentInstrumentTradeAdapter.SupportedTradeInterfaceTypes.ToList();
            // When no entry's name equals CurrentView, FirstOrDefault yields a default pair, and
            // its key is the enum's default value.
            var current = s_viewNames.FirstOrDefault(v => v.Value == CurrentView).Key;
            // Setting the current view's type last leaves it as the live one. For example, with an
            // adapter supporting SpotTrade and Order and the Order view current, SpotTrade is set
            // first and Order second. If the current type is unsupported, the adapter's last
            // listed type stays live.
            foreach (var type in types.Where(t => t != current))
                Controller.SetCurrentTradeInterfaceType(type);
            if (types.Contains(current))
                Controller.SetCurrentTradeInterfaceType(current);
            // Raised only after all interfaces are set; the adapter's result is returned as is.
            OnPropertyChanged("Instrument");
            return result;
        }

        public void SetTradeAdapterFromOrderId(int orderId)
        {
            Controller.SelectInstrumentTradeAdapter(orderId);
        }

        /// <summary>
        /// Positions changed: the adapter takes the account and allocations again, so the
        /// allocation figures are worked out anew.
        /// </summary>
        public void RefreshAllocationData()
        {
            // Only values set before are sent again, and nulls are skipped, so refreshing before
            // any account is chosen does nothing.
            if (_account != null)
                Controller.SetAccount(_account);
            if (_allocatedAccounts != null)
                Controller.SetAllocatedAccounts(_allocatedAccounts);
        }

        public string GetTitle()
        {
            var instrument = CurrentInstrumentTradeAdapter.Instrument;
            // The title is empty when there is no instrument or the instrument is not valid;
            // otherwise it is the adapter's description.
            return instrument == null || !instrument.IsValid ? string.Empty : CurrentInstrumentTradeAdapter.InstrumentDescription;
        }

        public IList<string> GetSupportedViews()
        {
            // Keeps the adapter's order and drops types that have no view name.
            return CurrentInstrumentTradeAdapter.SupportedTradeInterfaceTypes.Where(s_viewNames.ContainsKey).Select(t => s_viewNames[t]).ToList();
        }

        /// <summary>
        /// Choosing a view the adapter supports makes its trade interface current.
        /// </summary>
        public string CurrentView
        {
            // Falls back to the first default view; DefaultViews always yields exactly one name.
            get { return _currentView ?? DefaultViews.First(); }
            set
            {
                // Re-selecting the current view returns early, so the interface is not set again
                // and no notification is raised.
                if (_currentView == value)
                    return;

                _currentView = value;
                var type = s_viewNames.FirstOrDefault(v => v.Value == value).Key;
                // Guards against FirstOrDefault's default pair: the type counts only if its map
                // name really equals the chosen value and the adapter supports it. An unknown or
                // unsupported name is still stored but switches no interface.
                if (s_viewNames.ContainsKey(type) && s_viewNames[type] == value && CurrentInstrumentTradeAdapter.SupportedTradeInterfaceTypes.Contains(type))
                    Controller.SetCurrentTradeInterfaceType(type);
                OnPropertyChanged("CurrentView");
            }
        }

        /// <summary>
        /// The view of the adapter's default screen type.
        /// </summary>
        public IEnumerable<string> DefaultViews
        {
            // The dictionary indexer throws KeyNotFoundException if the adapter's default type has
            // no entry in the map.
            get { return new[] { s_viewNames[CurrentInstrumentTradeAdapter.DefaultTradeInterfaceType] }; }
        }

        private void ControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private void ControllerCacheUpdated(object sender, EventArgs e)
        {
            CacheUpdated.SafeInvoke(this, e);
        }

        private void ModelShellMessageChanged(object sender, ShellMessageEventArgs e)
        {
            ShellMessageChanged.SafeInvoke(this, e);
        }

        public void Dispose()
        {
            Controller.PropertyChanged -= ControllerPropertyChanged;
            Controller.CacheUpdated -= ControllerCacheUpdated;
            // TabModels is read again here, so handlers come off the models the controller returns
            // now.
            foreach (var model in TabModels)
                model.ShellMessageChanged -= ModelShellMessageChanged;
        }
    }
}
