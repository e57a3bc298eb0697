/*
 * Base view model for the option trade and order areas. It reads the amount, account, instrument,
 * allocation settings and trade checks from one ContractOptionsTradeLogic and writes the amount
 * and allocation settings back to it. User edits that the trade logic accepts raise
 * UserChangedTradeDetails. Edits it rejects with an ArgumentException raise InvalidAmountSelected
 * or InvalidAllocationKeySelected with the message instead. Trade logic notifications come back as
 * this model's own PropertyChanged and TradeStateUpdated. Saved settings are applied through
 * UpdateFromModuleProperties once the module properties report that they are loaded.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Base of the option trade and order area view models: the amount, account, allocation and
    /// trade checks pass through to the trade logic, whose changes come back as notifications.
    /// </summary>
    public abstract class TradeViewModelBase : NotifyPropertyChangedBase
    {
        private readonly IProvideAdvancedModuleProperties _moduleProperties;
        private readonly ContractOptionsTradeLogic _contractOptionTradeLogic;

        protected TradeViewModelBase(IProvideAdvancedModuleProperties moduleProperties,
                                     IProvideDefaultAmounts provideDefaultAmounts,
                                     ContractOptionsTradeLogic contractOptionTradeLogic)
        {
            _moduleProperties = moduleProperties;
            _contractOptionTradeLogic = contractOptionTradeLogic;
            // Subscribed for the model's lifetime, so every trade logic change reaches the derived
            // view models.
            _contractOptionTradeLogic.PropertyChanged += ContractOptionTradeLogicPropertyChanged;
            _contractOptionTradeLogic.TradeStateUpdated += ContractOptionTradeLogicTradeStateUpdated;
            // The settings may load after construction, so derived classes apply them when this
            // event fires rather than in their constructors.
            _moduleProperties.PropertiesInitialized += (sender, e) => UpdateFromModuleProperties();
        }

        protected IProvideAdvancedModuleProperties ModuleProperties
        {
            get { return _moduleProperties; }
        }

        protected ContractOptionsTradeLogic ContractOptionTradeLogic
        {
            get { return _contractOptionTradeLogic; }
        }

        public abstract bool PanelSummaryCollapsed { get; set; }

        /// <summary>Applies the saved settings once the module properties are loaded.</summary>
        protected abstract void UpdateFromModuleProperties();

        public event EventHandler UserChangedTradeDetails;

        /// <summary>
        /// Raised only after the trade logic has accepted a user's change, never for changes coming
        /// from the trade logic itself.
        /// </summary>
        protected void RaiseUserChangedTradeDetails()
        {
            UserChangedTradeDetails.SafeInvoke(this, EventArgs.Empty);
        }

        public event EventHandler TradeStateUpdated;

        public event EventHandler<MessageEventArgs> InvalidAmountSelected;

        public event EventHandler<MessageEventArgs> InvalidAllocationKeySelected;

        public event EventHandler<LaunchModuleRequiredEventArgs> LaunchModuleRequired;

        public void LaunchModule(string moduleName, ModuleParameters moduleParameters, LaunchState launchState)
        {
            LaunchModuleRequired.SafeInvoke(this, new LaunchModuleRequiredEventArgs(moduleName, moduleParameters, launchState));
        }

        /// <summary>
        /// Opens the allocation preview for the current trade; Unknown takes the side the trade logic has.
        /// </summary>
        public void LaunchAllocationPreview(BuySellType buySell)
        {
            var tradeLogic = _contractOptionTradeLogic;
            // An explicit side wins, and Unknown falls back to the side the trade logic has now.
            var side = buySell == BuySellType.Unknown ? tradeLogic.BuySell : buySell;
            // Buy previews at the dealer ask, and any other side at the dealer bid. The account
            // becomes empty when none is set.
            var parameters = new ModuleParameters
            {
                Account = tradeLogic.Account ?? string.Empty,
                Amount = tradeLogic.Amount,
                BuySell = side,
                OrderPrice = side == BuySellType.Buy ? tradeLogic.DealerAskPrice : tradeLogic.DealerBidPrice,
            };
            // Zero means no allocation key.
            parameters.AllocationParameters.AllocationKeyId = tradeLogic.AllocationKey != null ? tradeLogic.AllocationKey.Id : 0;
            parameters.AllocationParameters.PositionBuildUp = tradeLogic.PositionBuildUp;
            // The instrument list stays empty when no instrument is selected.
            if (tradeLogic.Instrument != null)
            {
                parameters.Instruments.Add(tradeLogic.Instrument);
            }
            LaunchModule("TradeAllocation.Preview.Display", parameters, LaunchState.NoRestore);
        }

        public InstrumentData InstrumentData
        {
            get { return _contractOptionTradeLogic.Instrument; }
        }

        public DateTime InstrumentExpiryDate
        {
            // DateTime.MinValue stands for no instrument and no expiry.
            get { return InstrumentData != null ? InstrumentData.LastTradingDate : DateTime.MinValue; }
        }

        public Account Account
        {
            get { return _contractOptionTradeLogic.AccountObject; }
        }

        public double MaxAmount
        {
            get { return _contractOptionTradeLogic.MaxAmount; }
        }

        public bool IsAmountValid
        {
            // A zero amount counts as invalid, as it does for the margin panel's CanRefresh.
            get { return _contractOptionTradeLogic.Amount > 0; }
        }

        public double Amount
        {
            get { return _contractOptionTradeLogic.Amount; }
            set
            {
                // An equal value changes nothing, so no event is raised.
                if (_contractOptionTradeLogic.Amount == value) return;
                try
                {
                    _contractOptionTradeLogic.Amount = value;
                    RaiseUserChangedTradeDetails();
                }
                catch (ArgumentException e)
                {
                    // A rejected amount leaves the trade logic's amount unchanged; listeners use
                    // this event to show the message and put their control back. Exception types
                    // other than ArgumentException still propagate.
                    InvalidAmountSelected.SafeInvoke(this, new MessageEventArgs(e.Message, MessageType.Error));
                }
            }
        }

        public NetPosition NetPosition
        {
            get { return _contractOptionTradeLogic.NetPosition; }
        }

        /// <summary>The allocation key panel is shown for pre-allocation accounts only.</summary>
        public bool IsAllocationVisible
        {
            get { return Account != null && Account.IsPreAllocationAccount; }
        }

        public AllocationKeyInfo AllocationKey
        {
            get { return _contractOptionTradeLogic.AllocationKey; }
            set
            {
                if (_contractOptionTradeLogic.AllocationKey == value) return;
                try
                {
                    // The trade logic is set first, so a rejected key is never saved to the module
                    // properties.
                    _contractOptionTradeLogic.AllocationKey = value;
                    // The saved id is zero when the key is cleared.
                    _moduleProperties.AllocationKeyId = value != null ? value.Id : 0;
                    RaiseUserChangedTradeDetails();
                }
                catch (ArgumentException e)
                {
                    InvalidAllocationKeySelected.SafeInvoke(this, new MessageEventArgs(e.Message, MessageType.Error));
                }
            }
        }

        /// <summary>Auto selects the allocation key after each trade instead of resetting it.</summary>
        public bool AllocationAuto
        {
            get { return _contractOptionTradeLogic.AutoAllocationKeySelectionEnabled; }
            set
            {
                _contractOptionTradeLogic.AutoAllocationKeySelectionEnabled = value;
                // The two trade logic flags always end up opposite, so the key is either auto
                // selected or reset after each trade.
                _contractOptionTradeLogic.ResetAllocationKeyAfterTrade = !value;
            }
        }

        public bool AllocationPositionBuildUp
        {
            get { return _contractOptionTradeLogic.PositionBuildUp; }
            set { _contractOptionTradeLogic.PositionBuildUp = value; }
        }

        public bool IsTradeLogicPropertyChangeAllowed
        {
            get { return TradeLogicHelper.IsTradeLogicPropertyChangeAllowed(_contractOptionTradeLogic); }
        }

        public IValidator Validator
        {
            // The trade logic is its own validator, so validation sees the same state the trade
            // uses.
            get { return _contractOptionTradeLogic; }
        }

        public bool IsSupportedOrderType(OrderType orderType)
        {
            return _contractOptionTradeLogic.IsSupportedOrderType(orderType);
        }

        public bool CanDirectTrade(BuySellType buySell)
        {
            return _contractOptionTradeLogic.CanDirectTrade(buySell);
        }

        public bool CanAdvancedOrderTrade(AdvancedTradeType tradeType)
        {
            return _contractOptionTradeLogic.CanAdvancedOrderTrade(tradeType);
        }

        protected virtual void ContractOptionTradeLogicTradeStateUpdated(object sender, EventArgs e)
        {
            TradeStateUpdated.SafeInvoke(this, e);
        }

        /// <summary>
        /// Passes on the trade logic changes the areas show; an account change can also show or hide
        /// the allocation key.
        /// </summary>
        protected virtual void ContractOptionTradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Amount":
                // A MaxAmount change is passed on as "Amount", so listeners reread both the amount
                // and its maximum together.
                case "MaxAmount":
                    OnPropertyChanged("Amount");
                    break;
                case "Account":
                    OnPropertyChanged("Account");
                    // IsAllocationVisible depends on the account, so it is announced with it.
                    OnPropertyChanged("IsAllocationVisible");
                    break;
                case "Instrument":
                case "AllocationKey":
                case "NetPosition":
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }
    }
}
