using System;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	partial class OpenPositions
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
#pragma warning disable CC0022
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenPositions));
			this._pnlBottom = new System.Windows.Forms.Panel();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._btnRefresh = new System.Windows.Forms.Button();
			this._btnClosePosition = new System.Windows.Forms.Button();
			this._cbShowSquaredPositions = new System.Windows.Forms.CheckBox();
			this._clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
			this._filterHighlightControl = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl();
			this._btnExportAllToExcel = new System.Windows.Forms.Button();
			this._positionsGridView = new Dalneza.FrontEnd.ClientStation.Modules.Components.OpenPositionsGridView();
			this._gridRefreshTimer = new System.Windows.Forms.Timer(this.components);
			this._errorRefreshTimer = new System.Windows.Forms.Timer(this.components);
			this._pnlHeader = new System.Windows.Forms.FlowLayoutPanel();
			this._linkRealTimeNetting = new System.Windows.Forms.LinkLabel();
			this._pnlBottom.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this._pnlHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// _pnlBottom
			// 
			this._pnlBottom.Controls.Add(this.tableLayoutPanel);
			resources.ApplyResources(this._pnlBottom, "_pnlBottom");
			this._pnlBottom.Name = "_pnlBottom";
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Controls.Add(this._btnRefresh, 2, 0);
			this.tableLayoutPanel.Controls.Add(this._btnClosePosition, 0, 0);
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// _btnRefresh
			// 
			resources.ApplyResources(this._btnRefresh, "_btnRefresh");
			this._btnRefresh.Name = "_btnRefresh";
			this._btnRefresh.UseVisualStyleBackColor = true;
			this._btnRefresh.Click += new System.EventHandler(this.BtnRefresh_Click);
			// 
			// _btnClosePosition
			// 
			resources.ApplyResources(this._btnClosePosition, "_btnClosePosition");
			this._btnClosePosition.Name = "_btnClosePosition";
			this._btnClosePosition.UseVisualStyleBackColor = true;
			this._btnClosePosition.Click += new System.EventHandler(this.BtnClosePosition_Click);
			// 
			// _cbShowSquaredPositions
			// 
			resources.ApplyResources(this._cbShowSquaredPositions, "_cbShowSquaredPositions");
			this._cbShowSquaredPositions.Name = "_cbShowSquaredPositions";
			this._cbShowSquaredPositions.UseVisualStyleBackColor = true;
			this._cbShowSquaredPositions.CheckedChanged += new System.EventHandler(this.CbShowSquarePositions_CheckedChanged);
			// 
			// _clientAccountSelector
			// 
			resources.ApplyResources(this._clientAccountSelector, "_clientAccountSelector");
			this._clientAccountSelector.AllowDrop = true;
			this._clientAccountSelector.EnableAllAccountsSelection = false;
			this._clientAccountSelector.EnableAllAccountsSelectionForTopIB = false;
			this._clientAccountSelector.EnableAllAccountsSelectionForSubClients = true;
			this._clientAccountSelector.EnableAllAccountsSelectionForSubIBs = false;
			this._clientAccountSelector.EnableAllClientsSelection = true;
			this._clientAccountSelector.EnableIBGroupSelection = false;
			this._clientAccountSelector.EnableGroupSelection = true;
			this._clientAccountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
			this._clientAccountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
			this._clientAccountSelector.Name = "_clientAccountSelector";
			// 
			// _filterHighlightControl
			// 
			this._filterHighlightControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this._filterHighlightControl, "_filterHighlightControl");
			this._filterHighlightControl.Name = "_filterHighlightControl";
			this._filterHighlightControl.ToolTipProvider = this.ModuleToolTip;
			// 
			// _btnExportAllToExcel
			// 
			resources.ApplyResources(this._btnExportAllToExcel, "_btnExportAllToExcel");
			this._btnExportAllToExcel.Name = "_btnExportAllToExcel";
			this._btnExportAllToExcel.UseVisualStyleBackColor = true;
			this._btnExportAllToExcel.Click += new System.EventHandler(this.ContextMenuExportAllToCSV_OnClick);
			// 
			// _positionsGridView
			// 
			this._positionsGridView.BlockTradingAccount = false;
			this._positionsGridView.CurrentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			resources.ApplyResources(this._positionsGridView, "_positionsGridView");
			this._positionsGridView.HighlightFade = true;
			this._positionsGridView.Name = "_positionsGridView";
			this._positionsGridView.ShowProgressBarsOnRelatedOrders = false;
			// 
			// _gridRefreshTimer
			// 
			this._gridRefreshTimer.Interval = 2000;
			this._gridRefreshTimer.Tick += new System.EventHandler(this.GridRefreshTimer_Tick);
			// 
			// _errorRefreshTimer
			// 
			this._errorRefreshTimer.Interval = 30000;
			this._errorRefreshTimer.Tick += new System.EventHandler(this.ErrorRefreshTimer_Tick);
			// 
			// _pnlHeader
			// 
			resources.ApplyResources(this._pnlHeader, "_pnlHeader");
			this._pnlHeader.Controls.Add(this._clientAccountSelector);
			this._pnlHeader.Controls.Add(this._cbShowSquaredPositions);
			this._pnlHeader.Controls.Add(this._btnExportAllToExcel);
			this._pnlHeader.Controls.Add(this._filterHighlightControl);
			this._pnlHeader.Controls.Add(this._linkRealTimeNetting);
			this._pnlHeader.Name = "_pnlHeader";
			// 
			// _linkRealTimeNetting
			// 
			this._linkRealTimeNetting.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this._linkRealTimeNetting, "_linkRealTimeNetting");
			this._linkRealTimeNetting.DisabledLinkColor = System.Drawing.SystemColors.ControlText;
			this._linkRealTimeNetting.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
			this._linkRealTimeNetting.LinkColor = System.Drawing.SystemColors.ControlText;
			this._linkRealTimeNetting.Name = "_linkRealTimeNetting";
			this._linkRealTimeNetting.TabStop = true;
			this._linkRealTimeNetting.VisitedLinkColor = System.Drawing.SystemColors.ControlText;
			this._linkRealTimeNetting.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._linkRealTimeNetting_LinkClicked);
			// 
			// OpenPositions
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._positionsGridView);
			this.Controls.Add(this._pnlHeader);
			this.Controls.Add(this._pnlBottom);
			this.Name = "OpenPositions";
			this._pnlBottom.ResumeLayout(false);
			this.tableLayoutPanel.ResumeLayout(false);
			this._pnlHeader.ResumeLayout(false);
			this._pnlHeader.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
#pragma warning restore CC0022
		}
		#endregion

		private System.Windows.Forms.FlowLayoutPanel _pnlHeader;
		private Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector _clientAccountSelector;
		private System.Windows.Forms.CheckBox _cbShowSquaredPositions;
		private System.Windows.Forms.Button _btnExportAllToExcel;
		private Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl _filterHighlightControl;
		private Dalneza.FrontEnd.ClientStation.Modules.Components.OpenPositionsGridView _positionsGridView;
		private System.Windows.Forms.Panel _pnlBottom;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Button _btnRefresh;
		private System.Windows.Forms.Button _btnClosePosition;
		private System.Windows.Forms.Timer _errorRefreshTimer;
		private System.Windows.Forms.Timer _gridRefreshTimer;
		private System.Windows.Forms.LinkLabel _linkRealTimeNetting;

		private class ModuleProperties : OrdersModulePropertiesBase
		{
			private const string ShowSquaredPositionsPersistKey = "ShowSquaredPositions";
			private const string ShowProgressBarsOnRelatedOrdersPersistKey = "ShowProgressBarsOnRelatedOrders";
			private const bool ShowSquaredPositionsDefaultValue = true;
			private const bool ShowProgressBarsOnRelatedOrdersDefaultValue = true;

			public bool ShowSquaredPositions
			{
				get { return _showSquaredPositions; }
				set
				{
					_showSquaredPositions = value;
					NotifyChange();
				}
			}

			public bool ShowProgressBarsOnRelatedOrders
			{
				get { return _showProgressBarsOnRelatedOrders; }
				set 
				{ 
					_showProgressBarsOnRelatedOrders = value;
					NotifyChange();
				}
			}
			
			private bool _showSquaredPositions = true;
			private bool _showProgressBarsOnRelatedOrders = true;

			public ModuleProperties(OpenPositions module) : base(module)
			{
			}

			protected override void DoExportModuleState(IPersistedDataSetter data)
			{
				base.DoExportModuleState(data);

				try
				{
					data.SetValue(ShowSquaredPositionsPersistKey, ShowSquaredPositions);
					data.SetValue(ShowProgressBarsOnRelatedOrdersPersistKey, ShowProgressBarsOnRelatedOrders);
				}
				catch (Exception ex)
				{
					ClientStation.Log.Error("OpenPositions: Error persisting state to the workspace", ex);

					if (ex.IsCriticalException())
						throw;
				}
			}

			protected override void DoImportModuleState(IPersistedDataGetter data)
			{
				base.DoImportModuleState(data);

				try
				{
					_showSquaredPositions = data.GetValue(ShowSquaredPositionsPersistKey, ShowSquaredPositionsDefaultValue);
					_showProgressBarsOnRelatedOrders = data.GetValue(ShowProgressBarsOnRelatedOrdersPersistKey, ShowProgressBarsOnRelatedOrdersDefaultValue);
				}
				catch (Exception ex)
				{
					// log errors, but otherwise continue
					ClientStation.Log.Error("OpenPositions: Error retrieving the grid state from the workspace, using default settings", ex);

					// The above isn't a big thing, but an OutOfMemoryException shouldn't continue; it may affect stability of the application
					if (ex.IsCriticalException())
						throw;
				}
			}

			protected override void DoResetParameters()
			{
				base.DoResetParameters();
				_showSquaredPositions = ShowSquaredPositionsDefaultValue;
				_showProgressBarsOnRelatedOrders = ShowProgressBarsOnRelatedOrdersDefaultValue;
				NotifyChange();
			}
		}
	}
}
