/*
 * Drives the futures ticket and the futures orders form through the shared host. Trades are
 * confirmed through the net amount for the account's FGBLH7 future, and order placing, changing
 * and cancelling through the host's order list. Margins, nominal value and saved slippage are read
 * from the ticket's trade logic. Handlers, controls and the orders form's controller are reached
 * by reflection and called on the UI thread through host.Run, each step waiting first for prices
 * or valid trade data.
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
    /// <summary>The futures ticket and orders form (Futures) against the server stand-in.</summary>
    [Collection("WinForms")]
    public class FuturesTests : IClassFixture<TradeModuleHost>
    {
        private const string Account = "1001/EUR";
        private const string Symbol = "FGBLH7";
        /// <summary>
        /// Shared by all tests of the class, so nets and order lists carry over between tests.
        /// </summary>
        private readonly TradeModuleHost host;

        public FuturesTests(TradeModuleHost host)
        {
            this.host = host;
        }

        private static ModuleParameters Parameters(double amount)
        {
            var parameters = new ModuleParameters { Account = Account, Amount = amount };
            parameters.Instruments.Add(new Instrument(Symbol, InstrumentTypes.Future, false));
            return parameters;
        }

        private double Net()
        {
            return host.NetAmount(Account, Symbol, InstrumentTypes.Future);
        }

        [Fact]
        public void TicketBuysAtTheAskAndSellsAtTheBid()
        {
            var ticket = host.Open<FuturesAdvancedTrade>("Trade.Futures.AdvancedTrade", Parameters(2));
            var logic = (FuturesTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy) && logic.CanQuickTrade(BuySellType.Sell)), "tradable prices");
            var ask = (PriceControl)TradeModuleHost.Field(ticket, "priceAsk");
            var bid = (PriceControl)TradeModuleHost.Field(ticket, "priceBid");
            // Checks the tooltip prefixes, so the buy tooltip sits on the ask and the sell tooltip
            // on the bid, not swapped.
            TradeModuleHost.WaitFor(() => host.Run(() => ask.PriceButtonTooltip.StartsWith("Tooltip buy") && bid.PriceButtonTooltip.StartsWith("Tooltip sell")), "the buy tooltip on the ask and the sell tooltip on the bid");
            double before = Net();

            host.Run(() => TradeModuleHost.Call(ticket, "priceAsk_PriceButtonClicked"));
            // The ticket was opened with 2 contracts, so the net rises by 2.
            TradeModuleHost.WaitFor(() => Net() == before + 2, "the buy");

            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Sell)), "the ticket to be ready again");
            host.Run(() => TradeModuleHost.Call(ticket, "priceBid_PriceButtonClicked"));
            TradeModuleHost.WaitFor(() => Net() == before, "the sell");
            Assert.Empty(host.Messages);
        }

        [Fact]
        public void TicketShowsTheLastMoveOfTheAsk()
        {
            var ticket = host.Open<FuturesAdvancedTrade>("Trade.Futures.AdvancedTrade", Parameters(2));
            // Hands the ticket's trade logic to the host's assertion on the ask arrow.
            host.AssertTheAskArrowFollowsTheAsk((FuturesTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic"));
        }

        [Fact]
        public void MarginSummaryShowsTheContractMarginTimesTheAmount()
        {
            var ticket = host.Open<FuturesAdvancedTrade>("Trade.Futures.AdvancedTrade", Parameters(2));
            var logic = (FuturesTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.InitialMargin > 0 && logic.CanQuickTrade(BuySellType.Buy)), "the contract's margin");
            // Dividing by the amount 2 gives per-contract margins; for example, an initial margin
            // of 6000 for 2 contracts gives 3000 each.
            double initial = host.Run(() => logic.InitialMargin) / 2, maintenance = host.Run(() => logic.MaintenanceMargin) / 2;
            Assert.True(maintenance < initial);

            host.Run(() =>
            {
                ((AmountSelector)TradeModuleHost.Field(ticket, "amountAdv")).Amount = 5;
                TradeModuleHost.Call(ticket, "amountAdv_AmountSelected");
            });
            // Joined with " / ", so the text " / " means both boxes are still empty.
            Func<string> shown = () => host.Run(() => ((TextBox)TradeModuleHost.Field(ticket, "textBoxAdvInitialMargin")).Text + " / " + ((TextBox)TradeModuleHost.Field(ticket, "textBoxAdvMaintenanceMargin")).Text);
            // A new amount subscribes again (the stand-in sends the contract's margin at the price of then): the summary fills in once the prices are back.
            TradeModuleHost.WaitFor(() => shown() != " / ", "the summary");
            // The per-contract margin at 5 contracts must match the one at 2 within 2 percent; for
            // example, 3000 allows 2940 to 3060.
            Assert.Equal(initial, host.Run(() => logic.InitialMargin) / 5, initial * 0.02);   // the price may have moved a little
            Assert.Equal(maintenance, host.Run(() => logic.MaintenanceMargin) / 5, maintenance * 0.02);
            // The text shown must be the logic's margins formatted as EUR currency, joined as the
            // Func above joins the two boxes.
            Assert.Equal(host.Run(() => Formatting.FormatCurrency(logic.InitialMargin, "EUR", true) + " / " + Formatting.FormatCurrency(logic.MaintenanceMargin, "EUR", true)), shown());
        }

        [Fact]
        public void NominalValueIsThePriceTimesTheContractSize()
        {
            var ticket = host.Open<FuturesAdvancedTrade>("Trade.Futures.AdvancedTrade", Parameters(2));
            var logic = (FuturesTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy)), "tradable prices");
            // A Euro-Bund contract is 100,000 EUR quoted per 100: 1,000 EUR a point.
            double price = 0, nominal = 0;
            // Both values are read in one UI call, so the price and the nominal come from the same
            // moment.
            host.Run(() => { price = logic.AdvancedTradeBuyPrice; nominal = logic.NominalValueBuy; });
            // For example, a price of 130.5 gives 130.5 * 1000 * 2 = 261000, compared to 6 decimal
            // places.
            Assert.Equal(price * 1000 * 2, nominal, 6);
        }

        /// <summary>The ticket's max slippage is saved with the workspace: a ticket the Shell restores from it (state, then Initialize) has it again.</summary>
        [Fact]
        public void MaxSlippageComesBackWithTheWorkspace()
        {
            var ticket = host.Open<FuturesAdvancedTrade>("Trade.Futures.AdvancedTrade", Parameters(2));
            var logic = (FuturesTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy)), "tradable prices");
            host.Run(() =>
            {
                logic.MaxSlippageFormat = DistanceFormat.Percentage;
                logic.MaxSlippageValue = 0.5;
            });
            // State is captured after the slippage was set, so it must carry the percentage format
            // and 0.5.
            ModuleSettings state = host.Run(() => ticket.GetModuleState());

            var restored = host.Run(() =>
            {
                // Built the way the Shell builds a module, reusing the first ticket's Shell,
                // parameters and module item.
                var module = new FuturesAdvancedTrade { Shell = host.Shell, Parameters = Parameters(2), ModuleItem = ticket.ModuleItem };
                // A transparent proxy for IModuleHost whose calls all return null, giving the
                // module a host object.
                module.Host = (IModuleHost)new TradeModuleHost.Answering(typeof(IModuleHost), call => null).GetTransparentProxy();
                // State is set before Initialize, the order the summary gives.
                module.SetModuleState(state);
                // Placed under the first ticket's parent, so it sits in a form before Initialize
                // runs.
                ticket.Parent.Controls.Add(module);
                module.Initialize();
                return module;
            });
            var restoredLogic = (FuturesTradeLogic)TradeModuleHost.Field(restored, "_tradeLogic");
            Assert.Equal(DistanceFormat.Percentage, host.Run(() => restoredLogic.MaxSlippageFormat));
            Assert.Equal(0.5, host.Run(() => restoredLogic.MaxSlippageValue));
            host.Run(() => restored.Dispose());
        }

        /// <summary>Opens the orders form as the Shell does, and waits for its primary order's prices.</summary>
        private IOrderTradeLogic OpenOrdersForm(ModuleParameters parameters, out ModulePlugIn form)
        {
            var opened = form = host.Open("Trade.Futures.Orders", typeof(FuturesOrders), parameters);
            // Controller is a non-public instance property of OrdersFormBase. Its Items serves as
            // both the order set and the returned IOrderTradeLogic.
            var items = host.Run(() => ((IOrdersFormBaseController)typeof(OrdersFormBase).GetProperty("Controller", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opened)).Items);
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderPrimary != null && items.TradeLogic.IsTradeDataValid), "order prices");
            return items;
        }

        /// <summary>Sends the form's orders with its action button once they are valid.</summary>
        private void Send(ModulePlugIn form, IOrderTradeLogic items)
        {
            TradeModuleHost.WaitFor(() => host.Run(() => items.CanExecuteOrders), "orders to send");
            // ActionButtonClick is non-public and is invoked with a null sender and
            // EventArgs.Empty, as a click would pass arguments.
            host.Run(() => typeof(OrdersFormBase).GetMethod("ActionButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty }));
        }

        /// <summary>A price the user enters, as the form's price field sets it.</summary>
        private static void EnterPrice(IOrderTradeLogic items, double price)
        {
            // Both the flag and the price are set, as the form's price field does.
            items.OrderPrimary.IsPriceSetByUser = true;
            items.OrderPrimary.Price = price;
        }

        private OrderInfo Order(int orderId)
        {
            // Null once the order is gone, which the cancel wait relies on.
            return host.Orders(Account, Symbol, InstrumentTypes.Future).SingleOrDefault(o => o.OrderId == orderId);
        }

        [Fact]
        public void OrdersFormPlacesChangesAndCancelsALimitOrder()
        {
            // Order ids present before the test, so the new order is the one not in this list.
            int[] before = host.Orders(Account, Symbol, InstrumentTypes.Future).Select(o => o.OrderId).ToArray();
            ModulePlugIn form;
            var items = OpenOrdersForm(Parameters(1), out form);
            // One below the dealer bid, rounded to 2 decimals; for example, a bid of 131.27 gives
            // 130.27, a limit below the bid.
            double limit = host.Run(() => Math.Round(items.TradeLogic.DealerBidPrice - 1, 2));
            host.Run(() =>
            {
                items.OrderPrimary.OrderType = OrderType.Limit;
                items.OrderPrimary.SetAmount(1, AmountInputFormat.Plain);   // as the form's amount field sets it
                EnterPrice(items, limit);
            });
            Send(form, items);
            OrderInfo placed = null;
            // Finds the single order whose id was not there before.
            TradeModuleHost.WaitFor(() => (placed = host.Orders(Account, Symbol, InstrumentTypes.Future).SingleOrDefault(o => !before.Contains(o.OrderId))) != null, "the order");
            Assert.Equal(OrderType.Limit, placed.OrderType);
            Assert.Equal(limit, placed.Price);
            Assert.Equal(1, placed.Amount);

            // An OrderId in the parameters opens the form on that existing order.
            var parameters = new ModuleParameters { Account = Account, OrderId = placed.OrderId };
            items = OpenOrdersForm(parameters, out form);
            // For example, 130.27 - 0.5 = 129.77.
            host.Run(() => EnterPrice(items, limit - 0.5));
            Send(form, items);
            TradeModuleHost.WaitFor(() => Order(placed.OrderId).Price == limit - 0.5, "the changed price");

            // The form sends no cancel for a primary order (it must stay active): its trade logic does, as the order lists do.
            items = OpenOrdersForm(parameters, out form);
            host.Run(() => items.TradeLogic.RequestCancelOrder(placed.OrderId));
            // Order returns null once the order is no longer in the host's list.
            TradeModuleHost.WaitFor(() => Order(placed.OrderId) == null, "the order to be cancelled");
            // The open form learns from the orders cache that its order is gone.
            Assert.Contains(string.Format(FrontEnd.ClientStation.Core.Strings.OrderWasClosed1, placed.OrderId), host.Messages);
        }
    }
}
