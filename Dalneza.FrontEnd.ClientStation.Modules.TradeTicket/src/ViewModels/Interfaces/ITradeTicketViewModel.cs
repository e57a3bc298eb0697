/*
 * Defines the disposable, change-notifying view model of a whole trade ticket, which holds a
 * controller, the current instrument trade adapter and client information. Callers pass in
 * account, allocated accounts, instrument and view selections through setter methods. They also
 * call in to suspend and resume, to update trading-enabled and safety settings, and to report
 * disclaimer changes. Cache and shell-message changes are raised as events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface ITradeTicketViewModel: IDisposable, INotifyPropertyChanged
    {
        IInstrumentTradeAdapter CurrentInstrumentTradeAdapter { get; }
        IClientInformation ClientInformation { get; }
        bool InstrumentSelectorEnabled { get; }
        bool AccountSelectorEnabled { get; }

        void SelectInstrumentTradeAdapter(InstrumentTypes instrumentType, bool resetProperties);

        ITradeTicketController Controller { get; }

        void SuspendAll();

        void Resume();

        bool IsTradeLogicPropertyChangeAllowed();

        void UpdateTradingEnabled();

        void UpdateTradingSafetySettings();

        void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule);

        void SetAccount(Account selectedAccount);
        void SetAllocatedAccounts(List<Account> accounts);
        /// <summary>
        /// Returns InstrumentData rather than void, and contractParameters is optional with a
        /// default of null.
        /// </summary>
        InstrumentData SetInstrument(InstrumentData instrument, ContractParameters contractParameters = null);
        void SetTradeAdapterFromOrderId(int orderId);

        void RefreshAllocationData();

        string GetTitle();

        event EventHandler CacheUpdated;
        event EventHandler<ShellMessageEventArgs> ShellMessageChanged;

        IList<string> GetSupportedViews();

        /// <summary>
        /// CurrentView is settable, while GetSupportedViews and DefaultViews list view names as
        /// strings.
        /// </summary>
        string CurrentView { get; set; }

        IEnumerable<string> DefaultViews { get; }
    }
}
