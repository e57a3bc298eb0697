using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The trade ticket's (TradeTicket) related-orders panel on its order tab.</summary>
    [Collection("WinForms")]
    public class TradeTicketRelatedOrdersTests : IClassFixture<PriceModuleHost>
    {
        private const string Account = "1001/USD";
        private readonly PriceModuleHost host;
        private TradeTicket _ticket;

        public TradeTicketRelatedOrdersTests(PriceModuleHost host)
        {
            this.host = host;
        }

        private object Field(string name, object owner = null)
        {
            owner = owner ?? _ticket;
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Opens the ticket on the order tab; gives its controller and the related-orders panel.</summary>
        private ITradeTicketController OpenOrderTab(string symbol, out Control panel)
        {
            _ticket = host.Open<TradeTicket>("Trade.All.Unified", Account, 10000, symbol);
            var tabs = (TabControl)Field("tabControlViews");
            host.Run(() => tabs.SelectedTab = tabs.TabPages[TradeTicketViewConstants.OrderView]);
            panel = (Control)Field("panelRelatedStopLimit", Field("_orderViewControl"));
            return (ITradeTicketController)Field("_controller");
        }

        /// <summary>
        /// A market buy with a take-profit limit and a stop set in the panel places both with it (the account's
        /// open orders hold them, related to the trade); the panel shows each price in its summary row and grows to it.
        /// </summary>
        [Fact]
        public void AMarketBuyPlacesTheRelatedOrdersSetInThePanel()
        {
            var order = OpenOrderTab("EURUSD", out Control panel).OrderModel;
            var related = (IRelatedOrdersViewModel)Field("_viewModel", panel);
            var amount = (IAmountPanelViewModel)Field("_viewModel", Field("panelAmount", Field("_orderViewControl")));
            PriceModuleHost.WaitFor(() => host.Run(() => !double.IsNaN(order.DealerBid.Value)), "the order's price");
            Assert.True(host.Run(() => related.CanModifyLimitOrder && related.CanModifyStopOrder));
            double bid = host.Run(() => order.DealerBid.Value), limit = Math.Round(bid + 0.02, 4), stop = Math.Round(bid - 0.02, 4);
            host.Run(() =>
            {
                amount.AmountValue = 10000;
                related.LimitOrderActive = related.StopOrderActive = true;
                related.SetLimitPriceValue(limit, true);
                related.SetStopPriceValue(stop, true);
            });
            string stopText = host.Run(() => Formatting.FormatOrderPrice(stop, order.Instrument));
            PriceModuleHost.WaitFor(() => host.Run(() => related.StopDetailsPanelVisible && related.StopOrderSummaryPrefix.Contains(stopText)), "the stop's summary");
            Assert.Equal(host.Run(() => panel.GetPreferredSize(Size.Empty).Height), host.Run(() => panel.Height));

            PriceModuleHost.WaitFor(() => host.Run(() => order.CanPlaceOrder), "a valid order");
            host.Run(() => order.ProcessEditOrder());
            var cache = host.Run(() => host.Connection.GetService<IPositionsAndOrdersCache>());
            PriceModuleHost.WaitFor(() =>
            {
                bool done = false;
                CacheResult result = host.Run(() => cache.RefreshOrdersList(Account, (s, e) => done = true));
                PriceModuleHost.WaitFor(() => result == CacheResult.DataAlreadyCached || done, "the open orders");
                var orders = host.Run(() => cache.GetOrderInfoList(Account, "EURUSD", InstrumentTypes.ForexSpot));
                return new[] { limit, stop }.All(p => orders.Any(o => o.Price == p && o.RelatedOrderId != 0 && o.BuySell == BuySellType.Sell));
            }, "the related orders");
        }

        /// <summary>Related orders need the instrument's Exclusive order relation: EURGBP's data gives none.</summary>
        [Fact]
        public void RelatedOrdersNeedTheExclusiveRelation()
        {
            OpenOrderTab("EURGBP", out Control panel);
            var related = (IRelatedOrdersViewModel)Field("_viewModel", panel);
            PriceModuleHost.WaitFor(() => host.Run(() => related.Instrument != null), "the instrument");
            Assert.False(host.Run(() => related.CanModifyLimitOrder || related.CanModifyStopOrder));
        }

        /// <summary>The amount label names the base-unit format by the instrument's unit text, not the enum name.</summary>
        [Fact]
        public void TheAmountLabelNamesTheBaseUnitFormat()
        {
            InstrumentData eurusd = host.Run(() => host.Shell.Instruments.GetInstrument(21, InstrumentTypes.ForexSpot));
            Assert.Equal(UIHelper.GetUnitText(eurusd, string.Empty, LabelFormat.Title), StringHelper.GetString(AmountInputFormat.BaseUnits, eurusd));
        }

        /// <summary>
        /// With the user's take-profit and stop-loss distances for FX set (200 ticks each), ticking Limit and Stop suggests
        /// prices on the right side of the market: for a buy a sell limit above and a sell stop below, for a sell the other
        /// way round; the order can be placed without typing a price.
        /// </summary>
        [Fact]
        public void TheSuggestedRelatedOrdersLieOnTheRightSide()
        {
            object defaults = Field("_amountData", host.Shell.Instruments);
            FieldInfo store = defaults.GetType().GetField("_amountService", BindingFlags.Instance | BindingFlags.NonPublic);
            object shared = store.GetValue(defaults);
            store.SetValue(defaults, new InstrumentDefaultsDataStoreService());   // the host stores no settings; the program's own store does
            var distances = new PriceDistanceData(PriceDistanceData.Default) { TakeProfitDistanceFormat = DistanceFormat.Ticks, TakeProfitDistance = 200, StopLossDistanceFormat = DistanceFormat.Ticks, StopLossDistance = 200 };
            host.Run(() => host.Shell.Instruments.SavePriceDistanceData(InstrumentTypes.ForexSpot, distances));
            try
            {
                var order = OpenOrderTab("EURUSD", out Control panel).OrderModel;
                var related = (IRelatedOrdersViewModel)Field("_viewModel", panel);
                PriceModuleHost.WaitFor(() => host.Run(() => !double.IsNaN(order.DealerBid.Value)), "the order's price");
                host.Run(() => ((IAmountPanelViewModel)Field("_viewModel", Field("panelAmount", Field("_orderViewControl")))).AmountValue = 10000);
                foreach (int side in new[] { 1, -1 })
                {
                    host.Run(() =>
                    {
                        related.LimitOrderActive = related.StopOrderActive = false;
                        order.SetPrimaryOrderBuySellOpenCloseType(side > 0 ? BuySellType.Buy : BuySellType.Sell, OpenCloseType.Open);
                    });
                    PriceModuleHost.WaitFor(() => host.Run(() => !double.IsNaN(order.DealerBid.Value + order.DealerAsk.Value)), "the order's prices");
                    host.Run(() => related.LimitOrderActive = related.StopOrderActive = true);
                    PriceModuleHost.WaitFor(() => host.Run(() => !(order.TakeProfitOrder.Price.IsNaNOrAutoSuggestPriceValue() || order.StopLossOrder.Price.IsNaNOrAutoSuggestPriceValue())), "the suggested prices");
                    double market = host.Run(() => side > 0 ? order.DealerBid.Value : order.DealerAsk.Value);
                    Assert.InRange(side * (host.Run(() => order.TakeProfitOrder.Price) - market), 0.0015, 0.0025);
                    Assert.InRange(side * (market - host.Run(() => order.StopLossOrder.Price)), 0.0015, 0.0025);
                    PriceModuleHost.WaitFor(() => host.Run(() => order.CanPlaceOrder), "a valid order");
                }
            }
            finally
            {
                store.SetValue(defaults, shared);
            }
        }

        /// <summary>The stock's order tab offers the related orders too (AAPL's data gives the Exclusive relation).</summary>
        [Fact]
        public void AStocksOrderTabOffersRelatedOrders()
        {
            OpenOrderTab("EURUSD", out Control panel);
            var related = (IRelatedOrdersViewModel)Field("_viewModel", panel);
            host.Run(() => _ticket.SelectInstrument(host.Shell.Instruments.GetInstrument(211, InstrumentTypes.Shares), true));
            PriceModuleHost.WaitFor(() => host.Run(() => related.Instrument?.Uic == 211), "the stock");
            Assert.True(host.Run(() => related.CanModifyLimitOrder && related.CanModifyStopOrder));
        }
    }
}
