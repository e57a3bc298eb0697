/*
 * Hosts a market depth grid inside a collapsible panel and keeps it in step with a view model
 * created in Initialize. The view model's events drive the grid: PropertyChanged selects the
 * instrument the grid shows and sets the panel title, TradeFeedUpdated supplies top-of-book prices
 * and sizes when full depth is not supported, MarketInfoUpdated supplies full depth when it is,
 * and MarketDepthSupportUpdated picks the grid columns. Grid clicks go back to the view model, and
 * the subscription link launches a subscription module through the shell. Bid and ask sizes are
 * cached because a feed update may carry only some fields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public class MarketDepthPanelControl : UserControl, IControlVisibility
    {
        private IMarketDepthViewModel _viewModel;
        /// <summary>
        /// Last bid or ask size seen on the trade feed; NaN until a feed update carries it, and
        /// reset to NaN on an instrument change so that sizes from the previous instrument are not
        /// shown.
        /// </summary>
        private double _bidSize = double.NaN;
        private double _askSize = double.NaN;
        /// <summary>
        /// Stored separately from Visible, which WinForms reports as false whenever a parent is
        /// hidden.
        /// </summary>
        private bool _isControlVisible;

        public MarketDepthPanelControl()
        {
            InitializeComponent();

            collapsiblePanel.CollapsedChanged += CollapsiblePanelOnCollapsedChanged;
        }

        /// <summary>
        /// Subscribed in the constructor, yet it reads the view model without a null check, so
        /// Initialize must run before the panel can be toggled. Copies the panel state to both the
        /// grid and the view model, then fits this control's height to the panel.
        /// </summary>
        private void CollapsiblePanelOnCollapsedChanged(object sender, EventArgs eventArgs)
        {
            _viewModel.IsCollapsed = marketDepth.Collapsed = collapsiblePanel.Collapsed;
            Height = collapsiblePanel.Height;
        }

        public void Initialize(IMarketDepthModel model, IViewModelFactory viewModelFactory)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            if (viewModelFactory == null)
                throw new ArgumentNullException("viewModelFactory");

            _viewModel = viewModelFactory.CreateMarketDepthViewModel(model);

            marketDepth.MarketDepthClicked += MarketDepthClicked;
            marketDepth.SubscriptionRequiredLinkClicked += MarketDepthSubscriptionRequiredLinkClicked;

            _viewModel.TradeFeedUpdated += ViewModelTradeFeedUpdated;
            _viewModel.MarketDepthSupportUpdated += ViewModelMarketDepthSupportUpdated;
            _viewModel.MarketInfoUpdated += ViewModelMarketInfoUpdated;
            _viewModel.PropertyChanged += ViewModelPropertyChanged;

            // Only collapse state is applied here; the grid's instrument, columns and title wait
            // for the view model's events.
            UpdateVisualState();
        }

        private void MarketDepthSubscriptionRequiredLinkClicked()
        {
            var shell = ClientStation.Shell as IShellMethods;

            if (shell != null)
            {
                shell.LaunchModule("Account.ServiceBilling.ManageSubscriptions", null, LaunchState.Normal, null);
            }
        }

        private void MarketDepthClicked(object sender, MarketDepthEventArgs marketDepthEventArgs)
        {
            _viewModel.HandleMarketInfoLevelChanged(marketDepthEventArgs);
        }

        private void UpdateVisualState()
        {
            collapsiblePanel.Collapsed = _viewModel.IsCollapsed;
        }

        /// <summary>
        /// With onlySizeCol, the grid shows bid size, title and ask size with the subscription
        /// link. Otherwise, a currency DMA instrument gets the size-only columns when IsDmaPrice is
        /// set and the five-column layout when it is not; any other instrument, or none, gets the
        /// bid side, title and ask side layout.
        /// </summary>
        private void UpdateMarketDepthColumns(bool onlySizeCol)
        {
            if (onlySizeCol)
            {
                marketDepth.ShowSubscriptionRequiredLink = true;
                marketDepth.Columns = MarketDepth.OrderColumns.BidSizeTitleColAskSize;
            }
            else
            {
                marketDepth.ShowSubscriptionRequiredLink = false;
                marketDepth.Columns = marketDepth.Instrument != null && (marketDepth.Instrument.Type & InstrumentTypes.CurrencyDma) == InstrumentTypes.CurrencyDma
                    ? _viewModel.IsDmaPrice
                        ? MarketDepth.OrderColumns.BidSizeTitleColAskSize
                        : MarketDepth.OrderColumns.BidSizeBidColTitleColAskColAskSize
                    : MarketDepth.OrderColumns.BidSideTitleColAskSide;
            }
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "Account":
                    // Selects the grid instrument again without clearing the cached sizes.
                    SetMarketDepthInstrument();
                    break;

                case "Instrument":
                    _bidSize = double.NaN;
                    _askSize = double.NaN;
                    SetMarketDepthInstrument();
                    if (_viewModel.Instrument != null)
                    {
                        // A currency DMA instrument gets the liquidity depth title; others get the
                        // plain market depth title when they have no currency display string, and
                        // otherwise that string (for example "EUR") is formatted into the title.
                        collapsiblePanel.Text = (_viewModel.Instrument.Type & InstrumentTypes.CurrencyDma) == InstrumentTypes.CurrencyDma
                            ? ClientStation.Strings.LiquidityDepthTitle
                            : string.IsNullOrEmpty(_viewModel.Instrument.CurrencyDisplayString) ? Strings.MarketDepth
                                : string.Format(ClientStation.Strings.MarketDepthTitleWithCurrency1, _viewModel.Instrument.CurrencyDisplayString);
                    }
                    break;
            }
        }

        /// <summary>
        /// A security CFD whose price attributes lack IsNotActiveCfdMarket, or one with IsDmaPrice
        /// set, is shown as the stock instrument with the same symbol looked up through the shell;
        /// every other case shows the view model's instrument.
        /// </summary>
        private void SetMarketDepthInstrument()
        {
            if (_viewModel.Instrument != null && _viewModel.Instrument.Type == InstrumentTypes.SecurityCfd)
            {
                if (((_viewModel.PriceAttributes & PriceAttributes.IsNotActiveCfdMarket) == 0) || _viewModel.IsDmaPrice)
                {
                    marketDepth.Instrument = ClientStation.Shell.Instruments.GetInstrument(_viewModel.Instrument.Symbol, InstrumentTypes.Stock);
                    return;
                }
            }

            marketDepth.Instrument = _viewModel.Instrument;
        }

        private void ViewModelTradeFeedUpdated(object sender, TradeFeedUpdateEventArgs e)
        {
            // When full depth is supported, MarketInfoUpdated drives the grid instead, so trade
            // feed updates are ignored.
            if (_viewModel.IsMarketDepthSupported)
                return;

            // Fields other than the two sizes are ignored, and a size missing from this update
            // keeps its cached value.
            foreach (FeedData feedData in e.UpdatedFields)
                switch (feedData.Field)
                {
                    case TradeFeedField.BidSize:
                        _bidSize = feedData.Value;
                        break;
                    case TradeFeedField.AskSize:
                        _askSize = feedData.Value;
                        break;
                }

            // Security CFDs select the grid instrument again on each update because that choice
            // depends on the current price attributes. An active CFD market shows market prices
            // with cached sizes, and an inactive one shows dealer prices with zero sizes; every
            // other instrument shows dealer prices with cached sizes.
            if (_viewModel.Instrument != null && _viewModel.Instrument.Type == InstrumentTypes.SecurityCfd)
            {
                SetMarketDepthInstrument();

                if ((_viewModel.PriceAttributes & PriceAttributes.IsNotActiveCfdMarket) == 0)
                    marketDepth.Update(_viewModel.MarketBid, _viewModel.MarketAsk, _bidSize, _askSize);
                else
                    marketDepth.Update(_viewModel.DealerBid, _viewModel.DealerAsk, 0, 0);
            }
            else
                marketDepth.Update(_viewModel.DealerBid, _viewModel.DealerAsk, _bidSize, _askSize);
        }

        private void ViewModelMarketInfoUpdated(object sender, EventArgs eventArgs)
        {
            if (_viewModel.IsMarketDepthSupported)
                marketDepth.Update(_viewModel.BidInfo, _viewModel.AskInfo, _viewModel.BidPriceType, _viewModel.AskPriceType, _viewModel.DisplayExchangeId);
        }

        private void ViewModelMarketDepthSupportUpdated(object sender, EventArgs eventArgs)
        {
            // The size-only columns with the subscription link appear only for a non-currency-DMA
            // instrument without depth support; a currency DMA instrument or no instrument always
            // takes the full-column branch.
            if (marketDepth.Instrument != null && (marketDepth.Instrument.Type & InstrumentTypes.CurrencyDma) != InstrumentTypes.CurrencyDma)
                UpdateMarketDepthColumns(!_viewModel.IsMarketDepthSupported);
            else
                UpdateMarketDepthColumns(false);
        }

        public bool IsControlVisible
        {
            get { return _isControlVisible; }
            // The setter also sets Visible, while the getter returns the stored value rather than
            // Visible.
            set
            {
                _isControlVisible = value;
                Visible = value;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly",
            Justification = "Reviewed. Suppression is OK here, since this class doesn't have a Finalizer.")]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                marketDepth.MarketDepthClicked -= MarketDepthClicked;
                // View model handlers exist only if Initialize ran, so they are removed only when
                // the view model is set.
                if (_viewModel != null)
                {
                    _viewModel.TradeFeedUpdated -= ViewModelTradeFeedUpdated;
                    _viewModel.MarketDepthSupportUpdated -= ViewModelMarketDepthSupportUpdated;
                    _viewModel.MarketInfoUpdated -= ViewModelMarketInfoUpdated;
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                }

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            collapsiblePanel = new CollapsiblePanel();
            marketDepth = new MarketDepth();
            collapsiblePanel.SuspendLayout();
            SuspendLayout();
            // 
            // marketDepthCollapsiblePanel
            // 
            collapsiblePanel.Controls.Add(marketDepth);
            collapsiblePanel.Dock = DockStyle.Top;
            collapsiblePanel.HeaderStyle = PanelHeaderStyle.Small;
            collapsiblePanel.Location = new System.Drawing.Point(0, 0);
            collapsiblePanel.MinimumPanelHeight = 50;
            collapsiblePanel.Name = "marketDepthCollapsiblePanel";
            collapsiblePanel.Size = new System.Drawing.Size(267, 142);
            collapsiblePanel.TabIndex = 0;
            collapsiblePanel.Text = "Market Depth";
            // 
            // marketDepth
            // 
            marketDepth.AskSideBarColor = System.Drawing.Color.FromArgb(192, 0, 0);
            marketDepth.AskSideRectangleColor = System.Drawing.Color.FromArgb(136, 196, 255);
            marketDepth.BidSideBarColor = System.Drawing.Color.FromArgb(23, 99, 154);
            marketDepth.BidSideRectangleColor = System.Drawing.Color.FromArgb(136, 196, 255);
            marketDepth.Dock = DockStyle.Fill;
            marketDepth.Location = new System.Drawing.Point(0, 22);
            marketDepth.Margin = new Padding(2);
            marketDepth.Name = "marketDepth";
            marketDepth.RowHighlightColor = System.Drawing.Color.FromArgb(201, 228, 255);
            marketDepth.Size = new System.Drawing.Size(267, 120);
            marketDepth.TabIndex = 1;
            // 
            // MarketDepthPanelControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(collapsiblePanel);
            Name = "MarketDepthPanelControl";
            Size = new System.Drawing.Size(267, 142);
            collapsiblePanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private CollapsiblePanel collapsiblePanel;
        private MarketDepth marketDepth;
    }
}
