/*
 * Wraps the option trade panel for a bound view. Panel state is stored on ModuleProperties, and
 * each setter raises a change notification only when the value really changes. Trade actions and
 * settings read from ModuleProperties go to the shared ContractOptionsTradeLogic. An immutable
 * TradePriceInfo snapshot is rebuilt whenever that logic reports a trade-state update or a change
 * to DelayedPrices.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class OptionTradeAreaViewModel : TradeViewModelBase
    {
        private readonly IClientInformation _clientInformation;
        /// <summary>
        /// Starts as an empty snapshot (IsValid false, blank prices), so PriceInfo is never null
        /// before the first trade-logic event.
        /// </summary>
        private TradePriceInfo _currentPriceInfo = new TradePriceInfo();

        public OptionTradeAreaViewModel(IProvideAdvancedModuleProperties moduleProperties,
                                        IProvideDefaultAmounts provideDefaultAmounts,
                                        ContractOptionsTradeLogic contractOptionTradeLogic,
                                        IClientInformation clientInformation)
            : base (moduleProperties, provideDefaultAmounts, contractOptionTradeLogic)
        {
            _clientInformation = clientInformation;
        }

        public override bool PanelSummaryCollapsed
        {
            get { return ModuleProperties.PanelTradeSummaryCollapsed; }
            set
            {
                // Returning early on an unchanged value keeps repeated sets from raising redundant
                // notifications.
                if (ModuleProperties.PanelTradeSummaryCollapsed == value)
                {
                    return;
                }

                ModuleProperties.PanelTradeSummaryCollapsed = value;
                OnPropertyChanged("PanelTradeSummaryCollapsed");
            }
        }

        public bool PanelMarginCollapsed
        {
            get { return ModuleProperties.PanelTradeMarginCollapsed; }
            set
            {
                if (ModuleProperties.PanelTradeMarginCollapsed == value)
                {
                    return;
                }

                ModuleProperties.PanelTradeMarginCollapsed = value;
                OnPropertyChanged("PanelTradeMarginCollapsed");
            }
        }

        public bool PanelTradeVisible
        {
            get { return ModuleProperties.PanelTradeVisible; }
            set
            {
                if (ModuleProperties.PanelTradeVisible == value)
                {
                    return;
                }

                ModuleProperties.PanelTradeVisible = value;
                OnPropertyChanged("PanelTradeVisible");
            }
        }

        /// <summary>
        /// The snapshot is replaced rather than updated, so a reader keeps a consistent set of
        /// prices until it reads this property again.
        /// </summary>
        public TradePriceInfo PriceInfo
        {
            get { return _currentPriceInfo; }
        }

        #region ContractOptionTradeLogic events

        protected override void ContractOptionTradeLogicTradeStateUpdated(object sender, EventArgs e)
        {
            // The snapshot is rebuilt before the base handler runs, so anything the base handler
            // triggers already reads the new prices.
            _currentPriceInfo = new TradePriceInfo(ContractOptionTradeLogic);
            base.ContractOptionTradeLogicTradeStateUpdated(sender, e);
        }

        protected override void ContractOptionTradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Other property names pass straight to the base handler and leave the snapshot as
                // it is.
                case "DelayedPrices":
                    _currentPriceInfo = new TradePriceInfo(ContractOptionTradeLogic);
                    break;
            }
            base.ContractOptionTradeLogicPropertyChanged(sender, e);
        }

        #endregion

        public bool PlaceTrade(AdvancedTradeType tradeType)
        {
            // The user-change signal is raised before the trade logic is asked to act, whether or
            // not the trade then goes ahead.
            RaiseUserChangedTradeDetails();
            var tradeLogic = ContractOptionTradeLogic;
            // The && short-circuits: RequestAdvancedOrderTrade runs only when
            // CanAdvancedOrderTrade returns true, and the result is false otherwise.
            return tradeLogic.CanAdvancedOrderTrade(tradeType) && tradeLogic.RequestAdvancedOrderTrade(tradeType);
        }

        public bool CancelEnableQuickTrade()
        {
            RaiseUserChangedTradeDetails();
            return ContractOptionTradeLogic.CancelEnableQuickTrade();
        }

        public bool EnableQuickTrade()
        {
            RaiseUserChangedTradeDetails();
            return ContractOptionTradeLogic.EnableQuickTrade();
        }

        protected override void UpdateFromModuleProperties()
        {
            // Only positive stored values are applied; for example, a stored amount of 0 leaves
            // the current Amount unchanged.
            if (ModuleProperties.TradeAmmount > 0)
            {
                Amount = ModuleProperties.TradeAmmount;
            }
            // An id of 0 or less skips the client lookup and keeps the current AllocationKey.
            if (ModuleProperties.AllocationKeyId > 0)
            {
                AllocationKey = _clientInformation.GetAllocationKey(ModuleProperties.AllocationKeyId);
            }
        }

        /// <summary>
        /// Raises the notification without changing anything, so bound views re-read
        /// PanelTradeVisible after ModuleProperties was changed without going through the setter,
        /// whose equality check would otherwise suppress it.
        /// </summary>
        public void UpdateVisibility()
        {
            OnPropertyChanged("PanelTradeVisible");
        }
    }
}
