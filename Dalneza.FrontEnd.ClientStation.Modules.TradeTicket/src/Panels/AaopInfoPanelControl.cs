/*
 * Shows the yearly expense and trailing commission percentages of the view model's instrument in
 * read-only boxes inside a collapsible panel, along with a disclaimer label that is hidden when
 * its resource text is empty. Initialize must run before the control is used: it creates the model
 * and view model, subscribes to the view model's PropertyChanged and the panel's CollapsedChanged,
 * applies visibility and collapse state, and then fills the fields. Collapse state flows both
 * ways, and a guard flag stops property-change handling from re-entering itself.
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
	public class AaopInfoPanelControl : UserControl, IControlVisibility
	{
		private ToolTip _tooltip;
		private IAaopInfoModel _model;
		private IAaopInfoViewModel _viewModel;
		/// <summary>
		/// True only while ViewModelPropertyChanged is running, so that a notification raised by
		/// its own work (such as a panel collapse writing IsCollapsed back to the view model) is
		/// dropped instead of being handled again.
		/// </summary>
		private bool _ignorePropertyChanged;

		#region Properties

		public ToolTip ToolTipProvider
		{
			get { return _tooltip; }
			set
			{
				_tooltip = value;
				// Applies the tooltip to the yearly expense label as soon as a provider is
				// assigned; assigning null leaves the label unchanged.
				this.UpdateTooltips();
			}
		}
		#endregion

		#region Constructors

		public AaopInfoPanelControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Must be called once after construction, because IsControlVisible and UpdateVisualState
		/// read the view model without a null check.
		/// </summary>
		public void Initialize(IAaopInfoProvider provider, IViewModelFactory factory)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");
			if (factory == null)
				throw new ArgumentNullException("factory");

			this._model = provider.CreateAaopInfoModel();

			this._viewModel = factory.CreateAaopInfoViewModel(this._model);
			this._viewModel.Initialize();
			// Subscription comes after the view model's own Initialize, so the state it reaches
			// there is picked up by UpdateVisualState and PopulateAaopInfo below rather than
			// through notifications.
			this._viewModel.PropertyChanged += this.ViewModelPropertyChanged;

			this.panelAaopInfo.CollapsedChanged += this.OnAaopInfoPanelCollapsedChanged;

			this.UpdateVisualState();
			this.PopulateAaopInfo();
		}
		#endregion

		/// <summary>
		/// Keeps the base width but computes the height itself: the panel's minimum height, plus
		/// the information and disclaimer panel heights when expanded. For example, a minimum of
		/// 20, information 60 and disclaimer 30 gives 110 when expanded and 20 when collapsed.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			var basePreferredSize = base.GetPreferredSize(proposedSize);

			var preferredHeight = panelAaopInfo.MinimumHeight;

			// add height of non collapsed panel
			// do not subtract margin
			if (!panelAaopInfo.Collapsed)
			{
				preferredHeight += panelInformation.Height;
				preferredHeight += panelDisclaimer.Height;
			}

			return new Size(basePreferredSize.Width, preferredHeight);
		}

		public bool IsControlVisible
		{
			get { return this._viewModel.IsVisible; }
		}

		#region Private Methods

		private void UpdateTooltips()
		{
			if (this.ToolTipProvider != null)
				UIHelper.SetToolTip(ToolTipProvider, lblAaopYearlyExpensePercent, ClientStation.Strings.AaopInfoControlTooltip);
		}

		private void PopulateAaopInfo()
		{
			if (this._viewModel != null && this._viewModel.Instrument != null && this._viewModel.Instrument.AaopInfo != null)
			{
				// A zero value is formatted through the overload that takes an explicit 0
				// argument, and any other value through the default overload.
				string yearlyExpense = this._viewModel.Instrument.AaopInfo.YearlyExpensePercent == 0.0
											? Formatting.FormatPercent(this._viewModel.Instrument.AaopInfo.YearlyExpensePercent, 0, true)
											: Formatting.FormatPercent(this._viewModel.Instrument.AaopInfo.YearlyExpensePercent, true);
				this.txtYearlyExpensePercent.Text = yearlyExpense;

				string trailingCommission = this._viewModel.Instrument.AaopInfo.TrailingCommission == 0.0
												? Formatting.FormatPercent(this._viewModel.Instrument.AaopInfo.TrailingCommission, 0, true)
												: Formatting.FormatPercent(this._viewModel.Instrument.AaopInfo.TrailingCommission, true);
				this.txtTrailingCommission.Text = trailingCommission;

				this.lblAaopDisclaimer.Text = ClientStation.Resources.GetString("Aaop_Disclaimer");
				// The disclaimer is hidden when the resource lookup gives null or empty text.
				this.lblAaopDisclaimer.Visible = !string.IsNullOrEmpty(this.lblAaopDisclaimer.Text);
			}
		}

		private void UpdateVisualState()
		{
			this.Visible = _viewModel.IsVisible;
			this.panelAaopInfo.Collapsed = _viewModel.IsCollapsed;

			// Raises SizeChanged so a host can call GetPreferredSize again after visibility or
			// collapse state changes.
			this.OnSizeChanged(EventArgs.Empty);
		}
		#endregion

		#region Event Handlers

		private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (this._ignorePropertyChanged)
				return;

			// The finally block clears the guard even if populating or layout throws, so later
			// notifications are not lost.
			try
			{
				this._ignorePropertyChanged = true;

				string propertyName = e.PropertyName;
				if (propertyName == "Instrument")
					this.PopulateAaopInfo();
				else
				{
					if (propertyName == "IsCollapsed")
					{
						// If setting Collapsed raises CollapsedChanged, the handler writes
						// IsCollapsed back to the view model, and the resulting notification is
						// ignored while the guard is set.
						this.panelAaopInfo.Collapsed = this._viewModel.IsCollapsed;
					}
					else if (propertyName == "IsVisible")
					{
						this.Visible = this._viewModel.IsVisible;
						this.OnSizeChanged(EventArgs.Empty);
					}
				}
			}
			finally
			{
				this._ignorePropertyChanged = false;
			}
		}

		private void OnAaopInfoPanelCollapsedChanged(object sender, EventArgs e)
		{
			// The null check covers panel events that arrive after Dispose has cleared the view
			// model.
			if (this._viewModel != null)
				this._viewModel.IsCollapsed = panelAaopInfo.Collapsed;
		}
		#endregion

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this._model != null)
				{
					this._model.Dispose();
					this._model = null;
				}

				// Unsubscribes before disposing the view model, and nulls both fields so that a
				// second Dispose skips them.
				if (this._viewModel != null)
				{
					this._viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
					this._viewModel.Dispose();
					this._viewModel = null;
				}

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Methods

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AaopInfoPanelControl));
			this.panelAaopInfo = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
			this.panelDisclaimer = new System.Windows.Forms.Panel();
			this.lblAaopDisclaimer = new System.Windows.Forms.Label();
			this.panelInformation = new System.Windows.Forms.Panel();
			this.lblAaopTitle = new System.Windows.Forms.Label();
			this.lblAaopTrailingCommission = new System.Windows.Forms.Label();
			this.lblAaopYearlyExpensePercent = new System.Windows.Forms.Label();
			this.txtYearlyExpensePercent = new System.Windows.Forms.TextBox();
			this.txtTrailingCommission = new System.Windows.Forms.TextBox();
			this.panelAaopInfo.SuspendLayout();
			this.panelDisclaimer.SuspendLayout();
			this.panelInformation.SuspendLayout();
			this.SuspendLayout();

			// 
			// panelAaopInfo
			// 
			resources.ApplyResources(this.panelAaopInfo, "panelAaopInfo");
			this.panelAaopInfo.Controls.Add(this.panelDisclaimer);
			this.panelAaopInfo.Controls.Add(this.panelInformation);
			this.panelAaopInfo.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.Small;
			this.panelAaopInfo.MinimumWidth = 400;
			this.panelAaopInfo.Name = "panelAaopInfo";
			this.panelAaopInfo.TabStop = true;
			// 
			// panelDisclaimer
			// 
			resources.ApplyResources(this.panelDisclaimer, "panelDisclaimer");
			this.panelDisclaimer.Controls.Add(this.lblAaopDisclaimer);
			this.panelDisclaimer.Name = "panelDisclaimer";
			// 
			// lblAaopDisclaimer
			// 
			resources.ApplyResources(this.lblAaopDisclaimer, "lblAaopDisclaimer");
			this.lblAaopDisclaimer.Name = "lblAaopDisclaimer";
			// 
			// panelInformation
			// 
			resources.ApplyResources(this.panelInformation, "panelInformation");
			this.panelInformation.Controls.Add(this.lblAaopTitle);
			this.panelInformation.Controls.Add(this.lblAaopTrailingCommission);
			this.panelInformation.Controls.Add(this.lblAaopYearlyExpensePercent);
			this.panelInformation.Controls.Add(this.txtYearlyExpensePercent);
			this.panelInformation.Controls.Add(this.txtTrailingCommission);
			this.panelInformation.Name = "panelInformation";
			// 
			// lblAaopTitle
			// 
			resources.ApplyResources(this.lblAaopTitle, "lblAaopTitle");
			this.lblAaopTitle.Name = "lblAaopTitle";
			// 
			// lblAaopTrailingCommission
			// 
			resources.ApplyResources(this.lblAaopTrailingCommission, "lblAaopTrailingCommission");
			this.lblAaopTrailingCommission.Name = "lblAaopTrailingCommission";
			// 
			// lblAaopYearlyExpensePercent
			// 
			resources.ApplyResources(this.lblAaopYearlyExpensePercent, "lblAaopYearlyExpensePercent");
			this.lblAaopYearlyExpensePercent.Name = "lblAaopYearlyExpensePercent";
			// 
			// txtYearlyExpensePercent
			// 
			this.txtYearlyExpensePercent.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.txtYearlyExpensePercent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.txtYearlyExpensePercent, "txtYearlyExpensePercent");
			this.txtYearlyExpensePercent.Name = "txtYearlyExpensePercent";
			this.txtYearlyExpensePercent.ReadOnly = true;
			// 
			// txtTrailingCommission
			// 
			this.txtTrailingCommission.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.txtTrailingCommission.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.txtTrailingCommission, "txtTrailingCommission");
			this.txtTrailingCommission.Name = "txtTrailingCommission";
			this.txtTrailingCommission.ReadOnly = true;
			// 
			// AaopInfoPanelControl
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panelAaopInfo);
			this.Name = "AaopInfoPanelControl";
			this.panelAaopInfo.ResumeLayout(false);
			this.panelAaopInfo.PerformLayout();
			this.panelDisclaimer.ResumeLayout(false);
			this.panelInformation.ResumeLayout(false);
			this.panelInformation.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Components		
		private IContainer components;
		private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelAaopInfo;
		private Label lblAaopTitle; 
		private Label lblAaopYearlyExpensePercent;
		private Label lblAaopDisclaimer;
		private TextBox txtTrailingCommission;
		private TextBox txtYearlyExpensePercent; 
		private Label lblAaopTrailingCommission;
		private Panel panelDisclaimer;
		private Panel panelInformation;
		#endregion
	}
}
