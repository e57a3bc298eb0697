/*
 * Turns ContractOptionsTradeLogic state into display strings and alignments for the order summary
 * control, and keeps them current through the trade logic events it subscribes to in the
 * constructor. Trade data updates and changes to amount, order price or order type rerun
 * UpdateSummaries. That method picks a price validity from the trade mode and the offer side,
 * formats cost and nominal value through Formatting.FormatCurrency, and composes Summary from the
 * two results. A net position change reruns only UpdateNetPosition. User actions arrive as
 * SetAmountToNetPosition, which writes to the trade logic, and CostLinkClicked, which asks the
 * host through LaunchModuleRequired to open the trading conditions module.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using HorizontalAlignment = Dalneza.FrontEnd.ClientStation.Types.HorizontalAlignment;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Formats the order's nominal value, cost and net position for OrderSummary. Each setter
    /// raises PropertyChanged only when the value actually changes.
    /// </summary>
    public class OrderSummaryViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Used here only to check whether the trading conditions module exists.
        /// </summary>
        private readonly IShell _shell;
        /// <summary>
        /// Source of every value this class shows. Its events drive all recomputation here.
        /// </summary>
        private readonly ContractOptionsTradeLogic _tradeLogic;

        public OrderSummaryViewModel(IShell shell, ContractOptionsTradeLogic tradeLogic)
        {
            _shell = shell;
            _tradeLogic = tradeLogic;
            // The constructor does not call UpdateSummaries. The texts therefore stay null, and
            // the alignments keep their default, until the trade logic raises its first event.
            _tradeLogic.TradeDataUpdated += TradeLogicTradeDataUpdated;
            _tradeLogic.PropertyChanged += TradeLogicPropertyChanged;
        }

        private void TradeLogicTradeDataUpdated(object sender, EventArgs e)
        {
            UpdateSummaries();
        }

        private void TradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Amount, order price and order type recompute cost and nominal value. A NetPosition
            // change refreshes only the net position text.
            switch (e.PropertyName)
            {
                case "Amount":
                case "OrderPrice":
                case "OrderType":
                    UpdateSummaries();
                    break;
                case "NetPosition":
                    UpdateNetPosition();
                    break;
            }
        }

        private bool _orderSummaryCollapsed;

        /// <summary>
        /// Public setter, because OrderSummary writes the panel's state back into it. The text
        /// properties below can only be set by this class.
        /// </summary>
        public bool OrderSummaryCollapsed
        {
            get { return _orderSummaryCollapsed; }
            set
            {
                if (_orderSummaryCollapsed == value)
                {
                    return;
                }
                _orderSummaryCollapsed = value;
                OnPropertyChanged("OrderSummaryCollapsed");
            }
        }

        private string _nominalValue;

        public string NominalValue
        {
            get { return _nominalValue; }
            // Private setter: only UpdateSummaries and ResetSummaries change it. The == check
            // compares string values, so formatting the same text again raises no notification.
            private set
            {
                if (_nominalValue == value)
                {
                    return;
                }
                _nominalValue = value;
                OnPropertyChanged("NominalValue");
            }
        }

        /// <summary>
        /// Stored as the Windows Forms enum because OrderSummary binds it to TextBox.TextAlign.
        /// UpdateSummaries fills it by a cast from the project's own HorizontalAlignment.
        /// </summary>
        private System.Windows.Forms.HorizontalAlignment _nominalValueAlign;

        public System.Windows.Forms.HorizontalAlignment NominalValueAlign
        {
            get { return _nominalValueAlign; }
            private set
            {
                if (_nominalValueAlign == value)
                {
                    return;
                }
                _nominalValueAlign = value;
                OnPropertyChanged("NominalValueAlign");
            }
        }

        private string _cost;

        public string Cost
        {
            get { return _cost; }
            private set
            {
                if (_cost == value)
                {
                    return;
                }
                _cost = value;
                OnPropertyChanged("Cost");
            }
        }

        private System.Windows.Forms.HorizontalAlignment _costAlign;
        public System.Windows.Forms.HorizontalAlignment CostAlign
        {
            get { return _costAlign; }
            private set
            {
                if (_costAlign == value)
                {
                    return;
                }
                _costAlign = value;
                OnPropertyChanged("CostAlign");
            }
        }

        private string _netPosition;

        public string NetPosition
        {
            get { return _netPosition; }
            private set
            {
                if (_netPosition == value)
                {
                    return;
                }
                _netPosition = value;
                OnPropertyChanged("NetPosition");
            }
        }

        private string _summary;

        public string Summary
        {
            get { return _summary; }
            private set
            {
                if (_summary == value)
                {
                    return;
                }
                _summary = value;
                OnPropertyChanged("Summary");
            }
        }

        private bool _costLabelEnabled;

        /// <summary>
        /// Set within this class only by UpdateSummaries. OrderSummary copies it into the cost
        /// link's Enabled.
        /// </summary>
        public bool CostLabelEnabled
        {
            get { return _costLabelEnabled; }
            set
            {
                if (_costLabelEnabled == value)
                {
                    return;
                }
                _costLabelEnabled = value;
                OnPropertyChanged("CostLabelEnabled");
            }
        }

        /// <summary>
        /// Writes to the trade logic, not to this view model. If the trade logic then raises
        /// PropertyChanged for Amount, UpdateSummaries runs again through
        /// TradeLogicPropertyChanged.
        /// </summary>
        public void SetAmountToNetPosition()
        {
            // The amount is always non-negative: a net position of -5 gives 5, and a missing net
            // position gives 0.
            _tradeLogic.Amount = Math.Abs(_tradeLogic.NetPosition?.Overall ?? 0);
        }

        public void UpdateSummaries()
        {
            var tradeLogic = _tradeLogic;
            // Invalid trade data skips all formatting and takes the clearing branch below.
            if (tradeLogic.IsTradeDataValid)
            {
                HorizontalAlignment costAlign;
                HorizontalAlignment nominalValueAlign;
                // In quote-response mode, the order price validity applies only to limit orders;
                // other order types format with PriceValidity.None.
                if (tradeLogic.TradeMode == TradeMode.QuoteResponse)
                {
                    // Example: a Limit order in QuoteResponse mode formats with the validity
                    // converted from OrderPriceType. Any other order type in that mode gets
                    // PriceValidity.None.
                    PriceValidity quoteResponsePriceValidity = tradeLogic.OrderType == Dalneza.Mits2.Communication.OrderType.Limit ?
                        PriceAid.PriceTypeToPriceValidity(tradeLogic.OrderPriceType) : PriceValidity.None;

                    // Every branch formats CostIfFilled for the cost. Only the nominal value
                    // source and the price validity differ between the three branches.
                    Cost = Formatting.FormatCurrency(_tradeLogic.CostIfFilled, tradeLogic.Instrument.Currency, false, null, quoteResponsePriceValidity, out costAlign);
                    NominalValue = Formatting.FormatCurrency(tradeLogic.OrderNominalValue, tradeLogic.Instrument.Currency, false, null, quoteResponsePriceValidity, out nominalValueAlign);
                }
                else if (tradeLogic.HasValidPrice(MarketSide.Offer))
                {
                    // Outside quote-response mode, a valid offer price selects the dealer ask
                    // price type and NominalValueBuy.
                    PriceValidity buyPriceValidity = PriceAid.PriceTypeToPriceValidity(tradeLogic.DealerAskPriceType);

                    Cost = Formatting.FormatCurrency(_tradeLogic.CostIfFilled, tradeLogic.Instrument.Currency, false, null, buyPriceValidity, out costAlign);
                    NominalValue = Formatting.FormatCurrency(tradeLogic.NominalValueBuy, tradeLogic.Instrument.Currency, false, null, buyPriceValidity, out nominalValueAlign);
                }
                else
                {
                    // Reached whenever the offer side has no valid price. The bid price type and
                    // NominalValueSell are then used without a further check on the bid side.
                    PriceValidity sellPriceValidity = PriceAid.PriceTypeToPriceValidity(tradeLogic.DealerBidPriceType);

                    Cost = Formatting.FormatCurrency(_tradeLogic.CostIfFilled, tradeLogic.Instrument.Currency, false, null, sellPriceValidity, out costAlign);
                    NominalValue = Formatting.FormatCurrency(tradeLogic.NominalValueSell, tradeLogic.Instrument.Currency, false, null, sellPriceValidity, out nominalValueAlign);
                }

                // The cost link is enabled only when a valid instrument, a non-empty account and
                // the TradingConditions module are all present. This is the same module that
                // CostLinkClicked opens.
                CostLabelEnabled = _tradeLogic != null &&
                                   _tradeLogic.Instrument != null &&
                                   _tradeLogic.Instrument.IsValid &&
                                   !string.IsNullOrEmpty(_tradeLogic.Account) &&
                                   _shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null, true) != null;

                // The alignments come out of the same FormatCurrency calls as the texts above.
                CostAlign = (System.Windows.Forms.HorizontalAlignment)costAlign;
                NominalValueAlign = (System.Windows.Forms.HorizontalAlignment)nominalValueAlign;
                // Uses the NominalValue and Cost just set. The format takes nominal value first
                // and cost second.
                Summary = string.Format(CultureInfo.CurrentCulture, Strings.SummaryTotalCostMarginRequirements2, NominalValue, Cost);
            }
            else
            {
                // Clears the texts only. The alignments and CostLabelEnabled keep their last
                // values.
                ResetSummaries();
            }
        }

        /// <summary>
        /// Empties the three texts. Each setter raises a notification only if its previous text
        /// differed.
        /// </summary>
        private void ResetSummaries()
        {
            Summary = string.Empty;
            Cost = string.Empty;
            NominalValue = string.Empty;
        }

        /// <summary>
        /// Called only when the trade logic reports a NetPosition change, not on trade data
        /// updates. The text uses the current instrument together with the net position.
        /// </summary>
        private void UpdateNetPosition()
        {
            var tradeLogic = _tradeLogic;
            if (tradeLogic.NetPosition != null)
            {
                // A null NetPosition clears the text instead of formatting it.
                NetPosition = UIHelper.GetNetPositionText(
                    tradeLogic.NetPosition, tradeLogic.Instrument, false, true, false);
            }
            else
            {
                ResetNetPosition();
            }
        }

        private void ResetNetPosition()
        {
            NetPosition = string.Empty;
        }

        public void CostLinkClicked()
        {
            // Built fresh on each click, so the module always receives the account and instrument
            // current at that moment.
            ModuleParameters moduleParameters = new ModuleParameters();
            // A null account is passed as an empty string, and the instrument is added only when
            // present.
            moduleParameters.Account = _tradeLogic.Account ?? string.Empty;
            if (_tradeLogic.Instrument != null)
            {
                moduleParameters.Instruments.Add(_tradeLogic.Instrument);
            }

            // Opened modally. The view model does not launch it itself but raises
            // LaunchModuleRequired for its host to handle.
            LaunchModule("MyAccount.Reports.TradingConditions", moduleParameters, LaunchState.Modal);
        }

        /// <summary>
        /// A host must subscribe to this event for CostLinkClicked to have any effect, because the
        /// module is opened by whoever handles it.
        /// </summary>
        public event EventHandler<LaunchModuleRequiredEventArgs> LaunchModuleRequired;

        private void LaunchModule(string moduleName, ModuleParameters moduleParameters, LaunchState launchState)
        {
            // Passes the module name, the parameters and the launch state to subscribers
            // unchanged.
            LaunchModuleRequired.SafeInvoke(this, new LaunchModuleRequiredEventArgs(moduleName, moduleParameters, launchState));
        }
    }
}
