/*
 * Drives the forex trading modules through the shared TradeModuleHost fixture: most tests open a
 * module by its module key, reach its private trade logic and controls by reflection, and act on
 * the UI thread through host.Run. Trades are confirmed through the host's net amount or positions
 * for the account and symbol, polled with WaitFor, not through the screen. Before any price button
 * or OK button is called, a test waits for CanQuickTrade on the side it needs. The options board
 * tests check the feed's layout and prices directly, then the tiles a board lays out.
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
using Dalneza.Mits2.Communication.Clients.ForexOptionsBoard;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The forex modules (Forex): the FX ticket, the orders window and the close windows against the server stand-in.</summary>
    [Collection("WinForms")]
    public class ForexTests : IClassFixture<TradeModuleHost>
    {
        /// <summary>
        /// One fixture instance serves every test of the class, so positions left by one test
        /// remain for the next. Tests therefore compare the net with a value read before they
        /// trade.
        /// </summary>
        private readonly TradeModuleHost host;

        public ForexTests(TradeModuleHost host)
        {
            this.host = host;
        }

        private const string Account = "1001/EUR";
        private const string Symbol = "EURUSD";

        /// <summary>
        /// Builds the parameters a module receives when it opens: the account, the amount and a
        /// single instrument entry, EURUSD as a spot instrument.
        /// </summary>
        private static ModuleParameters Parameters(double amount)
        {
            var parameters = new ModuleParameters { Account = Account, Amount = amount };
            parameters.Instruments.Add(new Instrument(Symbol, InstrumentTypes.ForexSpot, false));
            return parameters;
        }

        private double Net()
        {
            // Signed net amount the host reports for the account's spot EURUSD. A buy of 10000
            // raises it by 10000 and a sell lowers it by that much, which is how the tests see a
            // trade arrive.
            return host.NetAmount(Account, Symbol, InstrumentTypes.ForexSpot);
        }

        /// <summary>Opens the FX ticket and buys the amount at the ask with its price button.</summary>
        private ForexAdvancedTrade Buy(double amount)
        {
            var ticket = host.Open<ForexAdvancedTrade>("Trade.Forex.AdvancedTrade", Parameters(amount));
            var logic = (IForexTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            // The price button is called only once both sides are quotable, so the buy does not
            // race the first prices.
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy) && logic.CanQuickTrade(BuySellType.Sell)), "tradable prices");
            // Read after the prices are ready, so the wait below looks for exactly this buy on top
            // of whatever earlier tests left.
            double before = Net();
            // Calls, by name, the handler that a click on the ask's price button runs; buying
            // takes the ask.
            host.Run(() => TradeModuleHost.Call(ticket, "priceAsk_PriceButtonClicked"));
            TradeModuleHost.WaitFor(() => Net() == before + amount, "the buy");
            return ticket;
        }

        [Fact]
        public void TicketBuysAtTheAskAndSellsAtTheBid()
        {
            // Read before the buy, so that buying and then selling 10000 must bring the net back
            // to this value.
            double before = Net();
            var ticket = Buy(10000);
            var logic = (IForexTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            Assert.Equal(Symbol, host.Run(() => ((Control)TradeModuleHost.Field(ticket, "panelAccountInstrument")).Text));   // a spot cross, not a forward

            // After the buy, the sell waits for the ticket to report the sell side tradable again.
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Sell)), "the ticket to be ready again");
            host.Run(() => TradeModuleHost.Call(ticket, "priceBid_PriceButtonClicked"));
            TradeModuleHost.WaitFor(() => Net() == before, "the sell");
            // An empty host.Messages means the modules reported nothing during the round trip.
            Assert.Empty(host.Messages);
        }
    
        [Fact]
        public void ZeroAmountIsRefusedWithTheTradeLogicsMessage()
        {
            var ticket = host.Open<ForexAdvancedTrade>("Trade.Forex.AdvancedTrade", Parameters(10000));
            var logic = (IForexTradeLogic)TradeModuleHost.Field(ticket, "_tradeLogic");
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Buy)), "tradable prices");

            // The handler is called by hand after Amount is set, as the selector's event would, so
            // the trade logic receives the zero amount.
            host.Run(() =>
            {
                ((AmountSelector)TradeModuleHost.Field(ticket, "amountSpot")).Amount = 0;
                TradeModuleHost.Call(ticket, "amountSpot_AmountSelected");
            });

            IValidationInfo entry = null;
            // Validation follows asynchronously, so this polls until an entry with Source "Amount"
            // exists. The assignment inside the lambda keeps that entry for the asserts, and
            // SingleOrDefault throws if two entries share that source.
            TradeModuleHost.WaitFor(() => (entry = host.Run(() => logic.ValidationResult.ValidationEntries.SingleOrDefault(v => v.Source == "Amount"))) != null, "the amount's validation");
            Assert.Equal(ValidationStatus.Error, entry.Status);
            // The expected text is the trade logic's own resource string with the minimum amount 1
            // formatted in, so the assert follows the resource and the formatting rather than a
            // literal.
            Assert.Equal(TradeModuleHost.TradeLogicString("ValidationErrorValueMustBeXOrGreater1", Formatting.FormatAmount(1)), entry.Message);
            // An amount in error also blocks quick trading.
            Assert.False(host.Run(() => logic.CanQuickTrade(BuySellType.Buy)));
        }

        [Fact]
        public void CloseWindowClosesABoughtPosition()
        {
            Buy(10000);
            // The last listed position supplies the net position id that the close window is
            // opened on.
            PositionInfo position = host.Positions(Account, Symbol, InstrumentTypes.ForexSpot).Last();
            // ForexClosePosition is reached by name in the module assembly instead of through
            // typeof.
            var close = host.Open("Trade.Forex.Close", typeof(ForexAdvancedTrade).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.ForexClosePosition"), new ModuleParameters { Account = Account, NetPositionId = position.NetPositionId });
            var logic = (IForexTradeLogic)TradeModuleHost.Field(close, "_tradeLogic");
            // Either side may be the closing one, so either one being tradable is enough. The
            // wait's text carries host.Messages so a timeout shows what the modules reported.
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Sell) || logic.CanQuickTrade(BuySellType.Buy)), "the close window's price: " + string.Join("|", host.Messages));
            Assert.Equal(host.Run(() => logic.Amount), host.Run(() => ((AmountSelector)TradeModuleHost.Field(close, "amountSelector")).Amount));   // the box shows the net amount the logic squares
            // Reads the summary's resource format by reflection, whether that static property is
            // public or not.
            string format = (string)typeof(ForexAdvancedTrade).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.Strings")
                .GetProperty("ForexCloseNetPositionSummaryWithForwardAndOrders6", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            // Only the text before the first {0} is compared, so the values filled in do not
            // matter. For example, a format "A {0} B" gives the prefix "A ".
            Assert.StartsWith(format.Substring(0, format.IndexOf("{0}")), host.Run(() => ((Control)TradeModuleHost.Field(close, "textBoxPositionSummary")).Text));   // a spot summary, not an option's
            host.Run(() => TradeModuleHost.Call(close, "buttonOK_Click"));
            // Zero means the close squared the whole net position, including amounts left by
            // earlier tests.
            TradeModuleHost.WaitFor(() => Net() == 0, "the net position closed");
            Assert.Empty(host.Messages);
        }

        /// <summary>Closes every long EURUSD position the stand-in's allocation key 7001 allocates (its accounts 1001/EUR and 1001/USD) through the block account.</summary>
        [Fact]
        public void CloseAllClosesThePositionsOfAnAllocationKey()
        {
            Buy(10000);
            // A sell of 10000 spot is what closes long positions.
            var parameters = new ModuleParameters { InstrumentType = InstrumentTypes.FxSpot, Amount = 10000, BuySell = BuySellType.Sell };
            parameters.Instruments.Add(new Instrument(Symbol, InstrumentTypes.ForexSpot, false));
            // With an allocation key set, the window trades through the block account, which the
            // next assertion checks.
            parameters.AllocationParameters.AllocationKeyId = 7001;
            var closeAll = host.Open("Trade.Forex.CloseAll", typeof(ForexAdvancedTrade).Assembly.GetType("Dalneza.FrontEnd.ClientStation.Modules.ForexCloseAllPositions"), parameters);
            var logic = (IForexTradeLogic)TradeModuleHost.Field(closeAll, "_tradeLogic");
            Assert.Equal("1001/BLK", host.Run(() => logic.Account));
            TradeModuleHost.WaitFor(() => host.Run(() => logic.CanQuickTrade(BuySellType.Sell)), "the close all window's price");
            host.Run(() => TradeModuleHost.Call(closeAll, "buttonOK_Click"));
            // Success is judged on 1001/EUR alone: every remaining position there must be a sell.
            // All is also true for an empty list, so having no positions passes too.
            TradeModuleHost.WaitFor(() => host.Positions(Account, Symbol, InstrumentTypes.ForexSpot).All(p => p.BuySell == BuySellType.Sell), "the key's long positions closed");
            Assert.Empty(host.Messages);
        }

        /// <summary>The board's feed against the stand-in: the call layout of EURGBP (expiries x strikes), then prices for the fields the board asks for (buy, sell, price type).</summary>
        [Fact]
        public void OptionsBoardFeedGivesTheCallLayoutAndPricesItsTiles()
        {
            // The feed is taken straight from the host's connection; no board module is opened.
            var feed = host.Connection.GetService<IForexOptionsBoardFeed>();
            BoardLayoutInfo layout = null;
            BoardDataUpdateEventArgs prices = null;
            // The handlers keep only the latest event, and the waits below look for non-null.
            feed.LayoutUpdate += (s, e) => layout = e.LayoutInfo;
            feed.BoardDataUpdate += (s, e) => prices = e;
            host.Run(() => feed.SubscribeLayout("EURGBP", ForexOptionStrategyTypes.Call, Account));
            TradeModuleHost.WaitFor(() => layout != null, "the layout");
            // The first value dimension has 11 entries, indexes 0 to 10, which the window below
            // covers in full.
            Assert.Equal(11, layout.ValueDimensionInfos[0].Data.Count);
            host.Run(() => feed.SubscribeData(new BoardSubscriptionParameters(layout.Version, "EURGBP", ForexOptionStrategyTypes.Call)
            {
                AccountId = Account, Amount = layout.ContractSize, Fields = new[] { BoardField.Buy, BoardField.Sell, BoardField.PriceType },
                Window = new LayoutWindow { FirstDateIndex = 0, LastDateIndex = 5, FirstValueIndex = 0, LastValueIndex = 10 },
            }));
            TradeModuleHost.WaitFor(() => prices != null, "the prices");
            // Integer division keeps ids 1000 to 1999, for example 1007 / 1000 = 1 while 2003 /
            // 1000 = 2. The value is index 1 of each contract's field data.
            double[] asks = prices.ContractData.Where(c => c.ContractId / 1000 == 1).Select(c => c.FieldData[1].Value).ToArray();
            Assert.Equal(11, asks.Length);
            // Zip pairs each value with the next, so All requires a strictly falling row. For
            // example, 0.030, 0.025, 0.021 passes, while 0.030, 0.030 fails.
            Assert.True(asks.Zip(asks.Skip(1), (low, high) => low > high).All(x => x), "a call is worth less at a higher strike");
            // Ends this test's subscriptions before the shared host moves on.
            host.Run(() => feed.UnsubscribeAll());
        }

        /// <summary>A layout pass before the view model has set a board size fills the panel with its bordered child, short of the border.</summary>
        [Fact]
        public void ScalingPanelFillsItselfBeforeItsBoardSizeIsKnown()
        {
            var child = new Panel { BorderStyle = BorderStyle.Fixed3D };
            // Built without any view model, so it has no board size yet.
            var panel = new Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.DiscreteScalingPanel { Size = new System.Drawing.Size(300, 150) };
            host.Run(() => panel.Controls.Add(child));   // the first layout pass
            // Holds when the child's size is the panel's display size less the child's border. For
            // example, if the border took 4 pixels each way, a 300x150 display area gives 296x146.
            Assert.Equal(panel.DisplayRectangle.Size - (child.Size - child.DisplayRectangle.Size), child.Size);
        }

        /// <summary>The FX options board opened from its module row finds the stand-in's FX option cross and lays its call tiles inside the grid's visible panel (under Mono they lay two scroll widths off it).</summary>
        [Fact]
        public void OptionsBoardShowsTheCallTilesOfTheFxOptionCross()
        {
            // Empty parameters: the board is expected to find the FX option cross on its own.
            var board = host.Open<ForexOptionsBoard>("Price.Forex.OptionsBoard", new ModuleParameters());
            var calls = (Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.IOptionsBoardViewModel)TradeModuleHost.Field(board, "_callViewModel");
            TradeModuleHost.WaitFor(() => host.Run(() => calls.HasContracts), "the board's call layout");
            Assert.Equal("EURGBP", host.Run(() => calls.Instrument.Symbol));
            // Walks the private fields from the board to the call board, then to its grid and the
            // grid's tile panel.
            var grid = (Control)TradeModuleHost.Field(TradeModuleHost.Field(board, "_callBoard"), "_optionGrid");
            var panel = (Control)TradeModuleHost.Field(grid, "_tilePanel");
            // Counts only tiles whose bounds meet the panel's client rectangle, so tiles laid
            // outside it give 0 however many exist.
            int shown = host.Run(() => panel.Controls.OfType<Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.OptionTileControl>().Count(t => t.Bounds.IntersectsWith(panel.ClientRectangle)));
            Assert.True(shown > 0, "no call tile lies in the board's visible panel");
        }

        /// <summary>Another account clears the call board's layout and lays it out again: its tiles, hidden while it was empty, show again.</summary>
        [Fact]
        public void OptionsBoardShowsItsTilesAgainAfterTheAccountChanges()
        {
            var board = host.Open<ForexOptionsBoard>("Price.Forex.OptionsBoard", new ModuleParameters());
            var calls = (Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.IOptionsBoardViewModel)TradeModuleHost.Field(board, "_callViewModel");
            var panel = (Control)TradeModuleHost.Field(TradeModuleHost.Field(TradeModuleHost.Field(board, "_callBoard"), "_optionGrid"), "_tilePanel");
            // Re-evaluated on each poll, counting tiles that are visible and meet the client
            // rectangle.
            Func<int> shown = () => host.Run(() => panel.Controls.OfType<Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard.OptionTileControl>().Count(t => t.Visible && t.Bounds.IntersectsWith(panel.ClientRectangle)));
            // Both the layout and the tiles are awaited before the switch, so the later count
            // reflects tiles shown again, not the first layout.
            TradeModuleHost.WaitFor(() => host.Run(() => calls.HasContracts) && shown() > 0, "the board's call tiles");

            // As the board's account selection hands the account to its boards.
            host.Run(() => calls.AccountId = "1001/USD");
            // Pairs the new account with HasContracts, so the wait passes once a layout exists
            // while that account is set.
            TradeModuleHost.WaitFor(() => host.Run(() => calls.AccountId == "1001/USD" && calls.HasContracts), "the layout for the other account");
            // Awaited separately, since the layout returning does not by itself show that the
            // tiles did.
            TradeModuleHost.WaitFor(() => shown() > 0, "the call tiles to show again");
        }
    }
}
