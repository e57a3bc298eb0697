/*
 * Binds a collapsible panel to a display-quantity view model, where the quantity is either an
 * amount of shares or a percentage of average depth, and is switched on by a checkbox. Initialize
 * creates the view model through the factory, hooks the control events and fills the controls.
 * From then on, user edits are written into the view model and raise UserChangedTradeData, while
 * the view model's PropertyChanged pushes its changes back into the controls. Nearly every member
 * reads _viewModel, so Initialize must run before the control is used. Dispose detaches the
 * handlers and disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
	public partial class DisplayQuantityControl : UserControl, IControlVisibility
	{
		/// <summary>
		/// Stays null until Initialize and is set back to null in Dispose; GetPreferredSize is the
		/// only member that checks it for null.
		/// </summary>
		private IDisplayQuantityViewModel _viewModel;
		/// <summary>
		/// Holds the designer text of the shares radio button, captured before
		/// ConfigureQuantityText overwrites that text, so every later call to UIHelper.GetUnitText
		/// gets the same default.
		/// </summary>
		private string _quantityDefaultText;

		/// <summary>
		/// Raised only for user-driven edits; changes that arrive from the view model and touch
		/// only the controls do not raise it.
		/// </summary>
		public event EventHandler UserChangedTradeData;

		public DisplayQuantityControl ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// The validation provider may be null, in which case no error mappings are added. The
		/// handlers are attached before PopulateAll, so any control value set during population
		/// also runs its handler.
		/// </summary>
		public void Initialize ( IDisplayQuantityModel model, IViewModelFactory factory, ValidationProvider validationProvider )
		{
			if ( model == null )
			{
				throw new ArgumentNullException ( "model" );
			}

			if ( factory == null )
			{
				throw new ArgumentNullException ( "factory" );
			}

			_viewModel = factory.CreateDisplayQuantityViewModel ( model );
			_viewModel.PropertyChanged += ViewModelPropertyChanged;

			panelContent.CollapsedChanged += PanelCollapsedChanged;

			amountSelectorShares.AmountChanged += AmountSelectorAmountChanged;
			amountSelectorShares.AmountSelected += AmountSelectorAmountSelected;
			numericUpDownDepth.ValueChanged += AverageDepthValueChanged;
			radioButtonAverageDepth.CheckedChanged += AverageDepthCheckedChanged;
			radioButtonShares.CheckedChanged += SharesCheckedChanged;
			radioButtonAverageDepth.PreviewKeyDown += RadioButtonAverageDepth_KeyDown;
			radioButtonShares.PreviewKeyDown += RadioButtonShares_KeyDown;
			checkBoxEnableFields.CheckedChanged += EnableFieldsCheckedChanged;

			// Each label is placed over its radio button at the same size, so when
			// SetPanelVisibility swaps one for the other, the text stays in the same spot.
			labelAverageDepth.Location = radioButtonAverageDepth.Location;
			labelAverageDepth.Size = radioButtonAverageDepth.Size;

			labelShares.Location = radioButtonShares.Location;
			labelShares.Size = radioButtonShares.Size;

			_quantityDefaultText = radioButtonShares.Text;

			SetEnabledState ();
			SetupUiValidation ( validationProvider );

			SetPanelVisibility ();
			panelContent.Collapsed = _viewModel.IsCollapsed;

			PopulateAll ();

			// The checkbox is set last so that it ends up matching the view model's stored flag
			// rather than the value SetOptionalUi gave it during PopulateAll.
			checkBoxEnableFields.Checked = _viewModel.DisplayQuantityChecked;
		}

		public void ForceDisplayRefresh ()
		{
			amountSelectorShares.ForceDisplayRefresh ();
		}

		/// <summary>
		/// With only two options, both Up and Down move focus to the other radio button.
		/// </summary>
		private void RadioButtonShares_KeyDown ( object sender, PreviewKeyDownEventArgs e )
		{
			if ( e.KeyCode == Keys.Down || e.KeyCode == Keys.Up )
			{
				radioButtonAverageDepth.Focus ();
			}
		}

		private void RadioButtonAverageDepth_KeyDown ( object sender, PreviewKeyDownEventArgs e )
		{
			if ( e.KeyCode == Keys.Down || e.KeyCode == Keys.Up )
			{
				radioButtonShares.Focus ();
			}
		}

		/// <summary>
		/// Stores the new checkbox state in the view model, then enables or disables the inputs and
		/// their algorithm parameters to match.
		/// </summary>
		private void EnableFieldsCheckedChanged ( object sender, EventArgs e )
		{
			OnUserChangedTradeData ();

			_viewModel.DisplayQuantityChecked = checkBoxEnableFields.Checked;
			SetEnabledState ();
		}

		/// <summary>
		/// Dispatches on the property name string; any name not listed here is ignored.
		/// </summary>
		private void ViewModelPropertyChanged ( object sender, PropertyChangedEventArgs e )
		{
			string propertyName = e.PropertyName;

			switch (propertyName)
			{
				case "Instrument":
					ConfigureAmountSelector();
					ConfigureQuantityText();
					break;
				case "IsCollapsed":
					panelContent.Collapsed = _viewModel.IsCollapsed;
					break;
				case "IsVisible":
					SetPanelVisibility();
					// Visibility changes the preferred height, so SizeChanged is raised to let the
					// container lay the control out again.
					OnSizeChanged( EventArgs.Empty );
					break;
				case "Strategy":
					PopulateAll();
					break;
				case "DisplayQuantityChecked":
					checkBoxEnableFields.Checked = _viewModel.DisplayQuantityChecked;
					break;
				case "DisplayQuantityMode":
					ConfigureRadioButtons();
					break;
				case "DisplayQuantityShares":
					PopulateShares();
					break;
				case "DisplayQuantityAverageDepth":
					PopulateAverageDepth();
					break;
			}
		}

		private void PanelCollapsedChanged ( object sender, EventArgs e )
		{
			_viewModel.IsCollapsed = panelContent.Collapsed;
		}

		/// <summary>
		/// CheckedChanged fires on both check and uncheck, so only the button being checked sets
		/// the mode; the resync afterwards makes both buttons match the view model.
		/// </summary>
		private void AverageDepthCheckedChanged ( object sender, EventArgs e )
		{
			OnUserChangedTradeData ();

			if (radioButtonAverageDepth.Checked)
			{
				_viewModel.DisplayQuantityMode = DisplayQuantityMode.PercentAverageDepth;
			}

			ConfigureRadioButtons ();
		}

		private void SharesCheckedChanged ( object sender, EventArgs e )
		{
			OnUserChangedTradeData ();

			if (radioButtonShares.Checked)
			{
				_viewModel.DisplayQuantityMode = DisplayQuantityMode.Shares;
			}
			ConfigureRadioButtons ();
		}

		/// <summary>
		/// Stores the amount without raising UserChangedTradeData; only AmountSelected below counts
		/// as a user edit.
		/// </summary>
		private void AmountSelectorAmountChanged ( object sender, EventArgs e )
		{
			SetAmount ();
		}

		private void AmountSelectorAmountSelected ( object sender, EventArgs e )
		{
			OnUserChangedTradeData ();
			SetAmount ();
		}

		private void SetAmount ()
		{
			_viewModel.Shares = amountSelectorShares.Amount;
		}

		private void AverageDepthValueChanged ( object sender, EventArgs e )
		{
			OnUserChangedTradeData ();
			// The spinner holds a decimal, while the view model stores a double.
			_viewModel.AverageDepth = (double)numericUpDownDepth.Value;
		}

		/// <summary>
		/// Visibility is set first because SetOptionalUi and SetEnabledState, which run later,
		/// depend on the checkbox and radio states the earlier steps establish.
		/// </summary>
		private void PopulateAll ()
		{
			SetPanelVisibility();
			ConfigureAmountSelector();
			ConfigureRadioButtons();
			PopulateShares();
			PopulateAverageDepth();
			SetOptionalUi();
		}

		/// <summary>
		/// Shares only: the shares radio is hidden and its label shown. Depth only: the same swap
		/// happens for depth. Both or neither: both radios are shown and both labels hidden.
		/// </summary>
		private void SetPanelVisibility ()
		{
			Visible = _viewModel.IsVisible;

			bool sharesVisible = _viewModel.ShowShares;
			bool depthVisible = _viewModel.ShowAverageDepth;

			panelShares.Visible = sharesVisible;
			panelDepth.Visible = depthVisible;

			if (sharesVisible == false && depthVisible == true)
			{
				radioButtonAverageDepth.Visible = false;
				labelAverageDepth.Visible = true;
			}
			else if (depthVisible == false && sharesVisible == true)
			{
				radioButtonShares.Visible = false;
				labelShares.Visible = true;
			}
			else
			{
				radioButtonShares.Visible = true;
				radioButtonAverageDepth.Visible = true;
				labelShares.Visible = false;
				labelAverageDepth.Visible = false;
			}

			SetOptionalUi();
		}

		private void ConfigureAmountSelector ()
		{
			amountSelectorShares.Instrument = _viewModel.Instrument;
		}

		private void ConfigureQuantityText ()
		{
			string quantityText = UIHelper.GetUnitText ( _viewModel.Instrument, _quantityDefaultText, LabelFormat.UnitQuantity, false );
			radioButtonShares.Text = quantityText;
			labelShares.Text = quantityText;
		}

		/// <summary>
		/// Setting Checked can fire the CheckedChanged handlers, which call back into this method;
		/// since the mode in the view model is already set, the second pass writes the same values.
		/// </summary>
		private void ConfigureRadioButtons ()
		{
			radioButtonShares.Checked = _viewModel.DisplayQuantityMode == DisplayQuantityMode.Shares;
			radioButtonAverageDepth.Checked = _viewModel.DisplayQuantityMode == DisplayQuantityMode.PercentAverageDepth;

			SetEnabledState ();
		}

		/// <summary>
		/// With mandatory parameters, the checkbox is checked and its panel hidden, so the user
		/// cannot switch the fields off.
		/// </summary>
		private void SetOptionalUi ()
		{
			bool hasMandatoryParameters = _viewModel.HasMandatoryParameters;

			// Check the enable checkbox if there are any mandatory parameters.
			checkBoxEnableFields.Checked = hasMandatoryParameters;

			// Show checkbox if rules are optional
			panelEnableFields.Visible = !hasMandatoryParameters;

			SetEnabledState ();
		}

		/// <summary>
		/// For example, with the checkbox on and Shares selected, the amount selector and
		/// PercentOrderQuantity are enabled, while the depth spinner and PercentAveragedDepth are
		/// disabled. With the checkbox off, all four are disabled.
		/// </summary>
		private void SetEnabledState ()
		{
			var enabled = checkBoxEnableFields.Checked;
			bool sharesEnabled = enabled && radioButtonShares.Checked;
			bool depthEnabled = enabled && radioButtonAverageDepth.Checked;

			amountSelectorShares.Enabled = sharesEnabled;
			numericUpDownDepth.Enabled = depthEnabled;
			radioButtonAverageDepth.Enabled = enabled;
			radioButtonShares.Enabled = enabled;

			_viewModel.EnableParameter ( AlgorithmicOrderMetaParameter.PercentOrderQuantity, sharesEnabled );
			_viewModel.EnableParameter ( AlgorithmicOrderMetaParameter.PercentAveragedDepth, depthEnabled );
		}

		/// <summary>
		/// A NaN amount is treated as no value, and the selector keeps whatever it showed before.
		/// </summary>
		private void PopulateShares ()
		{
			double shares = _viewModel.Shares;

			if ( double.IsNaN ( shares ) == false )
			{
				amountSelectorShares.Amount = shares;
			}
		}

		/// <summary>
		/// A NaN depth becomes 0 before clamping; a depth of 150 is set as 100, the Maximum given
		/// in the designer.
		/// </summary>
		private void PopulateAverageDepth ()
		{
			decimal valueToSet = default(decimal);

			if ( double.IsNaN ( _viewModel.AverageDepth ) == false )
			{
				valueToSet =  ( decimal )_viewModel.AverageDepth;
			}

			// Restrict values set to within the numeric up down's min/max range.
			numericUpDownDepth.Value = MathHelper.Clamp ( valueToSet, numericUpDownDepth.Minimum, numericUpDownDepth.Maximum );
		}

		private void OnUserChangedTradeData ()
		{
			UserChangedTradeData.SafeInvoke ( this, EventArgs.Empty );
		}

		/// <summary>
		/// Reads _viewModel directly, so it needs Initialize to have run first.
		/// </summary>
		public bool IsControlVisible
		{
			get { return _viewModel.IsVisible; }
		}

		public ToolTip ToolTipProvider { get; set; }

		/// <summary>
		/// Only the height is computed here; the width comes from the base. The height is the
		/// header height plus the height of each visible section, e.g. header + shares panel +
		/// enable panel when depth is hidden and the panel is expanded.
		/// </summary>
		public override Size GetPreferredSize ( Size proposedSize )
		{
			Size baseSize = base.GetPreferredSize ( proposedSize );

			// Collapsed header is always shown
			int height = panelContent.MinimumHeight;

			if ( panelContent.Collapsed == false )
			{
				if ( _viewModel != null && _viewModel.ShowShares )
				{
					height += panelShares.Height;
				}

				if ( _viewModel != null && _viewModel.ShowAverageDepth )
				{
					height += panelDepth.Height;
				}

				if ( panelEnableFields.Visible )
				{
					height += panelEnableFields.Height;
				}
			}

			return new Size ( baseSize.Width, height );
		}

		protected override bool ProcessMnemonic(char charCode)
		{
			var activeControl = ActiveControl;
			// This is an override of the standard .NET Windows.Form functionality - we want to keep any control with the focus when an access key is used.
			var handled = base.ProcessMnemonic(charCode);
		    // If the base handled the key but focus stayed on the same control, false is returned,
		    // so the key is reported as not handled here.
		    if (handled && activeControl == ActiveControl)
		    {
		        return false;
		    }
		    return handled;
		}

		/// <summary>
		/// Maps each validation source name to the control that shows its error icon, placed right
		/// of the control with a padding of 2.
		/// </summary>
		private void SetupUiValidation ( ValidationProvider validationProvider )
		{
			if (validationProvider != null)
			{
				validationProvider.AddMapping("DisplayQuantityModeShares", radioButtonShares, ErrorIconAlignment.MiddleRight, 2);
				validationProvider.AddMapping("DisplayQuantityModeDepth", radioButtonAverageDepth, ErrorIconAlignment.MiddleRight, 2);
				validationProvider.AddMapping(AlgorithmicOrderMetaParameter.PercentOrderQuantity.ValidationSourceName(), amountSelectorShares, ErrorIconAlignment.MiddleRight, 2);
				validationProvider.AddMapping(AlgorithmicOrderMetaParameter.PercentAveragedDepth.ValidationSourceName(), numericUpDownDepth, ErrorIconAlignment.MiddleRight, 2);
			}
        }

		/// <summary>
		/// The view model was created in Initialize, so it is disposed here after its
		/// PropertyChanged handler is removed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				amountSelectorShares.AmountChanged -= AmountSelectorAmountChanged;
				amountSelectorShares.AmountSelected -= AmountSelectorAmountSelected;
				numericUpDownDepth.ValueChanged -= AverageDepthValueChanged;
				radioButtonAverageDepth.CheckedChanged -= AverageDepthCheckedChanged;
				radioButtonShares.CheckedChanged -= SharesCheckedChanged;
				checkBoxEnableFields.CheckedChanged -= EnableFieldsCheckedChanged;

				if (_viewModel != null)
				{
					_viewModel.PropertyChanged -= new PropertyChangedEventHandler(ViewModelPropertyChanged);
					_viewModel.Dispose();
					_viewModel = null;
				}

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
	}
}
