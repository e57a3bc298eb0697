/*
 * Tests drive the CFD trade ticket, its close windows and the CFD orders form against the server
 * behind a shared TradeModuleHost. Each module is opened by its registered name, and its private
 * fields and handlers are reached by reflection through TradeModuleHost.Field and Call. Every
 * touch of a control or trade logic goes through host.Run. Every step that depends on the server
 * waits on a condition with TradeModuleHost.WaitFor (prices tradable, net amount moved, order
 * listed or gone) before the next action. The fixture is one instance for the whole class, so
 * positions and orders left by one test are seen by the next, and most tests read a baseline
 * first. Most tests end by requiring host.Messages to be empty, so any message raised along the
 * way fails them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The CFD ticket (Cfd) against the server stand-in: trades at market, orders, and the rules they rest on.</summary>
    [Collection("WinForms")]
    public class CfdTests : IClassFixture<TradeModuleHost>
    {
        /// <summary>
        /// Every test trades this account and symbol, so the net amount and order lists they read
        /// include whatever earlier tests in the class left behind.
        /// </summary>
        private const string Account = "1001/EUR";
        private const string Symbol = "GER40.I";
        private readonly TradeModuleHost host;

        public CfdTests(TradeModuleHost host)
        {
            this.host = host;
        }

        /// <summary>Opens the ticket on the account with the CFD from a linked window (the Shell's instrument notification), and enters the amount.</summary>
        private CfdAdvancedTrade OpenTicket(double amount)
        {
            // The ticket opens with only the account; its CFD arrives afterwards through Notify,
            // as a linked window would send it.
            var ticket = host.Open<CfdAdvancedTrade>("Trade.CFDs.AdvancedTrade", new ModuleParameters { Account = Account });
            host.Run(() =>
            {
                // The instrument is looked up as InstrumentTypes.Cfd from the Shell's instrument
                // list and wrapped in the contract event; the amount is entered after it, in the
                // same Run.
                ticket.Notify(null, new NotifyEventArgs(ClientStationEvent.CurrentInstrumentContractChanged, new InstrumentContract(host.Shell.Instruments.GetInstrument(Symbol, InstrumentTypes.Cfd))));
                EnterAmount(ticket, "amountAdv", amount);
            });
            return ticket;
        }

        /// <summary>
        /// Works for any field holding an AmountSelector: with "amountAdv" it sets the amount, then
        /// calls amountAdv_AmountSelected by hand so the module handles it as a picked amount.
        /// </summary>
        private static void EnterAmount(object module, string field, double amount)
        {
            ((AmountSelector)TradeModuleHost.Field(module, field)).Amount = amount;
            TradeModuleHost.Call(module, field + "_AmountSelected");
        }

        private double Net()
        {
            return host.NetAmount(Account, Symbol, InstrumentTypes.Cfd);
        }

        [Fact]
        public void TicketBuysAtTheAskAndSellsAtTheBid()
        {
            var ticket = OpenTicket(3);
            var logic = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            // Both sides must be tradable before the click, or the buy could be refused for prices
            // that have not yet arrived.
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy) && logic.CanQuickTrade(BuySellType.Sell)), "tradable prices");
            // The baseline, since earlier tests may have left a position: with 4 already held, the
            // buy must bring it to 7 and the sell back to 4.
            double before = Net();

            // Clicking the ask price buys the ticket's amount of 3; the net is compared with exact
            // equality, which holds for whole amounts.
            host.Run(() => TradeModuleHost.Call(ticket, "priceAsk_PriceButtonClicked"));
            TradeModuleHost.WaitFor(() => Net() == before + 3, "the buy");

            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Sell)), "the ticket to be ready again");
            host.Run(() => TradeModuleHost.Call(ticket, "priceBid_PriceButtonClicked"));
            // Back at the baseline means the sell of 3 at the bid offset the buy.
            TradeModuleHost.WaitFor(() => Net() == before, "the sell");
            Assert.Empty(host.Messages);
        }

        /// <summary>Places a buy limit order of 2 below the market from the ticket's order tab.</summary>
        private OrderInfo PlaceLimitOrder(CfdAdvancedTrade ticket, CfdTradeLogic orders)
        {
            host.Run(() =>
            {
                ((BuySellSelector)TradeModuleHost.Field(ticket, "buySellSelector")).BuySell = BuySellType.Buy;
                TradeModuleHost.Call(ticket, "buySellSelector_SelectionChanged");
                TradeModuleHost.PickOrderType(ticket, OrderType.Limit);
            });
            // IsTradeDataValid is awaited so that DealerBidPrice below is a real price.
            TradeModuleHost.WaitFor(() => host.Run(() => orders.IsTradeDataValid), "order prices");
            // 100 under the bid, rounded to one decimal: a bid of 15234.56 gives 15134.6, so the
            // buy limit sits below the market.
            double limit = host.Run(() => Math.Round(orders.DealerBidPrice - 100, 1));
            int[] before = host.Orders(Account, Symbol, InstrumentTypes.Cfd).Select(o => o.OrderId).ToArray();
            host.Run(() =>
            {
                TradeModuleHost.EnterPrice(ticket, "priceUpDownOrderPrice", limit);
                EnterAmount(ticket, "amountOrder", 2);
            });
            // Place order is clicked only once its button is enabled, meaning the ticket accepted
            // the price and amount.
            TradeModuleHost.WaitFor(() => host.Run(() => ((Button)TradeModuleHost.Field(ticket, "buttonPlaceOrder")).Enabled), "a valid order");
            host.Run(() => TradeModuleHost.Call(ticket, "buttonPlaceOrder_Click"));
            OrderInfo placed = null;
            // The lambda stores what it finds in placed; SingleOrDefault throws if two unknown
            // orders appear, so exactly one new order is expected.
            TradeModuleHost.WaitFor(() => (placed = host.Orders(Account, Symbol, InstrumentTypes.Cfd).SingleOrDefault(o => !before.Contains(o.OrderId))) != null, "the order");
            return placed;
        }

        /// <summary>The order tab offers buy and sell (its side started as none, which left the list empty); the stand-in answers its order with the limit price as the estimated CFD price and the data's CFD commission (0.05 % of the nominal) as its cost, not the client's -1 placeholders.</summary>
        [Fact]
        public void OrderTabOffersTheSidesAndEstimatesTheOrdersPriceAndCost()
        {
            var ticket = OpenTicket(1);
            var orders = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogicOrders");
            Assert.Equal(2, host.Run(() => ((ComboBox)TradeModuleHost.Field(TradeModuleHost.Field(ticket, "buySellSelector"), "comboBoxBuySell")).Items.Count));
            host.Run(() => TradeModuleHost.PickOrderType(ticket, OrderType.Limit));
            TradeModuleHost.WaitFor(() => host.Run(() => orders.IsTradeDataValid), "order prices");
            double limit = host.Run(() => Math.Round(orders.DealerBidPrice - 100, 1));
            host.Run(() =>
            {
                TradeModuleHost.EnterPrice(ticket, "priceUpDownOrderPrice", limit);
                EnterAmount(ticket, "amountOrder", 20);
            });
            // For a limit order the estimate is its limit, so the wait ends when the estimated CFD
            // price equals it exactly.
            TradeModuleHost.WaitFor(() => host.Run(() => orders.EstimatedCfdPrice == limit), "the estimated CFD price");
            // The cost is 0.05 % of the nominal: amount 20 at a limit of 15000 gives 20 * 15000 *
            // 0.0005 = 150, compared to six decimals.
            Assert.Equal(20 * limit * 0.0005, host.Run(() => orders.CostBuy), 6);
        }

        [Fact]
        public void TicketPlacesALimitOrderThatIsListedAndCancelled()
        {
            var ticket = OpenTicket(1);
            var orders = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogicOrders");
            OrderInfo placed = PlaceLimitOrder(ticket, orders);
            Assert.Equal(OrderType.Limit, placed.OrderType);
            Assert.Equal(2, placed.Amount);

            // The cancel is sent only once no trade is pending on the order logic after the
            // placement.
            TradeModuleHost.WaitFor(() => host.Run(() => !orders.IsTradePending), "the ticket to be ready");
            // Cancelled through the ticket's order logic by the placed id; the wait ends once no
            // listed order carries that id.
            host.Run(() => orders.RequestCancelOrder(placed.OrderId));
            TradeModuleHost.WaitFor(() => host.Orders(Account, Symbol, InstrumentTypes.Cfd).All(o => o.OrderId != placed.OrderId), "the order to be cancelled");
            Assert.Empty(host.Messages);
        }

        /// <summary>
        /// An order type and a duration chosen with the keys in the order panel (Mono's combo box changes the item, raises no commit)
        /// are the order's: the box showed limit while a market order was placed.
        /// </summary>
        [Fact]
        public void KeyedOrderTypeAndDurationAreTheOrders()
        {
            var ticket = OpenTicket(1);
            var orders = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogicOrders");
            host.Run(() =>
            {
                var type = (ComboBox)TradeModuleHost.Field(ticket, "orderTypeSelector");
                // The order type box is set to the item whose IntData is Limit, then OnKeyUp is
                // raised with the down key so the box's key handling runs as after a keypress,
                // with no commit event.
                type.SelectedIndex = type.Items.Cast<SimpleComboItem>().ToList().FindIndex(i => i.IntData == (int)OrderType.Limit);
                PriceModuleHost.Call(type, "OnKeyUp", new KeyEventArgs(Keys.Down));
                var duration = (ComboBox)TradeModuleHost.Field(ticket, "orderDurationSelector");
                // Duration items expose AddedDurationType, read by reflection to find the day
                // order entry.
                duration.SelectedIndex = duration.Items.Cast<object>().ToList().FindIndex(i => (DurationType)i.GetType().GetProperty("AddedDurationType").GetValue(i) == DurationType.DayOrder);
                PriceModuleHost.Call(duration, "OnKeyUp", new KeyEventArgs(Keys.Down));
            });
            Assert.Equal(OrderType.Limit, host.Run(() => orders.OrderType));
            Assert.Equal(DurationType.DayOrder, host.Run(() => orders.OrderDuration.Duration));
        }

        /// <summary>A window hands the ticket a share's CFD or an index CFD (kept under index | CFD) in its parameters: the ticket takes the CFD.</summary>
        [Theory]
        [InlineData("AAPL:xnas", InstrumentTypes.Cfd)]
        [InlineData(Symbol, InstrumentTypes.IndexCfd)]
        public void TicketTakesTheCfdHandedInItsParameters(string symbol, InstrumentTypes type)
        {
            // The CFD is passed as persisted data in ModuleParameters, as another window hands it,
            // instead of through Notify.
            var cfd = host.Run(() => host.Shell.Instruments.GetInstrument(symbol, type).GetPersistData());
            var ticket = host.Open<CfdAdvancedTrade>("Trade.CFDs.AdvancedTrade", new ModuleParameters { Account = Account, InstrumentPersistDataList = { cfd } });
            var logic = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            // Even when handed an IndexCfd, the ticket must hold the instrument as a Cfd with the
            // same symbol.
            Assert.Equal(InstrumentTypes.Cfd, host.Run(() => logic.Instrument.Type));
            Assert.Equal(symbol, host.Run(() => logic.Instrument.Symbol));
        }

        /// <summary>The ticket's instrument box lists the index CFD and the share's CFD, the entries typing GER or AAPL picks from.</summary>
        [Fact]
        public void TicketsInstrumentBoxOffersTheIndexAndShareCfds()
        {
            var ticket = host.Open<CfdAdvancedTrade>("Trade.CFDs.AdvancedTrade", new ModuleParameters { Account = Account });
            var box = TradeModuleHost.Field(ticket, "instrumentSelector");
            // Each entry of the instrument box's private list becomes "symbol type" text, so the
            // asserts check symbol and type together; the index symbol is expected with type Cfd.
            var listed = host.Run(() => ((InstrumentDataList)TradeModuleHost.Field(box, "_instrumentDataList")).Select(i => i.Symbol + " " + i.Type).ToList());
            Assert.Contains(Symbol + " " + InstrumentTypes.Cfd, listed);
            Assert.Contains("AAPL:xnas " + InstrumentTypes.Cfd, listed);
        }

        /// <summary>A borrowing cost the server sent for one CFD is not taken as valid for the next CFD picked (it was kept until another update).</summary>
        [Fact]
        public void BorrowingCostOfOneCfdIsDroppedWhenAnotherIsPicked()
        {
            var ticket = OpenTicket(1);
            var logic = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.IsTradeDataValid), "prices");
            // The borrowing cost handler is called by hand with 0.0001 for the current CFD, as if
            // the server had sent it.
            host.Run(() => TradeModuleHost.Call(logic, "CfdTrade_BorrowingCostUpdate",
                new Dalneza.Mits2.Communication.Clients.Trade.CfdBorrowingCostUpdateEventArgs(new Instrument(logic.Instrument.Symbol, logic.Instrument.Type, false), 0.0001)));
            Assert.True(host.Run(() => logic.IsBorrowingCostValid));

            host.Run(() => ticket.Notify(null, new NotifyEventArgs(ClientStationEvent.CurrentInstrumentContractChanged, new InstrumentContract(host.Shell.Instruments.GetInstrument("AAPL:xnas", InstrumentTypes.Cfd)))));
            TradeModuleHost.WaitFor(() => host.Run(() => logic.Instrument.Symbol == "AAPL:xnas"), "the other CFD");
            // Once the logic has switched to the other CFD, the previous CFD's cost must no longer
            // count as valid.
            Assert.False(host.Run(() => logic.IsBorrowingCostValid));
        }

        [Fact]
        public void TicketRefusesAnEmptyAmountWithTheTradeLogicsMessage()
        {
            // An amount of 0, below the minimum of 1.
            var ticket = OpenTicket(0);
            var logic = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.IsTradeDataValid), "prices");

            Assert.False(host.Run(() => logic.CanQuickTrade(BuySellType.Buy)));
            // Single requires exactly one validation entry from the Amount source.
            IValidationInfo entry = host.Run(() => logic.ValidationResult.ValidationEntries.Single(v => v.Source == "Amount"));
            // The message must be the trade logic's own text for the rule, filled with 1 as the
            // minimum.
            Assert.Equal(TradeModuleHost.TradeLogicString("ValidationErrorValueMustBeXOrGreater1", 1), entry.Message);
        }

        [Fact]
        public void CloseWindowClosesABoughtPosition()
        {
            var ticket = OpenTicket(4);
            var logic = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy)), "tradable prices");
            double before = Net();
            host.Run(() => TradeModuleHost.Call(ticket, "priceAsk_PriceButtonClicked"));
            TradeModuleHost.WaitFor(() => Net() == before + 4, "the buy");
            // The last position listed for the symbol is taken as the one to close.
            PositionInfo position = host.Positions(Account, Symbol, InstrumentTypes.Cfd).Last();

            // The close window's type is looked up by name in the assembly holding
            // CfdAdvancedTrade and opened on the position id.
            var close = host.Open("Trade.CFDs.Close", typeof(CfdAdvancedTrade).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.CfdClosePosition"), new ModuleParameters { Account = Account, PositionId = position.PositionId });
            var closeLogic = (CfdTradeLogic)TradeModuleHost.Field(close, "_tradeLogic");
            // The host's messages are joined into the wait's description, so a timeout shows what
            // the window reported.
            TradeModuleHost.WaitFor(() => host.Run(() => closeLogic.CanQuickTrade(BuySellType.Sell)), "the close window's price: " + string.Join("|", host.Messages));
            host.Run(() => TradeModuleHost.Call(close, "buttonOK_Click"));
            // Net back at the baseline means the close sold the 4 bought.
            TradeModuleHost.WaitFor(() => Net() == before, "the close");
            Assert.Empty(host.Messages);
        }

        [Fact]
        public void NetCloseWindowClosesTheNetPosition()
        {
            var ticket = OpenTicket(3);
            var logic = (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy)), "tradable prices");
            double before = Net();
            host.Run(() => TradeModuleHost.Call(ticket, "priceAsk_PriceButtonClicked"));
            TradeModuleHost.WaitFor(() => Net() == before + 3, "the buy");
            var cache = host.Run(() => host.Connection.GetService<IPositionsAndOrdersCache>());
            // The net position id comes from the connection's positions cache; Single needs
            // exactly one net position for the account and symbol, and the error out value is not
            // checked.
            string net = host.Run(() => cache.GetNetPositionInfoList(Account, Symbol, InstrumentTypes.Cfd, out int error).Single().NetPositionId);

            var close = host.Open("Trade.CFDs.CloseNet2", typeof(CfdAdvancedTrade).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.CfdClosePosition"), new ModuleParameters { Account = Account, NetPositionId = net });
            var closeLogic = (CfdTradeLogic)TradeModuleHost.Field(close, "_tradeLogic");
            // The net close window must take the whole net amount, baseline plus 3: with 4 held
            // before, it waits for 7.
            TradeModuleHost.WaitFor(() => host.Run(() => closeLogic.Amount == before + 3 && closeLogic.CanQuickTrade(BuySellType.Sell)), "the net close window's price");
            host.Run(() => TradeModuleHost.Call(close, "buttonOK_Click"));
            // Unlike the single close, this ends at zero, since the whole net position is closed.
            TradeModuleHost.WaitFor(() => Net() == 0, "the net close");
            Assert.Empty(host.Messages);
        }

        [Fact]
        public void OrdersFormChangesAnExistingLimitOrder()
        {
            var ticket = OpenTicket(1);
            OrderInfo placed = PlaceLimitOrder(ticket, (CfdTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogicOrders"));

            var form = host.Open<CfdOrders>("Trade.CFDs.Orders", new ModuleParameters { Account = Account, OrderId = placed.OrderId });
            // OrderTradeLogic is a non-public property of OrdersFormBase, read by reflection.
            var items = (IOrderTradeLogic)typeof(OrdersFormBase).GetProperty("OrderTradeLogic", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form);
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderPrimary != null && items.OrderPrimary.OrderId == placed.OrderId), "the order in the form");
            TradeModuleHost.WaitFor(() => host.Run(() => items.TradeLogic.CanPlaceOrder), "the form's prices");
            // Moves the limit 10 lower: 15134.6 becomes 15124.6.
            double price = placed.Price - 10;
            host.Run(() => items.OrderPrimary.Price = price);
            TradeModuleHost.WaitFor(() => host.Run(() => items.CanExecuteOrders), "a valid change");
            Assert.True(host.Run(() => items.ExecuteOrders()));
            // The change counts once the server lists the same order id at the new price.
            TradeModuleHost.WaitFor(() => host.Orders(Account, Symbol, InstrumentTypes.Cfd).Single(o => o.OrderId == placed.OrderId).Price == price, "the changed price");
            // Empty messages are let through here; any message with text fails the test.
            Assert.Empty(host.Messages.Where(m => m != ""));
        }
    

        /// <summary>Opens the orders form on the account as the Shell does, and waits for its primary order's prices.</summary>
        private IOrderTradeLogic OpenOrdersForm(ModuleParameters parameters, out CfdOrders form)
        {
            // The form goes both into the out parameter and into the local opened, which the
            // reflection call reads.
            var opened = form = host.Open<CfdOrders>("Trade.CFDs.Orders", parameters);
            var items = (IOrderTradeLogic)typeof(OrdersFormBase).GetProperty("OrderTradeLogic", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(opened);
            // Both the primary order and valid trade data must be there before callers derive
            // prices from DealerBidPrice.
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderPrimary != null && items.TradeLogic.IsTradeDataValid), "order prices");
            return items;
        }

        /// <summary>The orders form shows its account (its selector laid itself out at a negative width without a maximum size).</summary>
        [Fact]
        public void OrdersFormShowsItsAccount()
        {
            var form = host.Open<CfdOrders>("Trade.CFDs.Orders", new ModuleParameters { Account = Account });
            var selector = (Control)TradeModuleHost.Field(TradeModuleHost.Field(form, "clientAccountSelector"), "accountSelector");
            Assert.True(host.Run(() => selector.Width) > 0);
        }

        /// <summary>A limit order with an if-done stop loss from the orders form: both are listed; cancelling the limit takes its stop with it.</summary>
        [Fact]
        public void OrdersFormPlacesALimitOrderWithAStopLossThatGoesWithIt()
        {
            int[] before = host.Orders(Account, Symbol, InstrumentTypes.Cfd).Select(o => o.OrderId).ToArray();
            var parameters = new ModuleParameters { Account = Account };
            parameters.Instruments.Add(new Instrument(Symbol, InstrumentTypes.Cfd, false));
            var items = OpenOrdersForm(parameters, out CfdOrders form);
            double limit = host.Run(() => Math.Round(items.TradeLogic.DealerBidPrice - 100, 1));
            host.Run(() =>
            {
                // Type, amount and price are set on the primary order, and the price is marked as
                // the user's before it is set.
                items.OrderPrimary.OrderType = OrderType.Limit;
                items.OrderPrimary.SetAmount(2, AmountInputFormat.Plain);
                items.OrderPrimary.IsPriceSetByUser = true;
                items.OrderPrimary.Price = limit;
                ((RadioButton)TradeModuleHost.Field(form, "radioButtonRelatedOrdersIfDone")).Checked = true;
            });
            // Checking if-done gives the form a secondary stop loss order, which is awaited before
            // it is touched.
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderSecondaryStopLoss != null), "the stop loss order");
            host.Run(() =>
            {
                ((CheckBox)TradeModuleHost.Field(form, "checkBoxStopLoss")).Checked = true;
                items.OrderSecondaryStopLoss.IsPriceSetByUser = true;
                // The stop is 50 below the limit: a limit of 15134.6 gives a stop of 15084.6.
                items.OrderSecondaryStopLoss.Price = limit - 50;
            });
            TradeModuleHost.WaitFor(() => host.Run(() => items.CanExecuteOrders), "orders to send");
            // ActionButtonClick is a non-public handler of OrdersFormBase, invoked with a null
            // sender in place of the form's action button.
            host.Run(() => typeof(OrdersFormBase).GetMethod("ActionButtonClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty }));
            // This is evaluated again on each call, so the waits below see the live order list
            // minus the baseline ids.
            Func<OrderInfo[]> placed = () => host.Orders(Account, Symbol, InstrumentTypes.Cfd).Where(o => !before.Contains(o.OrderId)).ToArray();
            TradeModuleHost.WaitFor(() => placed().Length == 2, "the limit and its stop");
            OrderInfo primary = placed().Single(o => o.OrderType == OrderType.Limit);
            Assert.Equal(limit - 50, placed().Single(o => o.OrderId != primary.OrderId).Price);

            // The form closes once its orders are placed: the order lists cancel through a form's trade logic opened on the order.
            items = OpenOrdersForm(new ModuleParameters { Account = Account, OrderId = primary.OrderId }, out form);
            host.Run(() => items.TradeLogic.RequestCancelOrder(primary.OrderId));
            // Only the limit is cancelled; the wait for zero new orders shows that the stop went
            // with it.
            TradeModuleHost.WaitFor(() => placed().Length == 0, "the limit and its stop to be cancelled");
        }
    }
}
