/*
 * Drives the stock trade ticket, the orders window and the close window through one shared
 * TradeModuleHost. It reaches private fields and handlers by name and runs UI work through
 * host.Run. Each test opens a module for one account and one symbol, then polls with WaitFor until
 * prices or controls are ready. It then clicks or enters a value and polls the host's net amount,
 * orders or positions until the server's state shows the effect. The order-panel tests share
 * EnterOrder, which picks the side and order type before entering prices, and PlaceAndCancel,
 * which places the order, finds it by the ids it adds and cancels it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The stock modules (Stocks): the ticket and the close window against the server stand-in.</summary>
    [Collection("WinForms")]
    public class StocksTests : IClassFixture<TradeModuleHost>
    {
        /// <summary>
        /// One host serves every test of this class, so positions and orders carry over between
        /// tests; that is why each test compares against a snapshot taken before it acts rather
        /// than against absolute values.
        /// </summary>
        private readonly TradeModuleHost host;

        public StocksTests(TradeModuleHost host)
        {
            this.host = host;
        }

        private const string Account = "1001/USD";
        private const string Symbol = "AAPL:xnas";

        /// <summary>
        /// Builds parameters for a single stock instrument; amount becomes the ticket's trade
        /// amount, and 0 is passed where no amount is needed.
        /// </summary>
        private static ModuleParameters Parameters(double amount)
        {
            var parameters = new ModuleParameters { Account = Account, Amount = amount };
            parameters.Instruments.Add(new Instrument(Symbol, InstrumentTypes.Stock, false));
            return parameters;
        }

        [Fact]
        public void TicketBuysAtTheAskAndSellsAtTheBid()
        {
            {
                var ticket = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", Parameters(10));
                // The quick-trade logic behind the bid and ask buttons, separate from the order
                // panel's _tradeLogicOrders.
                var logic = (StockTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
                // Both sides must be tradable before the first click, so that the buy and the
                // later sell each have a price.
                TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy) && logic.CanQuickTrade(BuySellType.Sell)), "tradable prices");
                // With a net of 30 before, the buy of 10 must reach 40 and the sell must bring it
                // back to 30.
                double before = host.NetAmount(Account, Symbol, InstrumentTypes.Stock);

                host.Run(() => TradeModuleHost.Call(ticket, "priceAsk_PriceButtonClicked"));
                TradeModuleHost.WaitFor(() => host.NetAmount(Account, Symbol, InstrumentTypes.Stock) == before + 10, "the buy");

                // The sell is clicked only once CanQuickTrade(Sell) is true again after the buy
                // has gone through.
                TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Sell)), "the ticket to be ready again");
                host.Run(() => TradeModuleHost.Call(ticket, "priceBid_PriceButtonClicked"));
                TradeModuleHost.WaitFor(() => host.NetAmount(Account, Symbol, InstrumentTypes.Stock) == before, "the sell");
                // Neither trade may leave a message with the host.
                Assert.Empty(host.Messages);
            }
        }

        /// <summary>Opens the ticket, waits for the order panel's prices and enters an order in it.</summary>
        private StockTradeLogic EnterOrder(StockAdvancedTrade ticket, BuySellType buySell, Func<StockTradeLogic, OrderType> orderType, Action<StockTradeLogic> prices)
        {
            // The order panel has its own trade logic, whose prices load separately from the
            // quick-trade buttons.
            var orders = (StockTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogicOrders");
            TradeModuleHost.WaitFor(() => host.Run(() => orders.IsTradeDataValid), "order prices");
            host.Run(() =>
            {
                ((BuySellSelector)TradeModuleHost.Field(ticket, "buySellSelector")).BuySell = buySell;
                // The handler is called by name after the property is set, so the ticket reacts as
                // it would to a user's choice of side.
                TradeModuleHost.Call(ticket, "buySellSelector_SelectionChanged");
                // The orderType delegate gets the logic so it can choose from its
                // SupportedOrderTypes.
                TradeModuleHost.PickOrderType(ticket, orderType(orders));
            });
            // A new side or order type subscribes again: the prices are entered once they are back.
            TradeModuleHost.WaitFor(() => host.Run(() => orders.IsTradeDataValid), "order prices of the order type");
            // The prices delegate gets the logic so it can read the dealer's bid or ask.
            host.Run(() => prices(orders));
            return orders;
        }

        /// <summary>Places the entered order with the ticket's button, finds it among the open orders and cancels it.</summary>
        private void PlaceAndCancel(StockAdvancedTrade ticket, StockTradeLogic orders, BuySellType buySell)
        {
            // Ids that exist before placing; the new order is then the one id not in this array.
            int[] before = host.Orders(Account, Symbol, InstrumentTypes.Stock).Select(o => o.OrderId).ToArray();
            TradeModuleHost.WaitFor(() => host.Run(() => ((Button)TradeModuleHost.Field(ticket, "buttonPlaceOrder")).Enabled), "a valid order");
            host.Run(() => TradeModuleHost.Call(ticket, "buttonPlaceOrder_Click"));
            OrderInfo placed = null;
            // placed is assigned inside the predicate, so it holds the order once the wait ends;
            // SingleOrDefault throws if two new orders appear, and 6000 is a longer wait limit
            // than the default.
            TradeModuleHost.WaitFor(() => (placed = host.Orders(Account, Symbol, InstrumentTypes.Stock).SingleOrDefault(o => !before.Contains(o.OrderId))) != null, "the order", 6000);
            Assert.Equal(TradeHelper.BaseStopOrderType(host.Run(() => orders.OrderType)), placed.OrderType);   // the stand-in keeps no trailing distance
            Assert.Equal(buySell, placed.BuySell);

            // The cancel is requested only once the logic is no longer busy with the placement.
            TradeModuleHost.WaitFor(() => host.Run(() => !orders.IsTradePending), "the ticket to be ready");
            host.Run(() => orders.RequestCancelOrder(placed.OrderId));
            // The order counts as cancelled when no open order with its id remains.
            TradeModuleHost.WaitFor(() => host.Orders(Account, Symbol, InstrumentTypes.Stock).All(o => o.OrderId != placed.OrderId), "the order to be cancelled", 6000);
            Assert.Empty(host.Messages);
        }

        [Fact]
        public void TicketOrderPanelPlacesAStopLimitOrderThatCanBeCancelled()
        {
            {
                var ticket = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", Parameters(5));
                // The delegate ignores the logic and always asks for StopLimit.
                var orders = EnterOrder(ticket, BuySellType.Buy, o => OrderType.StopLimit, o =>
                {
                    // A buy stop above the market, limited a little higher.
                    TradeModuleHost.EnterPrice(ticket, "priceUpDownOrderPrice", Math.Round(o.DealerAskPrice + 2, 2));
                    // With an ask of 150.00 the stop is 152.00 and the limit 153.00; rounding to
                    // two decimals keeps both on the cent grid.
                    TradeModuleHost.EnterPrice(ticket, "priceUpDownStopLimit", Math.Round(o.DealerAskPrice + 3, 2));
                });
                PlaceAndCancel(ticket, orders, BuySellType.Buy);
            }
        }

        [Fact]
        public void TicketOrderPanelPlacesATrailingStopOrderThatCanBeCancelled()
        {
            {
                var ticket = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", Parameters(5));
                // First throws if the instrument supports no trailing stop type.
                var orders = EnterOrder(ticket, BuySellType.Sell, o => o.SupportedOrderTypes.First(TradeHelper.IsTrailingStopOrder), o =>
                {
                    // A sell stop below the market that trails it by its distance.
                    TradeModuleHost.EnterPrice(ticket, "priceUpDownOrderPrice", Math.Round(o.DealerBidPrice - 2, 2));
                    // With a bid of 150.00 the stop is entered at 148.00 and trails at a distance
                    // of 2 in steps of 0.01.
                    TradeModuleHost.EnterPrice(ticket, "priceUpDownOrderPriceDistance", 2);
                    TradeModuleHost.EnterPrice(ticket, "priceUpDownTrailingStep", 0.01);
                });
                PlaceAndCancel(ticket, orders, BuySellType.Sell);
            }
        }

        [Fact]
        public void OrdersWindowChangesThePriceOfAnOrder()
        {
            var ticket = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", Parameters(5));
            // A buy limit 5 below the bid (145.00 for a bid of 150.00) stays open, so the window
            // below has an order to edit.
            var orders = EnterOrder(ticket, BuySellType.Buy, o => OrderType.Limit, o => TradeModuleHost.EnterPrice(ticket, "priceUpDownOrderPrice", Math.Round(o.DealerBidPrice - 5, 2)));
            int[] before = host.Orders(Account, Symbol, InstrumentTypes.Stock).Select(o => o.OrderId).ToArray();
            TradeModuleHost.WaitFor(() => host.Run(() => ((Button)TradeModuleHost.Field(ticket, "buttonPlaceOrder")).Enabled), "a valid order");
            host.Run(() => TradeModuleHost.Call(ticket, "buttonPlaceOrder_Click"));
            OrderInfo placed = null;
            TradeModuleHost.WaitFor(() => (placed = host.Orders(Account, Symbol, InstrumentTypes.Stock).SingleOrDefault(o => !before.Contains(o.OrderId))) != null, "the order", 6000);

            // The orders window opened on the order, as the open orders list opens it to edit one.
            var window = host.Open("Trade.Shares.Orders", typeof(StockOrders), new ModuleParameters { Account = Account, OrderId = placed.OrderId });
            // The window's price and OK controls are read from its private fields.
            var price = (PriceUpDown)TradeModuleHost.Field(window, "priceUpDownOrderPrice");
            var ok = (Button)TradeModuleHost.Field(window, "buttonOK");
            // Waits until the window has loaded the placed order's price into its control.
            TradeModuleHost.WaitFor(() => host.Run(() => price.Price == placed.Price), "the order's price in the window");
            // One below the order's price, so 145.00 becomes 144.00.
            double changed = Math.Round(placed.Price - 1, 2);
            host.Run(() =>
            {
                price.Price = changed;
                // Setting Price alone is followed by the control's non-public OnPriceSelected,
                // invoked by reflection as the control would after a user's pick, before OK is
                // expected to enable.
                typeof(PriceUpDown).GetMethod("OnPriceSelected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(price, null);
            });
            TradeModuleHost.WaitFor(() => host.Run(() => ok.Enabled), "the OK button");
            host.Run(() => ok.PerformClick());
            // Single throws if the order is gone, so a cancel instead of a change fails here
            // rather than timing out.
            TradeModuleHost.WaitFor(() => host.Orders(Account, Symbol, InstrumentTypes.Stock).Single(o => o.OrderId == placed.OrderId).Price == changed, "the changed price", 6000);
            // The order is cancelled so it does not stay open for later tests on the shared host.
            host.Run(() => orders.RequestCancelOrder(placed.OrderId));
        }

        [Fact]
        public void CopyTradingOrdersWindowLocksTheDurationOfTheOcoOrderLikeTheOtherSecondaryOrders()
        {
            var parameters = Parameters(0);
            // The copy-trading flag is set as the string "true" in the extended parameters.
            parameters[ModuleParameters.RequestCopyTradingModeExtendedParameterName] = "true";
            var form = host.Open("Trade.Shares.Orders", typeof(StockOrders), parameters);
            // OrderTradeLogic is a non-public property of OrdersFormBase, read by reflection.
            var items = (IOrderTradeLogic)typeof(OrdersFormBase).GetProperty("OrderTradeLogic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderPrimary != null && items.TradeLogic.IsTradeDataValid), "order prices");
            var oco = (RadioButton)TradeModuleHost.Field(form, "radioButtonRelatedOrdersOco");
            // The primary order is made a limit order before the OCO choice is awaited at the next
            // step.
            host.Run(() => items.OrderPrimary.OrderType = OrderType.Limit);
            TradeModuleHost.WaitFor(() => host.Run(() => oco.Enabled), "the OCO choice");
            host.Run(() => oco.Checked = true);
            TradeModuleHost.WaitFor(() => host.Run(() => items.Mode == OrderTradeLogicMode.Oco && items.OrderSecondaryOco != null), "the OCO order");
            // The OCO order's duration selector must stay disabled in copy-trading mode.
            Assert.False(host.Run(() => ((Control)TradeModuleHost.Field(form, "ocoOrderDurationSelector")).Enabled));
        }

        [Fact]
        public void LimitPriceOffTheTickSizeGetsTheTradeLogicsRoundingMessage()
        {
            {
                var ticket = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", Parameters(5));
                var orders = (StockTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogicOrders");
                TradeModuleHost.WaitFor(() => host.Run(() => orders.IsTradeDataValid), "order prices");
                // With a bid of 150.00 the limit is 149.00.
                double limit = Math.Round(host.Run(() => orders.DealerBidPrice) - 1, 2);

                host.Run(() =>
                {
                    TradeModuleHost.PickOrderType(ticket, OrderType.Limit);
                    // 149.00 + 0.004 = 149.004 lies between ticks, so the message must quote the
                    // rounded 149.00.
                    TradeModuleHost.EnterPrice(ticket, "priceUpDownOrderPrice", limit + 0.004);   // the tick size is 0.01
                });

                // Exactly one validation entry must come from the order price, or Single throws.
                IValidationInfo entry = host.Run(() => orders.ValidationResult.ValidationEntries.Single(v => v.Source == "OrderPrice"));
                Assert.Equal(TradeModuleHost.TradeLogicString("ValidationWarningPriceWillBeRoundedToTickSize1", Formatting.FormatOrderPrice(limit, orders.Instrument)), entry.Message);
            }
        }

        /// <summary>A click on a row of the market depth enters a limit order at the row's price (it entered a market order, which ignores the price).</summary>
        [Fact]
        public void MarketDepthClickEntersALimitOrderAtTheRowsPrice()
        {
            var ticket = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", Parameters(5));
            var orders = (StockTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogicOrders");
            TradeModuleHost.WaitFor(() => host.Run(() => orders.IsTradeDataValid), "order prices");
            // One below the bid, rounded to cents, so the row price differs from the market.
            double price = Math.Round(host.Run(() => orders.DealerBidPrice) - 1, 2);

            host.Run(() => TradeModuleHost.Call(ticket, "MarketDepth_Clicked", new MarketDepthEventArgs(MarketSide.Bid, 1, price, 300, 500, 2)));

            Assert.Equal(OrderType.Limit, host.Run(() => orders.OrderType));
            Assert.Equal(price, host.Run(() => orders.OrderPrice));
            // The amount 500 comes from the depth event's arguments, not from the ticket's amount
            // of 5.
            Assert.Equal(500, host.Run(() => orders.Amount));
        }

        /// <summary>
        /// A day order meets an algo strategy whose durations hold no day order: the order takes the strategy's first duration
        /// (it took the instrument's first, the day order); with no instrument yet it has none (it threw).
        /// </summary>
        [Fact]
        public void AlgoDurationsWithoutADayOrderGiveTheOrderTheFirstOfThem()
        {
            var ticket = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", Parameters(5));
            var orders = (StockTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogicOrders");
            TradeModuleHost.WaitFor(() => host.Run(() => orders.IsTradeDataValid), "order prices");
            host.Run(() =>
            {
                // Day is set first, then the algo durations, so the second assignment has to
                // replace a duration it does not hold.
                orders.OrderDuration = new OrderDuration(DurationType.Day);
                orders.AlgorithmicOrderSupportedDurations = new[] { DurationType.GoodTillCancel };
            });
            // GoodTillCancel is the only algo duration given, so it is the one expected.
            Assert.Equal(DurationType.GoodTillCancel, host.Run(() => orders.OrderDuration.Duration));

            // A second ticket opened with no instrument at all.
            var empty = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", new ModuleParameters { Account = Account });
            orders = (StockTradeLogic)TradeModuleHost.Field(empty, "_tradeLogicOrders");
            host.Run(() => orders.AlgorithmicOrderSupportedDurations = new[] { DurationType.GoodTillCancel });
            // Without an instrument the same algo durations leave the order with
            // DurationType.None.
            Assert.Equal(DurationType.None, host.Run(() => orders.OrderDuration.Duration));
        }

        [Fact]
        public void ClosePositionWindowClosesABoughtPositionAndItself()
        {
            {
                var ticket = host.Open<StockAdvancedTrade>("Trade.Shares.AdvancedTrade", Parameters(7));
                var logic = (StockTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
                TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy)), "tradable prices");
                double before = host.NetAmount(Account, Symbol, InstrumentTypes.Stock);
                // Existing position ids, so the bought position is the single new one.
                int[] open = host.Positions(Account, Symbol, InstrumentTypes.Stock).Select(p => p.PositionId).ToArray();
                host.Run(() => TradeModuleHost.Call(ticket, "priceAsk_PriceButtonClicked"));
                TradeModuleHost.WaitFor(() => host.NetAmount(Account, Symbol, InstrumentTypes.Stock) == before + 7, "the buy");
                // Single throws unless the buy opened exactly one new position.
                PositionInfo bought = host.Positions(Account, Symbol, InstrumentTypes.Stock).Single(p => !open.Contains(p.PositionId));

                // The close module's type is resolved by its full name from the ticket's assembly.
                var close = host.Open("Trade.Shares.Close", typeof(StockAdvancedTrade).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.StockClosePosition"),
                    new ModuleParameters { Account = Account, PositionId = bought.PositionId });
                TradeModuleHost.WaitFor(() => host.Run(() => ((Button)TradeModuleHost.Field(close, "buttonOK")).Enabled), "the close button");
                host.Run(() => TradeModuleHost.Call(close, "buttonOK_Click"));

                // Closing the bought position must bring the net back to its value before the buy.
                TradeModuleHost.WaitFor(() => host.NetAmount(Account, Symbol, InstrumentTypes.Stock) == before, "the close");
                // The close window must close itself after the close succeeds.
                TradeModuleHost.WaitFor(() => host.Closed > 0, "the window to close itself");
            }
        }
    }
}
