using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using OrderData = Dalneza.Mits2.Server.OrderData;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Modules.OrderLeg;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>
    /// The combination order ticket (MultiLegOrders) without its WPF view: its model over the trade logic's
    /// MultiLegOrderTradeLogic, logged in to the server stand-in, prices option legs and places
    /// them as one multi-leg order.
    /// </summary>
    [Collection(StandIn.Collection)]
    public class MultiLegOrdersTests : IClassFixture<PriceModuleHost>
    {
        private const string Account = "1001/USD";
        private readonly PriceModuleHost host;

        public MultiLegOrdersTests(PriceModuleHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// The ticket's model as its module makes it (the module class itself, whose view is WPF,
        /// does not load under Mono), initialized from launch parameters for the account and amount.
        /// </summary>
        private IMultiLegOrdersModel Open(ModuleParameters parameters = null)
        {
            var framework = (IFramework)new Answering(typeof(IFramework), call => host.Shell.Instruments.GetInstrument((Instrument)call.Args[0])).GetTransparentProxy();
            return host.Run(() =>
            {
                // A control of the host's window thread times the legs' trade logics (Mono posts a
                // WinForms synchronization context to the process's first window thread).
                var control = new System.Windows.Forms.Control();
                control.CreateControl();
                var model = new MultiLegOrdersModel(framework, host.Shell.Services, control) { IsTradingEnabled = true };
                var properties = new MultiLegOrdersProperties(framework);
                properties.ImportParameters(parameters ?? new ModuleParameters { Account = Account, Amount = 2 });
                model.ModuleInitializeFromProperties(properties);
                return model;
            });
        }

        /// <summary>An AAPL option series of the stand-in, once the option cache has it.</summary>
        private InstrumentData Option(int uic)
        {
            InstrumentData option = null;
            PriceModuleHost.WaitFor(() => (option = host.Run(() => host.Shell.Instruments.GetInstrumentOrOptionRoot(77, uic, InstrumentTypes.StockOptions))).Uic == uic, "option " + uic);
            return option;
        }

        private string[] Errors(IMultiLegOrdersModel model)
        {
            return host.Run(() => (model.ValidationResult.ValidationEntries ?? Enumerable.Empty<IValidationInfo>()).Where(e => e.Status == ValidationStatus.Error).Select(e => e.Message).ToArray());
        }

        [Fact]
        public void CalendarSpreadIsPricedFromItsLegsPlacedAsOneOrderWithAnOrderPerLegAndChangedAsAWhole()
        {
            InstrumentData march190 = Option(770011), january190 = Option(770005);
            IMultiLegOrdersModel model = Open();
            IOrderLegModel buy = host.Run(() => model.AddLeg(march190));
            IOrderLegModel sell = host.Run(() => model.AddLeg(january190));
            host.Run(() => sell.SwitchBuySell());
            PriceModuleHost.WaitFor(() => host.Run(() => model.CanPlaceOrder), "a tradable order price");

            // The later expiry defines the order's side; bought at the ask, sold at the bid: a debit.
            Assert.Equal(BuySellType.Buy, host.Run(() => model.OrderBuySell));
            Assert.Equal(host.Run(() => buy.Ask.Value - sell.Bid.Value), host.Run(() => model.OrderAskPrice.Value), 6);
            Assert.True(host.Run(() => model.IsDebit));
            Assert.True(host.Run(() => model.NominalValue > 0));

            // The margin of the legs together from the server (each leg's value times its margin rate, in the client's currency).
            PriceModuleHost.WaitFor(() => !double.IsNaN(host.Run(() => model.MarginImpact)), "the order's margin");
            var data = StandIn.Started.Value.Data;
            double margin = new[] { 770011, 770005 }.Select(data.FindInstrument).Sum(i => data.Convert(2 * i.Price, i.Currency, "EUR") * data.MarginRate(i));
            Assert.InRange(host.Run(() => model.MarginImpact), margin * 0.99, margin * 1.01);

            OrderAction placed = OrderAction.None;
            host.Run(() => model.OrderChanged += (s, e) => placed = e.Value);
            host.Run(() => model.ExecuteOrders());
            PriceModuleHost.WaitFor(() => placed == OrderAction.New, "the order placed");

            Assert.Equal(new[] { "Buy 2 AAPL/19H27C190", "Sell 2 AAPL/15F27C190" }, LastMultiLegOrder().Select(Leg).ToArray());
            double price = host.Run(() => model.OrderPrice);
            host.Run(() => model.Dispose());

            // The open orders show it as one combination row over its legs.
            var orders = LastMultiLegOrder();
            var openOrders = host.Open<OpenOrders>("Account.OpenOrders.List", Account, 0);
            var grid = (OpenOrdersGridView)TradeModuleHost.Field(openOrders, "_orderGridView");
            OpenOrdersLinkModelItem combination = null;
            PriceModuleHost.WaitFor(() => (combination = host.Run(() => grid.OpenOrdersList.AllItemsAndLinkItems.OfType<OpenOrdersLinkModelItem>().FirstOrDefault(l => l.LinkId == orders[0].LinkId && l.Amount == 2))) != null, "the combination in the open orders");
            Assert.Equal(price, host.Run(() => combination.OrderPrice));

            // Its edit opens this ticket with the link id and the row's id (as the open orders' ChangeOrder does):
            // the legs and the price come back, the new amount goes to each.
            Assert.Equal(ModuleNames.MultiLegAddEditOrders, host.Run(() => ModuleNames.GetEditOrderModuleName(combination.OrderInfo)));
            var parameters = new ModuleParameters { Account = Account, LinkId = combination.LinkId };
            parameters.OrderIds.Add(combination.OrderId);
            IMultiLegOrdersModel change = Open(parameters);
            Assert.True(host.Run(() => change.IsEditing && change.OrderPrice == price));
            Assert.Equal(new[] { "Buy 2 AAPL/19H27C190", "Sell 2 AAPL/15F27C190" }, host.Run(() => change.Legs.Select(l => (l.BuySell.BuySell == BuySellType.Buy ? "Buy " : "Sell ") + ((OrderLegModel)l).Amount + " " + l.InstrumentData.Symbol).ToArray()));
            host.Run(() => change.OrderAmount = 3);
            PriceModuleHost.WaitFor(() => host.Run(() => change.CanPlaceOrder), "the changed order");
            OrderAction changed = OrderAction.None;
            host.Run(() => change.OrderChanged += (s, e) => changed = e.Value);
            host.Run(() => change.ExecuteOrders());
            PriceModuleHost.WaitFor(() => changed == OrderAction.Changed, "the order changed");
            Assert.Equal(new[] { "Buy 3 AAPL/19H27C190", "Sell 3 AAPL/15F27C190" }, LastMultiLegOrder().Select(Leg).ToArray());
            host.Run(() => change.Dispose());
        }

        private static System.Collections.Generic.List<OrderData> LastMultiLegOrder()
        {
            return StandIn.Started.Value.Data.OrdersOf(new[] { Account }).Where(o => o.LinkId != 0).GroupBy(o => o.LinkId).Last().ToList();
        }

        private static string Leg(OrderData order)
        {
            return (order.BuySell == BuySellType.Buy ? "Buy " : "Sell ") + order.Amount + " " + order.Instrument.Symbol;
        }

        [Fact]
        public void AVerticalCallSpreadTakesTheSideOfItsHigherStrikeSoABoughtSpreadIsSoldAtANegativePriceADebit()
        {
            InstrumentData call180 = Option(770003), call190 = Option(770005);
            IMultiLegOrdersModel model = Open();
            IOrderLegModel buy = host.Run(() => model.AddLeg(call180));
            IOrderLegModel sell = host.Run(() => model.AddLeg(call190));
            host.Run(() => sell.SwitchBuySell());
            PriceModuleHost.WaitFor(() => host.Run(() => model.OrderPrice < 0), "a negative price");

            Assert.Equal(BuySellType.Sell, host.Run(() => model.OrderBuySell));
            Assert.Equal(host.Run(() => sell.Bid.Value - buy.Ask.Value), host.Run(() => model.OrderBidPrice.Value), 6);
            Assert.True(host.Run(() => model.IsDebit));
            host.Run(() => model.Dispose());
        }

        [Fact]
        public void LegsMustBeTwoOrMoreOfDifferentOptionsInLowestRatios()
        {
            InstrumentData call = Option(770005), put = Option(770006);
            IMultiLegOrdersModel model = Open();
            IOrderLegModel first = host.Run(() => model.AddLeg(call));
            Assert.Contains(Errors(model), e => e.Contains("at least two"));

            IOrderLegModel second = host.Run(() => model.AddLeg(call));
            Assert.Contains(Errors(model), e => e.Contains("unique"));
            Assert.False(host.Run(() => model.CanPlaceOrder));

            host.Run(() => second.InstrumentData = put);
            host.Run(() => { first.Ratio = 2; second.Ratio = 2; });
            Assert.Contains(Errors(model), e => e.Contains("Ratio"));

            // 2:1 is in lowest terms; the leg's amount is the order's times its ratio.
            host.Run(() => second.Ratio = 1);
            Assert.DoesNotContain(Errors(model), e => e.Contains("OrderLeg"));
            Assert.Equal(4, host.Run(() => ((OrderLegModel)first).Amount));
            host.Run(() => model.Dispose());
        }

        /// <summary>An interface whose calls the given function answers (by default nothing; zero for value types).</summary>
        private sealed class Answering : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> _answer;

            public Answering(Type type, Func<IMethodCallMessage, object> answer = null) : base(type) { _answer = answer ?? (call => null); }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = _answer(call);
                return new ReturnMessage(result == null && type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
