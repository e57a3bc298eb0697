using System;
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
    /// <summary>The open orders list (part 025) learning of orders placed and cancelled through a trade logic, and the related orders an order names.</summary>
    [Collection("WinForms")]
    public class OpenOrdersTests : IClassFixture<TradeModuleHost>
    {
        private const string Account = "1001/EUR";
        private const string Symbol = "GER40.I";
        private readonly TradeModuleHost host;

        public OpenOrdersTests(TradeModuleHost host)
        {
            this.host = host;
        }

        /// <summary>The CFD orders form's trade logic, opened on the instrument or on an order.</summary>
        private IOrderTradeLogic OpenOrdersForm(ModuleParameters parameters, out CfdOrders form)
        {
            var opened = form = host.Open<CfdOrders>("Trade.CFDs.Orders", parameters);
            var items = (IOrderTradeLogic)typeof(OrdersFormBase).GetProperty("OrderTradeLogic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(opened);
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderPrimary != null && items.TradeLogic.IsTradeDataValid), "order prices");
            return items;
        }

        /// <summary>Places a buy limit of 2 below the market through the orders form, with an if-done stop loss 50 below it when asked; returns its price.</summary>
        private double PlaceLimit(bool stopLoss)
        {
            var parameters = new ModuleParameters { Account = Account };
            parameters.Instruments.Add(new Instrument(Symbol, InstrumentTypes.Cfd, false));
            var items = OpenOrdersForm(parameters, out CfdOrders form);
            double limit = host.Run(() => Math.Round(items.TradeLogic.DealerBidPrice - 100, 1));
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
                TradeModuleHost.WaitFor(() => host.Run(() => items.OrderSecondaryStopLoss != null), "the stop loss order");
                host.Run(() =>
                {
                    ((CheckBox)TradeModuleHost.Field(form, "checkBoxStopLoss")).Checked = true;
                    items.OrderSecondaryStopLoss.IsPriceSetByUser = true;
                    items.OrderSecondaryStopLoss.Price = limit - 50;
                });
            }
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
            TradeModuleHost.WaitFor(() => host.Run(() => (int)TradeModuleHost.Field(module, "_lastSubscribedClientId")) != -1, "the list's subscription");
            DateTime settled = DateTime.Now.AddSeconds(3);
            TradeModuleHost.WaitFor(() => DateTime.Now > settled, "the list's own follow-up refresh");

            double limit = PlaceLimit(false);
            OpenOrdersModelItem listed = null;
            TradeModuleHost.WaitFor(() => (listed = host.Run(() => list.AllItems.FirstOrDefault(o => o.InstrumentData.Symbol == Symbol && o.OrderInfo.Price == limit))) != null, "the placed order in the list");

            var items = OpenOrdersForm(new ModuleParameters { Account = Account, OrderId = listed.OrderId }, out CfdOrders form);
            host.Run(() => items.TradeLogic.RequestCancelOrder(listed.OrderId));
            TradeModuleHost.WaitFor(() => host.Run(() => list.AllItems.All(o => o.OrderId != listed.OrderId)), "the cancelled order to leave the list");
        }

        /// <summary>A limit with an if-done stop: the orders form opened on the limit to change it, as the open orders list opens it, has the stop loss.</summary>
        [Fact]
        public void TheChangeFormOfALimitHasItsIfDoneStopLoss()
        {
            int[] before = host.Orders(Account, Symbol, InstrumentTypes.Cfd).Select(o => o.OrderId).ToArray();
            double limit = PlaceLimit(true);
            Func<OrderInfo[]> placed = () => host.Orders(Account, Symbol, InstrumentTypes.Cfd).Where(o => !before.Contains(o.OrderId)).ToArray();
            TradeModuleHost.WaitFor(() => placed().Length == 2, "the limit and its stop");
            OrderInfo primary = placed().Single(o => o.Price == limit), stop = placed().Single(o => o.Price == limit - 50);

            var items = OpenOrdersForm(new ModuleParameters { Account = Account, OrderId = primary.OrderId }, out CfdOrders form);
            TradeModuleHost.WaitFor(() => host.Run(() => items.OrderSecondaryStopLoss?.OrderId == stop.OrderId), "the stop loss in the form");
            Assert.Equal(limit - 50, host.Run(() => items.OrderSecondaryStopLoss.Price));
            host.Run(() => items.TradeLogic.RequestCancelOrder(primary.OrderId));
            TradeModuleHost.WaitFor(() => placed().Length == 0, "the limit and its stop to be cancelled");
        }
    }
}
