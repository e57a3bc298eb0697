/*
 * Binds an amount view model to three child controls: the amount selector, the format selector and
 * the summary. The constructor makes the format selector the amount selector's format provider.
 * Initialize creates the view model through the factory, subscribes to its PropertyChanged and
 * pushes the current layout and values. From then on, ViewModel_PropertyChanged routes property
 * names to the refresh methods, and the child controls' events write the user's choices back to
 * the view model. Every refresh method and handler returns early while no view model exists, so
 * the control stays inert until Initialize runs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication;
using AmountSelector = Dalneza.FrontEnd.ClientStation.Controls.AmountSelector;
using AmountSelectorSummary=Dalneza.FrontEnd.ClientStation.Controls.AmountSelectorSummary;
using IContainer = System.ComponentModel.IContainer;
using UserControl = System.Windows.Forms.UserControl;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public partial class AmountPanelControl : UserControl
    {
        /// <summary>
        /// Width of the amount selector as laid out by the designer resources; it is restored
        /// whenever the mode goes back to None.
        /// </summary>
        readonly int _basicAmountSelectorWidth;
        /// <summary>
        /// Fixed selector width used for every mode other than None.
        /// </summary>
        private const int AdvancedAmountSelectorWidth = 128;

        /// <summary>
        /// Owned by this control: created in Initialize, then unsubscribed and disposed in Dispose.
        /// </summary>
        private IAmountPanelViewModel _viewModel;

        /// <summary>
        /// Exposes the validation label so callers can place validation output; it is hidden from
        /// the designer and from serialization.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control ValidationPlaceholder
        {
            get { return labelValidationPlaceholder; }
        }

        /// <summary>
        /// Passes straight through to the amount selector, so the bound lives only on the child
        /// control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Minimum
        {
            get { return amountSelector.Minimum; }
            set { amountSelector.Minimum = value; }
        }

        public AmountPanelControl()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the width comes from the resources applied
            // there.
            _basicAmountSelectorWidth = amountSelector.Width;

            amountSelector.AmountFormatProvider = amountFormatSelector;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_viewModel != null)
                {
                    // Unsubscribe before disposing, so the view model can no longer call back into
                    // this control.
                    _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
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

        /// <summary>
        /// Throws ArgumentNullException for a null model or factory. The handler is attached before
        /// ShowBidAskNominalValues is set, and UpdateView and UpdateValues then pull the full
        /// state, because the handler only reacts to later changes.
        /// </summary>
        public void Initialize(IInformationModel model, IViewModelFactory factory, bool showBidAskNominalValues = false)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            if (factory == null)
                throw new ArgumentNullException("factory");

            _viewModel = factory.CreateAmountViewModel(model);
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            _viewModel.ShowBidAskNominalValues = showBidAskNominalValues;
            UpdateView();
            UpdateValues();
        }

        public void ForceDisplayRefresh()
        {
            amountSelector.ForceDisplayRefresh();
        }

        /// <summary>
        /// When focus is already inside the selector, clearing ActiveControl first takes focus away
        /// so that Focus gives it back.
        /// </summary>
        public void FocusAmountField()
        {
            if (amountSelector.ContainsFocus)
                ActiveControl = null;

            amountSelector.Focus();
        }

        public AmountSelector AmountField
        {
            get
            {
                return amountSelector;
            }
        }

        /// <summary>
        /// Sets the mode before reading amountFormatSelector.Right, because the mode can change
        /// that control's extent. The selector is placed 3 pixels to its right; if Right is 60,
        /// Left becomes 63.
        /// </summary>
        private void UpdateView()
        {
            if (_viewModel == null)
                return;

            SuspendLayout();

            amountSummary.Visible = _viewModel.IsVisibleSummary;
            amountFormatSelector.Mode = _viewModel.AdvancedAmountSelectorMode;
            amountSelector.Left = amountFormatSelector.Right + 3;

            if (_viewModel.AdvancedAmountSelectorMode == AdvancedAmountSelectorMode.None)
            {
                amountSelector.Width = _basicAmountSelectorWidth;
            }
            else
            {
                amountSelector.Width = AdvancedAmountSelectorWidth;
            }

            ResumeLayout();
        }


        /// <summary>
        /// WinForms layout suspension is counted, so the nested suspend in
        /// UpdateAmountSelectorSummary leaves layout suspended until this method's own
        /// ResumeLayout.
        /// </summary>
        private void UpdateValues()
        {
           if (_viewModel == null)
                return;

            SuspendLayout();

            amountSelector.Instrument = _viewModel.Instrument;

            amountSelector.TradeSubType = _viewModel.TradeSubType;
            amountSelector.OrderTypefilter = _viewModel.IsSupportedOrderType;

            amountSelector.Amount = _viewModel.AmountValue;
            // The format selector's three settings are applied between BeginInit and EndInit. The
            // finally block ensures EndInit still runs if a setter throws.
            try
            {
                amountFormatSelector.BeginInit();

                amountFormatSelector.Instrument = _viewModel.Instrument;
                amountFormatSelector.Items = _viewModel.SupportedAmountValueFormats;
                amountFormatSelector.AmountValueFormat = _viewModel.AmountValueFormat;
            }
            finally
            {
                amountFormatSelector.EndInit();
            }

            UpdateAmountSelectorSummary();

            ResumeLayout();
        }

        private void UpdateAmountSelectorSummary()
        {
            if (_viewModel == null)
                return;

            SuspendLayout();

            amountSummary.Instrument = _viewModel.Instrument;
            amountSummary.ShowBidAskNominalValues = _viewModel.ShowBidAskNominalValues;
            amountSummary.AmountValueFormat = _viewModel.AmountValueFormat;
            amountSummary.AmountBaseUnits = _viewModel.Amount;
            amountSummary.AmountNominalValueBuy = _viewModel.NominalValueBuy;
            amountSummary.AmountNominalValueSell = _viewModel.NominalValueSell;
            amountSummary.AmountOrderNominalValue = _viewModel.OrderNominalValue;
            amountSummary.AmountCurrencyPerTick = _viewModel.CurrencyPerTickValue;

            ResumeLayout();
        }

        /// <summary>
        /// Net position is pushed only in Currency format; in other formats the selector keeps
        /// whatever value it last had.
        /// </summary>
        private void UpdateNetPosition()
        {
            if (_viewModel == null)
                return;

            if (_viewModel.AmountValueFormat == AmountInputFormat.Currency)
            {
                amountSelector.NetPositionAmount = _viewModel.NetPosition;
            }
        }

        private void UpdateNetOrders()
        {
            if (_viewModel == null)
                return;

            if (_viewModel.AmountValueFormat == AmountInputFormat.Currency)
            {
                amountSelector.ToCoverAmount = _viewModel.ToCover;
            }
        }

        /// <summary>
        /// Names not listed here are ignored. A NetPosition change also refreshes NetOrders. An
        /// AmountValueFormat change refreshes both net values before the general value refresh.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Amount":
                case "AmountValue":
                case "SupportedAmountValueFormats":
                case "Instrument":

                    UpdateValues();
                    break;

                case "PriceData":
                    UpdateAmountSelectorSummary();
                    break;

                case "NetPosition":
                    UpdateNetPosition();
                    UpdateNetOrders();
                    break;

                case "NetOrders":
                    UpdateNetOrders();
                    break;

                case "AmountSelectorMode":

                    UpdateView();
                    break;

                case "AmountValueFormat":

                    UpdateNetPosition();
                    UpdateNetOrders();
                    UpdateValues();
                    break;
            }
        }

        /// <summary>
        /// The three handlers below copy the user's choice from a child control into the view model
        /// and do nothing before Initialize.
        /// </summary>
        private void amountFormatSelector_ModeChanged(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.AdvancedAmountSelectorMode = amountFormatSelector.Mode;
        }

        private void amountFormatSelector_AmountValueFormatChanged(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.AmountValueFormat = amountFormatSelector.AmountValueFormat;
        }

        private void amountSelector_AmountSelected(object sender, EventArgs e)
        {
            if (_viewModel == null)
                return;

            _viewModel.AmountValue = amountSelector.Amount;
        }
    }
}
