using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
namespace Dalneza.FrontEnd.ClientStation.Modules
{
	partial class TradeMaker
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        private SummaryPanel _pnlHeader;
        private FilterAndHighlightControl _filterHighlightControl;
        private TradeMakerGridView tradeMakerGridView;
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.SplitContainer splitContainer;
        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelStrategy;
        private System.Windows.Forms.Panel panelOrder;
        
        private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProvider;
        private Dalneza.FrontEnd.ClientStation.Controls.ColorProvider colorProvider;
        private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProviderPrimary;
        private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProviderSecondaryLimitOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProviderSecondaryStopOrder;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Panel panelDescription;
        private System.Windows.Forms.Label lblStatus;
        private ForexOrderPanel fopForex;
        private CFDOrderPanel copCFD;
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeMaker));
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this._pnlHeader = new Dalneza.FrontEnd.ClientStation.Controls.SummaryPanel();
            this._filterHighlightControl = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panelOrder = new System.Windows.Forms.Panel();
            this.panelDescription = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.panelStrategy = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.validationProviderPrimary = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.validationProviderSecondaryLimitOrder = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.validationProviderSecondaryStopOrder = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.tradeMakerGridView = new Dalneza.FrontEnd.ClientStation.Modules.Components.TradeMakerGridView(this._instrumentHandler);
            this.copCFD = new CFDOrderPanel();
            this.fopForex = new ForexOrderPanel();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this._pnlHeader.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelOrder.SuspendLayout();
            this.panelDescription.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderPrimary)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryLimitOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryStopOrder)).BeginInit();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.webBrowser, "webBrowser");
            this.webBrowser.MinimumSize = new System.Drawing.Size(0, 50);
            this.webBrowser.Name = "webBrowser";
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.tradeMakerGridView);
            this.splitContainer.Panel1.Controls.Add(this._pnlHeader);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.panelBottom);
            this.splitContainer.Panel2.Controls.Add(this.panelStrategy);
            this.splitContainer.SplitterMoving += new System.Windows.Forms.SplitterCancelEventHandler(this.splitContainer_SplitterMoving);
            this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            this.splitContainer.SizeChanged += new System.EventHandler(this.splitContainer_SizeChanged);
            // 
            // _pnlHeader
            // 
            this._pnlHeader.Controls.Add(this._filterHighlightControl);
            resources.ApplyResources(this._pnlHeader, "_pnlHeader");
            this._pnlHeader.Name = "_pnlHeader";
            this._pnlHeader.ToolTipProvider = this.ModuleToolTip;
            // 
            // _filterHighlightControl
            // 
            this._filterHighlightControl.GridView = null;
            resources.ApplyResources(this._filterHighlightControl, "_filterHighlightControl");
            this._filterHighlightControl.MatchedProperty = null;
            this._filterHighlightControl.Name = "_filterHighlightControl";
            this._filterHighlightControl.ToolTipProvider = this.ModuleToolTip;
            this._filterHighlightControl.ViewModel = null;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.webBrowser);
            this.panelBottom.Controls.Add(this.panelOrder);
            this.panelBottom.Controls.Add(this.panelDescription);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // panelOrder
            // 
            this.colorProvider.SetBackColorType(this.panelOrder, Dalneza.FrontEnd.ClientStation.ColorType.Tradeable);
            this.panelOrder.Controls.Add(this.copCFD);
            this.panelOrder.Controls.Add(this.fopForex);
            resources.ApplyResources(this.panelOrder, "panelOrder");
            this.panelOrder.MinimumSize = new System.Drawing.Size(0, 247);
            this.panelOrder.Name = "panelOrder";
            // 
            // panelDescription
            // 
            this.panelDescription.Controls.Add(this.lblStatus);
            resources.ApplyResources(this.panelDescription, "panelDescription");
            this.panelDescription.Name = "panelDescription";
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // panelStrategy
            // 
            resources.ApplyResources(this.panelStrategy, "panelStrategy");
            this.panelStrategy.Name = "panelStrategy";
            this.panelStrategy.CollapsedChanged += new System.EventHandler(this.panelStrategy_CollapsedChanged);
            // 
            // validationProvider
            // 
            this.validationProvider.ContainerControl = this;
            // 
            // validationProviderPrimary
            // 
            this.validationProviderPrimary.ContainerControl = this;
            // 
            // validationProviderSecondaryLimitOrder
            // 
            this.validationProviderSecondaryLimitOrder.ContainerControl = this;
            // 
            // validationProviderSecondaryStopOrder
            // 
            this.validationProviderSecondaryStopOrder.ContainerControl = this;
            // 
            // tradeMakerGridView
            // 
            this.tradeMakerGridView.CurrentFont = null;
            resources.ApplyResources(this.tradeMakerGridView, "tradeMakerGridView");
            this.tradeMakerGridView.Name = "tradeMakerGridView";
            this.tradeMakerGridView.ItemDoubleClicked += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Modules.Components.TradeMakerEventArgs>(this.TradeMakerGridView_DoubleClick);
            this.tradeMakerGridView.SelectedIndexChanged += new System.EventHandler<Dalneza.FrontEnd.ClientStation.Modules.Components.TradeIdeaSelectedEventArgs>(this.TradeMakerGridView_SelectedIndexChanged);
            // 
            // copCFD
            // 
            this.copCFD.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.copCFD, "copCFD");
            this.copCFD.MinimumSize = new System.Drawing.Size(0, 247);
            this.copCFD.Name = "copCFD";
            this.copCFD.ToolTipProvider = this.ModuleToolTip;
            // 
            // fopForex
            // 
            this.fopForex.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.fopForex, "fopForex");
            this.fopForex.MinimumSize = new System.Drawing.Size(0, 247);
            this.fopForex.Name = "fopForex";
            this.fopForex.ToolTipProvider = this.ModuleToolTip;
            // 
            // TradeMaker
            // 
            this.Controls.Add(this.splitContainer);
            resources.ApplyResources(this, "$this");
            this.MinimumSize = new System.Drawing.Size(100, 100);
            this.Name = "TradeMaker";
            this.Load += new System.EventHandler(this.TradeMaker_Load);
            this.Resize += new System.EventHandler(this.TradeMaker_Resize);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this._pnlHeader.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelOrder.ResumeLayout(false);
            this.panelDescription.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderPrimary)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryLimitOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProviderSecondaryStopOrder)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
