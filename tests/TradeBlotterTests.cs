/*
 * Builds TradeBlotterModelItem rows directly from TradeInfo values and feeds them to a
 * TradeBlotterGridView without any server. The tests check the row count and CSV export, the
 * grouping of fills that share a trade id under a parent row, BuySellTradeType equality and
 * hashing, and whether the price cell is actually drawn. Trade is the single row factory; it fixes
 * the account, symbol and instrument type and varies only id, key, side, amount, price and minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The trade blotter (TradeBlotter): its grid of trades, partial fills and CSV export.</summary>
    [Collection("WinForms")]
    public class TradeBlotterTests
    {
        /// <summary>
        /// Rows with the same id are fills of one trade and the key tells them apart; minute sets
        /// the execution minute of a fixed UTC hour.
        /// </summary>
        private static TradeBlotterModelItem Trade(int id, string key, BuySellType buySell, double amount, double price, int minute)
        {
            var info = new TradeInfo(new TradeInfoBase
            {
                Type = TradeInfoTypes.Trades, Id = id, AccountId = "1001/EUR", Symbol = "EURUSD", InstrumentType = InstrumentTypes.ForexSpot,
                BuySell = buySell, Amount = amount, Price = price, Decimals = 5, ExecutionTime = new DateTime(2025, 3, 3, 10, minute, 0, DateTimeKind.Utc),
            });
            return new TradeBlotterModelItem(info, InstrumentData.NoInstrument, null, key);
        }

        [Fact]
        public void TradesShowInTheGridAndExportAsCsv()
        {
            using (var view = new TradeBlotterGridView())
            {
                view.AddOrUpdateTrades(new List<TradeBlotterModelItem> { Trade(1001, "a", BuySellType.Buy, 100000, 1.085, 1), Trade(1002, "b", BuySellType.Sell, 20000, 1.087, 2) });

                Assert.Equal(2, view.DisplayRowTotal);
                // The CSV uses ";" as separator and is split on either line ending, with empty
                // lines dropped.
                string[] lines = view.GetGridExportViewForCSV().GetCSV(view.ViewModel.DisplayList, ";").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Two trades give three lines; the symbol is looked for from the second line on.
                Assert.Equal(3, lines.Length);
                Assert.Contains("EURUSD", lines[1]);
                // Accepts the amount with or without a thousands separator, as the culture formats
                // it.
                Assert.Contains("1001", lines.Single(l => l.Contains("100,000") || l.Contains("100000")));
            }
        }

        [Fact]
        public void PartialFillsOfOneTradeGroupUnderAParentRowWithTheirTotalAndAveragePrice()
        {
            using (var view = new TradeBlotterGridView())
            {
                view.AddOrUpdateTrades(new List<TradeBlotterModelItem>
                {
                    Trade(5, "a", BuySellType.Buy, 100000, 1.20, 1), Trade(5, "b", BuySellType.Buy, 50000, 1.26, 2), Trade(7, "c", BuySellType.Buy, 20000, 1.10, 3),
                });

                // Trades 5/a and 5/b share id 5 and are grouped under one parent row.
                var parent = (TradeBlotterModelItem)view.ViewModel.TopLevelItems.Single(i => ((TradeBlotterModelItem)i.WrappedObject).Id == 5).WrappedObject;
                // The parent's key is "P-" followed by the key of fill a.
                Assert.Equal("P-a", parent.Key);
                // 100000 + 50000 = 150000.
                Assert.Equal(150000, parent.Amount);
                // The average is weighted by amount: (100000 × 1.20 + 50000 × 1.26) / 150000 =
                // 183000 / 150000 = 1.22, compared to 10 decimals.
                Assert.Equal(1.22, parent.OpenPrice.Value, 10);
                // The parent takes the later fill's time, minute 2.
                Assert.Equal(new DateTime(2025, 3, 3, 10, 2, 0), parent.ExecutionTime);
                var fills = ((IGridRowItem)view.ViewModel.TopLevelItems.Single(i => i.WrappedObject == parent)).LinkedItems.Select(i => ((TradeBlotterModelItem)i.WrappedObject).Key);
                Assert.Equal(new[] { "a", "b" }, fills.OrderBy(k => k));
                // One parent for id 5 plus the single trade 7; the fills are not top-level rows.
                Assert.Equal(2, view.ViewModel.TopLevelItems.Count);
            }
        }

        [Fact]
        public void BuySellTypesGroupBySideForTradesAndByTypeForExercisesAndAssignments()
        {
            Assert.Equal(new BuySellTradeType(BuySellType.Buy, TradeType.Normal), new BuySellTradeType(BuySellType.Buy, TradeType.Normal));
            Assert.NotEqual(new BuySellTradeType(BuySellType.Buy, TradeType.Normal), new BuySellTradeType(BuySellType.Sell, TradeType.Normal));
            // Exercises compare equal whatever their side, unlike normal trades.
            Assert.True(new BuySellTradeType(BuySellType.Buy, TradeType.Exercise).Equals(new BuySellTradeType(BuySellType.Sell, TradeType.Exercise)));
            // Equal values are one key, and ==, != and Equals agree both ways.
            Assert.Single(new HashSet<BuySellTradeType> { new BuySellTradeType(BuySellType.Buy, TradeType.Exercise), new BuySellTradeType(BuySellType.Sell, TradeType.Exercise) });
            Assert.True(new BuySellTradeType(BuySellType.Buy, TradeType.Assigned) == new BuySellTradeType(BuySellType.Sell, TradeType.Assigned));
            Assert.False(new BuySellTradeType(BuySellType.Buy, TradeType.Normal).Equals(new BuySellTradeType(BuySellType.Buy, TradeType.Exercise)));
        }

        [Fact]
        public void ATradesPriceIsDrawnInItsCell()
        {
            using (var form = new System.Windows.Forms.Form { Width = 1900, Height = 300 })
            using (var view = new TradeBlotterGridView { Dock = System.Windows.Forms.DockStyle.Fill })
            {
                form.Controls.Add(view);
                // The form is shown so the grid is laid out and its cell rectangle has a real
                // size.
                form.Show();
                view.AddOrUpdateTrades(new List<TradeBlotterModelItem> { Trade(1001, "a", BuySellType.Buy, 100000, 1.085, 1) });
                // The view wraps a single DataGridView, which is found among its GridView's
                // controls.
                var grid = view.GridView.Controls.OfType<System.Windows.Forms.DataGridView>().Single();
                System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(grid.Columns["Price"].Index, 0, false);

                using (var bitmap = new System.Drawing.Bitmap(grid.Width, grid.Height))
                {
                    grid.DrawToBitmap(bitmap, new System.Drawing.Rectangle(System.Drawing.Point.Empty, grid.Size));
                    // Any pixel in the price cell darker than 0.2 brightness counts as drawn text.
                    Assert.Contains(Enumerable.Range(cell.Left, cell.Width).SelectMany(x => Enumerable.Range(cell.Top, cell.Height).Select(y => bitmap.GetPixel(x, y))), c => c.GetBrightness() < 0.2f);
                }
            }
        }
    }
}
