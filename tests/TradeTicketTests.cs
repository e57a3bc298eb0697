using System.Reflection;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The trade ticket (part 031) against the server stand-in, hosted as the Shell hosts it.</summary>
    [Collection("WinForms")]
    public class TradeTicketTests : IClassFixture<PriceModuleHost>
    {
        private const string Account = "1001/USD";
        private readonly PriceModuleHost host;

        public TradeTicketTests(PriceModuleHost host)
        {
            this.host = host;
        }

        private ITradeTicketController Open(string symbol)
        {
            var ticket = host.Open<WelriNor>("Trade.All.Unified", Account, 10000, symbol);
            return (ITradeTicketController)typeof(WelriNor).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ticket);
        }

        [Fact]
        public void SpotTabTradesAtMarket()
        {
            var spot = Open("EURUSD").SpotTradeModel;
            host.Run(() => spot.AmountValue = 10000);
            double before = host.NetAmount(Account, "EURUSD");
            PriceModuleHost.WaitFor(() => host.Run(() => spot.CanQuickTrade(BuySellType.Buy)), "a tradable price");
            Assert.True(host.Run(() => spot.ProcessTrade(BuySellType.Buy)));
            PriceModuleHost.WaitFor(() => host.NetAmount(Account, "EURUSD") == before + 10000, "the position");
        }
    }
}
