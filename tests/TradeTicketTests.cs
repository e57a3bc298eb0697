using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Enums;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The trade ticket (part 031) against the server stand-in, hosted as the Shell hosts it.</summary>
    [Collection("WinForms")]
    public class TradeTicketTests : IClassFixture<PriceModuleHost>
    {
        private const string Account = "1001/USD";
        private readonly PriceModuleHost host;
        private WelriNor _ticket;

        public TradeTicketTests(PriceModuleHost host)
        {
            this.host = host;
        }

        private ITradeTicketController Open(string symbol)
        {
            _ticket = host.Open<WelriNor>("Trade.All.Unified", Account, 10000, symbol);
            return (ITradeTicketController)Field("_controller");
        }

        private object Field(string name)
        {
            return typeof(WelriNor).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_ticket);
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
    }
}
