/*
 * Tests the open orders list and the CFD orders form through a TradeModuleHost fixture shared by
 * the class. The host opens modules, runs code on its own thread through Run, and polls conditions
 * with WaitFor. An order is placed by filling the form's trade logic and invoking the form's
 * private action handler. The test then polls the list, or the host's order query, until the
 * server's change shows, and each test cancels what it placed. The last test drives OpenOrdersList
 * directly with orders built from DataTable rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The open orders list (Accounts) learning of orders placed and cancelled through a trade logic, and the related orders an order names.</summary>
    [Collection("WinForms")]
    public class OpenOrdersTests : IClassFixture<TradeModuleHost>
    {
        /// <summary>
        /// Account and CFD symbol used by every order in these tests.
        /// </summary>
        private const string Account = "1001/EUR";
        private const string Symbol = "GER40.I";
        private readonly TradeModuleHost host;

        /// <summary>
        /// xunit injects one fixture instance, so every test here shares one host and its
        /// connection.
        /// </summary>
        public OpenOrdersTests(TradeModuleHost host)
        {
            this.host = host;
        }

        /// <summary>The CFD orders form's trade logic, opened on the instrument or on an order.</summary>
        private IOrderTradeLogic OpenOrdersForm(ModuleParameters parameters, out CfdOrders form)
        {
            // The trade logic property is read from OrdersFormBase, where it is declared as a
            // non-public member.
            var opened = form = host.Open<CfdOrders>("Trade.CFDs.Orders", parameters);
            var items = (IOrderTradeLogic)typeof(OrdersFormBase).GetProperty("OrderTradeLogic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opened);
            // The form is usable only once it has a primary order and valid trade data. The check
            // runs on the host's thread because the trade logic belongs to that thread.
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderPrimary != null && items.TradeLogic.IsTradeDataValid), "order prices");
            return items;
        }

        /// <summary>Places a buy limit of 2 below the market through the orders form, with an if-done stop loss 50 below it when asked; returns its price.</summary>
        private double PlaceLimit(bool stopLoss)
        {
            var parameters = new ModuleParameters { Account = Account };
            parameters.Instruments.Add(new Instrument(Symbol, InstrumentTypes.Cfd, false));
            var items = OpenOrdersForm(parameters, out CfdOrders form);
            // The limit is the dealer bid minus 100, rounded to one decimal: a bid of 18234.56
            // gives 18134.6. Callers find the order by this exact price.
            double limit = host.Run(() => Math.Round(items.TradeLogic.DealerBidPrice - 100, 1));
            // Fills the primary order in one Run call: a limit for 2 at the computed price. The
            // if-done option is checked only when a stop loss is wanted.
            host.Run(() =>
            {
                items.OrderPrimary.OrderType = OrderType.Limit;
                items.OrderPrimary.SetAmount(2, AmountInputFormat.Plain);
                items.OrderPrimary.IsPriceSetByUser = true;
                items.OrderPrimary.Price = limit;
                ((RadioButton)TradeModuleHost.Field(form, "radioButtonRelatedOrdersIfDone")).Checked = stopLoss;
            });
            if (stopLoss)
            {
                // Checking if-done makes the secondary stop loss appear later, so the test waits
                // for it and then sets it 50 below the limit.
                TradeModuleHost.WaitFor(() => host.Run(() => items.OrderSecondaryStopLoss != null), "the stop loss order");
                host.Run(() =>
                {
                    ((CheckBox)TradeModuleHost.Field(form, "checkBoxStopLoss")).Checked = true;
                    items.OrderSecondaryStopLoss.IsPriceSetByUser = true;
                    items.OrderSecondaryStopLoss.Price = limit - 50;
                });
            }
            // Sends only after the trade logic reports that its orders can be executed. It then
            // invokes the private button handler with a null sender, as a click would.
            TradeModuleHost.WaitFor(() => host.Run(() => items.CanExecuteOrders), "orders to send");
            host.Run(() => typeof(OrdersFormBase).GetMethod("ActionButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty }));
            return limit;
        }

        [Fact]
        public void OpenOrdersListShowsAPlacedOrderAndDropsItCancelledWithoutARefresh()
        {
            host.Run(() => host.Connection.ReleaseServerEventMessages());   // as the Shell does once its modules are up
            var module = host.Open<OpenOrders>("Account.OpenOrders.List", new ModuleParameters { Account = Account });
            OpenOrdersList list = ((OpenOrdersGridView)TradeModuleHost.Field(module, "_orderGridView")).OpenOrdersList;
            // _lastSubscribedClientId stays -1 until the list has subscribed, so this waits for
            // the subscription.
            TradeModuleHost.WaitFor(() => host.Run(() => (int)TradeModuleHost.Field(module, "_lastSubscribedClientId")) != -1, "the list's subscription");
            // Waits three seconds so the list's own follow-up refresh is over and cannot be why
            // the placed order appears.
            DateTime settled = DateTime.Now.AddSeconds(3);
            TradeModuleHost.WaitFor(() => DateTime.Now > settled, "the list's own follow-up refresh");

            double limit = PlaceLimit(false);
            OpenOrdersModelItem listed = null;
            // Polls for an order on the symbol at exactly the limit price. The assignment inside
            // the lambda keeps the match for the cancel step.
            TradeModuleHost.WaitFor(() => (listed = host.Run(() => list.AllItems.FirstOrDefault(o => o.InstrumentData.Symbol == Symbol && o.OrderInfo.Price == limit))) != null, "the placed order in the list");

            // Opens the form on the listed order and cancels through its trade logic. The list
            // must then drop the order by itself.
            var items = OpenOrdersForm(new ModuleParameters { Account = Account, OrderId = listed.OrderId }, out CfdOrders form);
            host.Run(() => items.TradeLogic.RequestCancelOrder(listed.OrderId));
            TradeModuleHost.WaitFor(() => host.Run(() => list.AllItems.All(o => o.OrderId != listed.OrderId)), "the cancelled order to leave the list");
        }

        /// <summary>A limit with an if-done stop: the orders form opened on the limit to change it, as the open orders list opens it, has the stop loss.</summary>
        [Fact]
        public void TheChangeFormOfALimitHasItsIfDoneStopLoss()
        {
            // Ids of orders that already exist, so orders left by other tests are ignored.
            int[] before = host.Orders(Account, Symbol, InstrumentTypes.Cfd).Select(o => o.OrderId).ToArray();
            double limit = PlaceLimit(true);
            // Queries the host afresh on every call, so the waits below see the current orders.
            Func<OrderInfo[]> placed = () => host.Orders(Account, Symbol, InstrumentTypes.Cfd).Where(o => !before.Contains(o.OrderId)).ToArray();
            // The limit and its stop are two separate orders on the server.
            TradeModuleHost.WaitFor(() => placed().Length == 2, "the limit and its stop");
            // The two are told apart by price: the stop sits 50 below the limit.
            OrderInfo primary = placed().Single(o => o.Price == limit), stop = placed().Single(o => o.Price == limit - 50);

            var items = OpenOrdersForm(new ModuleParameters { Account = Account, OrderId = primary.OrderId }, out CfdOrders form);
            // The form loads related orders after it opens, so it is polled until its stop loss
            // carries the placed stop's id.
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderSecondaryStopLoss?.OrderId == stop.OrderId), "the stop loss in the form");
            Assert.Equal(limit - 50, host.Run(() => items.OrderSecondaryStopLoss.Price));
            // Cancels only the limit. The wait then expects both the limit and its stop to be
            // gone.
            host.Run(() => items.TradeLogic.RequestCancelOrder(primary.OrderId));
            TradeModuleHost.WaitFor(() => placed().Length == 0, "the limit and its stop to be cancelled");
        }

        /// <summary>
        /// Of three linked orders (one link id) the first changes and the third leaves: the list reports the items it holds for
        /// the link's orders as changed (removed and added again), and not the one that left as added.
        /// </summary>
        [Fact]
        public void AChangedLinkedOrderReportsTheListsOwnItemsOfItsLink()
        {
            // Each order is one row of this table, and OrderInfo is built from the row.
            var rows = new DataTable();
            rows.Columns.Add("OrderID", typeof(int));
            rows.Columns.Add("AccountID", typeof(string));
            rows.Columns.Add("Amount", typeof(double));
            rows.Columns.Add("OpenOrderRelation", typeof(int));
            rows.Columns.Add("LinkID", typeof(int));
            var instruments = host.Run(() => host.Connection.GetService<IInstrumentCache>());
            var account = host.Run(() => host.Connection.GetService<IClientInformation>().GetAccount(Account));
            // Every row has link id 7 and the Linked relation, so all orders belong to one link.
            // Only the id and amount vary.
            Func<int, double, OpenOrdersModelItem> order = (id, amount) => new OpenOrdersModelItem(
                new OrderInfo(rows.Rows.Add(id, Account, amount, (int)OpenOrderRelation.Linked, 7), instruments, null, null), null, account, null, null);
            var list = new OpenOrdersList();
            // Seeds three linked orders, each with amount 1000. The handler is attached
            // afterwards, so only the second update's event is kept.
            list.Update(new[] { order(1, 1000), order(2, 1000), order(3, 1000) }, false);
            OpenOrdersListChangedEventArgs changed = null;
            list.ListChanged += (s, e) => changed = e;

            // Order 1 changes its amount, order 2 is unchanged, and order 3 is absent, so it
            // leaves.
            list.Update(new[] { order(1, 2000), order(2, 1000) }, false);

            // The added orders must be exactly the remaining link members, 1 and 2. They are
            // sorted because their order is not fixed, and 3 must not be among them.
            Assert.Equal(new[] { "1", "2" }, changed.AddedOrders.Select(o => o.OrderKey).OrderBy(k => k));
            // Each reported item must be the instance the list holds, found by reference, not a
            // copy.
            Assert.All(changed.AddedOrders, o => Assert.Contains(list.AllItemsAndLinkItems, held => ReferenceEquals(held, o)));
        }
    }
}
