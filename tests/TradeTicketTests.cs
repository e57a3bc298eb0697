using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Enums;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The trade ticket (TradeTicket) against the server stand-in, hosted as the Shell hosts it.</summary>
    [Collection("WinForms")]
    public class TradeTicketTests : IClassFixture<PriceModuleHost>
    {
        private const string Account = "1001/USD";
        private readonly PriceModuleHost host;
        private TradeTicket _ticket;

        public TradeTicketTests(PriceModuleHost host)
        {
            this.host = host;
        }

        private ITradeTicketController Open(string symbol)
        {
            _ticket = host.Open<TradeTicket>("Trade.All.Unified", Account, 10000, symbol);
            return (ITradeTicketController)Field("_controller");
        }

        private object Field(string name, object owner = null)
        {
            owner = owner ?? _ticket;
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private void SelectTab(string view)
        {
            var tabs = (TabControl)Field("tabControlViews");
            host.Run(() => tabs.SelectedTab = tabs.TabPages[view]);
        }

        /// <summary>The account's position amounts and order prices of the instrument, from the positions cache.</summary>
        private double[] Cached(bool orders, string symbol, InstrumentTypes type)
        {
            bool done = false;
            var cache = host.Run(() => host.Connection.GetService<IPositionsAndOrdersCache>());
            CacheResult result = host.Run(() => orders ? cache.RefreshOrdersList(Account, (s, e) => done = true)
                : cache.RefreshPositionsList(Account, (s, e) => done = true, new CacheLookAheadData { AccountId = Account }));
            PriceModuleHost.WaitFor(() => result == CacheResult.DataAlreadyCached || done, "the positions cache");
            return host.Run(() => orders ? cache.GetOrderInfoList(Account, symbol, type).Select(o => o.Price).ToArray()
                : cache.GetPositionInfoList(Account, symbol, type, out int error).Select(p => p.Amount).ToArray());
        }

        [Fact]
        public void SpotTabTradesAtMarket()
        {
            var controller = Open("EURUSD");
            Assert.IsType<ForexTradeAdapter>(controller.CurrentInstrumentTradeAdapter);
            var spot = controller.SpotTradeModel;
            host.Run(() => spot.AmountValue = 10000);
            double before = host.NetAmount(Account, "EURUSD");
            PriceModuleHost.WaitFor(() => host.Run(() => spot.CanQuickTrade(BuySellType.Buy)), "a tradable price");
            Assert.True(host.Run(() => spot.ProcessTrade(BuySellType.Buy)));
            PriceModuleHost.WaitFor(() => host.NetAmount(Account, "EURUSD") == before + 10000, "the position");
            // The ticket's net position (its spot net line carries the trade's value date) follows.
            PriceModuleHost.WaitFor(() => host.Run(() => spot.NetPosition?.Overall) == before + 10000, "the ticket's net position");
        }

        /// <summary>Choosing the order tab makes the order screen's trade logic the live one.</summary>
        [Fact]
        public void OrderTabBecomesTheLiveTradeInterface()
        {
            var controller = Open("EURUSD");
            var tabs = (TabControl)Field("tabControlViews");
            host.Run(() => tabs.SelectedTab = tabs.TabPages[TradeTicketViewConstants.OrderView]);
            Assert.Equal(TradeInterfaceType.Order, host.Run(() => controller.CurrentInstrumentTradeAdapter.CurrentTradeInterfaceType));
            Assert.Same(host.Run(() => controller.CurrentInstrumentTradeAdapter.CurrentTradeLogic), host.Run(() => controller.OrderModel.PrimaryOrder.Item.Parent.TradeLogic));
        }

        /// <summary>A market buy opens the related-orders window only when "open related orders" is checked.</summary>
        [Fact]
        public void ATradeOpensTheRelatedOrdersWindowOnlyWhenAsked()
        {
            var spot = Open("EURUSD").SpotTradeModel;
            var launched = new List<string>();
            spot.ModuleLaunchRequired += (s, e) => launched.Add(e.ModuleName);
            host.Run(() => spot.AmountValue = 10000);
            foreach (bool asked in new[] { false, true })
            {
                double before = host.NetAmount(Account, "EURUSD");
                host.Run(() => spot.OpenRelatedOrdersAfterTrade = asked);
                PriceModuleHost.WaitFor(() => host.Run(() => spot.CanQuickTrade(BuySellType.Buy)), "a tradable price");
                Assert.True(host.Run(() => spot.ProcessTrade(BuySellType.Buy)));
                PriceModuleHost.WaitFor(() => host.NetAmount(Account, "EURUSD") == before + 10000, "the position");
            }
            PriceModuleHost.WaitFor(() => launched.Count > 0, "the related orders window");
            Assert.Single(launched);
        }

        /// <summary>
        /// The order tab places a limit buy below the market, its amount entered in the tab's amount panel
        /// (in the format the panel shows: the order item's own default, which the trade logic must support).
        /// </summary>
        [Fact]
        public void OrderTabPlacesALimitOrder()
        {
            var order = Open("EURUSD").OrderModel;
            SelectTab(TradeTicketViewConstants.OrderView);
            var amount = (IAmountPanelViewModel)Field("_viewModel", Field("panelAmount", Field("_orderViewControl")));
            PriceModuleHost.WaitFor(() => host.Run(() => !double.IsNaN(order.DealerBid.Value)), "the order's price");
            double price = Math.Round(host.Run(() => order.DealerBid.Value) - 0.01, 4);
            host.Run(() =>
            {
                order.SetPrimaryOrderType(OrderType.Limit, true);
                amount.AmountValue = 10000;
                order.PrimaryOrder.SetPrice(price, true);
            });
            PriceModuleHost.WaitFor(() => host.Run(() => order.CanPlaceOrder), "a valid order");
            host.Run(() => order.ProcessEditOrder());
            PriceModuleHost.WaitFor(() => Cached(true, "EURUSD", InstrumentTypes.ForexSpot).Contains(price), "the order");
        }

        /// <summary>
        /// With the program's own amount defaults (a row that names no format, as the server's defaults file gives),
        /// the spot tab takes the amount typed in its amount panel, so a quick trade can go; a zero amount is refused.
        /// </summary>
        [Fact]
        public void SpotTabTakesTheTypedAmountWithTheProgramsAmountDefaults()
        {
            object defaults = Field("_amountData", host.Shell.Instruments);
            FieldInfo store = defaults.GetType().GetField("_amountService", BindingFlags.Instance | BindingFlags.NonPublic);
            object shared = store.GetValue(defaults);
            var own = new InstrumentDefaultsDataStoreService();
            own.ReadXml(System.Xml.XmlReader.Create(new System.IO.StringReader("<AmountData><Instrument><UIC>21</UIC><InstrumentType>1</InstrumentType><DefaultAmount>5000</DefaultAmount></Instrument></AmountData>")));
            store.SetValue(defaults, own);
            try
            {
                var spot = Open("EURUSD").SpotTradeModel;
                var amount = (IAmountPanelViewModel)Field("_viewModel", Field("panelAmount", Field("_spotTradeViewControl")));
                host.Run(() => amount.AmountValue = 10000);
                PriceModuleHost.WaitFor(() => host.Run(() => spot.CanQuickTrade(BuySellType.Buy)), "a tradable amount");
                Assert.Equal(10000, host.Run(() => spot.AmountValue));
                host.Run(() => amount.AmountValue = 0);
                Assert.False(host.Run(() => spot.CanQuickTrade(BuySellType.Buy)));
            }
            finally
            {
                store.SetValue(defaults, shared);
            }
        }

        /// <summary>
        /// Sell chosen with the keys in the order tab's buy/sell box (Mono's combo box changes the item, raises no commit)
        /// stays chosen when the box loses the focus: the order is a sell.
        /// </summary>
        [Fact]
        public void AKeyedSellInTheOrderTabIsKept()
        {
            var order = Open("EURUSD").OrderModel;
            SelectTab(TradeTicketViewConstants.OrderView);
            var combo = (ComboBox)Field("comboBoxBuySell", Field("buySellSelector", Field("_orderViewControl")));
            host.Run(() =>
            {
                combo.SelectedIndex = combo.Items.Cast<SimpleComboItem>().ToList().FindIndex(i => i.IntData == OrderBuySellType.Sell.Id);
                PriceModuleHost.Call(combo, "OnKeyUp", new KeyEventArgs(Keys.Down));
                PriceModuleHost.Call(combo, "OnLostFocus", EventArgs.Empty);
            });
            Assert.Equal(BuySellType.Sell, host.Run(() => order.PrimaryOrder.BuySell));
        }

        /// <summary>A closed ticket no longer handles its trade adapter's trade state updates (its view model is gone).</summary>
        [Fact]
        public void AClosedTicketNoLongerHandlesTradeStateUpdates()
        {
            var adapter = Open("EURUSD").CurrentInstrumentTradeAdapter;
            host.Run(() => _ticket.Dispose());
            host.Run(() => PriceModuleHost.Call(adapter, "OnTradeStateUpdated"));
        }

        /// <summary>The order tab's liquidity panel, opened, lists the live best bid (one value per depth grid column).</summary>
        [Fact]
        public void TheLiquidityPanelShowsTheBestBid()
        {
            Open("EURUSD");
            SelectTab(TradeTicketViewConstants.OrderView);
            var panel = Field("panelMarketDepth", Field("_orderViewControl"));
            var bids = (DataGridView)Field("gridViewBid", Field("marketDepth", panel));
            host.Run(() => ((CollapsiblePanel)Field("collapsiblePanel", panel)).Collapsed = false);
            PriceModuleHost.WaitFor(() => host.Run(() => bids.Rows.Count > 0 && bids.Rows[0].Cells.Count == bids.ColumnCount && !string.IsNullOrEmpty(bids.Rows[0].Cells[bids.ColumnCount - 1].Value as string)), "the best bid");
        }

        /// <summary>A share opens on the stock adapter's order tab; its spot tab buys at market.</summary>
        [Fact]
        public void AStockIsBoughtAtMarketFromTheSpotTab()
        {
            var controller = Open("EURUSD");
            InstrumentData aapl = host.Run(() => host.Shell.Instruments.GetInstrument(211, InstrumentTypes.Shares));
            host.Run(() => _ticket.SelectInstrument(aapl, true));
            Assert.IsType<StockTradeAdapter>(controller.CurrentInstrumentTradeAdapter);
            Assert.Equal(TradeInterfaceType.Order, host.Run(() => controller.CurrentInstrumentTradeAdapter.CurrentTradeInterfaceType));
            SelectTab(TradeTicketViewConstants.SpotTradeView);
            var spot = controller.SpotTradeModel;
            host.Run(() => spot.AmountValue = 10);
            double before = Cached(false, aapl.Symbol, InstrumentTypes.Shares).Sum();
            PriceModuleHost.WaitFor(() => host.Run(() => spot.CanQuickTrade(BuySellType.Buy)), "a tradable price");
            Assert.True(host.Run(() => spot.ProcessTrade(BuySellType.Buy)));
            PriceModuleHost.WaitFor(() => Cached(false, aapl.Symbol, InstrumentTypes.Shares).Sum() == before + 10, "the position");
        }

        /// <summary>
        /// Trading safety asks to enable a quick trade first: the price button shows the enable link
        /// as tall as its text needs (Mono draws no text in less), and the link enables the buy.
        /// </summary>
        [Fact]
        public void ThePriceButtonsEnableLinkShowsAndEnablesTheQuickTrade()
        {
            var controller = Open("EURUSD");
            var spot = controller.SpotTradeModel;
            host.Run(() => spot.AmountValue = 10000);
            host.Run(() => controller.CurrentInstrumentTradeAdapter.CurrentTradeLogic.TradingSafetySettings = TradingSafetyFlags.EnableQuickTrade);
            var ask = (PriceControl)Field("priceAsk", Field("panelPriceButtons", Field("_spotTradeViewControl")));
            var link = (LinkLabel)Field("_linkLabel", ask);
            PriceModuleHost.WaitFor(() => host.Run(() => link.Visible), "the enable link");
            Assert.True(host.Run(() => link.Height >= link.PreferredHeight));
            Assert.False(host.Run(() => spot.CanQuickTrade(BuySellType.Buy)));
            host.Run(() => PriceModuleHost.Call(Field("panelPriceButtons", Field("_spotTradeViewControl")), "PriceLinkLabelClicked", ask, EventArgs.Empty));
            PriceModuleHost.WaitFor(() => host.Run(() => spot.CanQuickTrade(BuySellType.Buy)), "the quick trade enabled");
        }

        /// <summary>
        /// The margin panel, opened, shows the margin a buy of the amount would add (from the stand-in's
        /// margin check); after the buy, with a new amount, its net free balance has fallen by about that margin.
        /// </summary>
        [Fact]
        public void TheMarginPanelShowsTheTradesMarginAndUpdatesAfterABuy()
        {
            var spot = Open("USDJPY").SpotTradeModel;
            var panel = Field("panelMargin", Field("_spotTradeViewControl"));
            var margin = (IMarginModel)Field("_model", panel);
            host.Run(() => spot.AmountValue = 10000);
            PriceModuleHost.WaitFor(() => host.Run(() => spot.CanQuickTrade(BuySellType.Buy)), "a tradable price");
            double before = host.NetAmount(Account, "USDJPY");
            host.Run(() => ((CollapsiblePanel)Field("panelContent", panel)).Collapsed = false);
            PriceModuleHost.WaitFor(() => host.Run(() => margin.IsMarginInfoAvailable), "the margin");
            double buyMargin = host.Run(() => margin.InitialMarginChangeBuy), free = host.Run(() => margin.InitialNetFreeBalance);
            Assert.True(buyMargin > 0);
            Assert.True(host.Run(() => spot.ProcessTrade(BuySellType.Buy)));
            PriceModuleHost.WaitFor(() => host.NetAmount(Account, "USDJPY") == before + 10000, "the position");
            host.Run(() => spot.AmountValue = 20000);
            PriceModuleHost.WaitFor(() => host.Run(() => margin.InitialNetFreeBalance) < free - buyMargin / 2, "the free balance after the buy");
        }

        /// <summary>A spot ticket for an instrument that needs no price request opens without the request-price button (the height the tab counts).</summary>
        [Fact]
        public void TheSpotTabShowsNoRequestPriceButtonForAStreamingInstrument()
        {
            Open("EURUSD");
            var view = Field("_spotTradeViewControl");
            Assert.False(host.Run(() => ((ISpotTradeViewModel)Field("_viewModel", view)).PriceRequestHasSpecialUi));
            Assert.False(host.Run(() => ((Panel)Field("panelRequestPrice", view)).Visible));
        }

        /// <summary>
        /// In the algorithmic tab's auction exclusion list Space with no auction focused yet does nothing (it threw),
        /// and Enter leaves the focused auction where it is: only Tab moves to the next one.
        /// </summary>
        [Fact]
        public void TheAuctionExclusionListTakesSpaceAndEnterWithoutMovingOn()
        {
            var form = new Form { ShowInTaskbar = false };
            var panel = new Dalneza.FrontEnd.ClientStation.Modules.Panels.TimeConfigurationPanelControl();
            var list = (ListView)Field("listExclude", panel);
            Func<Keys, bool> command = key => (bool)list.GetType().GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new Message(), key });
            host.Run(() =>
            {
                form.Controls.Add(panel);
                form.Show();
                list.Items.Add("Opening auction");
                list.Items.Add("Closing auction");
                PriceModuleHost.Call(list, "OnKeyDown", new KeyEventArgs(Keys.Space));
                list.FocusedItem = list.Items[0];
                command(Keys.Enter);
                Assert.Same(list.Items[0], list.FocusedItem);
                Assert.True(command(Keys.Tab));
                Assert.Same(list.Items[1], list.FocusedItem);
            });
            form.Dispose();
        }

        /// <summary>A launch for the same pair and account with another amount is not the open ticket; with its amount it is.</summary>
        [Fact]
        public void ALaunchWithAnotherAmountIsNotTheOpenTicket()
        {
            Open("EURUSD");
            Func<double, ModuleParameters> launch = amount =>
            {
                var parameters = new ModuleParameters { Account = Account, Amount = amount };
                parameters.Instruments.Add(new Instrument("EURUSD", InstrumentTypes.ForexSpot, false));
                return parameters;
            };
            Assert.True(host.Run(() => _ticket.IsThisYou(_ticket.ModuleItem, launch(10000))));
            Assert.False(host.Run(() => _ticket.IsThisYou(_ticket.ModuleItem, launch(20000))));
        }

        /// <summary>
        /// The ticket reused for a launch with a take-profit, then for one without related orders, no longer
        /// puts that take-profit into an order it edits.
        /// </summary>
        [Fact]
        public void AReusedTicketForgetsTheLastLaunchsTakeProfit()
        {
            Open("EURUSD");
            Func<bool, ModuleParameters> launch = takeProfit =>
            {
                var parameters = new ModuleParameters { Account = Account, Amount = 10000 };
                parameters.Instruments.Add(new Instrument("EURUSD", InstrumentTypes.ForexSpot, false));
                if (takeProfit)
                    parameters[ModuleParameters.OrderModuleModeExtendedParameterName] = ModuleParameters.TakeProfitMode;
                return parameters;
            };
            var activated = new List<object>();
            var takeProfitItem = (Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces.IOpenOrderItemAdapter)new TradeModuleHost.Answering(
                typeof(Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces.IOpenOrderItemAdapter),
                call => { if (call.MethodName == "set_Active") activated.Add(call.Args[0]); return null; }).GetTransparentProxy();
            host.Run(() =>
            {
                Assert.True(_ticket.ModuleInitializeForReuse(launch(true), _ticket.ModuleItem));
                _ticket.ModuleProperties.PopulateTakeProfitOrder(takeProfitItem);
                Assert.Single(activated);
                activated.Clear();
                Assert.True(_ticket.ModuleInitializeForReuse(launch(false), _ticket.ModuleItem));
                _ticket.ModuleProperties.PopulateTakeProfitOrder(takeProfitItem);
            });
            Assert.Empty(activated);
        }

        /// <summary>A mandatory strategy parameter left out refuses the order with the validator's message; given, it passes.</summary>
        [Fact]
        public void AlgorithmicOrderRefusesAMissingMandatoryParameter()
        {
            var urgency = new StringParameterConfiguration(new AlgorithmicOrderParameterInfo { IsMandatory = true },
                new AlgorithmicOrderMetaParameterInfo { MetaParameterId = (int)AlgorithmicOrderMetaParameter.Urgency, DataType = "STRING" },
                null, null, new Dictionary<string, string>()) { Enabled = false };
            var results = new List<IValidationInfo>();
            new AlgorithmicOrderStrategyValidator().ValidateParameters(new IAlgorithmicOrderParameterConfiguration[] { urgency }, new List<int>(), null, results);
            Assert.Equal(ValidationStatus.Error, results.Single().Status);
            Assert.Equal("Mandatory parameter error", results.Single().Message);

            urgency.Enabled = true;
            results.Clear();
            new AlgorithmicOrderStrategyValidator().ValidateParameters(new IAlgorithmicOrderParameterConfiguration[] { urgency }, new List<int>(), null, results);
            Assert.Empty(results);
        }

        /// <summary>A timestamp parameter is held to its date-time bounds by date and time: a start the day after the last allowed day is refused, an evening start between the bounds passes.</summary>
        [Fact]
        public void AlgorithmicOrderHoldsATimestampParameterToItsDateTimeBounds()
        {
            var startTime = (DateTimeParameterConfiguration)new AlgorithmicOrderParameterConfigurationFactory().CreateParameterConfig(new AlgorithmicOrderParameterInfo(),
                new AlgorithmicOrderMetaParameterInfo { MetaParameterId = (int)AlgorithmicOrderMetaParameter.StartTime, DataType = "UTCTIMESTAMP" },
                new AlgorithmicOrderMetaParameterStrategyInfo { MinDateTimeValue = new DateTime(2026, 3, 2, 9, 0, 0), MaxDateTimeValue = new DateTime(2026, 3, 3, 17, 0, 0) },
                null, new Dictionary<string, string>());
            var results = new List<IValidationInfo>();
            startTime.TypedValue = new DateTime(2026, 3, 4, 12, 0, 0);
            new AlgorithmicOrderStrategyValidator().ValidateParameters(new IAlgorithmicOrderParameterConfiguration[] { startTime }, new List<int>(), null, results);
            Assert.Equal(ValidationStatus.Error, results.Single().Status);

            startTime.TypedValue = new DateTime(2026, 3, 2, 20, 0, 0);
            results.Clear();
            new AlgorithmicOrderStrategyValidator().ValidateParameters(new IAlgorithmicOrderParameterConfiguration[] { startTime }, new List<int>(), null, results);
            Assert.Empty(results);
        }
    }
}
