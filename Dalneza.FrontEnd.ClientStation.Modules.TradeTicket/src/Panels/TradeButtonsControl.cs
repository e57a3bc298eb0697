/*
 * Shows a trade ticket's bid and ask price controls, a spread label and a trading-keyboard status
 * label, all driven by a direct-trade view model. After construction, Initialize must be called
 * with the view model and shell: it hooks view-model notifications and the price controls' click
 * events. Each property-change notification then leads to a refresh of layout, button texts,
 * tooltips or keyboard state. The bid button places a sell and the ask button a buy, each first
 * raising TradeActionClicked. The background paint frames both controls in a colour that reflects
 * the keyboard state, and Dispose unhooks the handlers and disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.Helpers;
using PriceFormatFlags = Dalneza.FrontEnd.ClientStation.PriceFormatFlags;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public class TradeButtonsControl : UserControl
    {
        /// <summary>
        /// Null until Initialize runs and again after Dispose, which is why most refresh methods
        /// check it before reading anything.
        /// </summary>
        private IDirectTradeViewModel _viewModel;
        /// <summary>
        /// Used only when a price control is clicked, to pass to UIHelper.EnsureTradingEnabled.
        /// </summary>
        private IShell _shell;

        /// <summary>
        /// Holds the ToolTip given through ToolTipProvider; the same instance is handed to both
        /// price controls.
        /// </summary>
        private ToolTip _tooltip;

        private System.ComponentModel.IContainer components;
        private Dalneza.FrontEnd.ClientStation.Controls.SpreadLabel spreadLabel;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceControl priceBid;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceControl priceAsk;
        private System.Windows.Forms.LinkLabel lblTradingKeyboard;

        public TradeButtonsControl()
        {
            this.DoubleBuffered = true;
            InitializeComponent();
            // Theme adjustment is applied once here; later styling from ConfigurePriceControls
            // goes through SetupPriceControlStyle instead.
            TradeTicketUIHelper.AdjustUiForThemeStyle(priceBid);
            TradeTicketUIHelper.AdjustUiForThemeStyle(priceAsk);
            // Styles both controls for the no-instrument case so they have a defined look before
            // Initialize supplies a view model and real instrument.
            this.SetupPriceControlStyle(InstrumentData.NoInstrument);
        }

        #region Events

        /// <summary>
        /// Occurs when the user clicks the 'MarketBid' and 'MarketAsk' button.
        /// </summary>
        public event EventHandler TradeActionClicked;

        /// <summary>
        /// Raised by every bid, ask, link and cancel click handler before the view model acts, so
        /// listeners hear of the action before the trade, link or cancel is processed.
        /// </summary>
        private void OnTradeActionClicked()
        {
            TradeActionClicked.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Expected once per control: each handler added here is removed exactly once in Dispose.
        /// The closing refresh of tooltips and layout makes the control match the view model's
        /// current state without waiting for a change notification.
        /// </summary>
        public void Initialize(IDirectTradeViewModel viewModel, IShell shell)
        {
            _viewModel = viewModel;
            _shell = shell;
            _viewModel.TradeStateUpdated += this.ViewModelTradeStateUpdated;
            _viewModel.PropertyChanged += this.ViewModelPropertyChanged;
            priceBid.LinkLabelClicked += PriceLinkLabelClicked;
            priceBid.PriceButtonClicked += PriceBidButtonClicked;
            priceBid.PriceControlClicked += PriceControlClicked;
            priceBid.CancelButtonClicked += PriceCancelButtonClicked;
            priceAsk.LinkLabelClicked += PriceLinkLabelClicked;
            priceAsk.PriceButtonClicked += PriceAskButtonClicked;
            priceAsk.PriceControlClicked += PriceControlClicked;
            priceAsk.CancelButtonClicked += PriceCancelButtonClicked;
            UpdatePriceButtonTooltips();
            ConfigurePriceControls();
        }

        /// <summary>
        /// Setting this assigns the same ToolTip to both price controls; the getter returns only
        /// the stored value and does not read it back from them.
        /// </summary>
        public ToolTip ToolTipProvider
        {
            set
            {
                _tooltip = value;
                priceAsk.ToolTipProvider = priceBid.ToolTipProvider = value;
            }

            get { return _tooltip; }
        }

        /// <summary>
        /// Property names are matched as literal strings, so a renamed view-model property is
        /// silently ignored here. Any name not listed causes no refresh.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Instrument")
            {
                this.UpdatePriceButtonTooltips();
                this.ConfigurePriceControls();
            }
            else if (e.PropertyName == "ShowSpreadLabel")
            {
                this.ConfigurePriceControls();
            }
            else if (e.PropertyName == "IsTradingEnabled")
            {
                PopulatePriceControls();
            }
            else if (e.PropertyName == "PriceBidEnabled")
            {
                // Only the trade button's visibility follows this flag; whether the whole bid
                // control is shown depends on ShowBidPrice, applied in ConfigurePriceControls.
                priceBid.PriceButtonVisible = _viewModel.PriceBidEnabled;
            }
            else if (e.PropertyName == "PriceAskEnabled")
            {
                priceAsk.PriceButtonVisible = _viewModel.PriceAskEnabled;
            }
            else if (e.PropertyName == "TradingKeyboardState")
            {
                UpdateTradingKeyboardState();
            }
            else if (e.PropertyName == "PriceData")
            {
                // Texts and tooltips are refreshed separately because UpdatePriceButtonText asks
                // the helper not to update tooltips.
                UpdatePriceButtonText();
                UpdatePriceButtonTooltips();
            }
        }

        private void ViewModelTradeStateUpdated(object sender, EventArgs e)
        {
            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();
        }

        /// <summary>
        /// Centres a control only when exactly one side is shown. For example, with a width of 300
        /// and a bid control 120 wide shown alone, center is 150 and priceBid.Left becomes 90. If
        /// both or neither are shown, the positions are left unchanged.
        /// </summary>
        private void CentreButtons()
        {
            int center = this.Width / 2;
            
            if (_viewModel.ShowBidPrice && !_viewModel.ShowAskPrice)
            {
                priceBid.Left = center - priceBid.Width / 2;
            }
            else if (_viewModel.ShowAskPrice && !_viewModel.ShowBidPrice)
            {
                priceAsk.Left = center - priceAsk.Width / 2;
            }
        }

        /// <summary>
        /// Sets the keyboard label's icon, text and visibility for the current state, then
        /// invalidates so OnPaintBackground redraws the frame in the matching colour.
        /// </summary>
        private void UpdateTradingKeyboardState()
        {
            if (_viewModel != null)
            {
                switch (_viewModel.TradingKeyboardState)
                {
                    case TradingKeyboardState.Disabled:
                        lblTradingKeyboard.Image = null;
                        lblTradingKeyboard.Text = string.Empty;
                        lblTradingKeyboard.Visible = false;
                        break;
                    case TradingKeyboardState.EnabledActive:
                        lblTradingKeyboard.Image = ClientStation.Resources.GetIconAtIndex(ClientStation.Resources.GetIconIndex(StatusIcon.Keyboard)).ToBitmap();
                        lblTradingKeyboard.Text = Strings.TradingKeyboardActive;
                        // An empty link area keeps the label text from acting as a link in both
                        // enabled states.
                        lblTradingKeyboard.LinkArea = new LinkArea(0, 0);
                        lblTradingKeyboard.Visible = true;
                        break;
                    case TradingKeyboardState.EnabledInactive:
                        // The inactive state reuses the same keyboard icon, dimmed, with a
                        // different message.
                        lblTradingKeyboard.Image = ColorHelper.GetDimmedImage(ClientStation.Resources.GetIconAtIndex(ClientStation.Resources.GetIconIndex(StatusIcon.Keyboard)).ToBitmap());
                        lblTradingKeyboard.Text = Strings.TradingKeyboardActiveNotFocused;
                        lblTradingKeyboard.LinkArea = new LinkArea(0, 0);
                        lblTradingKeyboard.Visible = true;
                        break;
                }

                this.Invalidate();
            }
        }

        /// <summary>Updates the price button tooltips.</summary>
        private void UpdatePriceButtonTooltips()
        {
            // On any early return, whatever tooltip text was set before stays on the buttons.
            if (_viewModel == null)
            {
                return;
            }
            InstrumentData instrument = _viewModel.Instrument;
            if (instrument == null)
            {
                return;
            }
            if (!instrument.IsValid)
            {
                return;
            }

            // Advanced-order parameters are passed only when direct trading is not possible for
            // that side; otherwise null. The max-slippage price is passed only when the estimated
            // CFD price is in use; otherwise NaN.
            string buytooltip = UIHelper.QuickTradeButtonToolTip(
                BuySellType.Buy,
                _viewModel.CanQuickTrade(BuySellType.Buy),
                instrument,
                _viewModel.CanDirectTrade(BuySellType.Buy) ? null : _viewModel.GetAdvancedOrderTradeOrderParameters(_viewModel.CurrentQuickTrade(BuySellType.Buy)),
                false,  // purchaseOutsideSlippage
                false,  // skaffOutsideSlippage
                _viewModel.UseEstimatedCfdPrice ? _viewModel.MaxSlippageAdvancedTradeBuyPrice : Double.NaN,
                (_viewModel.PriceAttributes & PriceAttributes.Mots) != 0);

            string selltooltip = UIHelper.QuickTradeButtonToolTip(
                BuySellType.Sell,
                _viewModel.CanQuickTrade(BuySellType.Sell),
                instrument,
                _viewModel.CanDirectTrade(BuySellType.Sell) ? null : _viewModel.GetAdvancedOrderTradeOrderParameters(_viewModel.CurrentQuickTrade(BuySellType.Sell)),
                false,  // purchaseOutsideSlippage
                false,  // skaffOutsideSlippage
                _viewModel.UseEstimatedCfdPrice ? _viewModel.MaxSlippageAdvancedTradeSellPrice : Double.NaN,
                (_viewModel.PriceAttributes & PriceAttributes.Mots) != 0);

            // Any non-empty source-attribution text is appended to both the buy and the sell
            // tooltip.
            var aggregatesTooltip = UIHelper.GetSourceAttributionDescriptionTooltip(_viewModel.DisplayExchangeId, true);

            if (!String.IsNullOrEmpty(aggregatesTooltip))
            {
                selltooltip += aggregatesTooltip;
            }

            if (!String.IsNullOrEmpty(aggregatesTooltip))
            {
                buytooltip += aggregatesTooltip;
            }

            // Buy text goes to the ask control and sell text to the bid control, matching the
            // sides the click handlers trade.
            priceAsk.PriceButtonTooltip = buytooltip;
            priceBid.PriceButtonTooltip = selltooltip;
        }

        /// <summary>
        /// Full price refresh: fills both price controls from the view model, then updates the
        /// spread label from those filled controls, and finally refreshes button texts and
        /// tooltips.
        /// </summary>
        public void PopulatePriceControls()
        {
            if (_viewModel == null)
            {
                return;
            }
            TradeTicketUIHelper.UpdatePriceControlData(this.priceBid, this.priceAsk, _viewModel);
            spreadLabel.UpdateUI(priceBid, priceAsk);
            spreadLabel.UpdateData(priceBid, priceAsk, _viewModel.Instrument);
            this.UpdatePriceButtonText();
            this.UpdatePriceButtonTooltips();
        }

        /// <summary>
        /// The bid control is set up for the sell side with the sell max-slippage price, and the
        /// ask control for the buy side with the buy price. With no view model, both controls have
        /// their texts reset.
        /// </summary>
        private void UpdatePriceButtonText()
        {
            if (_viewModel != null)
            {
                UIHelper.UpdatePriceControlTexts(
                    priceBid,
                    true,
                    BuySellType.Sell,
                    _viewModel.CanQuickTrade(BuySellType.Sell),
                    _viewModel.SupportsDirectTrade(BuySellType.Sell),
                    _viewModel.UseMaxSlippage,
                    _viewModel.MaxSlippageAdvancedTradeSellPrice,
                    _viewModel.Instrument,
                    _viewModel.GetHasAdvancedOrderPrices(_viewModel.CurrentQuickTrade(BuySellType.Sell)),
                    _viewModel.CanEnableQuickTrade || _viewModel.CanCancelEnableQuickTrade,
                    _viewModel.EnableMaxSlippage,
                    (_viewModel.PriceAttributes & PriceAttributes.Mots) != 0,
                    false);  // updatePriceButtonTooltips

                UIHelper.UpdatePriceControlTexts(
                    priceAsk,
                    true,
                    BuySellType.Buy,
                    _viewModel.CanQuickTrade(BuySellType.Buy),
                    _viewModel.SupportsDirectTrade(BuySellType.Buy),
                    _viewModel.UseMaxSlippage,
                    _viewModel.MaxSlippageAdvancedTradeBuyPrice,
                    _viewModel.Instrument,
                    _viewModel.GetHasAdvancedOrderPrices(_viewModel.CurrentQuickTrade(BuySellType.Buy)),
                    _viewModel.CanEnableQuickTrade || _viewModel.CanCancelEnableQuickTrade,
                    _viewModel.EnableMaxSlippage,
                    (_viewModel.PriceAttributes & PriceAttributes.Mots) != 0,
                    false); // updatePriceButtonTooltips
            }
            else
            {
                UIHelper.ResetPriceControlTexts(priceBid);
                UIHelper.ResetPriceControlTexts(priceAsk);
            }
        }

        /// <summary>
        /// Both controls receive the same four quote and quick-trade flags; nothing here differs by
        /// side.
        /// </summary>
        public void PopulatePriceControlQuotes()
        {
            if (_viewModel == null)
            {
                return;
            }
            UIHelper.UpdatePriceControlsQuoteEnable(this.priceBid, _viewModel.CanRequestQuote, _viewModel.CanCancelQuote, _viewModel.CanEnableQuickTrade, _viewModel.CanCancelEnableQuickTrade);
            UIHelper.UpdatePriceControlsQuoteEnable(this.priceAsk, _viewModel.CanRequestQuote, _viewModel.CanCancelQuote, _viewModel.CanEnableQuickTrade, _viewModel.CanCancelEnableQuickTrade);
        }

        /// <summary>
        /// Applies layout and formatting from the view model: spread label, price format, button
        /// and control visibility, centring and style.
        /// </summary>
        public void ConfigurePriceControls()
        {
            if (_viewModel == null)
            {
                return;
            }

            spreadLabel.UpdateUI(priceBid, priceAsk);
            spreadLabel.Visible = _viewModel.ShowSpreadLabel;
            priceBid.PriceFormat = _viewModel.PriceFormatFlags;
            priceAsk.PriceFormat = _viewModel.PriceFormatFlags;
            priceBid.PriceButtonVisible = _viewModel.PriceBidEnabled;
            priceAsk.PriceButtonVisible = _viewModel.PriceAskEnabled;
            priceBid.Visible = _viewModel.ShowBidPrice;
            priceAsk.Visible = _viewModel.ShowAskPrice;
            // Must follow the visibility assignments, because CentreButtons decides from
            // ShowBidPrice and ShowAskPrice which control to move.
            this.CentreButtons();
            if (ClientStation.Resources.ThemeStyle == ThemeStyle.Light)
            {
                // In the light theme the spread label sits 3 pixels below the bid control's top.
                // The offset is taken from priceBid each time, so repeated calls do not shift it
                // further.
                spreadLabel.Location = new System.Drawing.Point(spreadLabel.Location.X, priceBid.Location.Y + 3);
            }
            // Restyles both controls for the current instrument; the constructor's no-instrument
            // styling stays in place until this runs.
            this.SetupPriceControlStyle(_viewModel.Instrument);
        }

        private void SetupPriceControlStyle(InstrumentData instrument)
        {
            // The bid control is styled as the bid market side and the ask control as the ask
            // side.
            TradeTicketUIHelper.SetupPriceControlStyle(this.priceBid, instrument, MarketSide.Bid);
            TradeTicketUIHelper.SetupPriceControlStyle(this.priceAsk, instrument, MarketSide.Ask);
        }

        /// <summary>
        /// These handlers use _viewModel without a null check. They are attached only in Initialize
        /// and detached in Dispose, before the view model is cleared.
        /// </summary>
        private void PriceBidButtonClicked(object sender, EventArgs e)
        {
            this.OnTradeActionClicked();
            // Clicking the bid price sells.
            _viewModel.ProcessTrade(BuySellType.Sell);
        }

        private void PriceAskButtonClicked(object sender, EventArgs e)
        {
            this.OnTradeActionClicked();
            // Clicking the ask price buys.
            _viewModel.ProcessTrade(BuySellType.Buy);
        }

        private void PriceLinkLabelClicked(object sender, EventArgs e)
        {
            this.OnTradeActionClicked();
            _viewModel.ProcessLink();
        }

        /// <summary>
        /// Unlike the other click handlers, this one does not raise TradeActionClicked, and it does
        /// nothing unless a valid instrument is loaded.
        /// </summary>
        private void PriceControlClicked(object sender, EventArgs e)
        {
            if (_viewModel.Instrument != null && _viewModel.Instrument.IsValid)
            {
                UIHelper.EnsureTradingEnabled(_shell);
            }
        }

        private void PriceCancelButtonClicked(object sender, EventArgs e)
        {
            this.OnTradeActionClicked();
            _viewModel.ProcessCancel();
        }

        /// <summary>
        /// Draws a 2-pixel frame around both price controls and the keyboard label. In the disabled
        /// state, or any state not listed, the colour stays transparent, so no frame is visible.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            if (_viewModel != null)
            {
                Color keyboardColor = Color.Transparent;
                switch (_viewModel.TradingKeyboardState)
                {
                    case TradingKeyboardState.EnabledInactive:
                        keyboardColor = SystemColors.GrayText;
                        break;
                    case TradingKeyboardState.EnabledActive:
                        keyboardColor = ClientStation.Resources.GetColor(ColorType.KeyboardState);
                        break;
                }

                using (Brush tradingKeyboardBrush = new SolidBrush(keyboardColor))
                using (Pen tradingKeyboardPen = new Pen(tradingKeyboardBrush, 2))
                {
                    // The frame extends 2 pixels beyond the controls. For example, with
                    // priceBid.Left 10 and priceAsk.Right 290, x is 8 and width is 284, so the
                    // right edge falls at 292. The height runs from 2 above the bid's top to 2
                    // below the keyboard label's bottom.
                    int x = this.priceBid.Left - 2;
                    int y = this.priceBid.Top - 2;
                    int width = this.priceAsk.Right - this.priceBid.Left + 2 + 2;
                    int height = this.lblTradingKeyboard.Bottom - this.priceBid.Top + 2 + 2;

                    e.Graphics.DrawRectangle(tradingKeyboardPen, new Rectangle(x, y, width, height));
                }
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeButtonsControl));
            this.spreadLabel = new Dalneza.FrontEnd.ClientStation.Controls.SpreadLabel();
            this.priceBid = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.priceAsk = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.lblTradingKeyboard = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // spreadLabel
            // 
            this.spreadLabel.BackColor = System.Drawing.Color.PaleGreen;
            this.spreadLabel.BorderColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.spreadLabel, "spreadLabel");
            this.spreadLabel.Name = "spreadLabel";
            this.spreadLabel.TabStop = false;
            // 
            // priceBid
            // 
            this.priceBid.AlignPriceToButtonBounds = true;
            this.priceBid.BackColor = System.Drawing.SystemColors.Window;
            this.priceBid.DisplayDecimals = 5;
            this.priceBid.DisplayMode = Dalneza.FrontEnd.ClientStation.Controls.PriceDisplayMode.Bars;
            resources.ApplyResources(this.priceBid, "priceBid");
            this.priceBid.ImageIndexDown = ((short)(0));
            this.priceBid.ImageIndexUp = ((short)(0));
            this.priceBid.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceBid.Name = "priceBid";
            this.priceBid.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceBid.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBid.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBid.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceBid.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBid.ReserveLinkLabelSpace = false;
            this.priceBid.ShowPriceMovementInButton = true;
            // 
            // priceAsk
            // 
            this.priceAsk.AlignPriceToButtonBounds = true;
            this.priceAsk.BackColor = System.Drawing.SystemColors.Window;
            this.priceAsk.DisplayDecimals = 5;
            this.priceAsk.DisplayMode = Dalneza.FrontEnd.ClientStation.Controls.PriceDisplayMode.Bars;
            resources.ApplyResources(this.priceAsk, "priceAsk");
            this.priceAsk.ImageIndexDown = ((short)(0));
            this.priceAsk.ImageIndexUp = ((short)(0));
            this.priceAsk.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceAsk.Name = "priceAsk";
            this.priceAsk.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceAsk.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceAsk.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceAsk.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceAsk.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceAsk.ReserveLinkLabelSpace = false;
            this.priceAsk.ShowPriceMovementInButton = true;
            // 
            // lblTradingKeyboard
            // 
            this.lblTradingKeyboard.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
            this.lblTradingKeyboard.BackColor = System.Drawing.SystemColors.Info;
            this.lblTradingKeyboard.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblTradingKeyboard.DisabledLinkColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.lblTradingKeyboard, "lblTradingKeyboard");
            this.lblTradingKeyboard.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lblTradingKeyboard.LinkColor = System.Drawing.SystemColors.ControlText;
            this.lblTradingKeyboard.Name = "lblTradingKeyboard";
            this.lblTradingKeyboard.VisitedLinkColor = System.Drawing.SystemColors.ControlText;
            // 
            // TradeButtonsControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblTradingKeyboard);
            this.Controls.Add(this.spreadLabel);
            this.Controls.Add(this.priceBid);
            this.Controls.Add(this.priceAsk);
            this.Name = "TradeButtonsControl";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Disposes the view model passed to Initialize as well as unhooking it, so the caller must
        /// not reuse that view model after this control is disposed. Clearing _viewModel makes
        /// later refresh calls return early or reset the texts.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_viewModel != null)
                {
                    _viewModel.TradeStateUpdated -= this.ViewModelTradeStateUpdated;
                    _viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }
                // Price-control handlers are detached whether or not a view model was set;
                // removing a handler that was never added has no effect on a C# event.
                priceBid.LinkLabelClicked -= PriceLinkLabelClicked;
                priceBid.PriceButtonClicked -= PriceBidButtonClicked;
                priceBid.PriceControlClicked -= PriceControlClicked;
                priceBid.CancelButtonClicked -= PriceCancelButtonClicked;
                priceAsk.LinkLabelClicked -= PriceLinkLabelClicked;
                priceAsk.PriceButtonClicked -= PriceAskButtonClicked;
                priceAsk.PriceControlClicked -= PriceControlClicked;
                priceAsk.CancelButtonClicked -= PriceCancelButtonClicked;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
