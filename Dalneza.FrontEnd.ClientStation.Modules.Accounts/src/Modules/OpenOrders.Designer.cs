using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    partial class OpenOrders
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Dalneza.FrontEnd.ClientStation.Controls.ColorProvider colorProvider;

            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(OpenOrders));
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._btnRefresh = new System.Windows.Forms.Button();
            this._btnChange = new System.Windows.Forms.Button();
            this._btnCancelOrder = new System.Windows.Forms.Button();
            this._btnCreate = new System.Windows.Forms.Button();
            this._btnCreateOco = new System.Windows.Forms.Button();
            this._btnDuplicateOrder = new System.Windows.Forms.Button();
            this._btnChangeToMarketOrder = new System.Windows.Forms.Button();
            this._btnEnableCancelAll = new System.Windows.Forms.Button();
            this._btnCancelAll = new System.Windows.Forms.Button();
            this._btnClose = new System.Windows.Forms.Button();
            this._filterHighlightControl = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl();
            this._clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this._cancelAllTimer = new System.Windows.Forms.Timer(this.components);
            this._pnlHeader = new System.Windows.Forms.FlowLayoutPanel();
            this._orderGridView = new Dalneza.FrontEnd.ClientStation.Modules.Components.OpenOrdersGridView();
            colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.bottomPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this._pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // bottomPanel
            // 
            resources.ApplyResources(this.bottomPanel, "bottomPanel");
            this.bottomPanel.Controls.Add(this.tableLayoutPanel1);
            this.bottomPanel.Name = "bottomPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._btnRefresh, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnChange, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnCancelOrder, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnCreate, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnCreateOco, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnDuplicateOrder, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnChangeToMarketOrder, 7, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnEnableCancelAll, 9, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnCancelAll, 10, 0);
            this.tableLayoutPanel1.Controls.Add(this._btnClose, 12, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _btnRefresh
            // 
            resources.ApplyResources(this._btnRefresh, "_btnRefresh");
            this._btnRefresh.Name = "_btnRefresh";
            this._btnRefresh.Click += new System.EventHandler(this.Refresh_Click);
            // 
            // _btnChange
            // 
            resources.ApplyResources(this._btnChange, "_btnChange");
            this._btnChange.Name = "_btnChange";
            this._btnChange.Click += new System.EventHandler(this.Change_Click);
            // 
            // _btnCancelOrder
            // 
            resources.ApplyResources(this._btnCancelOrder, "_btnCancelOrder");
            this._btnCancelOrder.Name = "_btnCancelOrder";
            this._btnCancelOrder.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // _btnCreate
            // 
            resources.ApplyResources(this._btnCreate, "_btnCreate");
            this._btnCreate.Name = "_btnCreate";
            this._btnCreate.Click += new System.EventHandler(this.Create_Click);
            // 
            // _btnCreateOco
            // 
            resources.ApplyResources(this._btnCreateOco, "_btnCreateOco");
            this._btnCreateOco.Name = "_btnCreateOco";
            this._btnCreateOco.Click += new System.EventHandler(this.CreateOco_Click);
            // 
            // _btnDuplicateOrder
            // 
            resources.ApplyResources(this._btnDuplicateOrder, "_btnDuplicateOrder");
            this._btnDuplicateOrder.Name = "_btnDuplicateOrder";
            this._btnDuplicateOrder.Click += new System.EventHandler(this.DuplicateOrder_Click);
            // 
            // _btnChangeToMarketOrder
            // 
            resources.ApplyResources(this._btnChangeToMarketOrder, "_btnChangeToMarketOrder");
            this._btnChangeToMarketOrder.Name = "_btnChangeToMarketOrder";
            this._btnChangeToMarketOrder.Click += new System.EventHandler(this.ChangeToMarketOrder_Click);
            // 
            // _btnEnableCancelAll
            // 
            resources.ApplyResources(this._btnEnableCancelAll, "_btnEnableCancelAll");
            this._btnEnableCancelAll.Name = "_btnEnableCancelAll";
            this._btnEnableCancelAll.Click += new System.EventHandler(this.EnableCancelAll_Click);
            // 
            // _btnCancelAll
            // 
            resources.ApplyResources(this._btnCancelAll, "_btnCancelAll");
            this._btnCancelAll.Name = "_btnCancelAll";
            this._btnCancelAll.Click += new System.EventHandler(this.CancelAll_Click);
            // 
            // _btnClose
            // 
            resources.ApplyResources(this._btnClose, "_btnClose");
            this._btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnClose.Name = "_btnClose";
            this._btnClose.UseVisualStyleBackColor = true;
            this._btnClose.Click += new System.EventHandler(this.Close_Click);
            // 
            // _filterHighlightControl
            // 
            this._filterHighlightControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._filterHighlightControl, "_filterHighlightControl");
            this._filterHighlightControl.Name = "_filterHighlightControl";
            this._filterHighlightControl.ToolTipProvider = this.ModuleToolTip;
            // 
            // _clientAccountSelector
            // 
            resources.ApplyResources(this._clientAccountSelector, "_clientAccountSelector");
            this._clientAccountSelector.AllowDrop = true;
            this._clientAccountSelector.EnableAllAccountsSelection = true;
            this._clientAccountSelector.EnableAllAccountsSelectionForSubClients = true;
            this._clientAccountSelector.EnableAllAccountsSelectionForSubIBs = true;
            this._clientAccountSelector.EnableAllAccountsSelectionForTopIB = true;
            this._clientAccountSelector.EnableAllClientsSelection = true;
            this._clientAccountSelector.EnableGroupSelection = true;
            this._clientAccountSelector.EnableIBGroupSelection = true;
            this._clientAccountSelector.Name = "_clientAccountSelector";
            // 
            // _cancelAllTimer
            // 
            this._cancelAllTimer.Interval = 1000;
            this._cancelAllTimer.Tick += new System.EventHandler(this.CancelAllTimer_Tick);
            // 
            // _pnlHeader
            // 
            resources.ApplyResources(this._pnlHeader, "_pnlHeader");
            this._pnlHeader.Controls.Add(this._clientAccountSelector);
            this._pnlHeader.Controls.Add(this._filterHighlightControl);
            this._pnlHeader.Name = "_pnlHeader";
            // 
            // _orderGridView
            // 
            this._orderGridView.BlockTradingAccount = false;
            this._orderGridView.CurrentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resources.ApplyResources(this._orderGridView, "_orderGridView");
            this._orderGridView.HighlightFade = true;
            this._orderGridView.Name = "_orderGridView";
            this._orderGridView.NettingMode = Dalneza.Mits2.Communication.PositionNettingMode.PerInstrument;

            // 
            // OpenOrders
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._orderGridView);
            this.Controls.Add(this._pnlHeader);
            this.Controls.Add(this.bottomPanel);
            this.Name = "OpenOrders";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OpenOrders_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.OpenOrders_DragEnter);
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this._pnlHeader.ResumeLayout(false);
            this._pnlHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl _filterHighlightControl;
        private ClientAccountSelector _clientAccountSelector;
        private System.Windows.Forms.Button _btnCreate;
        private System.Windows.Forms.Button _btnChange;
        private System.Windows.Forms.Button _btnCancelOrder;
        private System.Windows.Forms.Button _btnChangeToMarketOrder;
        private System.Windows.Forms.Button _btnRefresh;
        private System.Windows.Forms.Button _btnEnableCancelAll;
        private System.Windows.Forms.Timer _cancelAllTimer;
        private OpenOrdersGridView _orderGridView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button _btnCancelAll;
        private System.Windows.Forms.FlowLayoutPanel _pnlHeader;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Button _btnClose;
        private System.Windows.Forms.Button _btnCreateOco;
        private System.Windows.Forms.Button _btnDuplicateOrder;
    }
}
