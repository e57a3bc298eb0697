namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;

    using Dalneza.FrontEnd.ClientStation.Controls;
    using Dalneza.FrontEnd.ClientStation.Helpers;
    using Dalneza.FrontEnd.ClientStation.Netting;
    using Dalneza.FrontEnd.ClientStation.Services;
    using Dalneza.FrontEnd.Utils;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using Dalneza.Mits2.Communication.Clients.PriceFeed;

    /// <summary>
    /// DalnezaForexBoard is a Prices Module that allows the user to see quotes for Forex currency pairs
    /// and to select and trade on them.
    /// </summary>
    public class DalnezaForexBoard : PricesModuleBase
    {
        #region Data members

        // NOTIFICATIONS

        private const string NotifyTradeMakeAdvertisingAnimation = "TradeMakerAdvertisingAnimation";
        /// <summary>
        /// These notification names are matched against e.Data.ToString() in the Notify branch of
        /// ModuleOnNotifyHandler. The spread setting reloads the display settings into the view,
        /// while the alternative price colour setting only repaints every board instrument.
        /// </summary>
        private const string NotifyShowForexSpread = "ShowForexSpread";
        private const string NotifyUseSecondAlternativePriceColors = "UseSecondAlternativePriceColors";
        
        // END NOTIFICATIONS

        /// <summary>
        /// The instrument type flags accepted when instruments are dragged onto the board.
        /// </summary>
        private const int ForexDragInstrumentTypesMask = 253959;

        /// <summary>
        /// The maximum number of instruments the board can hold.
        /// </summary>
        private const int MaxInstrumentsCount = 50;

        /// <summary>
        /// The currently selected instrument on the board.
        /// </summary>
        private PriceListInstrument _currentInstrument;

        /// <summary>
        /// The currently selected instrument in the net positions list.
        /// </summary>
        private PriceListInstrument _currentNetPositionInstrument;

        /// <summary>
        /// The list which holds the Net Position values (containing the security, and amount).
        /// </summary>
        private readonly List<NetPositionInstrument> _netPositions = new List<NetPositionInstrument>();

        /// <summary>
        /// A list of NetOrders for the current Client Account.
        /// </summary>
        private IList<NetOrdersDetails> _netOrders = new List<NetOrdersDetails>();

        /// <summary>
        /// The list used to store exposures.
        /// </summary>
        private readonly List<NetExposureCurrency> _netExposures = new List<NetExposureCurrency>();

        /// <summary>
        /// The list used to store subscriptions to prices which are used for exposures.
        /// </summary>
        private readonly List<PriceListInstrument> _netPositionSubscriptionList = new List<PriceListInstrument>();

        /// <summary>
        /// The field subscription to request when subscribing Net Position Price Feeds.
        /// </summary>
        private readonly PriceFeedField[] _netPositionFieldSubscriptions = new PriceFeedField[] { PriceFeedField.Mid };

        /// <summary>
        /// The price feed used to get the instruments data.
        /// </summary>
        private IPriceFeed _netPositionPriceFeed;

        /// <summary>
        /// Column sorter that will sort the Net Positions item collection.
        /// </summary>
        private ListViewColumnSorter _netPositionColumnSorter;

        /// <summary>
        /// Column sorter that will sort the Net Exposure item collection.
        /// </summary>
        private ListViewColumnSorter _netExposureColumnSorter;

        /// <summary>
        /// The color of the background used for newly added items.
        /// </summary>
        private readonly Color _colorNew = Color.Green;

        /// <summary>
        /// The color of the background used for items that gets hidden.
        /// </summary>
        private readonly Color _colorToHide = Color.Red;

        /// <summary>
        /// The color of the background used for items that are expired (will be removed after a certain amount of time).
        /// </summary>
        private readonly Color _colorExpired = Color.Red;

        /// <summary>
        /// The color of the background used when an item is updated.
        /// </summary>
        private readonly Color _colorUpdated = Color.Orange;

        /// <summary>
        /// The color of the background that represents normal items in the list.
        /// </summary>
        private Color _colorNormal = Color.White;

        /// <summary>
        /// Whether the handler for TimerFlash has been subscribed.
        /// </summary>
        private bool _timerFlashSubscribed;

        /// <summary>
        /// Whether the context menu is built from a click in the net position components.
        /// </summary>
        private bool _contextMenuFromNetPositionList;

        /// <summary>
        /// Whether the Net Position price feed subscription is suspended.
        /// </summary>
        private bool _netPositionPriceFeedIsSuspended;

        /// <summary>
        /// Whether our context menu was triggered by the keyboard.
        /// </summary>
        private bool _contextMenuTriggeredByKeyBoard;

        /// <summary>
        /// This module's properties that will always be saved to persistent storage.
        /// </summary>
        private readonly ForexBoardModuleProperties _moduleProperties;

        // Controls...
        private Controls.SummaryPanel pnlHeader;
        private ColorProvider colorProvider;
        private System.Windows.Forms.Panel pnlDisplay;
        private System.Windows.Forms.Label lblInstrument;
        /// <summary>
        /// tmrAccount is started when an account is selected and stops itself on its first tick, so
        /// the account selector stays disabled for the 2000 ms interval and the user cannot switch
        /// accounts again while the change is processed.
        /// </summary>
        private System.Windows.Forms.Timer tmrAccount;
        private System.Windows.Forms.Panel pnlExposure;
        private System.Windows.Forms.ListView lstNetPositions;
        private System.Windows.Forms.CheckBox chkShowAll;
        /// <summary>
        /// tmrNetPositionChange steps net position rows through their colour states every 300 ms
        /// once started by a net position update or refresh. Its tick handler stops it when no item
        /// reports a running counter.
        /// </summary>
        private System.Windows.Forms.Timer tmrNetPositionChange;
        private System.Windows.Forms.Label lblNetPositions;
        private System.Windows.Forms.Label lblNetExposures;
        private System.Windows.Forms.ListView lstNetExposures;
        private System.Windows.Forms.Panel pnlNetPositionSubPanel;
        private System.Windows.Forms.Panel pnlNetExposureSubPanel;
        private System.Windows.Forms.Panel pnlConsole;
        private System.Windows.Forms.Splitter splitterNetPosition;
        private System.Windows.Forms.Splitter splitterDisplay;
        /// <summary>
        /// components owns the two timers, the colour provider and the validation provider, so
        /// disposing it in Dispose releases all of them together.
        /// </summary>
        private IContainer components = null;
        private Controls.InstrumentSelectorSingle instrumentCombo2;
        private Controls.ClientAccountSelector clientAccountSelector;
        private System.Windows.Forms.Panel panelAccountInstrument;
        private System.Windows.Forms.Panel panelAllocationKey;
        /// <summary>
        /// allocationKeySelector sits in panelAllocationKey, which UpdatePanelVisibility shows only
        /// for pre-allocation accounts. The key selected here goes into order allocation
        /// parameters, validation data and launched modules, and it is cleared after each trade.
        /// </summary>
        private AllocationKeySelector allocationKeySelector;
        /// <summary>
        /// validationProvider shows the current ValidationResult beside the header controls.
        /// InitializeValidation maps result field names to controls, and ValidateAccountSelection
        /// returns early when this provider has a validator of its own.
        /// </summary>
        private Controls.ValidationProvider validationProvider;
        private Label lbAllocation;

        #endregion

        #region Methods

        /// <summary>
        /// Creates the child controls, sizes and positions them from the resource file through
        /// ApplyResources, and wires their event handlers. Layout is suspended on every container
        /// before the build and resumed at the end, so adding controls does not trigger repeated
        /// layout passes. The order in which panels are added to the module affects how the docked
        /// display, splitter, exposure panel and header share space.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DalnezaForexBoard));
            this.pnlHeader = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this.panelAllocationKey = new System.Windows.Forms.Panel();
            this.lbAllocation = new System.Windows.Forms.Label();
            this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
            this.panelAccountInstrument = new System.Windows.Forms.Panel();
            this.lblInstrument = new System.Windows.Forms.Label();
            this.instrumentCombo2 = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
            this.clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this.pnlDisplay = new System.Windows.Forms.Panel();
            this.tmrAccount = new System.Windows.Forms.Timer(this.components);
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.pnlExposure = new System.Windows.Forms.Panel();
            this.pnlNetExposureSubPanel = new System.Windows.Forms.Panel();
            this.lstNetExposures = new System.Windows.Forms.ListView();
            this.lblNetExposures = new System.Windows.Forms.Label();
            this.splitterNetPosition = new System.Windows.Forms.Splitter();
            this.pnlNetPositionSubPanel = new System.Windows.Forms.Panel();
            this.lstNetPositions = new System.Windows.Forms.ListView();
            this.lblNetPositions = new System.Windows.Forms.Label();
            this.pnlConsole = new System.Windows.Forms.Panel();
            this.chkShowAll = new System.Windows.Forms.CheckBox();
            this.tmrNetPositionChange = new System.Windows.Forms.Timer(this.components);
            this.splitterDisplay = new System.Windows.Forms.Splitter();
            this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.pnlHeader.SuspendLayout();
            this.panelAllocationKey.SuspendLayout();
            this.panelAccountInstrument.SuspendLayout();
            this.pnlExposure.SuspendLayout();
            this.pnlNetExposureSubPanel.SuspendLayout();
            this.pnlNetPositionSubPanel.SuspendLayout();
            this.pnlConsole.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.panelAllocationKey);
            this.pnlHeader.Controls.Add(this.panelAccountInstrument);
            resources.ApplyResources(this.pnlHeader, "pnlHeader");
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.ToolTipProvider = this.ModuleToolTip;
            this.pnlHeader.CollapsedChanged += new System.EventHandler(this.pnlHeader_CollapsedChanged);
            // 
            // panelAllocationKey
            // 
            this.panelAllocationKey.Controls.Add(this.lbAllocation);
            this.panelAllocationKey.Controls.Add(this.allocationKeySelector);
            resources.ApplyResources(this.panelAllocationKey, "panelAllocationKey");
            this.panelAllocationKey.Name = "panelAllocationKey";
            // 
            // lbAllocation
            // 
            this.lbAllocation.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lbAllocation, "lbAllocation");
            this.lbAllocation.Name = "lbAllocation";
            // 
            // allocationKeySelector
            // 
            this.allocationKeySelector.AutoCheckboxVisible = false;
            this.allocationKeySelector.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(265, 20);
            this.allocationKeySelector.CheckboxAutoWithd = 105;
            this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(189, -1);
            this.allocationKeySelector.CheckboxPositionBuildupTooltip = "";
            this.allocationKeySelector.CheckboxPositionBuildupVisible = false;
            this.allocationKeySelector.CheckboxPositionBuildupWidth = 264;
            this.allocationKeySelector.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.allocationKeySelector.ComboBoxWidth = 179;
            resources.ApplyResources(this.allocationKeySelector, "allocationKeySelector");
            this.allocationKeySelector.Name = "allocationKeySelector";
            this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(200, -1);
            this.allocationKeySelector.PreviewButtonShowArrow = false;
            this.allocationKeySelector.PreviewButtonVisible = false;
            this.allocationKeySelector.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.Normal;
            this.allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelector_AllocationKeySelectionChanged);
            // 
            // panelAccountInstrument
            // 
            this.panelAccountInstrument.Controls.Add(this.lblInstrument);
            this.panelAccountInstrument.Controls.Add(this.instrumentCombo2);
            this.panelAccountInstrument.Controls.Add(this.clientAccountSelector);
            resources.ApplyResources(this.panelAccountInstrument, "panelAccountInstrument");
            this.panelAccountInstrument.Name = "panelAccountInstrument";
            // 
            // lblInstrument
            // 
            this.lblInstrument.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblInstrument, "lblInstrument");
            this.lblInstrument.Name = "lblInstrument";
            // 
            // instrumentCombo2
            // 
            resources.ApplyResources(this.instrumentCombo2, "instrumentCombo2");
            this.instrumentCombo2.Name = "instrumentCombo2";
            this.instrumentCombo2.SelectorFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.instrumentCombo2.ToolTipProvider = this.ModuleToolTip;
            this.instrumentCombo2.InstrumentSelected += new System.ComponentModel.CancelEventHandler(this.instrumentCombo_InstrumentSelected);
            // 
            // clientAccountSelector
            // 
            resources.ApplyResources(this.clientAccountSelector, "clientAccountSelector");
            this.clientAccountSelector.AllowDrop = true;
            this.clientAccountSelector.EnableAllClientsSelection = true;
            this.clientAccountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
            this.clientAccountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
            this.clientAccountSelector.Name = "clientAccountSelector";
            // 
            // pnlDisplay
            // 
            this.pnlDisplay.BackColor = System.Drawing.SystemColors.Window;
            this.pnlDisplay.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.pnlDisplay, "pnlDisplay");
            this.pnlDisplay.Name = "pnlDisplay";
            // 
            // tmrAccount
            // 
            this.tmrAccount.Interval = 2000;
            // 
            // pnlExposure
            // 
            this.pnlExposure.Controls.Add(this.pnlNetExposureSubPanel);
            this.pnlExposure.Controls.Add(this.splitterNetPosition);
            this.pnlExposure.Controls.Add(this.pnlNetPositionSubPanel);
            this.pnlExposure.Controls.Add(this.pnlConsole);
            resources.ApplyResources(this.pnlExposure, "pnlExposure");
            this.pnlExposure.Name = "pnlExposure";
            this.pnlExposure.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlExposure_MouseDown);
            // 
            // pnlNetExposureSubPanel
            // 
            this.pnlNetExposureSubPanel.Controls.Add(this.lstNetExposures);
            this.pnlNetExposureSubPanel.Controls.Add(this.lblNetExposures);
            resources.ApplyResources(this.pnlNetExposureSubPanel, "pnlNetExposureSubPanel");
            this.pnlNetExposureSubPanel.Name = "pnlNetExposureSubPanel";
            // 
            // lstNetExposures
            // 
            resources.ApplyResources(this.lstNetExposures, "lstNetExposures");
            this.lstNetExposures.Name = "lstNetExposures";
            this.lstNetExposures.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lstNetExposures.TabStop = false;
            this.lstNetExposures.UseCompatibleStateImageBehavior = false;
            this.lstNetExposures.View = System.Windows.Forms.View.List;
            this.lstNetExposures.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstNetExposures_ColumnClick);
            // 
            // lblNetExposures
            // 
            resources.ApplyResources(this.lblNetExposures, "lblNetExposures");
            this.lblNetExposures.Name = "lblNetExposures";
            // 
            // splitterNetPosition
            // 
            this.splitterNetPosition.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.splitterNetPosition, "splitterNetPosition");
            this.splitterNetPosition.Name = "splitterNetPosition";
            this.splitterNetPosition.TabStop = false;
            this.splitterNetPosition.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterNetPosition_SplitterMoved);
            // 
            // pnlNetPositionSubPanel
            // 
            this.pnlNetPositionSubPanel.Controls.Add(this.lstNetPositions);
            this.pnlNetPositionSubPanel.Controls.Add(this.lblNetPositions);
            resources.ApplyResources(this.pnlNetPositionSubPanel, "pnlNetPositionSubPanel");
            this.pnlNetPositionSubPanel.Name = "pnlNetPositionSubPanel";
            // 
            // lstNetPositions
            // 
            this.lstNetPositions.AllowDrop = true;
            resources.ApplyResources(this.lstNetPositions, "lstNetPositions");
            this.lstNetPositions.Name = "lstNetPositions";
            this.lstNetPositions.ShowItemToolTips = true;
            this.lstNetPositions.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lstNetPositions.UseCompatibleStateImageBehavior = false;
            this.lstNetPositions.View = System.Windows.Forms.View.List;
            this.lstNetPositions.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstNetPositions_ColumnClick);
            this.lstNetPositions.ItemActivate += new System.EventHandler(this.lstNetPositions_ItemActivate);
            this.lstNetPositions.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lstNetPositions_ItemDrag);
            this.lstNetPositions.SelectedIndexChanged += new System.EventHandler(this.lstNetPositions_SelectedIndexChanged);
            this.lstNetPositions.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstNetPositions_DragEnter);
            this.lstNetPositions.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstNetPositions_KeyUp);
            // 
            // lblNetPositions
            // 
            resources.ApplyResources(this.lblNetPositions, "lblNetPositions");
            this.lblNetPositions.Name = "lblNetPositions";
            // 
            // pnlConsole
            // 
            this.pnlConsole.Controls.Add(this.chkShowAll);
            resources.ApplyResources(this.pnlConsole, "pnlConsole");
            this.pnlConsole.Name = "pnlConsole";
            // 
            // chkShowAll
            // 
            resources.ApplyResources(this.chkShowAll, "chkShowAll");
            this.chkShowAll.Name = "chkShowAll";
            this.chkShowAll.CheckedChanged += new System.EventHandler(this.chkShowAll_CheckedChanged);
            // 
            // tmrNetPositionChange
            // 
            this.tmrNetPositionChange.Tick += new System.EventHandler(this.tmrNetPositionChange_Tick);
            // 
            // splitterDisplay
            // 
            this.splitterDisplay.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.splitterDisplay, "splitterDisplay");
            this.splitterDisplay.Name = "splitterDisplay";
            this.splitterDisplay.TabStop = false;
            this.splitterDisplay.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterDisplay_SplitterMoved);
            // 
            // validationProvider
            // 
            this.validationProvider.ContainerControl = this;
            // 
            // DalnezaForexBoard
            // 
            this.AllowDrop = true;
            this.Controls.Add(this.pnlDisplay);
            this.Controls.Add(this.splitterDisplay);
            this.Controls.Add(this.pnlExposure);
            this.Controls.Add(this.pnlHeader);
            resources.ApplyResources(this, "$this");
            this.Name = "DalnezaForexBoard";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DalnezaForexBoard_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.DalnezaForexBoard_DragEnter);
            this.pnlHeader.ResumeLayout(false);
            this.panelAllocationKey.ResumeLayout(false);
            this.panelAccountInstrument.ResumeLayout(false);
            this.pnlExposure.ResumeLayout(false);
            this.pnlNetExposureSubPanel.ResumeLayout(false);
            this.pnlNetPositionSubPanel.ResumeLayout(false);
            this.pnlConsole.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Gets the <see cref="InstrumentTypes"/> supported by DalnezaForexBoard.
        /// </summary>
        protected override InstrumentTypes InstrumentTypes
        {
            // Forex is passed on to the instrument selector, the account selector,
            // persisted-instrument lookup and parameter parsing. Its category also picks the icon
            // shown in the instrument selector.
            get { return InstrumentTypes.Forex; }
        }

        /// <summary>
        /// Gets the <see cref="ModulePropertiesCommon"/> instance for this module.
        /// </summary>
        protected override ModulePropertiesCommon ModuleProperties
        {
            // Gives the base class the same ForexBoardModuleProperties instance that this class
            // reads and writes directly, so settings changed here are the ones the base persists.
            get { return this._moduleProperties; }
        }

        /// <summary>
        /// True when the selected account is a pre-allocation account. UpdatePanelVisibility and
        /// pnlHeader_CollapsedChanged use it to show the allocation key row and size the header,
        /// and SetHeaderPanelText uses it to append the key name to the collapsed header text.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected bool AllocationPanelVisible
        {
            get { return this.clientAccountSelector.SelectedAccount.IsPreAllocationAccount; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DalnezaForexBoard"/> class.
        /// </summary>
        public DalnezaForexBoard()
        {
            // The controls must exist before anything below touches the timers, selectors or
            // panels, so InitializeComponent runs first.
            this.InitializeComponent();
            // Font-based autoscaling with a 6x13 base lets the layout loaded from resources scale
            // with the system font.
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;

            // These are the fields requested for each board instrument. The net position feed
            // requests only Mid, through _netPositionFieldSubscriptions.
            this.ChangeSubscribedFieldsTo(new List<PriceFeedField> {
                    PriceFeedField.InstrumentDescription,
                    PriceFeedField.ContractSpecification,
                    PriceFeedField.HighPrice,
                    PriceFeedField.LowPrice,
                    PriceFeedField.OpenPrice,
                    PriceFeedField.BidPrice,
                    PriceFeedField.AskPrice,
                    PriceFeedField.BidSize,
                    PriceFeedField.AskSize,
                    PriceFeedField.TradingStatus,
                    PriceFeedField.MidPrevious,
                    PriceFeedField.HighAndLowTimestamp,
                    PriceFeedField.PriceAttributes,
                    PriceFeedField.ImpliedVolatility,
                    PriceFeedField.Tradable,
                    PriceFeedField.TradingFrozen });

            // The account timer is wired here rather than in InitializeComponent and stays
            // disabled until accountSelector_AccountSelected starts it.
            this.tmrAccount.Enabled = false;
            this.tmrAccount.Interval = 2000;
            this.tmrAccount.Tick += new EventHandler(this.tmrAccount_Tick);
            
            // The net position timer is wired to its tick handler in InitializeComponent. Here it
            // only gets its 300 ms step and starts disabled.
            this.tmrNetPositionChange.Enabled = false;
            this.tmrNetPositionChange.Interval = 300;

            // These assignments replace the field initialisers; readonly fields may still be set
            // in a constructor. New and updated rows take their colours from shared resources,
            // while expired and to-hide rows share the same red.
            this._colorNew = ClientStation.Resources.GetColor(ColorType.SideNetPositionInAlert);
            this._colorUpdated = ClientStation.Resources.GetColor(ColorType.SideNetPositionDisclosed);
            this._colorExpired = Color.FromArgb(255, 70, 70);
            this._colorToHide = Color.FromArgb(255, 70, 70);

            // The properties object takes this module, so it is created once the controls exist.
            // UpdatePanelVisibility reads its header and exposure flags, so that call must follow.
            this._moduleProperties = new ForexBoardModuleProperties(this);
            this.UpdatePanelVisibility();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="DalnezaForexBoard"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check means a repeated Dispose(true) skips the detach steps and goes
            // straight to the base call.
            if (disposing && !this.IsDisposed)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                // Detaches from the shell's flash timer and the display host events so they stop
                // calling into this disposed module.
                if (this.Shell != null)
                {
                    this.Shell.TimerFlash -= this.Shell_TimerFlash;
                }

                if (this.DisplayHost != null)
                {
                    this.DisplayHost.CurrentAmountChanged -= this.Host_CurrentAmountChanged;
                    this.DisplayHost.CurrentInstrumentChanged -= this.Host_CurrentInstrumentChanged;
                }

                // The feed is disposed and set to null. HandleNetPositionPriceFeedSuspension,
                // ClearNetExposureList and MaintainNetPositionSubscriptions check for null, so
                // they do nothing afterwards.
                if (this._netPositionPriceFeed != null)
                {
                    this._netPositionPriceFeed.Dispose();
                    this._netPositionPriceFeed = null;
                }

                if (this.lstNetPositions != null)
                {
                    // Detaches the shared ClientStation.Resources.Icons list assigned in
                    // SetupNetPositionList before the base dispose runs.
                    this.lstNetPositions.SmallImageList = null;
                }
            }

            base.Dispose(disposing);
        }

        #region Module linking

        /// <summary>
        /// Gets a value indicating the currently supported Module Linking version.
        /// </summary>
        public override int SupportedModuleLinkingVersion
        {
            // Version 1 of module linking is the one whose state ModuleLinkingCurrentState
            // reports: the current instrument and the selected account.
            get { return 1; }
        }

        /// <summary>
        /// Gets a list of <see cref="NotifyEventArgs"/> containing the module's current state if it supports the module linking.
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                // Two notifications are replayed to linked modules. The instrument contract is
                // null when no board instrument is current (see GetCurrentInstrumentContract).
                return new NotifyEventArgs[]
                {
                    new NotifyEventArgs(ClientStationEvent.CurrentInstrumentChanged, this.GetCurrentInstrumentContract()),
                    new NotifyEventArgs(ClientStationEvent.CurrentAccountChanged, this.clientAccountSelector.SelectedAccount)
                };
            }
        }

        #endregion

        #region IModule Members

        /// <summary>
        /// Initializes the module.
        /// </summary>
        protected override void ModuleInitialize()
        {
            base.ModuleInitialize();

            // EnableNotify stays false until the last line of this method, so the property writes
            // made while importing parameters and syncing splitters happen with notification
            // disabled.
            this._moduleProperties.EnableNotify = false;

            this.UpdatePanelVisibility();

            // Order matters. The net position columns and sorter are built first, then the cache,
            // then SetupNetPositionPriceFeed, which also builds the exposure list columns before
            // fetching and attaching the feed.
            this.SetupNetPositionList();
            this.SetupNetPositionsCache();
            this.SetupNetPositionPriceFeed();

            // The selector lists the shell's instruments limited to Forex, and its icon follows
            // the Forex category. EnableSelectionOfNoItem allows
            // instrumentCombo_InstrumentSelected to clear the selection after each pick.
            this.instrumentCombo2.Initialize( 
                this.Shell,
                null,
                this.Shell.Instruments,
                this.InstrumentTypes,
                ForexOptionStrategyTypes.None,
                InstrumentDisplayMode.All,
                null);
            this.instrumentCombo2.SetCurrentItemImageIndex(
                ClientStation.Resources.GetIconIndex(
                    UIHelper.GetCategoryIconId(
                        InstrumentData.GetInstrumentCategory(this.InstrumentTypes))));
            this.instrumentCombo2.EnableSelectionOfNoItem = true;

            // Saved properties are imported before instruments are created from the parameters, so
            // the Account set on each new PriceListInstrument is the saved one. The true argument
            // suppresses notification for that initial add.
            this._moduleProperties.ImportParameters(this.Parameters);
            this.AddInstrumentsFromModuleParameters(this.Parameters, true);

            this.SetTitle();

            // LoadDisplayComponent installs the BoardDisplay as DisplayHost.CurrentView. Many
            // later handlers call into CurrentView, so they depend on this step.
            this.LoadDisplayComponent();

            // A stored zero means no saved position, so the current panel width is written back
            // instead and the property is nonzero from then on. For example, a saved 240 sets the
            // width to 240, while a saved 0 with a 200-wide panel stores 200.
            if (0 != this._moduleProperties.SplitterDisplayX)
            {
                this.pnlExposure.Width = this._moduleProperties.SplitterDisplayX;
            }
            else
            {
                this._moduleProperties.SplitterDisplayX = this.pnlExposure.Width;
            }

            // Same rule for the vertical splitter between the net position and net exposure lists:
            // a nonzero saved position is applied, otherwise the current SplitPosition is
            // recorded.
            if (0 != this._moduleProperties.SplitterNetPositionY)
            {
                this.splitterNetPosition.SplitPosition = this._moduleProperties.SplitterNetPositionY;
            }
            else
            {
                this._moduleProperties.SplitterNetPositionY = (int)this.splitterNetPosition.SplitPosition;
            }
            
            this.MinimumSize = SizeMatters.ToSize(this.ModuleItem.MinimumSize);

            // Focus goes to the instrument selector only when the header is shown and expanded;
            // otherwise focus is left where it is.
            if (this._moduleProperties.HeaderPanelVisible && !this._moduleProperties.HeaderPanelCollapsed)
            {
                this.SelectNextControl(this.clientAccountSelector, true, true, true, true);
                this.instrumentCombo2.Focus();
            }

            this.InitializeValidation();
            
            // SubscriptionPending is set before SetupAccounts initialises the account selector and
            // wires the handlers that react to account and client changes.
            this.SubscriptionPending = true;
            this.SetupAccounts();

            this.allocationKeySelector.ClientInformation = this.ServiceProvider.GetService<IClientInformation>();
            // ModuleInitialized gates OnSizeChanged, both splitter handlers and the alert repaint.
            // Until this line, resizes and splitter moves made during setup do not overwrite saved
            // sizes.
            this.ModuleInitialized = true;
            this._moduleProperties.EnableNotify = true;
        }

        /// <summary>
        /// Initializes the validation for the module header.
        /// </summary>
        private void InitializeValidation()
        {
            // Result fields named AllocationKey and PositionBuildUp both point at the allocation
            // selector. Account errors point at the inner account selector rather than the
            // combined client/account control.
            UIHelper.InitializeValidationProvider(this.validationProvider);
            this.validationProvider.AddMapping("AllocationKey", this.allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
            this.validationProvider.AddMapping("PositionBuildUp", this.allocationKeySelector, ErrorIconAlignment.MiddleLeft, 2);
            this.validationProvider.AddMapping("Account", this.clientAccountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);
        }

        /// <summary>
        /// Stores the module's state into the given IPersistedDataSetter object.
        /// </summary>
        /// <param name="data">The object onto which state should be saved.</param>
        /// <param name="workspaceClosing">Indicates whether the module is being persisted as part of workspace closing.</param>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            // The view writes its current settings into the properties first, so the export that
            // follows includes them. The instrument list is persisted last.
            this.SaveDisplaySettings();
            this._moduleProperties.ExportModuleState(data);
            this.PersistInstrumentList(data);
        }

        /// <summary>
        /// Handles notifications sent to the module.
        /// </summary>
        /// <param name="sender">The sender of the notification.</param>
        /// <param name="e">The notification arguments.</param>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // e.Data is passed on as a NotificationMessage, or null when it is some other type.
            // The handler's branches read e.Data themselves when they need it.
            this.ModuleOnNotifyHandler(sender, e, e.Data as NotificationMessage);
        }

        private void ModuleOnNotifyHandler(object sender, NotifyEventArgs e, NotificationMessage message)
        {
            ClientStationEvent eventType = e.EventType;
            // Event types not listed below fall through the switch and are ignored.
            switch (eventType)
            {
                // After an RFQ response, TradeEnabled is cleared on each board instrument and
                // IsTradingEnabled is re-read before revalidation. Only then are view states reset
                // and every instrument repainted.
                case ClientStationEvent.ReceivedRfqResponse:
                    {
                        foreach (var instrument in this.InstrumentList)
                        {
                            instrument.TradeEnabled = false;
                            instrument.IsTradingEnabled = this.IsTradingEnabled;
                            this.ValidateTrade(instrument);
                        }

                        this.DisplayHost.CurrentView.ResetStates();
                        this.DisplayHost.RefreshAllInstruments();
                    }

                    break;
                case ClientStationEvent.OnLinkDown:
                    {
                        // On link loss, the module is marked disconnected, net position feed
                        // subscriptions are dropped, prices are reset and repainted, and UpdateUI
                        // disables the selectors and display panel.
                        this.IsDisconnected = true;
                        this.UnsubscribeNetPositionFeed();
                        foreach( var instrument in this.InstrumentList)
                        {
                            instrument.ResetValues();
                        }

                        this.DisplayHost.RefreshAllInstruments();
                        this.DisplayHost.CurrentView.ResetStates();
                        this.UpdateUI();
                    }

                    break;
                case ClientStationEvent.OnLinkUp:
                    {
                        // Host_CurrentInstrumentChanged returns early when the view's current
                        // instrument is the same object with the same UniqueId. So on link restore
                        // it only revalidates and notifies linked modules if the current
                        // instrument changed while the link was down.
                        this.IsDisconnected = false;

                        // Resubscribe all instruments
                        this.Host_CurrentInstrumentChanged(this, new EventArgs());

                        foreach (var instrument in this.InstrumentList)
                        {
                            instrument.TradeEnabled = false;
                            instrument.IsTradingEnabled = this.IsTradingEnabled;
                            this.ValidateTrade(instrument);
                        }

                        this.DisplayHost.RefreshAllInstruments();
                        this.DisplayHost.CurrentView.ResetStates();
                        this.UpdateUI();

                        // Net value feeds are resubscribed after the board instruments have been
                        // revalidated and the controls re-enabled.
                        this.SubscribeNetValuesFeeds();
                    }

                    break;
                case ClientStationEvent.PreferencesAdded:
                    {
                        // Refresh the roll recently traded instrument list
                        this.instrumentCombo2.RefreshRecentlyTradedInstruments();
                    }
                    break;
                #region Listen for account changes
                case ClientStationEvent.AccountChanged:
                    // An account change resubscribes the net value feeds. The new data then comes
                    // back through UpdateNetPositionList and UpdateNetOrdersList.
                    this.SubscribeNetValuesFeeds();
                    break;
                #endregion

                case ClientStationEvent.SystemParameterChanged:
                // Both events fall into the same block: each board instrument is revalidated
                // against the new parameters, then the view is repainted and its states reset.
                case ClientStationEvent.RoundRobinOrderTypesChanged:
                {
                    foreach (var instrument in this.InstrumentList)
                    {
                        this.ValidateTrade(instrument);
                    }

                    this.DisplayHost.RefreshAllInstruments();
                    this.DisplayHost.CurrentView.ResetStates();
                }

                    break;
                case ClientStationEvent.Notify:
                    {
                        // Check if this is a notify for animation
                        if (e.Data.ToString() == NotifyTradeMakeAdvertisingAnimation)
                        {
                            // Animation counts as on only for the ShowAll setting; any other
                            // setting value turns it off.
                            this.TradeMakerAdvertisingAnimation =
                                (this.Shell.Settings.TradeMakerAdvertisingAnimation ==
                                 FrontEnd.ClientStation.TradeMakerAdvertisingAnimation.ShowAll);

                            // Reset the flash state of all of our net positions
                            if (this.TradeMakerAdvertisingAnimation)
                            {
                                // Clearing Flashed lets every position still in alert flash again.
                                // Shell_TimerFlash only animates positions with Flashed false.
                                foreach (var np in this._netPositions)
                                {
                                    np.Flashed = false;
                                }

                                // If we don't have the timer flashed handler set and we are showing flashes, then turn it on
                                if (!this._timerFlashSubscribed)
                                {
                                    // The _timerFlashSubscribed flag stops the handler from being
                                    // added twice. Shell_TimerFlash detaches itself and clears the
                                    // flag once nothing is left flashing.
                                    this.Shell.TimerFlash += this.Shell_TimerFlash;
                                    this._timerFlashSubscribed = true;
                                }
                            }
                        }
                        else if (e.Data.ToString() == NotifyShowForexSpread)
                        {
                            // Spread visibility lives in the display settings, so the view reloads
                            // them from the module properties.
                            this.UpdateDisplaySettings();
                        }
                        else if (e.Data.ToString() == NotifyUseSecondAlternativePriceColors)
                        {
                            this.DisplayHost.RefreshAllInstruments();
                        }
                    }
                    break;
                case ClientStationEvent.AllocationDataRefresh:
                    // Both the selector and its client information are checked for null before the
                    // allocation data is refreshed, because the client information is only
                    // assigned near the end of ModuleInitialize.
                    if (!ReferenceEquals(null, this.allocationKeySelector))
                    {
                        if (!ReferenceEquals(null, this.allocationKeySelector.ClientInformation))
                        {
                            this.allocationKeySelector.ClientInformation.RefreshAllocationData();
                        }
                    }

                    break;
                case ClientStationEvent.CurrentInstrumentChanged:
                {
                    // Add handling for when an Instrument has been "selected" on another Module that has module linking turned on
                    this.HandleNotification(e.Data as InstrumentContract);
                    // The as cast yields null when the payload is not an InstrumentContract. The
                    // HandleNotification overload then receives that null.
                    break;
                }

                case ClientStationEvent.CurrentAccountChanged:
                {
                    // Same pattern for account linking: a payload that is not an Account arrives
                    // as null.
                    this.HandleNotification(e.Data as Account);
                    break;
                }

                case ClientStationEvent.ModuleLinkingGroupChanged:
                {
                    // Display settings are reloaded and the selector takes the group the shell now
                    // reports for this module.
                    this.UpdateDisplaySettings();
                    this.instrumentCombo2.ModuleLinkingGroup = this.Shell.ModuleLinkingGroups.GetGroup(this);
                    break;
                }
            }
        }

        /// <summary>
        /// Suspends the module, usually because it has been docked.
        /// </summary>
        protected override void ModuleSuspend()
        {
            // HandleNetPositionPriceFeedSuspension suspends or resumes the mid-price feed from the
            // exposure panel setting and ModuleIsSuspended. View states are reset after the base
            // suspension.
            this.HandleNetPositionPriceFeedSuspension();
            base.ModuleSuspend();
            this.DisplayHost.CurrentView.ResetStates();
        }

        /// <summary>
        /// Initialize for reuse.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            // Don't replace instrument with values from ModuleParameters - if we want them, pick it up in ModuleOnParametersUpdated
            if (!this.AddInstrumentsFromModuleParameters(parameters, false))
            {
                // Account and client from the parameters are applied only when the parameters
                // added no instruments. When instruments were added, the module keeps its current
                // account.
                if (parameters.IsAccountValid)
                {
                    this.clientAccountSelector.SetSelectedAccountId(parameters.Account, false);
                }

                if (parameters.IsClientIdValid)
                {
                    this.clientAccountSelector.SetSelectedClientId(parameters.ClientId);
                }
            }

            // The allocation row may appear or disappear with the account. The method reports
            // success whichever branch ran.
            this.UpdatePanelVisibility();
            return true;
        }

        /// <summary>
        /// Resume after being undocked.
        /// </summary>
        protected override void ModuleResume()
        {
            // The feed decision is re-evaluated so the mid-price feed resumes if the exposure
            // panel is shown.
            this.HandleNetPositionPriceFeedSuspension();
            base.ModuleResume();
        }

        #endregion

        #region PricesModuleBase Overrides

        /// <summary>
        /// Handler for when the current locale changes.
        /// </summary>
        /// <param name="sender">Locale change notifier.</param>
        /// <param name="e">The current locale.</param>
        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            // Besides repainting the board, both net lists reformat their amounts in place so the
            // text follows the new locale's number format.
            this.DisplayHost.RefreshAllInstruments();
            this.ReformatNetPositionAmounts();
            this.ReformatNetExposureAmounts();
        }

        /// <summary>
        /// Override to build a context menu for this module.
        /// </summary>
        /// <param name="sender">The originator of the request for a context menu.</param>
        /// <param name="menu">The context menu to populate.</param>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            this.BuildContextMenu(sender, menu);
        }

        /// <summary>
        /// Adds the common module context menu items to the given context menu.
        /// </summary>
        /// <param name="sender">The object that is calling this method.</param>
        /// <param name="menu">The context menu to build onto.</param>
        public override void BuildContextMenu(object sender, System.Windows.Forms.ContextMenuStrip menu)
        {
            bool hasInstrument;
            // Board selection is read first; it is used when the menu is not treated as coming
            // from the net position list.
            IList<PriceListInstrument> selectedInstruments = this.DisplayHost.GetSelectedInstruments();
            // The flag is reset on each build. CopySelectionToClipboard, AddToFavorites and
            // ContextMenuModule_OnClick read it later, so it describes where the most recent menu
            // was opened.
            this._contextMenuFromNetPositionList = false;

            // The menu counts as coming from the net position list when it was opened with the
            // Apps key while that list had focus, or when the mouse is over the list, and only if
            // a net position row is selected.
            Rectangle netPositionListArea = this.lstNetPositions.RectangleToScreen(this.lstNetPositions.ClientRectangle);

            if (this._contextMenuTriggeredByKeyBoard || netPositionListArea.Contains(Control.MousePosition))
            {
                if (this._currentNetPositionInstrument != null)
                {
                    this._contextMenuFromNetPositionList = true;
                }
            }

            // The mouse counts as over the instrument panel only when the cursor is inside the
            // view's client area and a board instrument is current.
            bool mouseOverInstrumentPanel = false;
            Control view = DisplayHost.CurrentView as Control;

            if (view != null)
            {
                if (view.RectangleToScreen(view.ClientRectangle).Contains(Control.MousePosition) &&
                    this._currentInstrument != null)
                {
                    mouseOverInstrumentPanel = true;
                }
            }

            // The keyboard flag is consumed here, so a later mouse-opened menu is judged by cursor
            // position alone.
            this._contextMenuTriggeredByKeyBoard = false;

            // From the net position list, a selected row is required. Otherwise a current board
            // instrument or a nonempty board selection is enough. For example, no current
            // instrument with two selected tiles still enables Copy.
            hasInstrument = this._contextMenuFromNetPositionList
                    ? this._currentNetPositionInstrument != null
                    : (this._currentInstrument != null || (selectedInstruments != null && selectedInstruments.Count > 0));

            // Menu items are built fresh on each call, with click handlers bound to this module.
            var instrumentMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuInstrumentSubMenu);
            var settingsMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
            var addNewInstrument = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddNewInstrument, null, this.ContextMenuAddNewInstrument_OnClick);
            var addToFavorites = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuAddToFavorites, null, this.ContextMenuAddToFavorites_OnClick);
            var dissolveGroup = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuDissolveInstrumentGroup, null, this.ContextMenuDissolveGroup_OnClick);
            var copyMenu = ContextMenuHelper.MakeModuleMenuCopyItem(this.ContextMenuEditCopy_OnClick);
            var cutMenu = ContextMenuHelper.MakeModuleMenuCutItem(this.ContextMenuEditCut_OnClick);
            var pasteMenu  = ContextMenuHelper.MakeModuleMenuPasteItem(this.ContextMenuEditPaste_OnClick);
            var deleteMenu = ContextMenuHelper.MakeModuleMenuDeleteItem(this.ContextMenuEditRemove_OnClick);
            var deleteAllMenu = ContextMenuHelper.MakeModuleMenuDeleteAllItem(this.ContextMenuEditRemoveAll_OnClick);
            var headerPanel = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHeaderPanel, null, this.ContextMenuHeaderPanel_OnClick);
            var exposurePanel = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuExposurePanel, null, this.ContextMenuExposurePanel_OnClick);
            var showNetPosition = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowNetPosition, null, this.ContextMenuShowNetPosition_OnClick);
            var showHighLow = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowHighLow, null, this.ContextMenuShowHighLow_OnClick);
            var editAmounts = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.AmountEditAmount1, null, this.ContextMenuEditAmounts_OnClick);

            // Paste option should be enabled only if we have data to paste, otherwise it must be disabled
            var isDataAvailable = Clipboard.GetDataObject();
            // Paste is enabled only when the clipboard contents parse into instruments through
            // DragAssist.
            var pasteDragAssist = new DragAssist();
            var canPaste = pasteDragAssist.PopulateFromDataObject(isDataAvailable);

            // Adding is disabled at the cap: with 50 instruments on the board, the Add item is
            // greyed out.
            addNewInstrument.Enabled = this.InstrumentList.Count < MaxInstrumentsCount;
            addToFavorites.Enabled = hasInstrument;
            dissolveGroup.Enabled = (this.InstrumentMode == PriceListInstrumentMode.Group);
            copyMenu.Enabled = hasInstrument;
            // Cut and Delete act on the board selection, so they are disabled when the menu comes
            // from a net position row.
            cutMenu.Enabled = hasInstrument && !this._contextMenuFromNetPositionList;
            pasteMenu.Enabled = canPaste;
            deleteMenu.Enabled = hasInstrument && !this._contextMenuFromNetPositionList;
            deleteAllMenu.Enabled = this.InstrumentList.Count > 0;
            headerPanel.Checked = this._moduleProperties.HeaderPanelVisible;
            exposurePanel.Checked = this._moduleProperties.ShowExposurePanel;
            showNetPosition.Checked = this._moduleProperties.ShowNetPosition;
            showHighLow.Checked = this._moduleProperties.ShowHighLow;

            // The amount editor item names a symbol. The current board instrument under the mouse
            // wins over a selected net position, and a net position without InstrumentData gets no
            // item.
            bool amountMenuItemSelected = false;
            if (mouseOverInstrumentPanel && this._currentInstrument != null)
            {
                editAmounts.Text = string.Format(editAmounts.Text, this._currentInstrument.InstrumentData.Symbol);
                amountMenuItemSelected = true;
            }
            else if (this._contextMenuFromNetPositionList && this._currentNetPositionInstrument != null)
            {
                if (this._currentNetPositionInstrument.InstrumentData != null)
                {
                    editAmounts.Text = string.Format(editAmounts.Text, this._currentNetPositionInstrument.InstrumentData.Symbol);
                    amountMenuItemSelected = true;
                }
            }

            // The image list is required here otherwise the Settings group will throw a null reference exception the
            // first time it is checked for null and some front end or back end optimisation kicks in.
            settingsMenu.DropDown.ImageList = menu.ImageList;
            // When no instrument qualifies, the editor item is disposed because it was created but
            // never placed in any menu.
            if (amountMenuItemSelected)
            {
                settingsMenu.DropDownItems.AddRange(new ToolStripItem[]
                {
                    editAmounts,
                    new ToolStripSeparator(),
                });
            }
            else
            {
                editAmounts.Dispose();
            }

            settingsMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                showNetPosition,
                showHighLow,
                headerPanel,
                exposurePanel,
            });

            // The image list is required here otherwise the Settings group will throw a null reference exception the
            // first time it is checked for null and some front end or back end optimisation kicks in.
            instrumentMenu.DropDown.ImageList = menu.ImageList;
            instrumentMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                addNewInstrument,
                addToFavorites,
                dissolveGroup,
                deleteAllMenu,
            });

            // Add the optional Instrument items.
            menu.Items.AddRange(new ToolStripItem[]
            {
                instrumentMenu,
            });

            // Get the alert state provider for the instrument alerts in the Modules. 
            IInstrumentStateProvider instrumentStateProvider = null;
            // With no alert provider, the modules section is built with a null state provider.
            if (this.AlertProvider != null)
            {
                instrumentStateProvider = this.AlertProvider.GetStateProvider(AlertType.Instrument);
            }

            // If the click was on an instrument in the Net Position grid...
            if (this._contextMenuFromNetPositionList && (this._currentNetPositionInstrument != null))
            {
                // When adding the modules, pass in the Net Position current Instrument
                ContextMenuHelper.AddModulesMenuSection(
                    menu.Items,
                    menu.ImageList,
                    this._currentNetPositionInstrument.InstrumentData,
                    this.ContextMenuModule_OnClick,
                    this.ModuleItem,
                    instrumentStateProvider);
            }
            else if (mouseOverInstrumentPanel && (this._currentInstrument != null) && (selectedInstruments.Count > 0))
            {
                // The modules section for a board instrument needs the mouse over the panel, a
                // current instrument and at least one selected tile. When neither this nor the net
                // position case holds, no modules section is added.
                ContextMenuHelper.AddModulesMenuSection(
                    menu.Items,
                    menu.ImageList,
                    this._currentInstrument.InstrumentData,
                    this.ContextMenuModule_OnClick,
                    this.ModuleItem,
                    instrumentStateProvider);
            }

            // Edit commands and the Settings submenu are appended after the optional modules
            // section.
            menu.Items.AddRange(new ToolStripItem[]
            {
                new ToolStripSeparator(),
                cutMenu,
                copyMenu,
                pasteMenu,
                deleteMenu,
                new ToolStripSeparator(),
                settingsMenu,
            });
        }

        /// <summary>
        /// Clear some fields after Ok.
        /// </summary>
        /// <param name="one">The trade instrument.</param>
        protected override void UpdateAfterTrade(PriceListInstrument one)
        {
            // Reset amount if option for trading safety settings "Clear order size after Ok" is enabled.
            if ((this.Shell.Settings.TradingSafetySettings & TradingSafetyFlags.ClearOrderSizeAfterOK) != 0)
            {
                // This is a bitwise flag test: the amount is zeroed only when
                // ClearOrderSizeAfterOK is set. The allocation key is cleared after every trade
                // regardless of that setting.
                one.Amount = 0;
            }

            // Reset the Allocation Key
            this.allocationKeySelector.SelectedAllocationKey = null;
        }

        /// <summary>
        /// Shows the instrument selector.
        /// </summary>
        protected override void ShowInstrumentSelector()
        {
            this.instrumentCombo2.ShowSelector();
        }

        /// <summary>
        /// Gets the current instrument.
        /// </summary>
        protected override PriceListInstrument CurrentInstrument
        {
            get { return this._currentInstrument; }
        }

        /// <summary>
        /// Select the account.
        /// </summary>
        /// <param name="item">The account</param>
        protected override void SelectAccount(Account item)
        {
            this.clientAccountSelector.SetSelectedAccount(item);
        }

        /// <summary>
        /// Determines whether an instrument could be added to the DalnezaForexBoard module's instrument list.
        /// </summary>
        /// <param name="instrument">Name of the instrument to be checked.</param>
        /// <returns><c>True</c> if <paramref name="instrument"/> could be added.</returns>
        public override bool IsValidToAdd(InstrumentData instrument)
        {
            // Both conditions are required, so non-tradable instruments are never added to this
            // board.
            return (instrument.IsValid && instrument.IsTradable);
        }

        /// <summary>
        /// Gets an instance of <see cref="PriceListInstrument"/> that can be added to the DalnezaForexBoard module's instrument list.
        /// </summary>
        /// <param name="ipd">The persisted data.</param>
        /// <param name="cp">Contract parameters.</param>
        /// <returns>An instance of <see cref="PriceListInstrument"/>.</returns>
        protected override PriceListInstrument GetInstrumentFromPersistData(InstrumentPersistData ipd, ContractParameters cp)
        {
            // The lookup ignores contract parameters. An invalid result yields null; otherwise the
            // new instrument gets the saved account, the trading flag, a fresh unique id and its
            // default amount.
            InstrumentData instrument = this.Shell.Instruments.GetInstrument(ipd, this.InstrumentTypes, InstrumentOptions.IgnoreContractParameters);

            if (instrument.IsValid)
            {
                PriceListInstrument plInstrument = new PriceListInstrument(instrument, this.Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>())
                {
                    Account = this._moduleProperties.Account,
                    IsTradingEnabled = this.IsTradingEnabled,
                    UniqueId = this.GetUniqueId(),
                };
                this.SetDefaultAmount(plInstrument);
                return plInstrument;
            }

            return null;
        }

        /// <summary>
        /// Gets the parameters for the Allocation Key selection.
        /// </summary>
        /// <returns>The allocation parameters.</returns>
        protected override AllocationParameters GetAllocationKeyParameters()
        {
            // With no key selected, null flows on to RequestPlaceOrder as the allocation settings.
            if (this.allocationKeySelector.SelectedAllocationKey == null)
            {
                return null;
            }
            else
            {
                return new AllocationParameters { AllocationKeyId = this.allocationKeySelector.SelectedAllocationKey.Id };
            }
        }

        /// <summary>
        /// Always return true for DalnezaForexBoard.
        /// </summary>
        protected override bool FilterOutNontradableInstruments()
        {
            return true;
        }

        /// <summary>
        /// Copies the selected instruments to the clipboard.
        /// </summary>
        public override void CopySelectionToClipboard()
        {
            IList<PriceListInstrument> instruments = this.DisplayHost.GetSelectedInstruments();

            // When the last menu came from the net position list, only that row's instrument is
            // copied, even if tiles are selected on the board.
            if (this._contextMenuFromNetPositionList)
            {
                instruments = new List<PriceListInstrument>
                {
                    this._currentNetPositionInstrument,
                };
            }

            // An empty selection leaves the clipboard untouched.
            if (instruments.Count > 0)
            {
                List<InstrumentData> clipboardInstruments = new List<InstrumentData>();

                for (int i = 0; i < instruments.Count; i++)
                {
                    clipboardInstruments.Add(instruments[i].InstrumentData);
                }

                DragAssist dragAssist = DragAssist.Create(clipboardInstruments);

                dragAssist.DoClipboard();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current selected account is DMA account.
        /// </summary>
        public override bool CurrentAccountIsDMA
        {
            get
            {
                return this.clientAccountSelector.SelectedAccount.IsDmaAccount;
            }
        }

        /// <summary>
        /// Moves focus to the next or previous control using the tab order.
        /// </summary>
        /// <param name="forward">True to move forward in tab order; false to move backward.</param>
        public override void MoveFocus(bool forward)
        {
            // Going forward, tabbing starts from the header when it is visible, otherwise from the
            // exposure panel.
            if (forward)
            {
                if (this.pnlHeader.Visible)
                {
                    this.SelectNextControl(this.pnlHeader, true, true, true, true);
                }
                else
                {
                    this.SelectNextControl(this.pnlExposure, true, true, true, true);
                }
            }
            else
            {
                // Going backward, focus goes to the Show All check box when the exposure panel is
                // visible. If only the header is visible, focus moves only when the header is
                // collapsed; an expanded header leaves focus unchanged. If neither is visible,
                // focus moves to the control before the header.
                if (this.pnlExposure.Visible)
                {
                    this.chkShowAll.Focus();
                }
                else if (this.pnlHeader.Visible)
                {
                    if (this.pnlHeader.Collapsed)
                    {
                        this.SelectNextControl(this.pnlHeader, true, true, true, true);
                    }
                }
                else
                {
                    this.SelectNextControl(this.pnlHeader, false, true, true, true);
                }
            }
        }

        #endregion IModule Members

        /// <summary>
        /// Grid column clicks take no action on this board.
        /// </summary>
        public override void HandleClick(PriceListGridColumn column, PriceListInstrument instrument)
        {
        }

        public override void AddInstrumentGroup(InstrumentPersistData pd, bool suppressNotification, bool reuseExistingInstruments)
        {
            // Persist data that names neither an instrument group nor a group collection is
            // ignored, and the board stays as it is.
            if (this.Shell.Instruments.GetInstrumentGroup(pd) == null && this.Shell.Instruments.GetInstrumentGroupCollection(pd) == null)
            {
                return;
            }

            List<PriceListInstrument> instruments = new List<PriceListInstrument>();
            // Group members are built before the board is cleared, so the current instruments are
            // removed only once the replacement list exists.
            this.CreateInstrumentGroup(pd, InstrumentOptions.IgnoreContractParameters, instruments);

            if (this.InstrumentList.Count > 0)
            {
                this.RemoveAllInstruments(suppressNotification);
            }

            // Group mode is switched before the members are added, so they join the board as a
            // group.
            this.SwitchGroupMode(pd);
            this.AddInstrument(instruments, suppressNotification);
        }

        /// <summary>
        /// Event handler for DisplayHost.CurrentAmountChanged event.
        /// </summary>
        private void Host_CurrentAmountChanged(object sender, InstrumentChangedEventArgs e)
        {
            PriceListInstrument instrument = e.Instrument;

            // Null instrument changes are ignored. Otherwise the amount change is applied and the
            // shell is told an instrument changed, with no payload.
            if (instrument != null)
            {
                this.AmountChanged(instrument);
                this.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.InstrumentChanged, null));
            }
        }

        /// <summary>
        /// Event handler for DisplayHost.CurrentInstrumentChanged event.
        /// </summary>
        private void Host_CurrentInstrumentChanged(object sender, EventArgs e)
        {
            PriceListInstrument newCurrent = this.DisplayHost.GetCurrentInstrument();

            // Returns early when both are null, or when both are the same object with the same
            // UniqueId. Any other pair counts as a change.
            if ((newCurrent == null && this._currentInstrument == null) ||
                (newCurrent != null && this._currentInstrument != null &&
                newCurrent == this._currentInstrument &&
                newCurrent.UniqueId == this._currentInstrument.UniqueId))
            {
                return;
            }

            // Group checks apply only in group mode with both an old and a new instrument.
            if(this.InstrumentMode == PriceListInstrumentMode.Group && newCurrent != null && _currentInstrument != null)
            {
                // If the new Instrument isn't part of an Instrument Group, dissolve it so we're not sending updates for the 
                // whole group
                InstrumentGroup instGroupNew = null;
                InstrumentGroup instGroupOld = null;

                // Check if the new one was part of a group
                if (newCurrent.InstrumentData != null)
                {
                    instGroupNew = this.Shell.Instruments.GetInstrumentGroup(newCurrent.InstrumentData.GetPersistData());
                }

                // Check if the original one was part of a group
                if (_currentInstrument != null)
                {
                    instGroupOld = this.Shell.Instruments.GetInstrumentGroup(_currentInstrument.InstrumentData.GetPersistData());
                }

                // If the new one isn't part of a group and they aren't part of the same group, then dissolve the group
                if (instGroupNew == null && (instGroupNew != instGroupOld))
                {
                    // The condition holds exactly when the new instrument has no group and the old
                    // one does. BeginInvoke posts the dissolve to the message loop, so it runs
                    // after this handler has stored and validated the new current instrument.
                    this.BeginInvoke(new MethodInvoker(this.DissolveCurrentInstrumentGroup));
                }
            }

            // The new current instrument is stored before validation. A null instrument makes
            // ValidateTrade validate only the account selection.
            this._currentInstrument = newCurrent;
            this.ValidateTrade(this._currentInstrument);

            // Notify Module Linking we have changed our instrument
            this.ModuleLinkingNotifyChanged(this.GetCurrentInstrumentContract());
        }
        
        #region Control handlers

        /// <summary>
        /// ContextMenu handler called in response to Click event on "Add to favorites" menu item.
        /// </summary>
        private void ContextMenuAddToFavorites_OnClick(object sender, EventArgs e)
        {
            this.AddToFavorites();
        }

        /// <summary>
        /// ContextMenu handler called in response to Click event on "Add new instrument" menu item.
        /// </summary>
        private void ContextMenuAddNewInstrument_OnClick(object sender, EventArgs e)
        {
            this.AddNewInstruments();
        }

        /// <summary>
        /// ContextMenu handler called in response to Click event on "Dissolve group" menu item.
        /// </summary>
        private void ContextMenuDissolveGroup_OnClick(object sender, EventArgs e)
        {
            this.DissolveCurrentInstrumentGroup();
        }

        /// <summary>
        /// ContextMenu handler called when the Copy menu item is clicked.
        /// </summary>
        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            this.CopySelectionToClipboard();
        }

        /// <summary>
        /// ContextMenu handler called when the Edit Cut menu item is clicked.
        /// </summary>
        private void ContextMenuEditCut_OnClick(object sender, EventArgs e)
        {
            // Cut copies first, then removes the board selection; it is disabled when the menu
            // comes from the net position list.
            this.CopySelectionToClipboard();
            this.RemoveInstruments(this.DisplayHost.GetSelectedInstruments());
        }

        /// <summary>
        /// ContextMenu handler called when the Edit Delete menu item is clicked.
        /// </summary>
        private void ContextMenuEditRemove_OnClick(object sender, EventArgs e)
        {
            this.RemoveInstruments(this.DisplayHost.GetSelectedInstruments());
        }

        /// <summary>
        /// ContextMenu handler called when the Delete All menu item is clicked.
        /// </summary>
        private void ContextMenuEditRemoveAll_OnClick(object sender, EventArgs e)
        {
            // Notification is not suppressed, so removing all instruments is announced as a normal
            // change.
            this.RemoveAllInstruments(false);
        }

        /// <summary>
        /// ContextMenu handler called when the Edit Paste menu item is clicked.
        /// </summary>
        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            this.PasteInstrumentsFromClipboard();
        }

        /// <summary>
        /// Called to refresh panel settings.
        /// </summary>
        private void ContextMenuHeaderPanel_OnClick(object sender, EventArgs e)
        {
            this._moduleProperties.HeaderPanelVisible = !this._moduleProperties.HeaderPanelVisible;
            this.UpdatePanelVisibility();
        }

        /// <summary>
        /// Called to refresh display settings.
        /// </summary>
        private void ContextMenuExposurePanel_OnClick(object sender, EventArgs e)
        {
            // Hiding the exposure panel also suspends the mid-price feed, because
            // HandleNetPositionPriceFeedSuspension reads ShowExposurePanel.
            this._moduleProperties.ShowExposurePanel = !this._moduleProperties.ShowExposurePanel;
            this.UpdatePanelVisibility();
            this.HandleNetPositionPriceFeedSuspension();
        }

        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            // Clicks from anything other than a ToolStripMenuItem are ignored.
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                List<InstrumentData> instruments = new List<InstrumentData>();
                IList<PriceListInstrument> selectedInstruments;
                ControlLocation location;

                if (this._contextMenuFromNetPositionList)
                {
                    // A net position launch uses the absolute position as the amount; for example,
                    // a short of -25000 gives an amount of 25000.
                    this._currentNetPositionInstrument.Amount = Math.Abs(this._currentNetPositionInstrument.NetPosition);

                    // Selection must be set to the instrument we are going to be launching, as the net position was NOT selected.
                    this._currentNetPositionInstrument.NetPosition = this._currentNetPositionInstrument.NetPosition;
                    this._currentNetPositionInstrument.NetPositionAverageOpenPrice = this._currentNetPositionInstrument.NetPositionAverageOpenPrice;
                    selectedInstruments = new List<PriceListInstrument>
                    {
                        this._currentNetPositionInstrument,
                    };
                    location = ModuleLaunchHelper.LocationOf(this);
                }
                else
                {
                    selectedInstruments = this.DisplayHost.GetSelectedInstruments();
                    // On a BoardDisplay, the launched module is placed at the first selected tile.
                    // Otherwise it is placed at this module.
                    BoardDisplay display = this.DisplayHost.CurrentView as BoardDisplay;
                    if (display != null && selectedInstruments.Count > 0)
                    {
                        location = ModuleLaunchHelper.LocationOf(display.GetTileForInstrument(selectedInstruments[0]));
                    }
                    else
                    {
                        location = ModuleLaunchHelper.LocationOf(this);
                    }
                }

                foreach (PriceListInstrument i in selectedInstruments)
                {
                    instruments.Add(i.InstrumentData);
                }

                // An amount is passed only when exactly one instrument is launched; with two or
                // more it is 0.
                UIHelper.LaunchModule(
                    menuItem,
                    instruments,
                    this.allocationKeySelector.SelectedAllocationKey,
                    this._moduleProperties.Account,
                    selectedInstruments.Count == 1 ? selectedInstruments[0].Amount : 0,
                    this.ModuleStatistics,
                    location, 
                    this._moduleProperties.ClientId);
            }
        }

        /// <summary>
        /// Called to refresh display settings.
        /// </summary>
        private void ContextMenuShowNetPosition_OnClick(object sender, EventArgs e)
        {
            this._moduleProperties.ShowNetPosition = !this._moduleProperties.ShowNetPosition;
            this.UpdateDisplaySettings();
            this.pnlDisplay.Invalidate(true);
        }

        /// <summary>
        /// Called to refresh display settings.
        /// </summary>
        private void ContextMenuShowHighLow_OnClick(object sender, EventArgs e)
        {
            this._moduleProperties.ShowHighLow = !this._moduleProperties.ShowHighLow;
            this.UpdateDisplaySettings();
            this.pnlDisplay.Invalidate(true);
        }

        /// <summary>
        /// Context menu handler that opens edit amounts form
        /// </summary>
        private void ContextMenuEditAmounts_OnClick(object sender, EventArgs e)
        {
            InstrumentData instrument = null;
            TradeSubTypes tradeSubTypes = TradeSubTypes.NonDeal;
            Func<OrderType, bool> isSupportedOrderType = null;
            
            // A current board instrument takes precedence over the selected net position. With
            // neither, no dialog opens.
            if (this._currentInstrument != null)
            {
                instrument = this._currentInstrument.InstrumentData;
                tradeSubTypes = this._currentInstrument.TradeSubType;
                isSupportedOrderType = this._currentInstrument.IsSupportedOrderType;
            }
            else if (this._currentNetPositionInstrument != null)
            {
                instrument = this._currentNetPositionInstrument.InstrumentData;
                tradeSubTypes = this._currentNetPositionInstrument.TradeSubType;
                isSupportedOrderType = this._currentNetPositionInstrument.IsSupportedOrderType;
            }

            // The dialog is modal, and the using block disposes it when it closes.
            if (instrument != null)
            {
                using (EditAmountsForm form = new EditAmountsForm(
                    instrument,
                    tradeSubTypes,
                    isSupportedOrderType,
                    false,
                    AmountInputFormat.String))
                {
                    form.ShowDialog();
                }
            }
        }

        #endregion Control handlers

        #region Account setup

        /// <summary>
        /// Setup the combo box containing the list of accounts for which the user has permissions.
        /// </summary>
        private void SetupAccounts()
        {
            // On the first call the handlers are wired and the selector is initialised with the
            // saved account and client. Later calls only reselect the saved account.
            if (!this.clientAccountSelector.IsInitialized)
            {
                this.clientAccountSelector.AccountSelected += this.accountSelector_AccountSelected;
                this.clientAccountSelector.ClientSelected += this.clientAccountSelector_ClientSelected;
                this.clientAccountSelector.AccountListUpdated += this.clientAccountSelector_AccountListUpdated;
                this.clientAccountSelector.Initialize(this.ServiceProvider.GetService<IClientInformation>(), this.InstrumentTypes, this._moduleProperties.Account, this._moduleProperties.ClientId, -3);
            }
            else
            {
                this.clientAccountSelector.SetSelectedAccountId(this._moduleProperties.Account, false);
            }

            // The comparison ignores case under the invariant culture, so a saved "abc" matches a
            // selected "ABC". A different nonempty selection clears the saved account.
            if (this.clientAccountSelector.SelectedAccountId != string.Empty && string.Compare(this.clientAccountSelector.SelectedAccountId, this._moduleProperties.Account, true, CultureInfo.InvariantCulture) != 0)
            {
                this._moduleProperties.Account = string.Empty;
            }
            
            this.SetHeaderPanelText();
        }

        /// <summary>
        /// Changes the client ID that will be displayed in the module title and on trade tickets launched from this module.
        /// Implicitly sets the account to zero.
        /// </summary>
        /// <param name="sender">The object invoking this callback.</param>
        /// <param name="e">Not used.</param>
        private void clientAccountSelector_ClientSelected(object sender, EventArgs e)
        {
            this._moduleProperties.ClientId = this.clientAccountSelector.SelectedClientId;
        }

        /// <summary>
        /// Changes the account that will be displayed in the module title and on trade tickets launched from this module.
        /// </summary>
        /// <param name="sender">The object invoking this callback.</param>
        /// <param name="e">Not used.</param>
        private void accountSelector_AccountSelected(object sender, EventArgs e)
        {
            this.ShellHideMessage(false);
            // The selector stays disabled until tmrAccount ticks 2000 ms later.
            this.clientAccountSelector.Enabled = false;

            // If a different Account is selected, then the client ID may change
            this._moduleProperties.ClientId = this.clientAccountSelector.SelectedClientId;
            this.ChangeAccount(this.clientAccountSelector.SelectedAccountId);
            this.SetHeaderPanelText();

            // The allocation selector follows the new account before linked modules are notified
            // and the allocation is revalidated.
            this.allocationKeySelector.Account = this.clientAccountSelector.SelectedAccount;

            // Notify Module Linking we have changed our account
            this.ModuleLinkingNotifyChanged(this.clientAccountSelector.SelectedAccount);

            // Revalidate the trade for all instruments
            this.ValidateAccountSelection();

            // On account changes, we need to update the net positions
            this.UpdateNetPositionsListView();

            this.UpdatePanelVisibility();
            // Panel visibility is recomputed because the new account may or may not be a
            // pre-allocation account. The timer then starts the lockout countdown.
            this.tmrAccount.Start();
        }

        /// <summary>
        /// Account list has been updated, notification coming from master panel.
        /// </summary>
        private void clientAccountSelector_AccountListUpdated(object sender, EventArgs e)
        {
            // When the account is switched to a pre-allocation account, we need to refresh the net positions and display them
            this.RefreshNetPositionsAndExposure();
        }

        /// <summary>
        /// Called when the selected allocation key has been changed.
        /// </summary>
        private void allocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {         
            this.ShellHideMessage(false);
            
            // Choosing the create entry launches the allocation key editor. Validation below still
            // runs for the current selection.
            if(e.IsCreateItemSelected)
            {
                this.Shell.LaunchModule(
                    "TradeAllocation.AllocationKeyEditor.Display",
                    null,
                    LaunchState.Existing,
                    this.ModuleStatistics, 
                    null);
            }

            // ArgumentException from validation is shown to the user as an error message instead
            // of being thrown out of the handler.
            try
            {
                // Validate trade
                this.ValidateAccountSelection();
                foreach (PriceListInstrument instrument in this.InstrumentList)
                {
                    this.ValidateTrade(instrument);
                }

                DisplayHost.RefreshAllInstruments();
                DisplayHost.CurrentView.ResetStates();
            }
            catch(ArgumentException ex)
            {
                this.ShellShowMessage(ex.Message, UserMessageType.Error);
            }
        }

        /// <summary>
        /// Callback to implement UI change delay ticker.
        /// </summary>
        private void tmrAccount_Tick(object sender, EventArgs e)
        {
            // The timer fires once: it stops itself and re-enables the selector.
            tmrAccount.Stop();
            clientAccountSelector.Enabled = true;
        }

        /// <summary>
        /// Sets the text displayed in the header panel.
        /// </summary>
        private void SetHeaderPanelText()
        {
            // The text names the saved account. When the allocation row applies, the selected key
            // name, or the no-key string, is appended.
            string text = string.Format(Strings.ShowingAccount1, this._moduleProperties.Account);

            if (AllocationPanelVisible)
            {
                // Add Allocation Key
                AllocationKeyInfo allocationKeyInfo = this.allocationKeySelector.SelectedAllocationKey;
                string allocationKeyName = allocationKeyInfo != null
                    ? allocationKeyInfo.Name
                    : ClientStation.Strings.NoAllocationKeySelected;

                text += " " + string.Format(ClientStation.Strings.AllocationKeySummaryTitle1, allocationKeyName);
            }

            this.pnlHeader.Text = text;
        }

        #endregion Account setup
        
        #region Net position methods

        protected override void ClearNetValuesList()
        {
            // The list view and cached positions are cleared, then exposures, which also
            // unsubscribes the whole mid-price feed.
            this.lstNetPositions.Items.Clear();
            this._netPositions.Clear();

            this.ClearNetExposureList();
            // Net orders become an empty list rather than null, so GetNetValues can still loop
            // over them.
            this._netOrders = new List<NetOrdersDetails>();
        }

        private NetPosition GetNetPosition(InstrumentData instrument, ContractParameters contract)
        {
            // A position found in the cache becomes a NetPosition; otherwise NetPosition.Zero is
            // returned.
            NetPositionInstrument rtn = this.GetNetPositionInstrument(instrument, contract);
            if (rtn != null)
            {
                return new NetPosition(rtn.NetPosition, rtn.AverageOpenPrice);
            }

            return NetPosition.Zero;
        }

        private NetPositionInstrument GetNetPositionInstrument(InstrumentData instrument, ContractParameters contract)
        {
            foreach (var netPositionInstrument in this._netPositions)
            {
                // A match needs the same instrument reference and the same contract for that
                // instrument type. The first match wins.
                if (netPositionInstrument.Instrument == instrument && netPositionInstrument.Contract.SameContractAs(contract, netPositionInstrument.Instrument.Type))
                {
                    return netPositionInstrument;
                }
            }

            return null;
        }

        protected override bool GetNetValues(InstrumentData instrument, ContractParameters contract, string account, out double netPosition, out double averageOpenPrice, out double toCover)
        {
            netPosition = 0;
            // When no cached position matches, averageOpenPrice keeps this starting value.
            averageOpenPrice = -double.Epsilon;
            toCover = 0;
            
            bool found = false;

            foreach (var netPositionInstrument in this._netPositions)
            {
                if (netPositionInstrument.Instrument == instrument && netPositionInstrument.Contract.SameContractAs(contract, netPositionInstrument.Instrument.Type))
                {
                    netPosition = netPositionInstrument.NetPosition;
                    averageOpenPrice = netPositionInstrument.AverageOpenPrice;
                    found = true;
                    break;
                }
            }

            // The first matching net orders entry sets toCover to the net position plus its
            // ToCover. For example, a position of 1000 and ToCover of -400 gives 600. With no
            // cached position, only ToCover counts.
            foreach (var nad in this._netOrders)
            {
                if (NetOrdersAlerter.NetOrdersMatches(nad, instrument, contract, account))
                {
                    // Found is true when either a position or a net orders entry matched.
                    toCover = netPosition + nad.NetOrders.ToCover;
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Handle the suspension or resume of the NetPositionPriceFeed.
        /// </summary>
        private void HandleNetPositionPriceFeedSuspension()
        {
            if (this._netPositionPriceFeed != null)
            {
                // The feed should run only while the exposure panel is shown and the module is not
                // suspended. The flag prevents Suspend or Resume from being called twice in a row.
                if (this._moduleProperties.ShowExposurePanel && !this.ModuleIsSuspended)
                {
                    // If suspended, activate it.
                    if (this._netPositionPriceFeedIsSuspended)
                    {
                        this._netPositionPriceFeed.Resume();
                        this._netPositionPriceFeedIsSuspended = false;
                    }
                }
                else
                {
                    // If not suspended, suspend it.
                    if (!this._netPositionPriceFeedIsSuspended)
                    {
                        this._netPositionPriceFeed.Suspend();
                        this._netPositionPriceFeedIsSuspended = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Determines the next state of the instrument.
        /// </summary>
        /// <param name="instrument">The instrument that is going to determine its next state.</param>
        private void MoveState(NetPositionInstrument instrument)
        {           
            // New and Updated settle to Normal. Expired moves to Old, which
            // UpdateNetPositionsListView then removes, and ToHide moves to Hidden, which loses its
            // row. Other states are left as they are.
            if (instrument.State == NetPositionInstrumentState.New)
            {
                instrument.State = NetPositionInstrumentState.Normal;
            }
            else if (instrument.State == NetPositionInstrumentState.Updated)
            {
                instrument.State = NetPositionInstrumentState.Normal;
            }
            else if (instrument.State == NetPositionInstrumentState.Expired)
            {
                instrument.State = NetPositionInstrumentState.Old;
            }
            else if (instrument.State == NetPositionInstrumentState.ToHide)
            {
                instrument.State = NetPositionInstrumentState.Hidden;
            }
        }

        private void ReformatNetPositionAmounts()
        {
            // BeginUpdate and EndUpdate batch the repaint while each row's amount text is
            // reformatted.
            this.lstNetPositions.BeginUpdate();
            foreach (var instrument in this._netPositions)
            {
                instrument.ReformatAmount();
            }
            
            this.lstNetPositions.EndUpdate();
        }
        #endregion

        #region Net Position

        /// <summary>
        /// Initial Setup a ListView used for Net Position.
        /// </summary>
        private void SetupNetPositionList()
        {
            // Clear removes both items and columns. The list is rebuilt as a two-column details
            // view with one selected row at a time.
            this.lstNetPositions.Clear();
            this.lstNetPositions.MultiSelect = false;
            this.lstNetPositions.FullRowSelect = true;
            this.lstNetPositions.LabelEdit = false;
            this.lstNetPositions.View = View.Details;
            this.lstNetPositions.HeaderStyle = ColumnHeaderStyle.Clickable;
            this.lstNetPositions.Columns.Clear();
            this.lstNetPositions.Columns.Add(Strings.ColumnSymbol, 60, HorizontalAlignment.Left);
            this.lstNetPositions.Columns.Add(Strings.ColumnAmount, 80, HorizontalAlignment.Right);

            // The shared resource icon list is assigned here, and Dispose detaches it again.
            this.lstNetPositions.SmallImageList = ClientStation.Resources.Icons;

            this._netPositionColumnSorter = new ListViewColumnSorter();
            this._netPositionColumnSorter.SortColumn = 0;
            this._netPositionColumnSorter.Order = SortOrder.Ascending;
            this.lstNetPositions.ListViewItemSorter = this._netPositionColumnSorter;

            // Normal rows are painted with the list's own background, captured here after the
            // control is set up.
            this._colorNormal = this.lstNetPositions.BackColor;

            // If this changes the value, CheckedChanged runs chkShowAll_CheckedChanged, which
            // writes the property back, notifies the shell and refreshes the lists.
            this.chkShowAll.Checked = this._moduleProperties.ShowSquarePositions;

            int curWidth = 0;
            int i = 0;

            for (i = 0; i < this.lstNetPositions.Columns.Count; i++)
            {
                curWidth += this.lstNetPositions.Columns[i].Width;
            }

            // Spare width, after the scrollbar, is split evenly across the columns using integer
            // division. For example, client width 200, scrollbar 17 and columns 60+80 give
            // (200-17-140)/2 = 21 added to each column. A negative result leaves the widths
            // unchanged.
            int extraWidth = (this.lstNetPositions.ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth - curWidth) / this.lstNetPositions.Columns.Count;

            if (extraWidth > 0)
            {
                for (i = 0; i < this.lstNetPositions.Columns.Count; i++)
                {
                    this.lstNetPositions.Columns[i].Width += extraWidth;
                }
            }
        }

        /// <summary>
        /// Updates the net values list.
        /// </summary>
        /// <param name="rawNetPositions">Data list</param>
        protected override void UpdateNetPositionList(NetPositionInfoList rawNetPositions)
        {
            // Merges an update into the cache. Existing items matched by symbol get new amounts
            // and states, unmatched Forex entries become new items, and cached items missing from
            // the update become Expired.
            var newNetPositions = new List<NetPositionInstrument>();

            // A null update clears positions, exposures, feed subscriptions and net orders.
            if (rawNetPositions == null)
            {
                this.ClearNetValuesList();
                return;
            }

            foreach (var netPositionInfo in rawNetPositions)
            {
                // Non-Forex entries in the update are skipped entirely.
                if (netPositionInfo.Instrument.Type == InstrumentTypes.Forex)
                {
                    NetPositionInstrument npi = new NetPositionInstrument(this.Shell.Instruments.GetInstrument(netPositionInfo.Instrument), netPositionInfo.Contract, netPositionInfo.Amount, netPositionInfo.AverageOpenPrice);
                    bool found = false;
                    foreach (var netPositionInstrument in this._netPositions)
                    {
                        // We are matching by symbol name and not by Instrument as other languages will have different Instruments with the same name
                        if (netPositionInstrument.Instrument.Symbol == npi.Instrument.Symbol)
                        {
                            // Matching is by symbol only, so the first cached item with that
                            // symbol is the one updated, whatever its contract.
                            found = true;

                            // An unchanged amount leaves both the state and the stored average
                            // open price as they are.
                            if (netPositionInstrument.NetPosition == npi.NetPosition)
                            {
                                break;
                            }

                            // New calculation for item state
                            if (this._moduleProperties.ShowSquarePositions && this.clientAccountSelector.SelectedAccount.NettingMode == PositionNettingMode.Consolidated)
                            {
                                // When square positions are shown on a Consolidated account, any
                                // amount change is marked Updated, including a change to zero.
                                netPositionInstrument.State = NetPositionInstrumentState.Updated;
                            }
                            else
                            {
                                // Otherwise state depends on the direction of the change. Going to
                                // zero (for example 5000 to 0) is ToHide, coming from zero (0 to
                                // 5000) is New, and a nonzero to nonzero change (5000 to 3000) is
                                // Updated.
                                if (npi.NetPosition == 0)
                                {
                                    netPositionInstrument.State = NetPositionInstrumentState.ToHide;
                                }
                                else if (netPositionInstrument.NetPosition == 0)
                                {
                                    netPositionInstrument.State = NetPositionInstrumentState.New;
                                }
                                else
                                {
                                    netPositionInstrument.State = NetPositionInstrumentState.Updated;
                                }
                            }

                            // New amount and average price are copied onto the cached item. The
                            // candidate npi is then discarded.
                            netPositionInstrument.NetPosition = npi.NetPosition;
                            netPositionInstrument.AverageOpenPrice = npi.AverageOpenPrice;

                            break;
                        }
                    }

                    // A new zero position starts Hidden, unless square positions are shown on a
                    // Consolidated account.
                    if (!found)
                    {
                        // Allow a net position with zero amount only when not showing square positions or netting mode is not in Consolidated
                        if (!(this._moduleProperties.ShowSquarePositions && this.clientAccountSelector.SelectedAccount.NettingMode == PositionNettingMode.Consolidated) && npi.NetPosition == 0)
                        {
                            npi.State = NetPositionInstrumentState.Hidden;
                        }

                        newNetPositions.Add(npi);
                    }
                }
            }

            // New items are appended after the loop, so _netPositions is not changed while it is
            // being enumerated. Two raw entries with the same symbol in one update both become new
            // items.
            this._netPositions.AddRange(newNetPositions);

            foreach (var np in newNetPositions)
            {
                this.Shell.Instruments.GetInstrument(np.Instrument);
            }

            // Recalculate which items are expired
            foreach (var netPositionInstrument in this._netPositions)
            {
                // This expiry check matches on symbol and equal contract, which is stricter than
                // the symbol-only update match above. An item with no such entry becomes Expired
                // whatever its state, including Hidden.
                bool found = false;
                foreach (var netPositionInfo in rawNetPositions)
                {
                    if (netPositionInfo.Instrument.Type == InstrumentTypes.Forex && netPositionInstrument.Instrument.Symbol == netPositionInfo.Instrument.Symbol && Equals(netPositionInstrument.Contract, netPositionInfo.Contract))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    netPositionInstrument.State = NetPositionInstrumentState.Expired;
                }
            }

            // Net values are pushed into the board instruments and repainted before the list view
            // and timer are updated. Subscriptions are adjusted before exposure rows are added or
            // removed.
            this.UpdateNetValuesInInstrumentList();

            this.DisplayHost.RefreshAllInstruments();

            this.UpdateNetPositionsListView();

            // The timer moves the newly set states on toward Normal, Hidden or Old.
            this.tmrNetPositionChange.Start();
            this.MaintainNetPositionSubscriptions();
            this.UpdateNetExposureList();
        }

        protected override void UpdateNetOrdersList(IList<NetOrdersDetails> rawNetOrders)
        {
            // A null list of net orders is replaced with an empty one before net values are pushed
            // to the board instruments.
            this._netOrders = rawNetOrders;
            if (this._netOrders == null)
            {
                this._netOrders = new List<NetOrdersDetails>();
            }

            this.UpdateNetValuesInInstrumentList();

           this.DisplayHost.RefreshAllInstruments();
        }

        /// <summary>
        /// Incrementally updates the net positions listview.
        /// </summary>
        private void UpdateNetPositionsListView()
        {
            // Check if we should show the option allowing hiding square positions.
            this.chkShowAll.Visible = this.clientAccountSelector.SelectedAccount.NettingMode == PositionNettingMode.Consolidated;

            // The Show All option only appears for Consolidated accounts. Items in the Old state
            // are collected here and removed after the loop, because _netPositions cannot change
            // while it is being enumerated.
            List<NetPositionInstrument> toRemove = new List<NetPositionInstrument>();

            this.lstNetPositions.BeginUpdate();
            // Add/Modify existing list
            foreach (var instrument in this._netPositions)
            {
                // Create list item if it doesn't exist and the instrument is not hidden
                if (instrument.ListViewItem == null && instrument.State != NetPositionInstrumentState.Hidden)
                {
                    // A row is created for an item that has none and is not Hidden. Its amount
                    // text is formatted when the row is created.
                    ListViewItem lvI = new ListViewItem(new string[] { instrument.Instrument.Symbol, Formatting.FormatAmount(instrument.NetPosition) });
                    instrument.ListViewItem = lvI;
                    this.lstNetPositions.Items.Add(lvI);
                }

                // Set item properties if the item is not null (instrument may not hidden)
                if (instrument.ListViewItem != null)
                {
                    instrument.ListViewItem.ImageIndex = instrument.ImageIndex;
                    // The TradeMaker text, when present, goes on a new line after the standard
                    // tooltip.
                    if (instrument.TradeMakerToolTipText.Length > 0)
                    {
                        instrument.ListViewItem.ToolTipText = Strings.TooltipListNetPositions + Environment.NewLine + instrument.TradeMakerToolTipText;
                    }
                    else
                    {
                        instrument.ListViewItem.ToolTipText = Strings.TooltipListNetPositions;
                    }
                }

                // Set the back color and hide item if necessary
                if (instrument.ListViewItem != null)
                {
                    // Row colour follows the state. Hidden removes the row and clears the
                    // reference, so the row can be created again if the state later leaves Hidden.
                    switch (instrument.State)
                    {
                        case NetPositionInstrumentState.New:
                            {
                                instrument.ListViewItem.BackColor = this._colorNew;
                                break;
                            }

                        case NetPositionInstrumentState.Normal:
                            {
                                instrument.ListViewItem.BackColor = this._colorNormal;             
                                break;
                            }

                        case NetPositionInstrumentState.Updated:
                            {
                                instrument.ListViewItem.BackColor = this._colorUpdated;
                                break;
                            }

                        case NetPositionInstrumentState.Expired:
                            {
                                instrument.ListViewItem.BackColor = this._colorExpired;
                          
                                break;
                            }

                        case NetPositionInstrumentState.ToHide:
                            {
                                instrument.ListViewItem.BackColor = this._colorToHide;
                                break;
                            }

                        case NetPositionInstrumentState.Hidden:
                            {
                                this.lstNetPositions.Items.Remove(instrument.ListViewItem);
                                instrument.ListViewItem = null;
                                break;
                            }
                    }
                }

                // Determine items with old state and add them to a list to remove forward
                if (instrument.State == NetPositionInstrumentState.Old)
                {
                    // Old items have passed through Expired and are dropped from the cache below.
                    toRemove.Add(instrument);
                }
            }

            // remove the items from the list last
            foreach (var instrument in toRemove)
            {
                // The item leaves the cache before the TradeMaker check, so that check only looks
                // at the board and the remaining positions.
                this._netPositions.Remove(instrument);
                this.RemoveTradeMakerSubscription(instrument.Instrument);

                // It may be hidden, so we need to check with null
                if (instrument.ListViewItem != null)
                {
                    this.lstNetPositions.Items.Remove(instrument.ListViewItem);
                }

                instrument.ListViewItem = null;
            }

            this.lstNetPositions.EndUpdate();
        }

        private void chkShowAll_CheckedChanged(object sender, EventArgs e)
        {
            // The shell is notified so other modules see the saved preference, then the states of
            // zero positions are recomputed.
            this._moduleProperties.ShowSquarePositions = this.chkShowAll.Checked;

            // Update other module to persist user selection to load when requested.
            this.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.InstrumentChanged, null));

            this.RefreshNetPositionsAndExposure();
        }

        private void RefreshNetPositionsAndExposure()
        {
            // Mark items for hiding if amount is zero
            foreach (var instrument in this._netPositions)
            {
                // Only zero positions are touched; nonzero items keep their state.
                if (instrument.NetPosition == 0)
                {
                    // When square positions are shown on a Consolidated account, Hidden and ToHide
                    // zero rows become New, so they reappear in the new-item colour. Otherwise
                    // visible zero rows are marked ToHide.
                    if (this._moduleProperties.ShowSquarePositions && this.clientAccountSelector.SelectedAccount.NettingMode == PositionNettingMode.Consolidated)
                    {
                        if (instrument.State == NetPositionInstrumentState.Hidden || instrument.State == NetPositionInstrumentState.ToHide)
                        {
                            instrument.State = NetPositionInstrumentState.New;
                        }
                    }
                    else
                    {
                        if (instrument.State != NetPositionInstrumentState.Hidden)
                        {
                            instrument.State = NetPositionInstrumentState.ToHide;
                        }
                    }
                }
            }

            this.UpdateNetPositionsListView();

            this.tmrNetPositionChange.Start();

            // Add/Remove new line in exposure listview depending on settings for when switching accounts
            if (this._moduleProperties.ShowSquarePositions && this.clientAccountSelector.SelectedAccount.NettingMode == PositionNettingMode.Consolidated)
            {
                // Exposure rows missing from the list are added back when square positions are
                // shown. CalculateNetExposures then removes zero rows in the other mode.
                foreach (var instrument in this._netExposures)
                {
                    if (this.lstNetExposures.Items.IndexOf(instrument.ListViewItem) == -1)
                    {
                        this.lstNetExposures.Items.Add(instrument.ListViewItem);
                    }
                }
            }

            // Exposure totals are recalculated so the rows shown match the current setting.
            this.CalculateNetExposures();
        }

        private void tmrNetPositionChange_Tick(object sender, EventArgs e)
        {
            // moveToHiddenState keeps the timer running while any item's counter reports true, and
            // stateUpdated limits redraws to ticks where some item changed state.
            bool moveToHiddenState = false;
            bool stateUpdated = false;

            foreach (var instrument in this._netPositions)
            {
                // Every item's counter is advanced on each tick. Items whose UpdateState is
                // OldChange move one step through MoveState.
                if (instrument.CounterMinusMinus())
                {
                    moveToHiddenState = true;
                }

                if (instrument.UpdateState == NetPositionInstrumentUpdateState.OldChange)
                {
                    stateUpdated = true;
                    this.MoveState(instrument);
                }
            }

            // The timer stops when no counter reported true, even in a tick where states were
            // moved.
            if (!moveToHiddenState)
            {
                this.tmrNetPositionChange.Stop();
            }

            if (stateUpdated)
            {
                this.UpdateNetPositionsListView();
            }
        }

        private void lstNetPositions_ItemDrag(object sender, ItemDragEventArgs e)
        {
            ListViewItem clickedItem = e.Item as ListViewItem;

            // Only a left-button drag of a row whose Tag is a cached net position starts a drag.
            if (clickedItem != null && e.Button == MouseButtons.Left)
            {
                foreach (var instrument in this._netPositions)
                {
                    NetPositionInstrument nPI = clickedItem.Tag as NetPositionInstrument;

                    if (nPI != null && nPI == instrument)
                    {
                        // AllowDrop is turned on just for the drag and off again afterwards.
                        // DragEnter on this list always sets the effect to None, so the list never
                        // accepts the drop.
                        this.lstNetPositions.AllowDrop = true;

                        PriceListInstrument pli = new PriceListInstrument(this.Shell.Instruments.GetInstrument(instrument.Instrument), this.Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
                        pli.Amount = Math.Abs(instrument.NetPosition);
                        pli.IsTradingEnabled = this.IsTradingEnabled;

                        // Selection must be set as the instrument we are going to be launching.
                        pli.NetPosition = instrument.NetPosition;
                        pli.NetPositionAverageOpenPrice = instrument.AverageOpenPrice;

                        // Only the instrument data goes into the drag payload; the amount and net
                        // position set on pli above are not carried.
                        List<InstrumentData> lID = new List<InstrumentData> { pli.InstrumentData };
                        DragAssist da = DragAssist.Create(lID);

                        // Start the drag, make it available on the main object and all other forms
                        // so that tabbing onto the instrument panel will appropriately provide the pip precision
                        // that is correct for the tab that is being used.
                        da.DoDragDrop(this.lstNetPositions);

                        // Clearing AllowDrop again and breaking ends the search after the matching
                        // item.
                        this.lstNetPositions.AllowDrop = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Disallow drag effects on the listview.
        /// </summary>
        /// <param name="sender">The object that triggered it.</param>
        /// <param name="e">Drag arguments.</param>
        private void lstNetPositions_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Handler for the MouseClick event raised to update the list sorting.
        /// </summary>
        /// <param name="sender">The list view source of the event.</param>
        /// <param name="e">The event data.</param>
        private void lstNetPositions_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the sorted column reverses its order, while clicking another column sorts
            // it ascending. For example, two clicks on Amount give ascending then descending.
            if (e.Column == this._netPositionColumnSorter.SortColumn)
            {
                if (this._netPositionColumnSorter.Order == SortOrder.Ascending)
                {
                    this._netPositionColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    this._netPositionColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                this._netPositionColumnSorter.SortColumn = e.Column;
                this._netPositionColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.lstNetPositions.Sort();
        }

        /// <summary>
        /// Eventhandler for item activation on net positions.
        /// </summary>
        /// <param name="sender">The object that triggered it.</param>
        /// <param name="e">Eventargs.</param>
        private void lstNetPositions_ItemActivate(object sender, EventArgs e)
        {
            // Activation acts only on a single selected row whose Tag is a cached net position.
            if (this.lstNetPositions.SelectedItems.Count == 1)
            {
                ListViewItem clickedItem = this.lstNetPositions.SelectedItems[0];

                if (clickedItem != null)
                {
                    NetPositionInstrument nPI = clickedItem.Tag as NetPositionInstrument;

                    if (nPI != null)
                    {
                        // Group mode is left first so the instrument is added as a plain board
                        // instrument. It gets the absolute position as its amount and is then
                        // selected.
                        if(this.InstrumentMode == PriceListInstrumentMode.Group)
                        {
                            this.DissolveCurrentInstrumentGroup();
                        }

                        PriceListInstrument pli = new PriceListInstrument(this.Shell.Instruments.GetInstrument(nPI.Instrument), this.Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
                        pli.Amount = Math.Abs(nPI.NetPosition);
                        pli.IsTradingEnabled = this.IsTradingEnabled;

                        // Selection must be set as the instrument we are going to be launching.
                        pli.NetPosition = nPI.NetPosition;
                        pli.NetPositionAverageOpenPrice = nPI.AverageOpenPrice;

                        // The instrument may not exist in the various grids.
                        this.AddInstrument(pli);
                        
                        this.DisplayHost.CurrentView.SelectAndFocusInstruments(
                            new List<PriceListInstrument> { pli }, true);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler to select a new Net position instrumet for context menus.
        /// </summary>
        /// <param name="sender">The source of the Event.</param>
        /// <param name="e">Event arguments.</param>
        private void lstNetPositions_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both current instruments are cleared, so after a net position click the board
            // instrument is treated as absent until the view reports a new current instrument.
            this._currentInstrument = this._currentNetPositionInstrument = null;

            if (this.lstNetPositions.SelectedItems.Count == 1)
            {
                ListViewItem item = this.lstNetPositions.SelectedItems[0];
                if (item != null)
                {
                    NetPositionInstrument nPI = item.Tag as NetPositionInstrument;

                    if (nPI != null)
                    {
                        this._currentNetPositionInstrument = new PriceListInstrument(this.Shell.Instruments.GetInstrument(nPI.Instrument), this.Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
                        this._currentNetPositionInstrument.NetPosition = nPI.NetPosition;
                        this._currentNetPositionInstrument.NetPositionAverageOpenPrice = nPI.AverageOpenPrice;
                    }
                }
            }
        }

        private void lstNetPositions_KeyUp(object sender, KeyEventArgs e)
        {
            // The flag is true only when the Apps key is released while this list has focus.
            // BuildContextMenu reads it once and resets it.
            this._contextMenuTriggeredByKeyBoard =
                e.KeyCode == Keys.Apps && this.lstNetPositions.Focused;
        }
        #endregion       

        #region Net position exposure

        /// <summary>
        /// Event handler for when the exposure from a Net Position Instrument has changed.
        /// </summary>
        private void NetPositionPriceFeed_PriceFeedUpdate(object sender, PriceFeedUpdateEventArgs e)
        {
            PriceListInstrument instrument;
            int index;

            // The update is matched to a mid-price subscription by unique id. Each matched tick
            // recalculates every exposure.
            if (this.GetNetPositionInstrument(e.SubscriptionId, out instrument, out index))
            {
                instrument.SetValues(e.UpdatedFields);
                this.CalculateNetExposures();
            }
        }

        /// <summary>
        /// Event handler for when a price feed rejection comes in.
        /// </summary>
        private void NetPositionPriceFeed_SubscriptionRejected(object sender, SubscriptionRejectedEventArgs e)
        {
            PriceListInstrument instrument;
            int index;

            if (this.GetNetPositionInstrument(e.SubscriptionId, out  instrument, out index))
            {
                instrument.RejectReason = e.Reason;

                // A rejection with FXNotAvailableForSubscription clears stored prices when a price
                // exists; other reasons only record the reason.
                if (instrument.InstrumentPrice != null && e.Reason == RejectReason.FXNotAvailableForSubscription)
                {
                    instrument.SetValues(null);
                }

                // The rejection is logged with the account id from the feed and shown to the user
                // as a warning naming the instrument's account.
                ClientStation.Log.Warn("NetPositionPriceFeed_SubscriptionRejected: Price feed on instrument '" + instrument.InstrumentData.Symbol + "' was rejected on account '" + e.AccountId + "'.");
                this.ShellShowMessage(string.Format(Strings.ErrorInstrumentRejected2, instrument.InstrumentData.Symbol, instrument.Account), UserMessageType.Warning);
            }
        }

        #endregion Price feeds events Handlers

        #region Net Exposures

        /// <summary>
        /// Clear the instruments used for net positions.
        /// </summary>
        private void ClearNetExposureList()
        {
            // Rows are cleared, then the whole feed is unsubscribed when a feed exists, then the
            // exposure cache is emptied.
            this.lstNetExposures.Items.Clear();

            if (this._netPositionPriceFeed != null)
            {
                this._netPositionPriceFeed.UnsubscribeAll();
            }

            this._netExposures.Clear();
        }

        private void ReformatNetExposureAmounts()
        {
            this.lstNetExposures.BeginUpdate();
            foreach (var netExposureCurrency in this._netExposures)
            {
                netExposureCurrency.ReformatAmount();
            }
            this.lstNetExposures.EndUpdate();
        }

        /// <summary>
        /// Initial Setup a ListView used for Net Exposure.
        /// </summary>
        private void SetupNetExposureList()
        {
            // Built like the net position list: two details columns, a sorter on the first column,
            // and spare width shared between the columns.
            this.lstNetExposures.Clear();
            this.lstNetExposures.MultiSelect = false;
            this.lstNetExposures.FullRowSelect = true;
            this.lstNetExposures.TabStop = false;
            this.lstNetExposures.LabelEdit = false;
            this.lstNetExposures.View = View.Details;
            this.lstNetPositions.HeaderStyle = ColumnHeaderStyle.Clickable;
            this.lstNetExposures.Columns.Clear();
            this.lstNetExposures.Columns.Add(Strings.ColumnCurrency, 70, HorizontalAlignment.Left);
            this.lstNetExposures.Columns.Add(Strings.ColumnAmount, 85, HorizontalAlignment.Right);

            this._netExposureColumnSorter = new ListViewColumnSorter();
            this._netExposureColumnSorter.SortColumn = 0;
            this._netExposureColumnSorter.Order = SortOrder.Ascending;
            this.lstNetExposures.ListViewItemSorter = this._netExposureColumnSorter;

            int curWidth = 0;
            int i = 0;

            for (i = 0; i < this.lstNetExposures.Columns.Count; i++)
            {
                curWidth += this.lstNetExposures.Columns[i].Width;
            }

            // Same even split as in the net position list. For example, client width 220,
            // scrollbar 17 and columns 70+85 give (220-17-155)/2 = 24 added to each column.
            int extraWidth = (this.lstNetExposures.ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth - curWidth) / this.lstNetExposures.Columns.Count;

            if (extraWidth > 0)
            {
                for (i = 0; i < this.lstNetExposures.Columns.Count; i++)
                {
                    this.lstNetExposures.Columns[i].Width += extraWidth;
                }
            }
        }
        #endregion Net Exposures

        private void SetupNetPositionPriceFeed()
        {
            try
            {
                // A wait cursor covers the setup, and the finally block restores the default
                // cursor even when an exception is caught.
                this.Cursor = Cursors.WaitCursor;

                this.SetupNetExposureList();

                // Suspension is decided before the handlers are attached, so a feed obtained while
                // the exposure panel is hidden starts suspended.
                this._netPositionPriceFeed = this.ServiceProvider.GetService<IPriceFeed>();
                this.HandleNetPositionPriceFeedSuspension();
                this.AttachNetPositionPriceFeed();
            }
            catch (ClientStationException ex)
            {
                // Only ClientStationException is caught. Handlers are detached, and the failure is
                // logged and shown to the user.
                this.ReleaseNetPositionPriceFeed();
                ClientStation.Log.Error("SetupNetPositionPriceFeed(): Failed to setup Net Position price feed", ex);
                UserMessage.Error(ex);
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Maintains the net positions items according to influxes in the _netPositions list.
        /// </summary>
        private void MaintainNetPositionSubscriptions()
        {
            // Subscribe to new instruments not on the list.
            bool found;
            bool anySubscriptionChanges = false;
            PriceListInstrument instrument;

            // Without a feed, subscriptions are left untouched.
            if (this._netPositionPriceFeed == null)
            {
                return;
            }

            List<PriceListInstrument> subscribeList = new List<PriceListInstrument>();

            // A nonzero position not yet followed for the current account gets a new mid-price
            // instrument for that account.
            foreach (var netPositionInstrument in this._netPositions)
            {
                found = false;

                foreach (PriceListInstrument instrumentFollowed in this._netPositionSubscriptionList)
                {
                    if (instrumentFollowed.InstrumentData == netPositionInstrument.Instrument && this._moduleProperties.Account == instrumentFollowed.Account)
                    {
                        found = true;
                        break;
                    }
                }

                // Zero positions are not subscribed, so they add nothing to exposures.
                if (!found && netPositionInstrument.NetPosition != 0)
                {
                    instrument = new PriceListInstrument(this.Shell.Instruments.GetInstrument(netPositionInstrument.Instrument), this.Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
                    instrument.Account = this._moduleProperties.Account;
                    instrument.IsTradingEnabled = this.IsTradingEnabled;
                    subscribeList.Add(instrument);
                    anySubscriptionChanges = true;
                }
            }
               
            // Unsubscribe instruments recently removed.
            List<PriceListInstrument> unSubscribeList = new List<PriceListInstrument>();

            // A followed instrument is dropped when no cached position matches it for the current
            // account, or when the matching position is zero. After an account switch every old
            // subscription no longer matches the account, so all are dropped and resubscribed
            // under the new account.
            foreach (PriceListInstrument instrumentFollowed in this._netPositionSubscriptionList)
            {
                found = false;

                foreach (var netPositionInstrument in this._netPositions)
                {
                    if (netPositionInstrument.Instrument == instrumentFollowed.InstrumentData && this._moduleProperties.Account == instrumentFollowed.Account)
                    {
                        found = netPositionInstrument.NetPosition != 0;
                        break;
                    }
                }

                if (!found)
                {
                    unSubscribeList.Add(instrumentFollowed);
                    anySubscriptionChanges = true;
                }
            }

            if (unSubscribeList.Count > 0)
            {
                // Unique ids identify the subscriptions to cancel, and a null entry contributes 0.
                int[] uniqueIds = new int[unSubscribeList.Count];

                for (int i = 0; i < unSubscribeList.Count; i++)
                {
                    instrument = unSubscribeList[i];
                    uniqueIds[i] = instrument != null ? instrument.UniqueId : 0;

                    this._netPositionSubscriptionList.Remove(instrument);
                }

                this._netPositionPriceFeed.UnsubscribeList(uniqueIds);
            }

            this._netPositionSubscriptionList.AddRange(subscribeList);
            // Subscribe is called with the new list even when that list is empty.
            this._netPositionPriceFeed.SubscribeList(this.CreatePriceFeedSubscriptionInfos(subscribeList.ToArray()), this._netPositionFieldSubscriptions);

            // Sort both lists in same criteria to optimize further comparisions.
            this._netPositions.Sort(new NetPositionInstrumentSymbolComparer());
            // Both lists are sorted by symbol after each pass.
            this._netPositionSubscriptionList.Sort(new PriceListInstrumentSymbolComparer());

            // If we had any Net Position changes, recalculate the exposures
            if (anySubscriptionChanges)
            {
                // Exposures are recalculated only when something was subscribed or unsubscribed.
                this.CalculateNetExposures();    
            }
        }

        private void UpdateNetExposureList()
        {
            bool found;
            string instrumentCurrency;
            string instrumentCounterccy;
            var newExposureCurrencies = new List<string>();

            // Collects currencies not yet tracked from both sides of each position, without
            // duplicates. For example, EURUSD and GBPUSD with no tracked exposures give EUR, USD
            // and GBP.
            foreach (var netPositionInstrument in this._netPositions)
            {
                // Setup pivots.
                instrumentCurrency = netPositionInstrument.TradeCurrency;
                instrumentCounterccy = netPositionInstrument.PriceCurrency;

                found = false;
                bool found2 = false;
                foreach (NetExposureCurrency exposureCurrency in this._netExposures)
                {
                    if (instrumentCurrency == exposureCurrency.Currency)
                    {
                        found = true;
                    }
                    else if (instrumentCounterccy == exposureCurrency.Currency)
                    {
                        found2 = true;
                    }

                    // Scanning stops once both the trade currency and the price currency have been
                    // found.
                    if (found & found2)
                    {
                        break;
                    }
                }

                if (!found && newExposureCurrencies.IndexOf(instrumentCurrency) == -1)
                {
                    newExposureCurrencies.Add(instrumentCurrency);
                }

                if (!found2 && newExposureCurrencies.IndexOf(instrumentCounterccy) == -1)
                {
                    newExposureCurrencies.Add(instrumentCounterccy);
                }
            }

            // Will remove item from exposureList...
            var exposuresToRemove = new List<NetExposureCurrency>();

            // A currency is kept while any cached position uses it on either side, even a zero
            // position, since presence rather than amount is checked here.
            foreach (NetExposureCurrency exposureCurrency in this._netExposures)
            {
                found = false;
                foreach (var netPositionInstrument in this._netPositions)
                {
                    instrumentCurrency = netPositionInstrument.TradeCurrency;
                    if (exposureCurrency.Currency == instrumentCurrency)
                    {
                        found = true;
                        break;
                    }

                    instrumentCounterccy = netPositionInstrument.PriceCurrency;
                    if (exposureCurrency.Currency == instrumentCounterccy)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    exposuresToRemove.Add(exposureCurrency);
                }
            }

            this.lstNetExposures.BeginUpdate();

            // A removed exposure loses its row before it leaves the cache.
            foreach (NetExposureCurrency nec in exposuresToRemove)
            {
                var lvi = nec.ListViewItem;
                if (lvi != null)
                {
                    nec.ListViewItem = null;
                    this.lstNetExposures.Items.Remove(lvi);
                }

                this._netExposures.Remove(nec);
            }

            // Will add item from symbolList...
            foreach (var exposure in newExposureCurrencies)
            {
                // New exposures start with amount text "0". CalculateNetExposures sets their
                // totals later.
                NetExposureCurrency nec = new NetExposureCurrency(exposure);
                this._netExposures.Add(nec);
                var lvi = new ListViewItem(new[] { exposure, "0" });
                nec.ListViewItem = lvi;
                // Since && binds tighter than ||, the row is shown when square positions are shown
                // on a Consolidated account, or when the amount is nonzero.
                if (this._moduleProperties.ShowSquarePositions && this.clientAccountSelector.SelectedAccount.NettingMode == PositionNettingMode.Consolidated || nec.Amount != 0)
                {
                    this.lstNetExposures.Items.Add(lvi);
                }
            }

            this.lstNetExposures.EndUpdate();
        }

        /// <summary>
        /// Calculate the net exposures.
        /// </summary>
        private void CalculateNetExposures()
        {
            // Each currency total sums the positions that use it. For example, long 100000 EURUSD
            // at mid 1.10 gives EUR +100000 and USD -110000.
            foreach (var exposure in this._netExposures)
            {
                double totalAmount = 0;
                for (int i = 0; i < this._netPositions.Count; i++)
                {
                    var sym = this._netPositions[i];
                    if (sym == null || sym.NetPosition == 0)
                    {
                        continue;
                    }

                    // Null and zero positions are skipped. The trade currency adds the position
                    // itself, while the price currency adds minus the position times the followed
                    // mid.
                    string instrumentCurrency = sym.TradeCurrency;
                    string instrumentCounterccy = sym.PriceCurrency;

                    // Which exposure to change, the curency part or the counter currency part?
                    if (exposure.Currency == instrumentCurrency)
                    {
                        totalAmount += sym.NetPosition;
                    }
                    else if (exposure.Currency == instrumentCounterccy)
                    {
                        // Find the instrument that has a price being followed that belongs to our instrument.
                        PriceListInstrument instrument = null;

                        // A price-currency leg counts only if a mid-price subscription exists for
                        // the same instrument; otherwise that position adds nothing to this
                        // currency.
                        foreach(var followedInstrument in this._netPositionSubscriptionList)
                        {
                            if (followedInstrument.InstrumentData == sym.Instrument)
                            {
                                instrument = followedInstrument;
                                break;
                            }
                        }

                        if (instrument != null)
                        {
                            totalAmount += (-1) * sym.NetPosition * instrument.Mid;
                        }
                    }
                }

                exposure.Amount = totalAmount;
                // Unless square positions are shown on a Consolidated account, zero totals lose
                // their row and nonzero totals get it back.
                if (!(this._moduleProperties.ShowSquarePositions && this.clientAccountSelector.SelectedAccount.NettingMode == PositionNettingMode.Consolidated))
                {
                    if (totalAmount == 0)
                    {
                        this.lstNetExposures.Items.Remove(exposure.ListViewItem);
                    }
                    else
                    {
                        if (this.lstNetExposures.Items.IndexOf(exposure.ListViewItem) == -1)
                        {
                            this.lstNetExposures.Items.Add(exposure.ListViewItem);
                        }
                    }
                }
            }
        }

        private void AttachNetPositionPriceFeed()
        {
            if (this._netPositionPriceFeed != null)
            {
                // Both handlers are attached together, and ReleaseNetPositionPriceFeed detaches
                // the same pair.
                this._netPositionPriceFeed.PriceFeedUpdate += this.NetPositionPriceFeed_PriceFeedUpdate;
                this._netPositionPriceFeed.SubscriptionRejected += this.NetPositionPriceFeed_SubscriptionRejected;
            }
        }

        private void ReleaseNetPositionPriceFeed()
        {
            if (this._netPositionPriceFeed != null)
            {
                // Used when feed setup fails, so a half-set-up feed no longer calls into this
                // module.
                this._netPositionPriceFeed.PriceFeedUpdate -= this.NetPositionPriceFeed_PriceFeedUpdate;
                this._netPositionPriceFeed.SubscriptionRejected -= this.NetPositionPriceFeed_SubscriptionRejected;
            }
        }

        /// <summary>
        /// Handler for when the header of the net exposure grid is clicked.
        /// </summary>
        /// <param name="sender">The net exposures listview.</param>
        /// <param name="e">The event arguments.</param>
        private void lstNetExposures_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Same toggle rule as the net position list: the same column reverses, a new column
            // sorts ascending.
            if (e.Column == this._netExposureColumnSorter.SortColumn)
            {
                if (this._netExposureColumnSorter.Order == SortOrder.Ascending)
                {
                    this._netExposureColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    this._netExposureColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted ie: either alpha, symbol or description
                this._netExposureColumnSorter.SortColumn = e.Column;
                // Set the sort order to apply descending or ascending sorting.
                this._netExposureColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.lstNetExposures.Sort();
        }

        private bool GetNetPositionInstrument(int uniqueId, out PriceListInstrument instrument, out int index)
        {
            instrument = null;
            // On a miss the out values hold the last entry examined and its index, not null and
            // -1, unless the list is empty. Callers use them only when true is returned.
            index = -1;

            for (int i = 0; i < this._netPositionSubscriptionList.Count; i++)
            {
                index = i;
                instrument = this._netPositionSubscriptionList[i];

                if (instrument != null && instrument.UniqueId == uniqueId)
                {
                    return true;
                }
            }

            // A linear search by unique id over the mid-price subscriptions.
            return false;
        }

        /// <summary>
        /// In response to a resize event we will adjust the maximum size of the left 
        /// side Net Exposures to ensure that a fair percentage of the form is maintained
        /// for the two Net tables.
        /// </summary>
        /// <param name="e">The Size reized event parameters.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.ModuleInitialized)
            {
                // Lots of hardcoded values based on the relative startup width considerations
                // for the various UI components
                Tile displayHostTile = new Tile(Shell, false, false, false, ServiceProvider.GetService<IClientInformation>(),null);
                // A temporary tile measures how much width the board needs. For example, module
                // width 800 and tile width 300 leave 500 for the exposure panel.
                int width = this.Width - displayHostTile.Width;

                // A panel at least as wide as that space and above the minimum width shrinks to
                // 90%: with 520 against 500 it becomes 450.
                if (this.pnlExposure.Width >= width)
                {
                    if (this.pnlExposure.Width > this.MinimumSize.Width)
                    {
                        this.pnlExposure.Width = (int)(width * 0.90);
                    }
                }
                
                // The same 90% rule applies to the net position sub-panel against the module
                // height.
                if (this.pnlNetPositionSubPanel.Height >= this.Height)
                {
                    if (this.pnlNetPositionSubPanel.Height > this.MinimumSize.Height)
                    {
                        this.pnlNetPositionSubPanel.Height = (int)(this.Height * 0.90);
                    }
                }
            }

            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Removes the TradeMaker subscription from an Instrument when being unsubscribed.
        /// </summary>
        /// <param name="instrument">The instrument to remove the subscription for.</param>
        private void RemoveTradeMakerSubscription(Instrument instrument)
        {
            // Remove the subscription as it is no longer an instrument of interest.
            bool stillFound = false;
            // An instrument still on the board or in another net position keeps its subscription.
            foreach (PriceListInstrument pli in this.InstrumentList)
            {
                if (pli.InstrumentData == instrument)
                {
                    stillFound = true;
                    break;
                }
            }

            // Only check if it is not in the regular watched list.
            if (!stillFound)
            {
                // Cross check between net positions.
                foreach (NetPositionInstrument pli in this._netPositions)
                {
                    if (pli.Instrument == instrument)
                    {
                        stillFound = true;
                        break;
                    }
                }
            }

            // GetInstrument is called only when neither the board nor the net positions hold the
            // instrument.
            if (!stillFound)
            {
                this.Shell.Instruments.GetInstrument(instrument);
            }
        }

        #region Alert Details
        protected override void AlertProvider_AlertsChanged(object sender, AlertEventArgs e)
        {
            // Distinct instruments from Instrument-type alerts are collected from the added,
            // changed and removed lists; null lists are skipped.
            List<Instrument> alertInstruments = new List<Instrument>();
            List<List<AlertDetail>> allAlerts = new List<List<AlertDetail>>();

            allAlerts.Add(e.AlertsAdded);
            allAlerts.Add(e.AlertsChanged);
            allAlerts.Add(e.AlertsRemoved);

            foreach (List<AlertDetail> alerts in allAlerts)
            {
                if (alerts != null)
                {
                    foreach (AlertDetail alert in alerts)
                    {
                        if (alert.Instruments != null)
                        {
                            foreach (Instrument instrument in alert.Instruments)
                            {
                                if (alert.AlertType == AlertType.Instrument && !alertInstruments.Contains(instrument))
                                {
                                    alertInstruments.Add(instrument);
                                }
                            }
                        }
                    }
                }
            }

            // Batch alert information refresh for instruments
            List<PriceListInstrument> instruments = new List<PriceListInstrument>(this.InstrumentList);
            // The loop runs over a copy of InstrumentList, so changes to the list during the
            // refresh do not affect it.
            foreach (PriceListInstrument instrument in instruments)
            {
                bool instrumentFound = false;
                // Alert details are refreshed for each board instrument named in the collected
                // alerts.
                if (alertInstruments.Contains(new Instrument(instrument.InstrumentData, true)))
                {
                    this.RefreshAlertDetailsForInstrument(instrument);
                    instrumentFound = true;
                }

                // Repainting is skipped until ModuleInitialized is set, while alert details are
                // still refreshed.
                if (this.ModuleInitialized & instrumentFound)
                {
                    this.DisplayHost.RefreshInstrument(instrument);
                }
            }
        }
        #endregion
        
        #region Favorites

        /// <summary>
        /// Adds the instrument groups to the favorites.
        /// </summary>
        protected override void AddToFavorites()
        {
            if (this._contextMenuFromNetPositionList)
            {
                // From the net position list, only that row's instrument goes to favorites.
                // Otherwise the base adds the board instruments.
                InstrumentDataList idl = new InstrumentDataList();
                idl.Add(this._currentNetPositionInstrument.InstrumentData);
                if (idl.Count > 0)
                {
                    this.Shell.Instruments.AddInstrumentToFavorite(idl);
                }
            }
            else
            {
                base.AddToFavorites();
            }
        }
        #endregion

        #region Display component

        /// <summary>
        /// Instantiate a display object.
        /// </summary>
        private void LoadDisplayComponent()
        {
            try
            {
                this.DisplayHost.CurrentView = new BoardDisplay();
            }
            catch (Exception ex)
            {
                // Critical exceptions are rethrown. Any other failure is logged and shown, and
                // setup continues.
                if (Util.IsCriticalException(ex))
                { 
                    throw;
                }

                ClientStation.Log.Error("Error loading ForexBoard display component.", ex);
                UserMessage.Error(Strings.ErrorLoadingDisplayComponent, ex);
            }

            // The view shares the module's tooltip and context menu, and gets the instrument alert
            // state when an alert provider exists.
            this.DisplayHost.CurrentView.TooltipProvider = this.ModuleToolTip;
            this.DisplayHost.CurrentView.ContextMenuProvider = this.ModuleContextMenuStrip;
            if (this.AlertProvider != null)
            {
                this.DisplayHost.CurrentView.InstrumentStateProvider = this.AlertProvider.GetStateProvider(AlertType.Instrument);
            }
            
            this.DisplayHost.Dock = DockStyle.Fill;
            // The host is a Form, so TopLevel must be false before it can be added as a child of
            // pnlDisplay.
            this.DisplayHost.TopLevel = false;
            this.pnlDisplay.Controls.Add(this.DisplayHost);
            this.DisplayHost.Show();

            // Settings are loaded before the handlers are attached and before the first full
            // refresh.
            this.UpdateDisplaySettings();
            this.DisplayHost.CurrentAmountChanged += this.Host_CurrentAmountChanged;
            this.DisplayHost.CurrentInstrumentChanged += this.Host_CurrentInstrumentChanged;
            this.DisplayHost.RefreshAllInstruments();
            this.DisplayHost.CurrentView.ResetStates();
        }

        /// <summary>
        /// Update display settings.
        /// </summary>
        private void UpdateDisplaySettings()
        {
            // The view reads its settings from the module properties; SaveDisplaySettings writes
            // them back the other way.
            this.DisplayHost.CurrentView.LoadSettings(this._moduleProperties);
        }

        /// <summary>
        /// Saves display settings.
        /// </summary>
        private void SaveDisplaySettings()
        {
            // Called before export in ModulePersistState so saved state includes the current view
            // settings.
            this.DisplayHost.CurrentView.SaveSettings(this._moduleProperties);
        }

        /// <summary>
        /// Updates visibility of module panels.
        /// </summary>
        private void UpdatePanelVisibility()
        {
            if (!this.pnlHeader.Collapsed)
            {
                // Heights are recomputed only when the header is expanded. For example, a 30-pixel
                // account row plus a 25-pixel allocation row gives a 55-pixel header.
                this.panelAllocationKey.Visible = this.AllocationPanelVisible;

                int height = this.panelAccountInstrument.Height;

                if (this.AllocationPanelVisible)
                {
                    height += this.panelAllocationKey.Height;
                }

                this.pnlHeader.Height = height;
                this.pnlHeader.MinimumHeight = height;
            }

            // The exposure panel and its splitter share one visibility flag.
            this.pnlHeader.Visible = this._moduleProperties.HeaderPanelVisible;
            this.pnlHeader.Collapsed = this._moduleProperties.HeaderPanelCollapsed;
            this.pnlExposure.Visible = this.splitterDisplay.Visible = this._moduleProperties.ShowExposurePanel;
        }

        private void pnlHeader_CollapsedChanged(object sender, EventArgs e)
        {
            // The collapsed state is saved. A collapsed header shows summary text, so that text is
            // refreshed.
            this._moduleProperties.HeaderPanelCollapsed = this.pnlHeader.Collapsed;
            if (this._moduleProperties.HeaderPanelCollapsed)
            {
                this.SetHeaderPanelText();
            }

            // Expanding repeats the height calculation from UpdatePanelVisibility so the
            // allocation row fits.
            if (!this.pnlHeader.Collapsed)
            {
                this.panelAllocationKey.Visible = this.AllocationPanelVisible;

                int height = this.panelAccountInstrument.Height;

                if (this.AllocationPanelVisible)
                {
                    height += this.panelAllocationKey.Height;
                }

                this.pnlHeader.Height = height;
                this.pnlHeader.MinimumHeight = height;
            }
        }

        #endregion Display component

        #region Drag-and-drop

        /// <summary>
        /// Handle DragDrop event on DalnezaForexBoard form.
        /// </summary>
        /// <param name="sender">Object initiating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void DalnezaForexBoard_DragDrop(object sender, DragEventArgs e)
        {
            IList<PriceListInstrument> newInstruments;
            try
            {
                // Raised events are suppressed while instruments are added, and the finally block
                // turns them back on even if the add throws.
                this.DisplayHost.ViewModel.StateHelper.SuppressRaisedEvents(true);
                newInstruments = this.AddInstrumentsFromDataObject(e.Data);
            }
            finally
            {
                // Once events flow again, the new instruments are selected and focused.
                this.DisplayHost.ViewModel.StateHelper.SuppressRaisedEvents(false);
            }


            // Select the instruments just added
            this.DisplayHost.CurrentView.SelectAndFocusInstruments(newInstruments, true);
        }

        /// <summary>
        /// Adds list of instruments provided via <see cref="ModuleParameters"/>.
        /// </summary>
        /// <param name="parameters">Module parameters.</param>
        /// <param name="suppressNotification"></param>
        /// <returns>True if any instruments were added.</returns>
        private bool AddInstrumentsFromModuleParameters(ModuleParameters parameters, bool suppressNotification)
        {
            List<PriceListInstrument> instruments = new List<PriceListInstrument>();
            InstrumentPersistData groupPersistData;
            // The flag returned means the parameters held a group.
            bool removeIntruments = this.CreateInstrumentsFromModuleParameters(parameters, ref instruments, out groupPersistData);

            if (instruments.Count > 0)
            {
                // Existing instruments are removed only for a group; plain instruments are added
                // alongside them. For example, two pairs on the board plus one passed in leaves
                // three.
                if (removeIntruments && this.InstrumentList.Count > 0)
                {
                    this.RemoveAllInstruments(suppressNotification);
                }

                // Group mode is switched before the add; groupPersistData is null when the
                // parameters held no group.
                this.SwitchGroupMode(groupPersistData);
                this.AddInstrument(instruments, suppressNotification);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates instruments from module parameters and returns true if it contains instrument groups.
        /// </summary>
        /// <param name="parameters">Module parameters.</param>
        /// <param name="instruments">List of instruments.</param>
        /// <param name="groupPersistData"></param>
        /// <returns>True if module parameters contain group(s) of instruments.</returns>
        private bool CreateInstrumentsFromModuleParameters(ModuleParameters parameters, ref List<PriceListInstrument> instruments, out InstrumentPersistData groupPersistData)
        {
            // Builds board instruments from the parameters, preferring persisted instrument data
            // over plain instrument ids.
            bool containGroupInstrument = false;
            groupPersistData = null;

            if (parameters.IsInstrumentPersistDataValid)
            {
                IList<InstrumentPersistData> listIPD = parameters.InstrumentPersistDataList;

                foreach (InstrumentPersistData ipd in listIPD)
                {
                    // The first group or collection entry ends the loop. Plain instruments before
                    // it stay in the list along with the group's members.
                    if (this.Shell.Instruments.IsInstrumentGroupOrCollection(ipd))
                    {
                        if (this.Shell.Instruments.GetInstrumentGroup(ipd) != null || this.Shell.Instruments.GetInstrumentGroupCollection(ipd) != null)
                        {
                            this.CreateInstrumentGroup(ipd, InstrumentOptions.IgnoreContractParameters, instruments);
                        }
                        
                        // The flag and persist data are set even when the group lookup found
                        // nothing.
                        containGroupInstrument = true;
                        groupPersistData = ipd;
                        break;
                    }

                    // Invalid lookups are skipped; valid ones get the saved account, the trading
                    // flag, a unique id and the default amount.
                    InstrumentData instrument = this.Shell.Instruments.GetInstrument(ipd, this.InstrumentTypes, InstrumentOptions.IgnoreContractParameters);

                    if (instrument.IsValid)
                    {
                        PriceListInstrument i = new PriceListInstrument(instrument, this.Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
                        i.Account = this._moduleProperties.Account;
                        i.IsTradingEnabled = this.IsTradingEnabled;
                        i.UniqueId = this.GetUniqueId();
                        this.SetDefaultAmount(i);
                        instruments.Add(i);
                    }
                }
            }
            else
            {
                InstrumentDataList instrumentList;

                // The fallback path applies when there is no persisted instrument data and the
                // parameters carry valid instruments.
                if (parameters.AreInstrumentsValid && UIHelper.GetInstrumentsFromModuleParameters(parameters, this.InstrumentTypes, InstrumentOptions.IgnoreContractParameters, -1, out instrumentList))
                {
                    foreach (InstrumentData instrument in instrumentList)
                    {
                        PriceListInstrument i = new PriceListInstrument(instrument, this.Shell.Instruments, this.ServiceProvider.GetService<IClientInformation>());
                        i.Account = this._moduleProperties.Account;
                        i.IsTradingEnabled = this.IsTradingEnabled;
                        i.UniqueId = this.GetUniqueId();
                        this.SetDefaultAmount(i);
                        instruments.Add(i);
                    }
                }
            }

            // A positive amount overrides the default only when exactly one instrument was
            // created.
            if (instruments.Count == 1 && parameters.IsAmountValid && parameters.Amount > 0)
            {
                instruments[0].Amount = parameters.Amount;
            }

            return containGroupInstrument;
        }

        #endregion Drag-and-drop

        #region Drag and drop for instrument browser and favourites

        /// <summary>
        /// Determines whether an instrument data is dragged dropped
        /// </summary>
        /// <param name="sender">Object initiating the event.</param>
        /// <param name="e">Events arguments.</param>
        private void DalnezaForexBoard_DragEnter(object sender, DragEventArgs e)
        {
            // Drops are refused while the view itself is dragging a tile.
            if (this.DisplayHost.CurrentView.IsDragInProgress)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.None;
            DragAssist da = new DragAssist();

            // Copy is allowed once any dragged instrument has a type bit in the mask and is
            // tradable; the first match returns.
            if (da.PopulateFromDataObject(e.Data))
            {
                // This enumerates all InstrumentPersistData instances.
                var idlDrag = da.DragList;
                foreach (var ipd in idlDrag)
                {
                    InstrumentData instrument = this.Shell.Instruments.GetInstrument(ipd);

                    if (((int)instrument.Type & ForexDragInstrumentTypesMask) != 0 && instrument.IsTradable)
                    {
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                }
            }
        }
        #endregion

        private void instrumentCombo_InstrumentSelected(object sender, CancelEventArgs e)
        {
            // Group mode is left first, then the pick is added with its default amount, the
            // selector is cleared and its icon reset, and the new tile is selected.
            if (this.instrumentCombo2.SelectedInstrumentData != null)
            {
                // Leave instrument group mode.
                if (this.InstrumentMode == PriceListInstrumentMode.Group)
                {
                    this.DissolveCurrentInstrumentGroup();
                }

                // The pick is added without the unique id or account that parameter-built
                // instruments receive here.
                PriceListInstrument priceListInstrument = new PriceListInstrument(this.instrumentCombo2.SelectedInstrumentData,
                    this.Shell.Instruments,
                    this.ServiceProvider.GetService<IClientInformation>());

                priceListInstrument.IsTradingEnabled = this.IsTradingEnabled;
                this.SetDefaultAmount(priceListInstrument);
                this.AddInstrument(priceListInstrument);
                // Clearing the selection lets the same pair be picked again, which
                // EnableSelectionOfNoItem allows.
                this.instrumentCombo2.SetSelectedInstrumentData(null);
                this.instrumentCombo2.SetCurrentItemImageIndex(
                    ClientStation.Resources.GetIconIndex(
                        UIHelper.GetCategoryIconId(
                            InstrumentData.GetInstrumentCategory(this.InstrumentTypes))));

                // Selected the added instrument
                this.DisplayHost.CurrentView.SelectAndFocusInstruments(
                    new List<PriceListInstrument> { priceListInstrument }, true);
            }
        }

        private void pnlExposure_MouseDown(object sender, MouseEventArgs e)
        {
            // A click on the panel background takes focus into the exposure panel.
            this.pnlExposure.Focus();
        }

        private void splitterDisplay_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Splitter positions are saved only after initialisation, so layout changes during
            // ModuleInitialize do not overwrite the saved value.
            if (this.ModuleInitialized)
            {
                this.pnlDisplay.Invalidate(true);

                this._moduleProperties.SplitterDisplayX = this.pnlExposure.Width;
            }
        }

        private void splitterNetPosition_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // The net position split is saved the same way once the module is initialised.
            if (this.ModuleInitialized)
            {
                this.pnlExposure.Invalidate(true);

                this._moduleProperties.SplitterNetPositionY = this.splitterNetPosition.SplitPosition;
            }
        }

        private void UpdateUI()
        {
            // One chained assignment enables or disables the selectors and display together from
            // IsDisconnected.
            this.instrumentCombo2.Enabled = this.clientAccountSelector.Enabled =pnlDisplay.Enabled = !this.IsDisconnected;
        }

        /// <summary>
        /// Process a timer flash event by updating the net positions and determining who needs a flash in the future
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The timer information.</param>
        private void Shell_TimerFlash(object sender, TimerFlashEventArgs e)
        {
            // Check the timers

            bool redraw = false;
            // stillFlashing keeps the handler subscribed; redraw limits list updates to ticks
            // where some flash state toggled.
            bool stillFlashing = false;

            foreach (var np in this._netPositions)
            {
                // If the net position or related instrument is still in an alert and the Flashe isn't
                // complete, we keep the flash going
                if (np.TradeMakerRecommendationInAlert && !np.Flashed)
                {
                    // Mark the net position as flashing if it hasn't been already.
                    if (!np.Flashing)
                    {
                        np.Flashing = true;
                    }

                    stillFlashing = true;
                    // Tenths 0 to 4 turn the flash on and 5 to 9 turn it off, giving one on/off
                    // cycle per second.
                    bool f = (e.DeciSec < 5) ? true : false; // Alternate between turning off part at 5/10ths (.5 sec), and 
                                                             // turning back on at 10/10 of a second.

                    if (f != np.Flash)
                    {
                        // Record the flashing state, and the fact that we need to update the 
                        // control display.
                        np.Flash = f;

                        if (f == np.Flash)
                        {
                            redraw = true;
                        }
                    }
                }
            }

            // The list is redrawn only when some position's flash state toggled this tick.
            if (redraw)
            {
                // If we need to, then update the net positions to show the new flashing states.
                this.UpdateNetPositionsListView();
            }

            // When nothing is flashing any more, we remove the event handler.
            if (!stillFlashing)
            {
                // With no position still flashing, the handler detaches and clears the flag, so
                // the next animation notification can subscribe it again.
                this.Shell.TimerFlash -= this.Shell_TimerFlash;
                this._timerFlashSubscribed = false;
            }
        }

        private InstrumentContract GetCurrentInstrumentContract()
        {
            // Null when there is no current instrument or it has no data; linked modules then
            // receive a null contract.
            if (this._currentInstrument == null || this._currentInstrument.InstrumentData == null)
            {
                return null;
            }

            return new InstrumentContract(this._currentInstrument.InstrumentData, this._currentInstrument.ContractParameters);
        }

        /// <summary>
        /// Issues a rate request for the given instrument, buySellType and allocationSettings objects.
        /// </summary>
        /// <param name="instrument">The instrument</param>
        /// <param name="buySell">Bid or Ask buttons.</param>
        public override void RequestPlaceOrder(PriceListInstrument instrument, BuySellType buySell)
        {
            this.ShellHideMessage(false);

            // If an order cannot be placed on that side, the tile is only repainted and no order
            // is sent.
            if (!instrument.CanPlaceOrder(buySell))
            {
                this.DisplayHost.RefreshInstrument(instrument);
                return;
            }

            // Quick trade parameters come from the instrument for the chosen side.
            OrderParameters orderParams = instrument.GetQuickTradeOrderParameters(buySell);

            // Allocation settings are null when no key is selected.
            AllocationParameters allocationSettings = this.GetAllocationKeyParameters();

            this.RequestPlaceOrder(instrument, orderParams, allocationSettings);
        }

        /// <summary>
        /// Validate an instrument, allocation selection or both.
        /// </summary>
        /// <param name="instrument">The instrument to be validated.</param>
        protected override void ValidateTrade( PriceListInstrument instrument)
        {
            // A null instrument validates only the account and allocation selection.
            if (instrument == null)
            {
                this.ValidateAccountSelection();
                return;
            }
            
            // Tradable instruments get full validation. Non-tradable ones, or ones without data,
            // get an Empty result on both sides.
            if (instrument.InstrumentData != null && instrument.InstrumentData.IsTradable)
            {
                TradeParameters tradeParameters = instrument.GetTradeParameters();
                TradeValidationData validationData = this.GetTradeValidationData(instrument);
                TradeValidationMarketData marketData = this.GetTradeValidationMarketData(instrument);

                // Adding all the accounts that can be trade to the validation data.
                validationData.AllocatedAccounts = this.clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
            
                ValidationResult validationResult = new ValidationResult(null, null);
                instrument.Validator.ValidateTrade(tradeParameters, marketData, validationData, ref validationResult);
                
                // One result is used for both the buy and the sell side.
                instrument.ValidationResultBuy = instrument.ValidationResultSell = validationResult;
            }
            else
            {
                instrument.ValidationResultBuy = instrument.ValidationResultSell = ValidationResult.Empty;
            }

            PriceListInstrument currentInstrument = this.DisplayHost.GetCurrentInstrument();

            // The provider shows the result only for the view's current instrument.
            if (currentInstrument == instrument)
            {
                this.validationProvider.ValidationResult = instrument.ValidationResultBuy;
            }
        }

        private void ValidateAccountSelection()
        {
            // When the provider has its own validator, account validation is skipped.
            if (this.validationProvider.Validator != null)
            {
                // Validation is overriden.
                return;
            }

            InstrumentData currentInstrument = this._currentInstrument != null ? this._currentInstrument.InstrumentData : null;
            // A validator for no instrument type checks only the allocation selection, using the
            // account, key, build-up flag and the non-group accounts.
            TradeValidator validator = TradeValidator.Create(InstrumentTypes.None);
            
            TradeValidationData validationData = new TradeValidationData
            {
                Account = this.clientAccountSelector.SelectedAccount,
                Instrument = currentInstrument,
                AllocationKey = this.allocationKeySelector.SelectedAllocationKey,
                PositionBuildUp = this.allocationKeySelector.PositionBuildUpChecked,
                AllocatedAccounts  = this.clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList(),
            };

            var result = new ValidationResult(null, null);
            validator.ValidateAllocationSelection(validationData, ref result);

            this.validationProvider.ValidationResult = result;
        }

        /// <summary>
        /// Gets validation data for the selected instrument, account and contract.
        /// </summary>
        /// <param name="instrument">Selected instrument.</param>
        /// <returns>Trade validation data.</returns>
        private TradeValidationData GetTradeValidationData(PriceListInstrument instrument)
        {
            double availableLiquidity;
            // For a DMA price, liquidity is the smaller side. For example, bid 2,000,000 and ask
            // 1,500,000 give 1,500,000. Otherwise it is NaN.
            if (instrument.IsForexDmaPrice)
            {
                availableLiquidity = Math.Min(instrument.BidMarketLiquidity, instrument.AskMarketLiquidity);
            }
            else
            {
                availableLiquidity = double.NaN;
            }

            // Options or max slippage validate the minimum amount, and other trades validate the
            // expected amount. RTC prices add the disclaimer check. Options keep only their
            // forward date, and ClientProductAreaList is null without a server connection.
            var validationData = new ForexTradeValidationData
            {
                TradeValidationOptions = (TradeValidationOptions)((instrument.EnableMaxSlippage || instrument.InstrumentData.Type == InstrumentTypes.Option ? (int)TradeValidationOptions.ValidateMinAmount : (int)TradeValidationOptions.ValidateExpectedAmount) | (instrument.HasForexRtcPrices ? (int)TradeValidationOptions.ValidatePreTradeDisclaimers : 0)),
                Account = this.clientAccountSelector.SelectedAccount,
                Instrument = instrument.InstrumentData,
                AllocationKey = this.allocationKeySelector.SelectedAllocationKey,
                SupportedInstrumentTypes = instrument.InstrumentData.Type,
                IsTradingEnabled = this.IsTradingEnabled,
                MaxAmount = instrument.InstrumentData.MaxAmount,
                MaxOrderAmount = double.NaN,
                AmountValueFormat = AmountInputFormat.String,
                IsTradeDataValid = instrument.GetTradeDataValid(MarketSide.BID) || instrument.GetTradeDataValid(MarketSide.ASK),
                AllocatedAccounts= this.clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList(),
                AvailableLiquidity = availableLiquidity,
                MarketOrderDurationType = DurationType.FillOrKill,
                Contract = instrument.InstrumentData.Type == InstrumentTypes.Option ?
                    new ContractParameters(instrument.ContractParameters.ForwardDate) : new ContractParameters(),
                LargeOrderAmountError = instrument.InstrumentPrice.LargeOrderAmountError,
                NetPosition = this.GetNetPosition(instrument.InstrumentData, instrument.ContractParameters),
                ClientProductAreaList = this.ServerConnection?.ClientProductAreaList,
            };

            return validationData;
        }

        /// <summary>
        /// Gets market validation data for the selected instrument and contract.
        /// </summary>
        /// <param name="instrument">Selected instrument.</param>
        /// <returns>Trade validation market data.</returns>
        private TradeValidationMarketData GetTradeValidationMarketData(PriceListInstrument instrument)
        {
            // Bid, ask, their price types and the price attributes are copied from the
            // instrument's current values.
            var marketData = new TradeValidationMarketData
            {
                BidPrice = instrument.Bid,
                AskPrice = instrument.Ask,
                BidPriceType = instrument.PriceTypeBid,
                AskPriceType = instrument.PriceTypeAsk,
                PriceAttributes = instrument.PriceAttributes
            };

            return marketData;
        }
        #endregion
    }
}
