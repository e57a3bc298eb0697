using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	partial class PriceList
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		private SummaryPanel pnlHeader;
		private ColorProvider colorProvider;
		private Panel pnlDisplay;
		private Label lblInstrument;
		private Timer tmrAccount;
		private Timer tmrInstrumentChange;
		private Timer tmrAmountChanged;
		private ValidationProvider validationProvider;
		private Button btnViewMode;
		private Panel panelProviderInformation;
		private Label labelMarketDataProvider;
		private ImageControl imageProvider;
		private Label labelPriceDataNote;
		private ClientAccountSelector clientAccountSelector;
		private FilterAndHighlightControl filterAndHighlightControl;
		private FlowLayoutPanel panelAccountInstrument;
		private Panel panelAllocationKey;
		private AllocationKeySelector allocationKeySelector;
		private Label lbAllocation;
		private Timer tmrSpotValueDate;
		private InstrumentSelectorSingle instrumentSelector;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PriceList));
			this.pnlHeader = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
			this.panelAllocationKey = new System.Windows.Forms.Panel();
			this.allocationKeySelector = new Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelector();
			this.lbAllocation = new System.Windows.Forms.Label();
			this.panelAccountInstrument = new System.Windows.Forms.FlowLayoutPanel();
			this.instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
			this.clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
			this.btnViewMode = new System.Windows.Forms.Button();
			this.filterAndHighlightControl = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl();
			this.lblInstrument = new System.Windows.Forms.Label();
			this.pnlDisplay = new System.Windows.Forms.Panel();
			this.tmrAccount = new System.Windows.Forms.Timer(this.components);
			this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
			this.tmrInstrumentChange = new System.Windows.Forms.Timer(this.components);
			this.tmrSpotValueDate = new System.Windows.Forms.Timer(this.components);
			this.tmrAmountChanged = new System.Windows.Forms.Timer(this.components);
			this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
			this.panelProviderInformation = new System.Windows.Forms.Panel();
			this.labelMarketDataProvider = new System.Windows.Forms.Label();
			this.imageProvider = new Dalneza.FrontEnd.ClientStation.Controls.ImageControl();
			this.labelPriceDataNote = new System.Windows.Forms.Label();
			this.pnlHeader.SuspendLayout();
			this.panelAllocationKey.SuspendLayout();
			this.panelAccountInstrument.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
			this.panelProviderInformation.SuspendLayout();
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
			this.panelAllocationKey.Controls.Add(this.allocationKeySelector);
			this.panelAllocationKey.Controls.Add(this.lbAllocation);
			resources.ApplyResources(this.panelAllocationKey, "panelAllocationKey");
			this.panelAllocationKey.Name = "panelAllocationKey";
			// 
			// allocationKeySelector
			// 
			this.allocationKeySelector.AutoCheckboxVisible = false;
			this.allocationKeySelector.CheckBoxAutoAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelector.CheckboxAutoLocation = new System.Drawing.Point(276, 20);
			this.allocationKeySelector.CheckboxAutoWithd = 105;
			this.allocationKeySelector.CheckBoxPositionBuildUpAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.allocationKeySelector.CheckboxPositionBuildupLocation = new System.Drawing.Point(207, -1);
			this.allocationKeySelector.CheckboxPositionBuildupTooltip = "";
			this.allocationKeySelector.CheckboxPositionBuildupWidth = 275;
			this.allocationKeySelector.ComboBoxAnchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.allocationKeySelector.ComboBoxWidth = 197;
			resources.ApplyResources(this.allocationKeySelector, "allocationKeySelector");
			this.allocationKeySelector.Name = "allocationKeySelector";
			this.allocationKeySelector.PreviewButtonLocation = new System.Drawing.Point(200, -1);
			this.allocationKeySelector.PreviewButtonVisible = false;
			this.allocationKeySelector.ViewMode = Dalneza.FrontEnd.ClientStation.Controls.AllocationKeySelectorViewMode.Compact;
			this.allocationKeySelector.AllocationKeySelectionChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs>(this.allocationKeySelector_AllocationKeySelectionChanged);
			// 
			// lbAllocation
			// 
			this.lbAllocation.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lbAllocation, "lbAllocation");
			this.lbAllocation.Name = "lbAllocation";
			// 
			// panelAccountInstrument
			// 
			this.panelAccountInstrument.Controls.Add(this.btnViewMode);
			this.panelAccountInstrument.Controls.Add(this.lblInstrument);
			this.panelAccountInstrument.Controls.Add(this.instrumentSelector);
			this.panelAccountInstrument.Controls.Add(this.clientAccountSelector);
			this.panelAccountInstrument.Controls.Add(this.filterAndHighlightControl);
			resources.ApplyResources(this.panelAccountInstrument, "panelAccountInstrument");
			this.panelAccountInstrument.Name = "panelAccountInstrument";
			// 
			// instrumentSelector
			// 
			this.instrumentSelector.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.instrumentSelector, "instrumentSelector");
			this.instrumentSelector.Name = "instrumentSelector";
			this.instrumentSelector.ToolTipProvider = this.ModuleToolTip;
			this.instrumentSelector.InstrumentSelected += new System.ComponentModel.CancelEventHandler(this.instrumentSelector_InstrumentSelected);
			this.instrumentSelector.ToolTipProvider = this.ModuleToolTip;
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
			// btnViewMode
			// 
			this.btnViewMode.AllowDrop = true;
			resources.ApplyResources(this.btnViewMode, "btnViewMode");
			this.btnViewMode.Name = "btnViewMode";
			this.btnViewMode.UseVisualStyleBackColor = true;
			this.btnViewMode.Click += new System.EventHandler(this.btnViewMode_Click);
			// 
			// filterAndHighlightControl
			// 
			this.filterAndHighlightControl.IsFilterVisible = true;
			resources.ApplyResources(this.filterAndHighlightControl, "filterAndHighlightControl");
			this.filterAndHighlightControl.Name = "filterAndHighlightControl";
			this.filterAndHighlightControl.ToolTipProvider = this.ModuleToolTip;
			// 
			// lblInstrument
			// 
			this.lblInstrument.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblInstrument, "lblInstrument");
			this.lblInstrument.Name = "lblInstrument";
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
			// tmrInstrumentChange
			// 
			this.tmrInstrumentChange.Tick += new System.EventHandler(this.tmrInstrumentChange_Tick);
			// 
			// tmrSpotValueDate
			// 
			this.tmrSpotValueDate.Tick += new System.EventHandler(this.tmrSpotValueDate_Tick);
			// 
			// tmrAmountChanged
			// 
			this.tmrAmountChanged.Tick += new System.EventHandler(this.tmrAmountChanged_Tick);
			// 
			// validationProvider
			// 
			this.validationProvider.ContainerControl = this;
			// 
			// panelProviderInformation
			// 
			this.panelProviderInformation.Controls.Add(this.labelMarketDataProvider);
			this.panelProviderInformation.Controls.Add(this.imageProvider);
			this.panelProviderInformation.Controls.Add(this.labelPriceDataNote);
			resources.ApplyResources(this.panelProviderInformation, "panelProviderInformation");
			this.panelProviderInformation.Name = "panelProviderInformation";
			// 
			// labelMarketDataProvider
			// 
			resources.ApplyResources(this.labelMarketDataProvider, "labelMarketDataProvider");
			this.labelMarketDataProvider.Name = "labelMarketDataProvider";
			// 
			// imageProvider
			// 
			resources.ApplyResources(this.imageProvider, "imageProvider");
			this.imageProvider.ImageAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			this.imageProvider.Name = "imageProvider";
			// 
			// labelPriceDataNote
			// 
			resources.ApplyResources(this.labelPriceDataNote, "labelPriceDataNote");
			this.labelPriceDataNote.Name = "labelPriceDataNote";
			// 
			// PriceList
			// 
			this.AllowDrop = true;
			this.Controls.Add(this.pnlDisplay);
			this.Controls.Add(this.pnlHeader);
			this.Controls.Add(this.panelProviderInformation);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "PriceList";
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.PriceList_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.PriceList_DragEnter);
			this.pnlHeader.ResumeLayout(false);
			this.panelAllocationKey.ResumeLayout(false);
			this.panelAccountInstrument.ResumeLayout(false);
			this.panelAccountInstrument.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
			this.panelProviderInformation.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
