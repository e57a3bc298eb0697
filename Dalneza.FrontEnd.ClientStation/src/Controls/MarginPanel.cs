/*
 * Shows a collapsible block of margin figures (net free balance plus initial and maintenance
 * margin for buy and sell) taken from a MarginPanelViewModel, with a refresh button and a
 * market-price note. After construction, Initialize must be called with the view model. It
 * subscribes to the view model's PropertyChanged, the collapsible panel's CollapsedChanged and, if
 * a parent exists, the parent's BackColorChanged, and then builds the rows. Later view model
 * notifications rebuild the rows, toggle the refresh button or sync the collapse state. Size
 * changes of the row list feed back into the collapsible panel's expanded height. Disposing the
 * panel also disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class MarginPanel : UserControl, IMinSizePanel, IDisposable
    {
        /// <summary>
        /// Resolved on every access, so texts follow whatever ClientStation.Strings holds at that
        /// moment.
        /// </summary>
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        #region Fields

        private MarginPanelViewModel _viewModel;
        private ToolTip _tooltip;
        /// <summary>
        /// Both flags are recomputed only while margin info is available; otherwise they keep their
        /// last values, which start as initial rows shown and maintenance rows hidden.
        /// </summary>
        private bool _showMaintenanceMargin;
        private bool _showInitialMargin = true;

        private IContainer components;
        private CollapsiblePanel panelContent;
        private Button btnRefresh;
        private InformationDetailsControl marginInformation;
        private ColumnHeader chName;
        private ColumnHeader chValue;
        private Panel panelRefresh;
        private ToolTip toolTipMain;
        private Panel pnlMarketPriceDisclaimer;
        private Label lblCurrentMarketPrice;

        #endregion

        #region Event handlers

        private void BtnRefreshMouseLeave(object sender, EventArgs e)
        {
            SetRefreshColorToParent();
        }

        /// <summary>
        /// With BtnRefreshMouseLeave this gives the refresh panel a hover effect: its foreground is
        /// Highlight while the pointer is over the button and goes back to the parent's back color
        /// when the pointer leaves.
        /// </summary>
        private void BtnRefreshMouseEnter(object sender, EventArgs e)
        {
            panelRefresh.ForeColor = SystemColors.Highlight;
        }

        private void BtnRefreshClick(object sender, MouseEventArgs e)
        {
            GetFreshValues();
        }

        /// <summary>
        /// Lets the keyboard trigger a refresh; marking the event handled stops further KeyUp
        /// processing of that key.
        /// </summary>
        private void BtnRefreshKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                GetFreshValues();
                e.Handled = true;
            }
        }

        private void ParentBackColorChanged(object sender, EventArgs e)
        {
            SetRefreshColorToParent();
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Wires the refresh button's mouse and key handlers. No view model exists yet, so the row
        /// list stays empty until Initialize runs.
        /// </summary>
        public MarginPanel()
        {
            InitializeComponent();

            btnRefresh.MouseEnter += BtnRefreshMouseEnter;
            btnRefresh.MouseLeave += BtnRefreshMouseLeave;
            btnRefresh.MouseClick += BtnRefreshClick;
            btnRefresh.KeyUp += BtnRefreshKeyUp;
            InitRefreshIcon();

            lblCurrentMarketPrice.Text = Strings.MarginBasedOnMarketPrice;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Set the view model that describes the state of the control, and add the required event handlers.
        /// This method should only be called when all the internals of the control (e.g. child controls) have been initialized.
        /// </summary>
        public void Initialize(MarginPanelViewModel viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            panelContent.CollapsedChanged += MarginPanelCollapsedChanged;

            // The parent's colour change is hooked only if a parent exists now; if the control is
            // parented later, parent colour changes are picked up only on the next mouse leave.
            if (Parent != null)
            {
                SetRefreshColorToParent();
                Parent.BackColorChanged += ParentBackColorChanged;
            }

            // Rows are built first, then the refresh panel visibility, then the collapse and
            // visibility state, whose OnSizeChanged call comes last.
            UpdateMarginInformationControl();
            UpdateRefreshButtonVisibility();
            UpdateVisualState();
        }

        /// <summary>
        /// Informs of the change in the panel size
        /// </summary>
        public event EventHandler<CollapsedEventArgs> CollapsedChanged;

        /// <summary>
        /// Tooltip provider to use
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
        [Description("Tooltip provider to use")]
        public ToolTip ToolTipProvider
        {
            get { return _tooltip; }
            set
            {
                // Forwarded at once to the row list, which exists from the constructor on, so this
                // may be set before Initialize.
                _tooltip = value;
                marginInformation.SetToolTipProvider(_tooltip);
            }
        }

        #endregion

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Each time the control becomes visible, the expanded height is recomputed before
            // base.OnVisibleChanged raises VisibleChanged.
            if (Visible)
            {
                UpdateHeight();
            }
            base.OnVisibleChanged(e);
        }

        #region Private helper methods
        /// <summary>
        /// Rebuilds every row from scratch. It clears all items, then adds net free balance,
        /// initial buy, initial sell, maintenance buy and maintenance sell as the flags allow. Each
        /// row is keyed by the matching view model property name, and that key is used again for
        /// SetValue and SetToolTip. EndChanges sits in finally so it runs even if a step throws.
        /// </summary>
        private void UpdateMarginInformationControl()
        {
            marginInformation.SuspendLayout();
            try
            {
                marginInformation.BeginChanges();

                bool shouldShowBigMargin = _viewModel.ShowBuyMargin;
                bool shouldShowSmallMargin = _viewModel.ShowSellMargin;

                if (_viewModel.IsMarginInfoAvailable)
                {
                    // Example: ShowBuyMargin true, ShowSellMargin false, a buy initial text of
                    // "1,000.00" and a null buy maintenance text give _showInitialMargin true and
                    // _showMaintenanceMargin false. Only the net free balance and initial buy rows
                    // appear, labelled with the plain NetFreeBalance and MarginRequiredBuy
                    // strings.
                    _showInitialMargin = (shouldShowBigMargin
                                            && _viewModel.InitialMarginChangeBuyText != null)
                                         || (shouldShowSmallMargin
                                            && _viewModel.InitialMarginChangeSellText != null);
                    _showMaintenanceMargin = (shouldShowBigMargin
                                             && _viewModel.MaintenanceMarginChangeBuyText != null)
                                          || (shouldShowSmallMargin
                                             && _viewModel.MaintenanceMarginChangeSellText != null);
                }

                marginInformation.RemoveAllItems();
                // The net free balance row is always added; its label switches to the Initial
                // wording only when maintenance rows are shown alongside it.
                marginInformation.AddItem("InitialNetFreeBalanceText", _showMaintenanceMargin ? Strings.InitialNetFreeBalance : Strings.NetFreeBalance, false);
                marginInformation.SetValue("InitialNetFreeBalanceText", _viewModel.InitialNetFreeBalanceText);
                marginInformation.SetToolTip("InitialNetFreeBalanceText", Strings.TooltipInitialNetFreeBalance);

                if (shouldShowBigMargin && _showInitialMargin)
                {
                    marginInformation.AddItem("InitialMarginChangeBuyText", _showMaintenanceMargin ? Strings.InitialMarginRequiredBuy : Strings.MarginRequiredBuy, false);
                    marginInformation.SetValue("InitialMarginChangeBuyText", _viewModel.InitialMarginChangeBuyText);
                    marginInformation.SetToolTip("InitialMarginChangeBuyText", _showMaintenanceMargin ? Strings.TooltipInitialMarginImpactBuy : Strings.TooltipMaintenanceMarginImpactBuy);
                }
                if (shouldShowSmallMargin && _showInitialMargin)
                {
                    marginInformation.AddItem("InitialMarginChangeSellText", _showMaintenanceMargin ? Strings.InitialMarginRequiredSell : Strings.MarginRequiredSell, false);
                    marginInformation.SetValue("InitialMarginChangeSellText", _viewModel.InitialMarginChangeSellText);
                    marginInformation.SetToolTip("InitialMarginChangeSellText", _showMaintenanceMargin ? Strings.TooltipInitialMarginImpactSell : Strings.TooltipMaintenanceMarginImpactSell);
                }

                // Maintenance rows need both the side flag and _showMaintenanceMargin, which is
                // false when every shown side has a null maintenance text.
                if (shouldShowBigMargin && _showMaintenanceMargin)
                {
                    marginInformation.AddItem("MaintenanceMarginChangeBuyText", Strings.MaintenanceMarginRequiredBuy, false);
                    marginInformation.SetValue("MaintenanceMarginChangeBuyText", _viewModel.MaintenanceMarginChangeBuyText);
                    marginInformation.SetToolTip("MaintenanceMarginChangeBuyText", Strings.TooltipMaintenanceMarginImpactBuy);
                }
                if (shouldShowSmallMargin && _showMaintenanceMargin)
                {
                    marginInformation.AddItem("MaintenanceMarginChangeSellText", Strings.MaintenanceMarginRequiredSell, false);
                    marginInformation.SetValue("MaintenanceMarginChangeSellText", _viewModel.MaintenanceMarginChangeSellText);
                    marginInformation.SetToolTip("MaintenanceMarginChangeSellText", Strings.TooltipMaintenanceMarginImpactSell);
                }
            }
            finally
            {
                marginInformation.EndChanges();
            }

            marginInformation.ResumeLayout();
        }

        /// <summary>
        /// Makes the collapsible panel's expanded height equal the row list plus the disclaimer,
        /// and returns at once while ExpandHeight is zero. Example: rows of 120 px and a disclaimer
        /// of 20 px give 140. With ExpandHeight 130 the panel grows by 10; with 150 it is passed
        /// -10.
        /// </summary>
        private void UpdateHeight()
        {
            if (panelContent.ExpandHeight == 0)
            {
                return;
            }

            var newHeight = marginInformation.Height + pnlMarketPriceDisclaimer.Height;
            if (newHeight != panelContent.ExpandHeight)
            {
                panelContent.IncreaseExpandedHeight(newHeight - panelContent.ExpandHeight);
            }
        }

        /// <summary>
        /// Fires whenever the row list resizes, for example after rows are added or removed, so the
        /// expanded height tracks the content.
        /// </summary>
        private void MarginInformationSizeChanged(object sender, EventArgs e)
        {
            UpdateHeight();
        }

        private void InitRefreshIcon()
        {
            // Without an icon list, the button keeps whatever image the resources applied; an icon
            // index outside the list is ignored the same way.
            if (ClientStation.Resources == null ||
                ClientStation.Resources.Icons == null ||
                ClientStation.Resources.Icons.Images == null)
            {
                return;
            }

            var iconIndex = ClientStation.Resources.GetIconIndex(SystemIcon.Refresh);
            if (iconIndex >= 0 && iconIndex < ClientStation.Resources.Icons.Images.Count)
            {
                var refreshIcon = ClientStation.Resources.Icons.Images[iconIndex];
                if (refreshIcon != null)
                {
                    btnRefresh.Image = refreshIcon;
                }
            }
        }

        private void SetRefreshColorToParent()
        {
            if (Parent != null)
            {
                panelRefresh.ForeColor = Parent.BackColor;
            }
        }

        #endregion

        /// <summary>
        /// OnSizeChanged raises SizeChanged without a real size change, so SizeChanged subscribers
        /// are notified after the collapse and visibility state are applied.
        /// </summary>
        private void UpdateVisualState()
        {
            panelContent.Collapsed = _viewModel.IsCollapsed;
            Visible = _viewModel.IsVisible;
            OnSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Pushes the panel's collapse state into the view model, which writes it straight to the
        /// model. The null check skips that write once Dispose has cleared the view model.
        /// </summary>
        private void MarginPanelCollapsedChanged(object sender, EventArgs e)
        {
            UpdateHeight();
            if (_viewModel != null) _viewModel.IsCollapsed = panelContent.Collapsed;

        }

        /// <summary>
        /// Maps each view model notification to its update. Any text, side flag or availability
        /// change rebuilds all rows; validity only repaints; CanRefresh toggles the button;
        /// visibility and collapse changes also reset the refresh panel.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "InitialMarginChangeBuyText":
                case "InitialMarginChangeSellText":
                case "MaintenanceMarginChangeBuyText":
                case "MaintenanceMarginChangeSellText":
                case "ShowBuyMargin":
                case "ShowSellMargin":
                case "IsMarginInfoAvailable":
                case "InitialNetFreeBalanceText":
                    UpdateMarginInformationControl();
                    break;
                case "IsMarginInfoValid":
                    UpdateValidity();
                    break;
                case "CanRefresh":
                    UpdateRefreshButton();
                    break;
                case "IsVisible":
                    Visible = _viewModel.IsVisible;
                    UpdateRefreshButtonVisibility();
                    break;
                case "IsCollapsed":
                    panelContent.Collapsed = _viewModel.IsCollapsed;
                    // The reported size delta is negative when collapsing and positive when
                    // expanding: with ExpandHeight 140, collapsing reports -140 and expanding
                    // reports +140.
                    CollapsedChanged.SafeInvoke(this, new CollapsedEventArgs(panelContent.Collapsed,
                        panelContent.Collapsed ? -panelContent.ExpandHeight : panelContent.ExpandHeight));
                    UpdateRefreshButtonVisibility();
                    break;
            }
        }

        private void UpdateValidity()
        {
            marginInformation.Invalidate();
        }

        private void UpdateRefreshButton()
        {
            btnRefresh.Enabled = _viewModel.CanRefresh;
        }

        private void UpdateRefreshButtonVisibility()
        {
            // The refresh panel is hidden whenever the content is collapsed.
            panelRefresh.Visible = !_viewModel.IsCollapsed;
        }

        private void GetFreshValues()
        {
            _viewModel.RequestUpdateMargin();
        }

        private void MarginPanelLoad(object sender, EventArgs e)
        {
            // Above 96 DPI, for example at 120 DPI, the refresh panel moves 6 pixels right of its
            // designed position; at 96 DPI or below it stays put.
            using (var g = CreateGraphics())
            {
                if (g.DpiX > 96)
                {
                    panelRefresh.Location = new Point(panelRefresh.Location.X + 6, panelRefresh.Location.Y);
                }
            }
        }

        /// <summary>
        /// The IMinSizePanel limits come straight from the collapsible panel.
        /// </summary>
        public int MinimumWidth { get { return panelContent.MinimumWidth; } }
        public int MinimumHeight { get { return panelContent.MinimumHeight; } }
        public int MinimumPanelHeight { get { return panelContent.MinimumPanelHeight; } }

        /// <summary>
        /// The panel owns its view model: disposing unhooks and disposes it, which in turn disposes
        /// the model. The parent's handler is removed only if the control still has a parent at
        /// this point.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                btnRefresh.MouseEnter -= BtnRefreshMouseEnter;
                btnRefresh.MouseLeave -= BtnRefreshMouseLeave;
                btnRefresh.MouseClick -= BtnRefreshClick;
                btnRefresh.KeyUp -= BtnRefreshKeyUp;
                if (Parent != null)
                {
                    Parent.BackColorChanged -= ParentBackColorChanged;
                }
                panelContent.CollapsedChanged -= MarginPanelCollapsedChanged;

                panelContent.Dispose();
                marginInformation.Dispose();

                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Creates the child controls and applies their localized sizes, positions and texts from
        /// the resource file. The row list's SizeChanged and the control's Load are wired here; the
        /// other handlers are wired in the constructor and Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MarginPanel));
            toolTipMain = new ToolTip(components);
            btnRefresh = new Button();
            chName = new ColumnHeader();
            chValue = new ColumnHeader();
            panelContent = new CollapsiblePanel();
            pnlMarketPriceDisclaimer = new Panel();
            lblCurrentMarketPrice = new Label();
            marginInformation = new InformationDetailsControl();
            panelRefresh = new Panel();
            panelContent.SuspendLayout();
            pnlMarketPriceDisclaimer.SuspendLayout();
            panelRefresh.SuspendLayout();
            SuspendLayout();
            // 
            // btnRefresh
            // 
            btnRefresh.BackColor = Color.Transparent;
            resources.ApplyResources(btnRefresh, "btnRefresh");
            btnRefresh.Name = "btnRefresh";
            toolTipMain.SetToolTip(btnRefresh, resources.GetString("btnRefresh.ToolTip"));
            btnRefresh.UseVisualStyleBackColor = false;
            // 
            // chName
            // 
            resources.ApplyResources(chName, "chName");
            // 
            // chValue
            // 
            resources.ApplyResources(chValue, "chValue");
            // 
            // panelContent
            // 
            panelContent.Controls.Add(pnlMarketPriceDisclaimer);
            panelContent.Controls.Add(marginInformation);
            panelContent.Controls.Add(panelRefresh);
            resources.ApplyResources(panelContent, "panelContent");
            panelContent.HeaderStyle = PanelHeaderStyle.Divider;
            panelContent.Name = "panelContent";
            panelContent.TabStop = true;
            // 
            // pnlMarketPriceDisclaimer
            // 
            pnlMarketPriceDisclaimer.Controls.Add(lblCurrentMarketPrice);
            resources.ApplyResources(pnlMarketPriceDisclaimer, "pnlMarketPriceDisclaimer");
            pnlMarketPriceDisclaimer.Name = "pnlMarketPriceDisclaimer";
            // 
            // lblCurrentMarketPrice
            // 
            resources.ApplyResources(lblCurrentMarketPrice, "lblCurrentMarketPrice");
            lblCurrentMarketPrice.Name = "lblCurrentMarketPrice";
            // 
            // marginInformation
            // 
            resources.ApplyResources(marginInformation, "marginInformation");
            marginInformation.BackColor = SystemColors.Window;
            marginInformation.Name = "marginInformation";
            marginInformation.SizeChanged += MarginInformationSizeChanged;
            // 
            // panelRefresh
            // 
            resources.ApplyResources(panelRefresh, "panelRefresh");
            panelRefresh.Controls.Add(btnRefresh);
            panelRefresh.Name = "panelRefresh";
            // 
            // MarginPanel
            // 
            Controls.Add(panelContent);
            resources.ApplyResources(this, "$this");
            Name = "MarginPanel";
            Load += MarginPanelLoad;
            panelContent.ResumeLayout(false);
            panelContent.PerformLayout();
            pnlMarketPriceDisclaimer.ResumeLayout(false);
            panelRefresh.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
