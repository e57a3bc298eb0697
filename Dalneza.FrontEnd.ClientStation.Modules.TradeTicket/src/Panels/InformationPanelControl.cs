/*
 * Shows a collapsible list of instrument detail rows whose labels, visibility and values come from
 * an information view model. Initialize creates the view model through the factory, subscribes to
 * it and to the child controls, builds the rows and then applies the view model's visibility and
 * collapsed state. After that, PropertyChanged notifications either rebuild the whole row set or
 * refresh single rows, which are addressed by string keys such as "NetPosition". Double-clicking
 * or link-clicking certain rows raises RequestSetAmount or RequestShowTradingConditions. When
 * collapsed, a read-only summary box takes the place of the rows, and GetPreferredSize reports a
 * shorter height.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    /// <summary>
    /// Panel for displaying information about an instrument
    /// </summary>
    public class InformationPanelControl : UserControl, IControlVisibility
    {
        #region Fields

        /// <summary>
        /// Null until Initialize runs and again after Dispose; most private methods dereference it
        /// without a check, so they must only run after Initialize.
        /// </summary>
        private IInformationViewModel _viewModel;
        /// <summary>
        /// Set only through ToolTipProvider and read by PopulateSummary for the summary box's
        /// tooltip.
        /// </summary>
        private ToolTip _tooltip;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Collapsible container that hosts both the summary box and the detail rows; its Collapsed
        /// flag drives which of the two is shown.
        /// </summary>
        private CollapsiblePanel panelInformation;
        /// <summary>
        /// Row grid addressed by string keys; each key passed to AddItem, SetValue, SetToolTip and
        /// the click handlers must match exactly.
        /// </summary>
        private InformationDetailsControl instrumentInformation;
        /// <summary>
        /// Read-only text box that is visible only while the panel is collapsed.
        /// </summary>
        private TextBox summary;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the "NetPosition" row is double-clicked; it carries the view model's
        /// NetPositionAmount, not the displayed text.
        /// </summary>
        public event EventHandler<SetAmountEventArgs> RequestSetAmount;
        /// <summary>
        /// Raised when the "CostIfFilled" row's link is clicked; whether that row is drawn as a
        /// link depends on ShowCostLabelAsLink when the rows are built.
        /// </summary>
        public event EventHandler RequestShowTradingConditions;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="InformationPanelControl"/> class.
        /// </summary>
        public InformationPanelControl()
        {
            InitializeComponent();
            // Syncs summary visibility, header style and tab stop to the designer's initial
            // Collapsed value; it reads only child controls, so it works before any view model
            // exists.
            UpdateCollapsedState();
        }

        /// <summary>
        /// Initializes the view model
        /// </summary>
        /// <param name="model">The model</param>
        /// <param name="factory">The view model factory</param>
        public void Initialize(IInformationModel model, IViewModelFactory factory)
        {
            // Both arguments are required; a null throws before any state is changed or any
            // handler is attached.
            if (model == null)
                throw new ArgumentNullException("model");
            if (factory == null)
                throw new ArgumentNullException("factory");

            // The view model is assigned before any handler is subscribed, because every handler
            // below reads _viewModel.
            _viewModel = factory.CreateInformationViewModel(model);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            // These subscriptions are undone in Dispose; any handler added here needs a matching
            // removal there.
            panelInformation.CollapsedChanged += InformationPanelCollapsedChanged;
            instrumentInformation.SizeChanged += PanelSizeChanged;
            instrumentInformation.RowDoubleClicked += PanelRowDoubleClicked;
            instrumentInformation.RowLinkClicked += PanelRowLinkClicked;

            // Rows are built first so that UpdateVisualState applies collapsed and visible state
            // to a populated panel and reports the resulting size. Because CollapsedChanged is
            // already subscribed, setting Collapsed there can reach
            // InformationPanelCollapsedChanged.
            UpdateInformationPanel();
            UpdateVisualState();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the tooltip provider used by the panel
        /// </summary>
        public ToolTip ToolTipProvider
        {
            get
            {
                return _tooltip;
            }
            // The setter forwards the provider to the row grid right away. The summary box picks
            // it up only the next time PopulateSummary runs.
            set
            {
                _tooltip = value;
                instrumentInformation.SetToolTipProvider(_tooltip);
            }
        }

        /// <summary>
        /// Gets whether the control is visible
        /// </summary>
        public bool IsControlVisible
        {
            get
            {
                // Returns false before Initialize and after Dispose, when no view model is held.
                return _viewModel != null && _viewModel.IsVisible;
            }
        }

        #endregion 

        #region Public Methods

        /// <summary>
        /// Retrieves the size of a rectangular area into which a control can be fitted.
        /// </summary>
        /// <param name="proposedSize">The custom-sized area for a control.</param>
        /// <returns>
        /// An ordered pair of type <see cref="T:System.Drawing.Size"/> representing the width and height of a rectangle.
        /// </returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Only the width is taken from the base calculation. The height is built from the
            // header's minimum height, and proposedSize's height is ignored.
            var size = base.GetPreferredSize(proposedSize);
            var height = panelInformation.MinimumHeight;

            // When expanded, the height is header plus rows plus the rows' vertical margin, for
            // example 24 + 180 + 6 = 210.
            if (panelInformation.Collapsed == false)
            {
                height += instrumentInformation.GetHeight();
                height += instrumentInformation.Margin.Vertical;
            }
            else
            {
                // When collapsed, the height is the larger of the header height and the summary
                // box's bottom edge. For example, a header of 24 and a summary at Y 30, height 20
                // and bottom margin 3 give max(24, 53) = 53.
                height = Math.Max(height, summary.Location.Y + summary.Height + summary.Margin.Bottom);
            }

            return new Size(size.Width, height);
        }

        #endregion

        #region Panel events

        private void PanelSizeChanged(object sender, EventArgs e)
        {
            // Re-raises the row grid's resize as this control's own SizeChanged, so listeners
            // learn that the height from GetPreferredSize may have changed.
            OnSizeChanged(EventArgs.Empty);
        }

        private void PanelRowDoubleClicked(object sender, RowDoubleClickedEventArgs e)
        {
            // The row key must equal the one used in AddItem; double-clicks on other rows are
            // ignored.
            if (e.ClickedRow == "NetPosition")
            {
                RequestSetAmount.SafeInvoke(this, new SetAmountEventArgs(_viewModel.NetPositionAmount));
            }
        }

        private void PanelRowLinkClicked(object sender, RowDoubleClickedEventArgs e)
        {
            // Only the cost row reacts to link clicks. The handler reuses the double-click event
            // argument type to read the row key.
            if (e.ClickedRow == "CostIfFilled")
            {
                RequestShowTradingConditions.SafeInvoke(this, EventArgs.Empty);
            }
        }

        private void InformationPanelCollapsedChanged(object sender, EventArgs e)
        {
            // Pushes the user's collapse choice into the view model before updating the panel
            // chrome. If the view model then raises IsCollapsed, UpdateVisualState writes back the
            // same value.
            _viewModel.IsCollapsed = panelInformation.Collapsed;
            UpdateCollapsedState();
        }

        private void UpdateCollapsedState()
        {
            // Collapsed shows the summary, a header-and-footer style and takes the rows out of tab
            // order; expanded reverses all three.
            summary.Visible = panelInformation.Collapsed;
            panelInformation.HeaderStyle = panelInformation.Collapsed ? PanelHeaderStyle.HeaderFooter : PanelHeaderStyle.Header;
            instrumentInformation.TabStop = !panelInformation.Collapsed;
        }

        #endregion

        #region Private methods

        private void UpdateVisualState()
        {
            // Visibility and the collapsed flag come from the view model. SizeChanged is raised
            // afterwards because GetPreferredSize depends on the collapsed flag.
            Visible = _viewModel.IsVisible;
            panelInformation.Collapsed = _viewModel.IsCollapsed;
            OnSizeChanged(EventArgs.Empty);
        }

        private void UpdateInformationPanel()
        {
            // Layout is suspended and the grid is put into batch mode so the many AddItem and
            // SetValue calls are applied together. EndChanges sits in finally so the batch is
            // closed even if configuration throws.
            instrumentInformation.SuspendLayout();
            try
            {
                instrumentInformation.BeginChanges();

                ConfigureInformationPanel();
            }
            finally
            {
                instrumentInformation.EndChanges();
            }
            instrumentInformation.ResumeLayout();
        }

        private void ConfigureInformationPanel()
        {
            // Rebuilds from scratch: all rows are removed, then each row whose view model flag is
            // set is added in this sequence. Some labels come from view model texts and the others
            // from Strings resources.
            instrumentInformation.RemoveAllItems();

            if (_viewModel.CostsVisible)
                instrumentInformation.AddItem("CostIfFilled", _viewModel.CostsLabelText, _viewModel.ShowCostLabelAsLink);
            if (_viewModel.NominalValueVisible)
                instrumentInformation.AddItem("NominalOrderValue", _viewModel.NominalValueLabelText);
            if (_viewModel.BidAskVisible)
                instrumentInformation.AddItem("BidAsk", _viewModel.BidAskLabelText);
            if (_viewModel.ShowBoxedPrice)
                instrumentInformation.AddItem("BoxedPrice", Strings.InformationBoxedPrice);
            if (_viewModel.LastTradedVisible)
                instrumentInformation.AddItem("LastPrice", Strings.InformationLastTraded);
            if (_viewModel.DayHighBidVisible)
                instrumentInformation.AddItem("DayHighBid", Strings.InformationDayHighBid);
            if (_viewModel.DayLowAskVisible)
                instrumentInformation.AddItem("DayLowAsk", Strings.InformationDayLowAsk);
            if (_viewModel.ShowSpotBidAsk)
                instrumentInformation.AddItem("SpotBidAsk", Strings.CostsSpotBidAskLabel);
            if (_viewModel.PercentChangeVisible)
                instrumentInformation.AddItem("PercentChange", Strings.InformationPercentChange);
            // The ShowPremiums flag gates both the Premium and the PremiumDate rows.
            if (_viewModel.ShowPremiums)
                instrumentInformation.AddItem("Premium", _viewModel.PremiumLabelText);
            if (_viewModel.ShowPremiums)
                instrumentInformation.AddItem("PremiumDate", Strings.ForexOptionsPremiumDate);
            if (_viewModel.ShowBreakeven)
                instrumentInformation.AddItem("Breakeven", Strings.ForexOptionsBreakeven);
            if (_viewModel.ShowReturnIfBuy)
                instrumentInformation.AddItem("ReturnIfBuy", Strings.ForexOptionsReturnIfBuy);
            if (_viewModel.InterestVisible)
                instrumentInformation.AddItem("OrderInterest", _viewModel.InterestLabelText);
            if (_viewModel.ShowSwapBidAsk)
                instrumentInformation.AddItem("SwapBidAsk", Strings.CostsSwapBidAskLabel);
            if (_viewModel.BorrowingCostVisible)
                instrumentInformation.AddItem("SellBorrowingCost", Strings.EstimatedBorrowingCostPerDay);
            if (_viewModel.EstimatedCfdPriceVisible)
                instrumentInformation.AddItem("EstimatedCfdPrice", Strings.CostsEstimatedCfdPrice);
            if (_viewModel.NetPositionVisible)
                instrumentInformation.AddItem("NetPosition", Strings.CostsNetPosition);
            if (_viewModel.NetOrdersVisible)
                instrumentInformation.AddItem("NetOrders", Strings.CostsNetOrders);
            if (_viewModel.ValueDateVisible)
                instrumentInformation.AddItem("ValueDate", _viewModel.ValueDateLabelText);
            if (_viewModel.LastTradingDateVisible)
                instrumentInformation.AddItem("LastTradingDate", Strings.InformationLastTradingDate);
            if (_viewModel.ExpiryDateVisible)
                instrumentInformation.AddItem("ExpiryDate", Strings.InformationExpiryDate);
            if (_viewModel.NoticeDateVisible)
                instrumentInformation.AddItem("NoticeDate", Strings.InformationNoticeDate);
            if (_viewModel.LotSizeVisible)
                instrumentInformation.AddItem("LotSize", Strings.InformationLotSize);
            if (_viewModel.OpenInterestVisible)
                instrumentInformation.AddItem("OpenInterest", Strings.InformationOpenInterest);
            if (_viewModel.ExerciseStyleVisible)
                instrumentInformation.AddItem("ExerciseStyle", Strings.InformationExerciseStyle);
            if (_viewModel.SettlementStyleVisible)
                instrumentInformation.AddItem("SettlementStyle", Strings.InformationSettlementStyle);
            if (_viewModel.UnderlyingInstrumentVisible)
                instrumentInformation.AddItem("UnderlyingInstrument", Strings.InformationUnderlyingInstrument);
            if (_viewModel.ContractSizeVisible)
                instrumentInformation.AddItem("ContractSize", Strings.InformationContractSize);

            // Values are filled only after the rows exist, because SetValue and SetToolTip address
            // rows by key. Every populate method runs, whether or not its row was added.
            PopulateLastTradingDate();
            PopulateExpiryDate();
            PopulateValueDate();
            PopulateNoticeDate();
            PopulateLotSize();
            PopulateExerciseStyle();
            PopulateSettlementStyle();
            PopulateNetPosition();
            PopulateNetOrders();
            PopulateCfdPrice();
            PopulatePremiums();
            PopulateDayHighBid();
            PopulateDayLowAsk();
            PopulatePercentChange();
            PopulateOpenInterest();
            PopulateLastTraded();
            PopulateBidAsk();
            PopulateSwapBidAsk();
            PopulateSpotBidAsk();
            PopulateCosts();
            PopulateInterest();
            PopulateNominalCosts();
            // The summary text is refreshed on every rebuild too, even though it is not a grid
            // row.
            PopulateSummary();
            PopulateUnderlyingInstrument();
            PopulateContractSize();
            PopulateReferencePrice();
            // The cost tooltip is set only here. No case in ViewModelPropertyChanged refreshes it,
            // so it changes only on a full rebuild.
            instrumentInformation.SetToolTip("CostIfFilled", _viewModel.CostToolTip);
        }

        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notifications are matched by property name string, and names not listed are ignored.
            // Renaming a view model property without updating this switch silently stops its
            // refresh.
            switch (e.PropertyName)
            {
                // These names change which rows exist, so they trigger a full rebuild. Other
                // visibility flags, such as NominalValueVisible, take effect only on the next
                // rebuild.
                case "CostsVisible":
                case "EstimatedCfdPriceVisible":
                case "ShowPremiums":
                case "ShowBreakeven":
                case "BorrowingCostVisible":
                case "LastTradedVisible":
                case "AllProperties":
                case "DisplayExchangeId":
                    UpdateInformationPanel();
                    break;
                case "LastTradingDate":
                    PopulateLastTradingDate();
                    break;
                case "ExpiryDate":
                    PopulateExpiryDate();
                    break;
                case "DayHighBid":
                    PopulateDayHighBid();
                    break;
                case "DayLowAsk":
                    PopulateDayLowAsk();
                    break;
                case "PercentChange":
                    PopulatePercentChange();
                    break;
                case "NoticeDate":
                    PopulateNoticeDate();
                    break;
                case "LotSize":
                    PopulateLotSize();
                    break;
                case "OpenInterest":
                    PopulateOpenInterest();
                    break;
                case "ExerciseStyle":
                    PopulateExerciseStyle();
                    break;
                case "SettlementStyle":
                    PopulateSettlementStyle();
                    break;
                case "CostIfFilled":
                case "CostBuy":
                case "CostSell":
                // SellBorrowingCost is routed here because PopulateCosts also writes the
                // borrowing-cost row.
                case "SellBorrowingCost":
                case "CostSingleSpot":
                    PopulateCosts();
                    break;

                case "NominalOrderValue":
                case "NominalValueAsk":
                case "NominalValueBid":
                case "NominalValueSingleSpot":
                    PopulateNominalCosts();
                    break;
                case "OrderInterest":
                case "BuyInterest":
                case "SellInterest":
                case "SingleSpotInterest":
                    PopulateInterest();
                    break;
                case "Summary":
                    PopulateSummary();
                    break;
                case "ValueDate":
                    PopulateValueDate();
                    break;
                case "BidAsk":
                    PopulateBidAsk();
                    break;
                case "NetPosition":
                    PopulateNetPosition();
                    break;
                case "NetOrders":
                    PopulateNetOrders();
                    break;
                case "EstimatedCfdPrice":
                    PopulateCfdPrice();
                    break;
                // Single premium-related values update only their own row, unlike
                // PopulatePremiums, which refreshes all four together.
                case "Premium":
                    instrumentInformation.SetValue("Premium", _viewModel.Premium);
                    break;
                case "Breakeven":
                    instrumentInformation.SetValue("Breakeven", _viewModel.Breakeven);
                    break;
                case "LastPrice":
                    PopulateLastTraded();
                    break;
                case "ReturnIfBuy":
                    instrumentInformation.SetValue("ReturnIfBuy", _viewModel.ReturnIfBuy);
                    break;
                case "PremiumDate":
                    instrumentInformation.SetValue("PremiumDate", _viewModel.PremiumDate);
                    break;
                case "PremiumDateToolTip":
                    instrumentInformation.SetToolTip("PremiumDate", _viewModel.PremiumDateToolTip);
                    break;
                case "UnderlyingInstrument":
                    PopulateUnderlyingInstrument();
                    break;
                case "ContractSize":
                    PopulateContractSize();
                    break;
                case "SpotBidAsk":
                    PopulateSpotBidAsk();
                    break;
                case "SwapBidAsk":
                    instrumentInformation.SetValue("SwapBidAsk", _viewModel.SwapBidAsk);
                    break;
                // The boxed price row is filled by PopulateReferencePrice under the key
                // "BoxedPrice".
                case "BoxedPrice":
                    PopulateReferencePrice();
                    break;
                // Both flags are re-applied together, and the size notification is repeated either
                // way.
                case "IsCollapsed":
                case "IsVisible":
                    UpdateVisualState();
                    break;
            }
        }

        private void PopulateSettlementStyle()
        {
            instrumentInformation.SetValue("SettlementStyle", _viewModel.SettlementStyle);
        }

        private void PopulateExerciseStyle()
        {
            instrumentInformation.SetValue("ExerciseStyle", _viewModel.ExerciseStyle);
        }

        private void PopulateOpenInterest()
        {
            instrumentInformation.SetValue("OpenInterest", _viewModel.OpenInterest);
        }

        private void PopulateLotSize()
        {
            instrumentInformation.SetValue("LotSize", _viewModel.LotSize);
        }

        private void PopulateNoticeDate()
        {
            instrumentInformation.SetValue("NoticeDate", _viewModel.NoticeDate);
            instrumentInformation.SetToolTip("NoticeDate", _viewModel.NoticeDateToolTip);
        }

        private void PopulatePercentChange()
        {
            instrumentInformation.SetValue("PercentChange", _viewModel.PercentChange);
        }

        private void PopulateDayLowAsk()
        {
            instrumentInformation.SetValue("DayLowAsk", _viewModel.DayLowAsk);
            instrumentInformation.SetToolTip("DayLowAsk", _viewModel.DayLowAskToolTip);
        }

        private void PopulateDayHighBid()
        {
            instrumentInformation.SetValue("DayHighBid", _viewModel.DayHighBid);
            instrumentInformation.SetToolTip("DayHighBid", _viewModel.DayHighBidToolTip);
        }

        private void PopulateLastTradingDate()
        {
            instrumentInformation.SetValue("LastTradingDate", _viewModel.LastTradingDate);
            instrumentInformation.SetToolTip("LastTradingDate", _viewModel.LastTradingDateToolTip);
        }

        private void PopulateExpiryDate()
        {
            instrumentInformation.SetValue("ExpiryDate", _viewModel.ExpiryDate);
            instrumentInformation.SetToolTip("ExpiryDate", _viewModel.ExpiryDateToolTip);
        }

        private void PopulateCosts()
        {
            // Picks the cost text in three steps. With OrderValuesVisible it uses the per-order
            // cost. Otherwise, SingleSpotMode picks the single-spot cost. Otherwise the helper
            // combines sell and buy, passed in that order.
            var cost = _viewModel.OrderValuesVisible
                ? _viewModel.CostIfFilled
                : _viewModel.SingleSpotMode
                    ? _viewModel.CostSingleSpot
                    : TradeTicketUIHelper.GetCostsDisplayText(_viewModel.CostSell, _viewModel.CostBuy);
            instrumentInformation.SetValue("CostIfFilled", cost);
            
            // The borrowing-cost row follows the same order/non-order switch but has no
            // single-spot branch.
            var borrowingCost = _viewModel.OrderValuesVisible ? _viewModel.OrderBorrowingCost : _viewModel.SellBorrowingCost;
            instrumentInformation.SetValue("SellBorrowingCost", borrowingCost);
        }

        private void PopulateNominalCosts()
        {
            // Uses the same three-way choice as PopulateCosts: order value, then single-spot
            // value, then a combined bid/ask text from the helper.
            var value = _viewModel.OrderValuesVisible
                            ? _viewModel.NominalOrderValue
                            : _viewModel.SingleSpotMode
                                ? _viewModel.NominalValueSingleSpot
                                : TradeTicketUIHelper.GetNominalValueDisplayText(_viewModel.NominalValueBid, _viewModel.NominalValueAsk);
            instrumentInformation.SetValue("NominalOrderValue", value);
        }

        private void PopulateInterest()
        {
            // Uses the same three-way choice: order interest, then single-spot interest, then a
            // combined sell/buy text from the helper.
            var interest = _viewModel.OrderValuesVisible
                               ? _viewModel.OrderInterest
                               : _viewModel.SingleSpotMode
                                   ? _viewModel.SingleSpotInterest
                                   : TradeTicketUIHelper.GetInterestDisplayText(_viewModel.SellInterest, _viewModel.BuyInterest);
            instrumentInformation.SetValue("OrderInterest", interest);
        }

        private void PopulateValueDate()
        {
            instrumentInformation.SetValue("ValueDate", _viewModel.ValueDate);
            instrumentInformation.SetToolTip("ValueDate", _viewModel.ValueDateToolTip);
        }

        private void PopulateBidAsk()
        {
            // The BidAsk tooltip is read from a property named BidAskTooltipText, unlike the
            // ...ToolTip names used elsewhere.
            instrumentInformation.SetValue("BidAsk", _viewModel.BidAsk);
            instrumentInformation.SetToolTip("BidAsk", _viewModel.BidAskTooltipText);
        }

        private void PopulateSpotBidAsk()
        {
            instrumentInformation.SetValue("SpotBidAsk", _viewModel.SpotBidAsk);
        }

        private void PopulateSwapBidAsk()
        {
            instrumentInformation.SetValue("SwapBidAsk", _viewModel.SwapBidAsk);
        }

        private void PopulateLastTraded()
        {
            instrumentInformation.SetValue("LastPrice", _viewModel.LastPrice);
            instrumentInformation.SetToolTip("LastPrice", _viewModel.LastTradedToolTip);
        }

        private void PopulateNetPosition()
        {
            instrumentInformation.SetValue("NetPosition", _viewModel.NetPosition);
            // The net position tooltip is a fixed resource string, not a view model value.
            instrumentInformation.SetToolTip("NetPosition", Strings.CostsToolTipNetPosition);
        }

        private void PopulateNetOrders()
        {
            instrumentInformation.SetValue("NetOrders", _viewModel.NetOrders);
        }

        private void PopulateCfdPrice()
        {
            instrumentInformation.SetValue("EstimatedCfdPrice", _viewModel.EstimatedCfdPrice);
        }

        private void PopulateSummary()
        {
            // The summary box and its tooltip receive the same view model string.
            summary.Text = _viewModel.Summary;
            UIHelper.SetToolTip(_tooltip, summary, _viewModel.Summary);
        }

        private void PopulatePremiums()
        {
            // Fills all four premium-related rows plus the premium date tooltip. It runs on full
            // rebuilds, while the handler updates these rows one at a time.
            instrumentInformation.SetValue("Premium", _viewModel.Premium);
            instrumentInformation.SetValue("Breakeven", _viewModel.Breakeven);
            instrumentInformation.SetValue("ReturnIfBuy", _viewModel.ReturnIfBuy);
            instrumentInformation.SetValue("PremiumDate", _viewModel.PremiumDate);
            instrumentInformation.SetToolTip("PremiumDate", _viewModel.PremiumDateToolTip);
        }

        private void PopulateUnderlyingInstrument()
        {
            instrumentInformation.SetValue("UnderlyingInstrument", _viewModel.UnderlyingInstrument);  
        }

        private void PopulateContractSize()
        {
            instrumentInformation.SetValue("ContractSize", _viewModel.ContractSize);
        }

        private void PopulateReferencePrice()
        {
            instrumentInformation.SetValue("BoxedPrice", _viewModel.BoxedPrice);
        }

        #endregion

        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes before disposing the view model so no further notification reaches
                // this control. Nulling it makes IsControlVisible return false and lets a repeated
                // Dispose skip this block.
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                // Child event handlers attached in Initialize are detached here. They are attached
                // only in Initialize, but removal is harmless if they were never added.
                panelInformation.CollapsedChanged -= InformationPanelCollapsedChanged;
                panelInformation.Dispose();
                instrumentInformation.SizeChanged -= PanelSizeChanged;
                instrumentInformation.RowDoubleClicked -= PanelRowDoubleClicked;
                instrumentInformation.RowLinkClicked -= PanelRowLinkClicked;
                panelInformation.Dispose();

                // Disposes the designer's component container when it exists.
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the designer layout: the summary box and the row grid both sit inside the
        /// collapsible panel, and resources supply their positions and sizes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InformationPanelControl));
            this.panelInformation = new CollapsiblePanel();
            this.summary = new TextBox();
            this.instrumentInformation = new InformationDetailsControl();
            this.panelInformation.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelInformation
            // 
            this.panelInformation.Controls.Add(this.summary);
            this.panelInformation.Controls.Add(this.instrumentInformation);
            resources.ApplyResources(this.panelInformation, "panelInformation");
            this.panelInformation.HeaderStyle = PanelHeaderStyle.Header;
            this.panelInformation.Name = "panelInformation";
            this.panelInformation.TabStop = true;
            // 
            // summary
            // 
            this.summary.BackColor = SystemColors.Window;
            this.summary.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.summary, "summary");
            this.summary.Name = "summary";
            this.summary.ReadOnly = true;
            // 
            // instrumentInformation
            // 
            resources.ApplyResources(this.instrumentInformation, "instrumentInformation");
            this.instrumentInformation.BackColor = SystemColors.Window;
            this.instrumentInformation.Name = "instrumentInformation";
            // 
            // InformationPanelControl
            // 
            this.Controls.Add(this.panelInformation);
            resources.ApplyResources(this, "$this");
            this.Name = "InformationPanelControl";
            this.panelInformation.ResumeLayout(false);
            this.panelInformation.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
