/*
 * Declares the trade ticket controller. It selects an instrument trade adapter either by
 * instrument type or by order id, and it exposes the current adapter together with the spot,
 * order, forex option and algorithmic order models. The account, allocated accounts, trading
 * enablement, safety settings, disclaimer rules and locale changes all reach it through its
 * methods, and it can be suspended and resumed.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface ITradeTicketController : INotifyPropertyChanged, IDisposable
    {
        IClientInformation ClientInformation { get; }
        bool IsSelectionEnabled { get; }
        bool CanEditOrder { get; }

        event EventHandler CacheUpdated;
        event EventHandler TradeStateUpdated;

        /// <summary>
        /// The optional resetProperties flag is true when the caller leaves it out.
        /// </summary>
        void SelectInstrumentTradeAdapter(InstrumentTypes instrumentType, bool resetProperties = true);
        void SelectInstrumentTradeAdapter(int orderId);

        IInstrumentTradeAdapter CurrentInstrumentTradeAdapter { get; }

        void Suspend();
        void Resume();

        void UpdateTradingEnabled();
        void UpdateTradingSafetySettings();
        void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule);

        void SetAccount(Account selectedAccount);
        void SetAllocatedAccounts(List<Account> accounts);

        void NotifyLocaleChanged();

        ISpotTradeModel SpotTradeModel { get; }
        IOrderModel OrderModel { get; }
        IForexOptionModel ForexOptionModel { get; }
        IAlgorithmicOrderModel AlgorithmicOrderModel { get; }

        ITradeTicketModuleProperties ModuleProperties { get; }

        void SetCurrentTradeInterfaceType(TradeInterfaceType tradeInterfaceType);
    }
}
