/*
 * Collapsible panel that shows six option fields in an InformationDetailsControl, fed from an
 * OptionInformationAreaViewModel. InitializeViewModel must run before anything uses the view
 * model. After that, view model property changes are pushed into the detail fields by property
 * name. Collapse changes made on the panel are written back to the view model. The panel height is
 * recomputed whenever the detail control resizes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal partial class OptionInformationArea : CollapsiblePanel
    {
        OptionInformationAreaViewModel _viewModel;
        ToolTip _moduleToolTip;

        public OptionInformationArea()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting the provider also hands it to the detail control, so its field tooltips use the
        /// same ToolTip.
        /// </summary>
        public ToolTip ToolTipProvider
        {
            get => _moduleToolTip;
            set
            {
                _moduleToolTip = value;
                SetControlToolTipProviders(_moduleToolTip);
            }
        }

        /// <summary>
        /// Any earlier view model is unsubscribed first, so a replaced view model no longer updates
        /// this panel. Collapsed and Visible are copied from the new view model only after the
        /// fields exist.
        /// </summary>
        public void InitializeViewModel(OptionInformationAreaViewModel viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelPropertyChanged;
            }

            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            infoDetails.SizeChanged += InfomationDetailsSizeChanged;

            SetupInfoFields();

            Collapsed = _viewModel.PanelInformationCollapsed;
            Visible = _viewModel.PanelInformationVisible;
        }

        /// <summary>
        /// Example: with MinimumHeight 24, detail height 100 and margins 3 and 3, the expanded
        /// height is 130; collapsed, it stays 24.
        /// </summary>
        void InfomationDetailsSizeChanged(object sender, EventArgs e)
        {
            int height = MinimumHeight;

            if (!Collapsed)
                height += infoDetails.GetHeight() + infoDetails.Margin.Vertical;

            Height = height;
        }

        /// <summary>
        /// The keys added here must match the keys used in ViewModelPropertyChanged. EndChanges
        /// sits in finally so it runs even if adding an item throws.
        /// </summary>
        void SetupInfoFields()
        {
            try
            {
                infoDetails.BeginChanges();
                infoDetails.AddItem("EtoBoxPrice", ClientStation.Strings.InformationItemEtoBoxPrice);
                infoDetails.SetVisibility("EtoBoxPrice", true);
                infoDetails.AddItem("LastTradingDate", ClientStation.Strings.InformationItemLastTradingDate);
                infoDetails.SetVisibility("LastTradingDate", true);
                infoDetails.AddItem("ExpiryDate", ClientStation.Strings.InformationItemExpiryDate);
                infoDetails.SetVisibility("ExpiryDate", true);
                infoDetails.AddItem("OpenInterest", ClientStation.Strings.InformationItemOpenInterest);
                infoDetails.SetVisibility("OpenInterest", true);
                infoDetails.AddItem("ExerciseStyle", ClientStation.Strings.InformationItemExerciseStyle);
                infoDetails.SetVisibility("ExerciseStyle", true);
                infoDetails.AddItem("SettlementStyle", ClientStation.Strings.InformationItemSettlementStyle);
                infoDetails.SetVisibility("SettlementStyle", true);
            }
            finally
            {
                infoDetails.EndChanges();
            }
        }

        /// <summary>
        /// Needs InitializeViewModel to have run first. The panel's own Visible changes through the
        /// view model's PropertyChanged event, not directly here.
        /// </summary>
        public void ShowPanel(bool visible)
        {
            _viewModel.PanelInformationVisible = visible;
        }

        /// <summary>
        /// The view model property BoxedPrice feeds the field key "EtoBoxPrice". The last trading
        /// date shows as a date only, and the expiry date as an exchange date-time. Unlisted
        /// property names are ignored.
        /// </summary>
        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PanelInformationCollapsed":
                    Collapsed = _viewModel.PanelInformationCollapsed;
                    break;
                case "PanelInformationVisible":
                    Visible = _viewModel.PanelInformationVisible;
                    break;
                case "LastTradingDate":
                    infoDetails.SetExchangeLocalDateTimeTextAndTooltip("LastTradingDate", _viewModel.LastTradingDate, DateTimeFormatType.Date);
                    break;
                case "ExpiryDate":
                    infoDetails.SetExchangeLocalDateTimeTextAndTooltip("ExpiryDate", _viewModel.ExpiryDate, DateTimeFormatType.DateTimeExchangeNonLocalized);
                    break;
                case "ExerciseStyle":
                    infoDetails.SetValue("ExerciseStyle", _viewModel.ExerciseStyle);
                    break;
                case "SettlementStyle":
                    infoDetails.SetValue("SettlementStyle", _viewModel.SettlementStyle);
                    break;
                case "OpenInterest":
                    infoDetails.SetValue("OpenInterest", _viewModel.OpenInterest);
                    break;
                case "BoxedPrice":
                    infoDetails.SetValue("EtoBoxPrice", _viewModel.BoxedPrice);
                    break;
            }
        }

        /// <summary>
        /// Needs _viewModel to be set.
        /// </summary>
        void PanelInformationCollapsedChanged(object sender, EventArgs e)
        {
            _viewModel.PanelInformationCollapsed = Collapsed;
        }

        void SetControlToolTipProviders(ToolTip _moduleToolTip)
        {
            infoDetails.SetToolTipProvider(_moduleToolTip);
        }
    }
}
