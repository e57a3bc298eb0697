/*
 * Builds the option ticket's trade panel: an amount selector, sell and buy price buttons, a
 * read-only net position box, a trade summary and a margin panel. The layout is fixed in the
 * constructor. IntializeViewModel must run before anything else, because the control handlers and
 * most members use the view model it stores. There it subscribes to the view model's notifications
 * and creates the summary and margin models over the same trade logic. Changes then flow from the
 * controls into the view model, and back through PropertyChanged and TradeStateUpdated, which
 * refresh the amount selector, visibility and the price buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The trade panel of the option ticket: the amount, sell at the bid and buy at the ask, the net
    /// position, the trade summary and the margin panel.
    /// </summary>
    public class OptionTradeArea : UserControl
    {
        private readonly CollapsiblePanel panelTrade = new CollapsiblePanel();
        private readonly Panel panelTradeControls = new Panel();
        private readonly AmountSelector amountTrade = new AmountSelector();
        private readonly PriceButton buttonSell = new PriceButton();
        private readonly PriceButton buttonBuy = new PriceButton();
        private readonly TextBox textBoxNetPosition = new TextBox();
        private readonly OrderSummary tradeSummary = new OrderSummary();
        private readonly MarginPanel marginPanel = new MarginPanel();
        private OptionTradeAreaViewModel _viewModel;
        private OrderSummaryViewModel _tradeSummaryViewModel;
        private MarginPanelModel _marginPanelModel;
        private MarginPanelViewModel _marginPanelViewModel;
        private ToolTip _toolTip;

        public OptionTradeArea()
        {
            var labelAmount = new Label { Text = ClientStation.Strings.LabelAmountContractOptions, Location = new Point(6, 9), AutoSize = true };
            var labelNetPosition = new Label { Text = ClientStation.Strings.InformationItemNetPosition, Location = new Point(240, 9), AutoSize = true };
            amountTrade.SetBounds(96, 5, 130, 21);
            textBoxNetPosition.SetBounds(320, 5, 74, 21);
            textBoxNetPosition.ReadOnly = true;
            buttonSell.SetBounds(6, 32, 190, 40);
            buttonSell.Text = ClientStation.Strings.Sell;
            buttonBuy.SetBounds(204, 32, 190, 40);
            buttonBuy.Text = ClientStation.Strings.Buy;
            panelTradeControls.Height = 78;
            panelTradeControls.Controls.AddRange(new Control[] { labelAmount, amountTrade, labelNetPosition, textBoxNetPosition, buttonSell, buttonBuy });

            // Docked to the top in reverse order: controls, summary, margin from the top down.
            foreach (Control control in new Control[] { marginPanel, tradeSummary, panelTradeControls })
            {
                control.Dock = DockStyle.Top;
                panelTrade.Controls.Add(control);
            }
            panelTrade.Text = ClientStation.Strings.ContextMenuShowTradePanel;
            panelTrade.MinimumWidth = 400;
            panelTrade.Dock = DockStyle.Fill;
            Controls.Add(panelTrade);
            Size = new Size(400, 180);

            // These handlers dereference _viewModel, so user input before IntializeViewModel would
            // throw.
            amountTrade.AmountSelected += (sender, e) => _viewModel.Amount = amountTrade.Amount;
            buttonSell.Click += (sender, e) => _viewModel.PlaceTrade(AdvancedTradeType.SellBid);
            buttonBuy.Click += (sender, e) => _viewModel.PlaceTrade(AdvancedTradeType.BuyOffer);
            tradeSummary.CollapsedChanged += (sender, e) => _viewModel.PanelSummaryCollapsed = e.IsCollapsed;
            // Collapsing or resizing either panel changes the area's total height through
            // UpdateHeight.
            tradeSummary.SizeChanged += (sender, e) => UpdateHeight();
            marginPanel.SizeChanged += (sender, e) => UpdateHeight();
        }

        public TextBox TextBoxNetPosition
        {
            get { return textBoxNetPosition; }
        }

        public int MinimumWidth
        {
            get { return panelTrade.MinimumWidth; }
        }

        public Color SummaryBackColor
        {
            get { return tradeSummary.SummaryBackColor; }
            set { tradeSummary.SummaryBackColor = value; }
        }

        public ToolTip ToolTipProvider
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                // The margin panel gets the same tooltip provider, so its hints come from the
                // host's ToolTip.
                marginPanel.ToolTipProvider = value;
            }
        }

        /// <summary>
        /// Connects the area, its trade summary and its margin panel to the view model and the trade
        /// logic, then fills the controls.
        /// </summary>
        public void IntializeViewModel(OptionTradeAreaViewModel viewModel, IShell shell, ContractOptionsTradeLogic tradeLogic,
                                       IClientInformation clientInfo, IMarginInfo marginInfo, Action<string, int> showMessage)
        {
            // A second call detaches the earlier view model's handlers, so one event is never
            // handled twice.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                _viewModel.TradeStateUpdated -= ViewModelTradeStateUpdated;
                _viewModel.InvalidAmountSelected -= ViewModelInvalidAmountSelected;
            }
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.TradeStateUpdated += ViewModelTradeStateUpdated;
            _viewModel.InvalidAmountSelected += ViewModelInvalidAmountSelected;

            // The summary and margin models are rebuilt on each call, so they always follow the
            // trade logic passed in now.
            _tradeSummaryViewModel = new OrderSummaryViewModel(shell, tradeLogic);
            tradeSummary.InitializeViewModels(_tradeSummaryViewModel);

            _marginPanelModel = new MarginPanelModel(tradeLogic, marginInfo, viewModel.PanelMarginCollapsed);
            _marginPanelViewModel = new MarginPanelViewModel(_marginPanelModel);
            // Any margin view model change copies the collapsed state back, so the view model
            // holds the panel's current state for saving.
            _marginPanelViewModel.PropertyChanged += (sender, e) => _viewModel.PanelMarginCollapsed = _marginPanelModel.IsCollapsed;
            marginPanel.Initialize(_marginPanelViewModel);

            // The selector is filled from the view model once here; later changes arrive through
            // ViewModelPropertyChanged.
            amountTrade.Instrument = _viewModel.InstrumentData;
            amountTrade.Maximum = _viewModel.MaxAmount;
            amountTrade.Amount = _viewModel.Amount;
            Visible = _viewModel.PanelTradeVisible;
            UpdatePrices();
        }

        public void InitializeValidation(ValidationProvider validationProvider)
        {
            // Requires IntializeViewModel first, since the validator comes from the view model,
            // which passes on the trade logic.
            validationProvider.Validator = _viewModel.Validator;
            UIHelper.InitializeValidationProvider(validationProvider);
            validationProvider.AddMapping("Amount", amountTrade, ErrorIconAlignment.MiddleLeft, 2);
            // Errors with an empty property name concern the whole trade and are shown beside the
            // buy button.
            validationProvider.AddMapping("", buttonBuy, ErrorIconAlignment.MiddleLeft, 2);
        }

        /// <summary>
        /// Called when what can be traded changes: the trade area has no allocation key selector, so
        /// only its buttons follow.
        /// </summary>
        public void UpdateAllocationPreviewMenu()
        {
            // May be called before a view model is connected, when there are no prices to show.
            if (_viewModel != null)
            {
                UpdatePrices();
            }
        }

        public void EnableControls(bool enable)
        {
            amountTrade.Enabled = enable;
            // A button is enabled only when the caller allows it and the trade logic allows that
            // trade type.
            buttonSell.Enabled = enable && _viewModel.CanAdvancedOrderTrade(AdvancedTradeType.SellBid);
            buttonBuy.Enabled = enable && _viewModel.CanAdvancedOrderTrade(AdvancedTradeType.BuyOffer);
        }

        public void RefreshData()
        {
            _tradeSummaryViewModel.UpdateSummaries();
        }

        public void ShowPanel(bool visible)
        {
            _viewModel.PanelTradeVisible = visible;
        }

        private void UpdateHeight()
        {
            // Adds the frame and caption of the collapsible panel, its size minus its display
            // area, to the three docked children. For example, 78 + 40 + 60 + 20 gives 198.
            Height = panelTradeControls.Height + tradeSummary.Height + marginPanel.Height + (panelTrade.Height - panelTrade.DisplayRectangle.Height);
        }

        private void UpdatePrices()
        {
            var priceInfo = _viewModel.PriceInfo;
            buttonSell.Price = priceInfo.BidPrice.Value;
            buttonSell.PriceMovement = priceInfo.BidMovement;
            // Invalid price info shows both buttons as invalid, whatever the individual price
            // types say.
            buttonSell.Validity = priceInfo.IsValid ? PriceAid.PriceTypeToPriceValidity(priceInfo.BidPrice.Type) : PriceValidity.Invalid;
            buttonBuy.Price = priceInfo.AskPrice.Value;
            buttonBuy.PriceMovement = priceInfo.AskMovement;
            buttonBuy.Validity = priceInfo.IsValid ? PriceAid.PriceTypeToPriceValidity(priceInfo.AskPrice.Type) : PriceValidity.Invalid;
            // Decimals and format change only with valid prices, so an invalid quote keeps the
            // last known formatting.
            if (priceInfo.IsValid)
            {
                buttonSell.Decimals = buttonBuy.Decimals = priceInfo.Instrument.Decimals;
                buttonSell.PriceFormat = buttonBuy.PriceFormat = priceInfo.PriceFormat;
            }
            // Enablement is reset from the trade logic alone, so a later price update replaces
            // what EnableControls set.
            buttonSell.Enabled = _viewModel.CanAdvancedOrderTrade(AdvancedTradeType.SellBid);
            buttonBuy.Enabled = _viewModel.CanAdvancedOrderTrade(AdvancedTradeType.BuyOffer);
        }

        private void ViewModelTradeStateUpdated(object sender, EventArgs e)
        {
            UpdatePrices();
        }

        private void ViewModelInvalidAmountSelected(object sender, MessageEventArgs e)
        {
            // The view model rejected the amount and kept its old one, so the selector is put back
            // to it.
            amountTrade.Amount = _viewModel.Amount;
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The base view model raises "Amount" for MaxAmount changes too, so the maximum is
                // refreshed with the amount.
                case "Amount":
                    amountTrade.Maximum = _viewModel.MaxAmount;
                    amountTrade.Amount = _viewModel.Amount;
                    break;
                case "Instrument":
                    amountTrade.Instrument = _viewModel.InstrumentData;
                    UpdatePrices();
                    break;
                case "PanelTradeVisible":
                    Visible = _viewModel.PanelTradeVisible;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The model is null when the area was never initialized, and it is nulled after
            // disposal so a second Dispose skips it.
            if (disposing && _marginPanelViewModel != null)
            {
                _marginPanelViewModel.Dispose();
                _marginPanelViewModel = null;
            }
            base.Dispose(disposing);
        }
    }
}
