/*
 * A WinForms user control that shows margin figures for a trade ticket in a collapsible panel, fed
 * by a margin view model. Initialize builds the model from the provider and the view model from
 * the factory, subscribes to the view model's PropertyChanged and the panel's CollapsedChanged,
 * then runs the Update methods once to fill the rows, the refresh button, the collapsed and
 * visible state, the disclaimer and the height. After that, each view-model property change is
 * routed by name to the matching Update methods, and the refresh button asks the view model for
 * new values. Most members read _viewModel with no null check, so Initialize must run first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public partial class MarginPanelControl : UserControl, IControlVisibility
    {
        #region Private fields
        /// <summary>
        /// Created in Initialize from _model; the source of every displayed text and flag. It is
        /// null before Initialize and after Dispose.
        /// </summary>
        private IMarginViewModel _viewModel;
        /// <summary>
        /// Created by the provider in Initialize and disposed by this control in Dispose.
        /// </summary>
        private IMarginModel _model;
        /// <summary>
        /// Kept only so the getter can return it; the setter also hands it to marginInformation.
        /// </summary>
        private ToolTip _tooltip;
        /// <summary>
        /// Starts true so the initial-margin rows appear before any margin info arrives; it is
        /// recomputed only while IsMarginInfoAvailable is true and otherwise keeps its last value.
        /// </summary>
        private bool _showInitialMargin = true;
        /// <summary>
        /// When true, the net free balance and initial rows use the "Initial..." labels and the
        /// maintenance rows are added.
        /// </summary>
        private bool _showMaintenanceMargin;
        #endregion

        #region Constructor/Initialization stuff
        public MarginPanelControl()
        {
            InitializeComponent();

            btnRefresh.MouseEnter += BtnRefreshMouseEnter;
            btnRefresh.MouseLeave += BtnRefreshMouseLeave;
            btnRefresh.MouseClick += BtnRefreshClick;
            btnRefresh.KeyUp += BtnRefreshKeyUp;
            // Resizing the rows raises this control's own SizeChanged, so a container can lay
            // itself out again when rows are added or removed.
            marginInformation.SizeChanged += PanelSizeChanged;

            InitRefreshIcon();
            lblCurrentMarketPrice.Text = ClientStation.Strings.MarginBasedOnMarketPrice;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null provider or factory; synchronize is passed to
        /// the provider unchecked.
        /// </summary>
        public void Initialize(IMarginProvider provider, IViewModelFactory factory,
                               ISynchronizeInvoke synchronize)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // The model must exist before the view model, because the factory builds the view
            // model from it.
            this._model = provider.CreateMarginModel(synchronize);

            this._viewModel = factory.CreateMarginViewModel(this._model);
            this._viewModel.PropertyChanged += this.ViewModelPropertyChanged;

            // Collapsing or expanding by the user is written back to the view model and the height
            // is recomputed.
            this.panelContent.CollapsedChanged += MarginPanelCollapsedChanged;

            // Parent is known only if the control was already added to a container; otherwise the
            // refresh colour is not synced and no BackColorChanged handler is attached.
            if (this.Parent != null)
            {
                SetRefreshColorToParent();
                this.Parent.BackColorChanged += ParentBackColorChanged;
            }

            // Order matters: the rows are built first so marginInformation.Height is final, and
            // the disclaimer visibility is set before UpdateHeight, which adds the disclaimer
            // height only when it is visible.
            UpdateMarginInformationControl();
            UpdateRefreshButtonVisibility();
            UpdateVisualState();
            UpdateDisclaimerVisibility();
            UpdateHeight();
        }

        public ToolTip ToolTipProvider
        {
            get
            {
                return _tooltip;
            }
            set
            {
                _tooltip = value;
                // Forwards the tooltip so each row's SetToolTip text can be shown.
                marginInformation.SetToolTipProvider(_tooltip);
            }
        }

        public bool IsControlVisible
        {
            get
            {
                // Reads the view model, so this is valid only between Initialize and Dispose.
                return this._viewModel.IsVisible;
            }
        }

        /// <summary>
        /// In WinForms a child reports Visible as false while its parent is hidden, so the
        /// disclaimer flag and height are re-evaluated once this control is shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible)
            {
                UpdateDisclaimerVisibility();
                UpdateHeight();
            }

            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Rebuilds every row. Example: buy shown, sell hidden, info available, initial buy text
        /// set, maintenance buy text null gives two rows, NetFreeBalance and MarginRequiredBuy;
        /// with maintenance buy text set it gives three rows, InitialNetFreeBalance,
        /// InitialMarginRequiredBuy and MaintenanceMarginRequiredBuy.
        /// </summary>
        private void UpdateMarginInformationControl()
        {
            this.marginInformation.SuspendLayout();
            try
            {
                // EndChanges sits in finally so the batch is closed even if a view-model getter
                // throws; ResumeLayout below is not reached in that case.
                this.marginInformation.BeginChanges();

                var pcShowBuy = this._viewModel.ShowBuyMargin;
                var pcShowSell = this._viewModel.ShowSellMargin;

                if (this._viewModel.IsMarginInfoAvailable)
                {
                    // Initial rows are shown if any side that is enabled has initial text; the
                    // maintenance flag follows the same rule with maintenance texts.
                    this._showInitialMargin = (pcShowBuy && this._viewModel.InitialMarginChangeBuyText != null) || (pcShowSell && this._viewModel.InitialMarginChangeSellText != null);
                    this._showMaintenanceMargin = (pcShowBuy && this._viewModel.MaintenanceMarginChangeBuyText != null) || (pcShowSell && this._viewModel.MaintenanceMarginChangeSellText != null);
                }

                // Rows are keyed by view-model property names through nameof; clearing first keeps
                // re-adding from duplicating keys.
                this.marginInformation.RemoveAllItems();

                // Net FreeBalance
                this.marginInformation.AddItem(nameof(this._viewModel.InitialNetFreeBalanceText), this._showMaintenanceMargin ? ClientStation.Strings.InitialNetFreeBalance : ClientStation.Strings.NetFreeBalance);
                // The net free balance row is added on every rebuild, whatever the buy and sell
                // flags are.
                this.marginInformation.SetValue(nameof(this._viewModel.InitialNetFreeBalanceText), this._viewModel.InitialNetFreeBalanceText);
                this.marginInformation.SetToolTip(nameof(this._viewModel.InitialNetFreeBalanceText), ClientStation.Strings.TooltipInitialNetFreeBalance);

                // Initial Buy
                if (pcShowBuy && this._showInitialMargin)
                {
                    this.marginInformation.AddItem(nameof(this._viewModel.InitialMarginChangeBuyText), this._showMaintenanceMargin ? ClientStation.Strings.InitialMarginRequiredBuy : ClientStation.Strings.MarginRequiredBuy);
                    this.marginInformation.SetValue(nameof(this._viewModel.InitialMarginChangeBuyText), this._viewModel.InitialMarginChangeBuyText);
                    this.marginInformation.SetToolTip(nameof(this._viewModel.InitialMarginChangeBuyText), this._showMaintenanceMargin ? ClientStation.Strings.TooltipInitialMarginImpactBuy : ClientStation.Strings.TooltipMaintenanceMarginImpactBuy);
                }

                // Initial Sell
                if (pcShowSell && this._showInitialMargin)
                {
                    this.marginInformation.AddItem(nameof(this._viewModel.InitialMarginChangeSellText), this._showMaintenanceMargin ? ClientStation.Strings.InitialMarginRequiredSell : ClientStation.Strings.MarginRequiredSell);
                    this.marginInformation.SetValue(nameof(this._viewModel.InitialMarginChangeSellText), this._viewModel.InitialMarginChangeSellText);
                    this.marginInformation.SetToolTip(nameof(this._viewModel.InitialMarginChangeSellText), this._showMaintenanceMargin ? ClientStation.Strings.TooltipInitialMarginImpactSell : ClientStation.Strings.TooltipMaintenanceMarginImpactSell);
                }

                // Maintenance Buy
                if (pcShowBuy && this._showMaintenanceMargin)
                {
                    this.marginInformation.AddItem(nameof(this._viewModel.MaintenanceMarginChangeBuyText), ClientStation.Strings.MaintenanceMarginRequiredBuy);
                    this.marginInformation.SetValue(nameof(this._viewModel.MaintenanceMarginChangeBuyText), this._viewModel.MaintenanceMarginChangeBuyText);
                    this.marginInformation.SetToolTip(nameof(this._viewModel.MaintenanceMarginChangeBuyText), ClientStation.Strings.TooltipMaintenanceMarginImpactBuy);
                }

                // Maintenance Sell
                if (pcShowSell && this._showMaintenanceMargin)
                {
                    this.marginInformation.AddItem(nameof(this._viewModel.MaintenanceMarginChangeSellText), ClientStation.Strings.MaintenanceMarginRequiredSell);
                    this.marginInformation.SetValue(nameof(this._viewModel.MaintenanceMarginChangeSellText), this._viewModel.MaintenanceMarginChangeSellText);
                    this.marginInformation.SetToolTip(nameof(this._viewModel.MaintenanceMarginChangeSellText), ClientStation.Strings.TooltipMaintenanceMarginImpactSell);
                }
            }
            finally
            {
                this.marginInformation.EndChanges();
            }
            this.marginInformation.ResumeLayout();
        }

        /// <summary>
        /// Example: MinimumHeight 24, rows 60, visible disclaimer 20 gives a maximum height of 104;
        /// a collapsed panel is set to 24 and an expanded one to 104. The maximum width is kept.
        /// </summary>
        private void UpdateHeight()
        {
            int height = panelContent.MinimumHeight + marginInformation.Height + (pnlMarketPriceDisclaimer.Visible ? pnlMarketPriceDisclaimer.Height : 0);

            panelContent.MaximumSize = new Size(panelContent.MaximumSize.Width, height);
            if (panelContent.Collapsed)
            {
                panelContent.Height = panelContent.MinimumHeight;
            }
            else
            {
                panelContent.Height = height;             
            }             
        }

        private void InitRefreshIcon()
        {
            // Returns quietly when the shared icon list is absent, leaving the button with its
            // designer image.
            if (ClientStation.Resources == null || ClientStation.Resources.Icons == null ||
                ClientStation.Resources.Icons.Images == null)
            {
                return;
            }

            int index = ClientStation.Resources.GetIconIndex(SystemIcon.Refresh);
            // The index is range-checked, so a negative or too-large icon index leaves the image
            // unchanged.
            if (0 <= index && index < ClientStation.Resources.Icons.Images.Count)
            {
                Image image = ClientStation.Resources.Icons.Images[index];
                if (image != null)
                {
                    btnRefresh.Image = image;
                }
            }
        }

        /// <summary>
        /// The refresh panel's foreground follows the parent's background; hovering sets it to
        /// Highlight and leaving restores it.
        /// </summary>
        private void SetRefreshColorToParent()
        {
            if (this.Parent != null)
            {
                panelRefresh.ForeColor = this.Parent.BackColor;
            }
        }
        #endregion

        #region events
        private void BtnRefreshMouseLeave(object sender, EventArgs e)
        {
            SetRefreshColorToParent();
        }

        private void BtnRefreshMouseEnter(object sender, EventArgs e)
        {
            panelRefresh.ForeColor = SystemColors.Highlight;
        }

        private void BtnRefreshClick(object sender, MouseEventArgs e)
        {
            GetFreshValues();
        }

        /// <summary>
        /// MouseClick fires only for the mouse, so Enter and Space are handled here to refresh from
        /// the keyboard.
        /// </summary>
        private void BtnRefreshKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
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

        #region view model update stuff
        /// <summary>
        /// Pushes the view model's collapsed and visible state into the controls; becoming visible
        /// also runs OnVisibleChanged, and the SizeChanged raised here lets the container re-lay
        /// out.
        /// </summary>
        private void UpdateVisualState()
        {
            this.panelContent.Collapsed = this._viewModel.IsCollapsed;
            this.Visible = this._viewModel.IsVisible;
            this.OnSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Writes the panel state to the view model only when one exists; the height is recomputed
        /// either way.
        /// </summary>
        private void MarginPanelCollapsedChanged(object sender, EventArgs e)
        {
            if (this._viewModel != null)
            {
                this._viewModel.IsCollapsed = this.panelContent.Collapsed;
            }

            this.UpdateHeight();
        }

        /// <summary>
        /// Property names not listed are ignored. IsMarginInfoValid only repaints the rows, while
        /// any margin text change rebuilds them, resizes, and re-reads CanRefresh.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IMarginViewModel.IsMarginInfoValid):
                    this.UpdateValidity();
                    break;

                case nameof(IMarginViewModel.InitialMarginChangeBuyText):
                case nameof(IMarginViewModel.InitialMarginChangeSellText):
                case nameof(IMarginViewModel.MaintenanceMarginChangeBuyText):
                case nameof(IMarginViewModel.MaintenanceMarginChangeSellText):
                case nameof(IMarginViewModel.InitialNetFreeBalanceText):
                    this.UpdateMarginInformationControl();
                    this.UpdateHeight();
                    UpdateRefreshButton();
                    break;

                case nameof(IMarginViewModel.CanRefresh):
                    this.UpdateRefreshButton();
                    break;

                // Collapsing also hides the refresh panel, so both state changes share this path.
                case nameof(IMarginViewModel.IsCollapsed):
                case nameof(IMarginViewModel.IsVisible):
                    this.UpdateVisualState();
                    UpdateRefreshButtonVisibility();
                    break;

                case nameof(IMarginViewModel.ShowBuyMargin):
                case nameof(IMarginViewModel.ShowSellMargin):
                    UpdateMarginInformationControl();
                    UpdateHeight();
                    break;

                case nameof(IMarginViewModel.ShowDisclaimer):
                    UpdateDisclaimerVisibility();
                    UpdateHeight();
                    break;
            }
        }

        /// <summary>
        /// Does nothing before Initialize, since OnVisibleChanged can run before a view model
        /// exists.
        /// </summary>
        private void UpdateDisclaimerVisibility()
        {
            if (this._viewModel != null)
            {
                pnlMarketPriceDisclaimer.Visible = this._viewModel.ShowDisclaimer;
            }
        }

        private void UpdateValidity()
        {
            marginInformation.Invalidate();
        }

        private void UpdateRefreshButton()
        {
            btnRefresh.Enabled = this._viewModel.CanRefresh;
        }

        private void UpdateRefreshButtonVisibility()
        {
            this.panelRefresh.Visible = !this._viewModel.IsCollapsed;
        }

        /// <summary>
        /// The new figures arrive later through PropertyChanged, which rebuilds the rows.
        /// </summary>
        private void GetFreshValues()
        {
            this._viewModel.RequestUpdateMargin();
        }
        #endregion

        private void MarginPanelControlLoad(object sender, EventArgs e)
        {
            // The Graphics object is disposed by using; the shift is applied to X only, once per
            // Load.
            using (var graphics = this.CreateGraphics())
            {
                if (graphics.DpiX > 96f)
                {
                    // +6 px is required when DPI is higher than 96 (150%, 200%) to make sure the button is not shifted to the right
                    panelRefresh.Location = new Point(panelRefresh.Location.X + 6, panelRefresh.Location.Y);
                }
            }
        }

        #region clean up
        /// <summary>
        /// Handlers are removed before the view model is disposed so no event reaches this control
        /// while it is torn down; nulling the fields makes the null-guarded handlers skip
        /// afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._viewModel != null)
                {
                    this._viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
                    this._viewModel.Dispose();
                    this._viewModel = null;
                }

                if (this._model != null)
                {
                    this._model.Dispose();
                    this._model = null;
                }

                btnRefresh.MouseEnter -= BtnRefreshMouseEnter;
                btnRefresh.MouseLeave -= BtnRefreshMouseLeave;
                btnRefresh.MouseClick -= BtnRefreshClick;
                btnRefresh.KeyUp -= BtnRefreshKeyUp;
                // The Parent handler is removed under the same condition under which Initialize
                // attached it.
                if (this.Parent != null)
                {
                    this.Parent.BackColorChanged -= ParentBackColorChanged;
                }

                this.panelContent.CollapsedChanged -= this.MarginPanelCollapsedChanged;

                this.panelContent.Dispose();
                this.marginInformation.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Forwards a change in the rows' size as this control's own SizeChanged.
        /// </summary>
        private void PanelSizeChanged(object sender, EventArgs e)
        {
            this.OnSizeChanged(EventArgs.Empty);
        }        
    }
}
