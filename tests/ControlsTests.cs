using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;
using Dalneza.Mits2.Communication;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The grid framework of the order-entry controls (the ClientStation framework's Controls).</summary>
    [Collection("WinForms")]
    public class ControlsTests
    {
        public class Row
        {
            public string Name { get; set; }
            public double Amount { get; set; }
        }

        private static GridView CreateGrid(params Row[] rows)
        {
            var viewModel = new ObjectViewModel<Row>();
            var grid = new GridView { ViewModel = viewModel };
            grid.Columns.Add(GridViewConfigHelper.CreateColumn("Name", "Name"));
            grid.Columns.Add(GridViewConfigHelper.CreateColumn("Amount", "Amount", ColumnSetting.NumericField));
            viewModel.SetDatasource(rows);
            return grid;
        }

        [Fact]
        public void CsvExportQuotesFieldsAndLeavesOutHiddenColumns()
        {
            var grid = CreateGrid(new Row { Name = "a;b", Amount = 2 }, new Row { Name = "c\"d", Amount = 10 });
            string csv = grid.GetExportViewForCSV().GetCSV(grid.ViewModel.DisplayList, ";");
            Assert.Equal(new[] { "Name;Amount", "\"a;b\";2", "\"c\"\"d\";10" }, csv.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries));

            grid.Columns["Amount"].Visible = false;
            Assert.StartsWith("Name" + System.Environment.NewLine + "\"a;b\"" + System.Environment.NewLine, grid.GetExportViewForCSV().GetCSV(grid.ViewModel.DisplayList, ";"));
        }

        private class ClickableGrid : GridView
        {
            public void ClickHeader(string name)
            {
                var grid = Controls.OfType<DataGridView>().Single();
                HandleColumnHeaderClick(grid.Columns.Cast<DataGridViewColumn>().Single(c => c.Tag == Columns[name]).Index);
            }

            public void PressShift()
            {
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Controls.OfType<DataGridView>().Single(), new object[] { new KeyEventArgs(Keys.ShiftKey) });
            }
        }

        [Fact]
        public void HeaderClicksStepTheSortFromTheColumnsInitialOrder()
        {
            var viewModel = new ObjectViewModel<Row>();
            var grid = new ClickableGrid { ViewModel = viewModel };
            grid.Columns.Add(GridViewConfigHelper.CreateColumn("Name", "Name", ColumnSetting.SortModeAutomaticTriState));
            grid.Columns.Add(GridViewConfigHelper.CreateColumn("Amount", "Amount", ColumnSetting.NumericField));
            viewModel.SetDatasource(new[] { new Row { Name = "b", Amount = 2 }, new Row { Name = "a", Amount = 10 }, new Row { Name = "c", Amount = 9 } });
            System.Func<string> names = () => string.Concat(grid.ViewModel.DisplayList.OfType<IGridRowItem>().Select(r => ((Row)r.WrappedObject).Name));

            grid.ClickHeader("Amount");
            Assert.Equal("acb", names());
            grid.ClickHeader("Amount");
            Assert.Equal("bca", names());

            grid.ClickHeader("Name");
            Assert.Equal("abc", names());
            grid.ClickHeader("Name");
            Assert.Equal("cba", names());
            grid.ClickHeader("Name");
            Assert.True(grid.ViewModel.SortDescriptions == null || grid.ViewModel.SortDescriptions.Count == 0);
        }

        /// <summary>A shift-click on a header whose glyph is set by the module, with no sort of its own yet, sorts by it: the step threw.</summary>
        [Fact]
        public void AShiftClickOnAHeaderWithAnOverriddenGlyphSortsByIt()
        {
            var viewModel = new ObjectViewModel<Row>();
            var grid = new ClickableGrid { ViewModel = viewModel };
            grid.Columns.Add(GridViewConfigHelper.CreateColumn("Name", "Name"));
            grid.Columns.Add(GridViewConfigHelper.CreateColumn("Amount", "Amount", ColumnSetting.NumericField));
            viewModel.SetDatasource(new[] { new Row { Name = "b", Amount = 2 }, new Row { Name = "a", Amount = 10 }, new Row { Name = "a", Amount = 9 } });
            grid.ClickHeader("Name");
            grid.Columns["Amount"].SortGlyphOverrideOrder = SortOrder.Descending;

            grid.PressShift();
            grid.ClickHeader("Amount");
            Assert.Equal(new[] { 9.0, 10, 2 }, grid.ViewModel.DisplayList.OfType<IGridRowItem>().Select(r => ((Row)r.WrappedObject).Amount));
        }

        /// <summary>Setting the side back to none leaves none: the Buy button, checked only to show something, was read back as the side.</summary>
        [Fact]
        public void ASideSetBackToNoneStaysNone()
        {
            var selector = new BuySellSelector();
            selector.BuySell = BuySellType.Sell;
            selector.BuySell = BuySellType.None;
            Assert.Equal(BuySellType.None, selector.BuySell);
        }

        /// <summary>A custom period ending at 23:59:45 opens its popup: the slider got minute 1440 of 0..1439 and the popup threw.</summary>
        [Fact]
        public void ACustomPeriodEndingInTheLastHalfMinuteOpensItsPopup()
        {
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) })
            {
                var selector = new DatePeriodSelectorSimple();
                selector.Initialize();
                form.Controls.Add(selector);
                form.Show();
                DateTime today = DateTime.SpecifyKind(DateTime.UtcNow.Date, DateTimeKind.Utc);
                selector.SetSelectedDateRange(DatePeriodSelectorSimple.DateRanges.CustomDate, today.AddHours(8), today.AddHours(23).AddMinutes(59).AddSeconds(45));
                try
                {
                    // The custom item is chosen again, as the user does to change the period.
                    typeof(DatePeriodSelectorSimple).GetMethod("comboBox_SelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(selector, new object[] { selector, EventArgs.Empty });
                    Assert.Single(Application.OpenForms.OfType<Form>().Where(f => f.GetType().Name == "DateRangeSelectionPopup"));
                }
                finally
                {
                    foreach (var popup in Application.OpenForms.OfType<Form>().Where(f => f.GetType().Name == "DateRangeSelectionPopup").ToArray())
                        popup.Dispose();
                }
            }
        }

        [Fact]
        public void NumericColumnsAlignRightAndStayOutOfTheGroupSelector()
        {
            var column = GridViewConfigHelper.CreateColumn("Amount", "Amount", ColumnSetting.NumericField);
            Assert.Equal(DataGridViewContentAlignment.MiddleRight, column.CellStyle.Alignment);
            Assert.False(column.AppearsInGroupSelector);
            Assert.True(column.AppearsInColumnSelector);
        }

        /// <summary>A row dragged onto itself keeps its place in the grid; at the top it threw.</summary>
        [Fact]
        public void ARowMovedBeforeItselfKeepsItsPlace()
        {
            var grid = CreateGrid(new Row { Name = "a" }, new Row { Name = "b" }, new Row { Name = "c" });
            System.Func<string> names = () => string.Concat(grid.ViewModel.DisplayList.OfType<IGridRowItem>().Select(r => ((Row)r.WrappedObject).Name));
            grid.ViewModel.MoveItemToBefore(1, 1);
            Assert.Equal("abc", names());
            grid.ViewModel.MoveItemToBefore(0, 0);
            Assert.Equal("abc", names());
        }

        /// <summary>A row dragged past the last row stays where it is: the target index read the list out of range.</summary>
        [Fact]
        public void ARowMovedAfterTheEndOfTheListStaysPut()
        {
            var grid = CreateGrid(new Row { Name = "a" }, new Row { Name = "b" });
            Assert.Equal(0, grid.ViewModel.MoveItemToAfter(0, grid.ViewModel.DisplayList.Count));
            Assert.Equal("ab", string.Concat(grid.ViewModel.DisplayList.OfType<IGridRowItem>().Select(r => ((Row)r.WrappedObject).Name)));
        }

        /// <summary>The spinner's down button snaps a negative off-grid value down to the next multiple, not up.</summary>
        [Fact]
        public void TheSpinnersDownButtonStepsANegativeValueDown()
        {
            using (var spinner = new NumericSpinControl { Minimum = -100, Maximum = 100, Increment = 5 })
            {
                spinner.Value = -7;
                spinner.DownButton();
                Assert.Equal(-10m, spinner.Value);
            }
        }

        /// <summary>Two sibling groups added to a tree picker both come with their members: the second was skipped.</summary>
        [Fact]
        public void TwoSiblingGroupsAddedToATreePickerBothBringTheirMembers()
        {
            var root = new MultiSelectionStringTreeNode();
            var regions = new MultiSelectionStringTreeNode("regions", "Regions");
            root.Children.Add(regions);
            foreach (string region in new[] { "europe", "asia" })
            {
                var node = new MultiSelectionStringTreeNode(region, region);
                node.Children.Add(new MultiSelectionStringTreeNode(region + "-1", region + " 1"));
                regions.Children.Add(node);
            }
            using (var picker = new StringTreeSelection { ElementsRemovable = true })
            {
                picker.Initialize(new List<IMultiSelectionItem> { root }, false);
                picker.AddItems(new List<IMultiSelectionItem> { new StringItemData("europe"), new StringItemData("asia") });
                var ids = picker.GetItems().Cast<IMultiSelectionStringItem>().Select(i => i.Id).ToList();
                Assert.Contains("europe-1", ids);
                Assert.Contains("asia-1", ids);
            }
        }

        private class OpenableSelector : ItemSelector
        {
            public void Open() { Controller.ActivateDropDownHandler(); }
        }

        /// <summary>Shows a selector of two rows on the form and opens its drop-down.</summary>
        private static OpenableSelector OpenSelector(Form form)
        {
            var selector = new OpenableSelector { Width = 200 };
            form.Controls.Add(selector);
            form.Show();
            selector.SetItems(new object[] { "GER40.I", "AAPL" });
            selector.Open();
            Application.DoEvents();
            return selector;
        }

        [Fact]
        public void TheSelectorsDropDownShowsEveryRowInItsClientArea()
        {
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) })
            {
                var selector = OpenSelector(form);
                var dropDown = Application.OpenForms.OfType<ItemSelectorListViewDropDown>().Single();
                var list = dropDown.Controls.OfType<ListView>().Single();
                // The drop-down is sized to its rows plus a thin border: Mono's tool-window caption left no room for them.
                Assert.True(dropDown.ClientRectangle.Contains(list.Items[1].Bounds));
            }
        }

        /// <summary>
        /// A click on a row of the selector's drop-down chooses it: Mono's list view shows its rows in a window of its own that
        /// its Controls leave out, so the drop-down took the press for a click outside and closed with no choice.
        /// </summary>
        [Fact]
        public void AClickOnARowOfTheSelectorsDropDownChoosesIt()
        {
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) })
            {
                var selector = OpenSelector(form);
                var list = Application.OpenForms.OfType<ItemSelectorListViewDropDown>().Single().Controls.OfType<ListView>().Single();
                // The press and release reach the window under the mouse through the message loop, as X's do (Mono's own calls).
                var rows = (Control)typeof(ListView).GetField("item_control", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                Cursor.Position = list.PointToScreen(list.Items[1].Bounds.Location + new Size(5, 3));
                Point at = rows.PointToClient(Cursor.Position);
                IntPtr window = rows.Handle;
                Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
                MethodInfo post = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
                foreach (int message in new[] { 0x0201, 0x0202 }) // WM_LBUTTONDOWN, WM_LBUTTONUP
                {
                    post.Invoke(null, new object[] { window, Enum.ToObject(msg, message), (IntPtr)(message == 0x0201 ? 1 : 0), (IntPtr)((at.Y << 16) | at.X) });
                    Application.DoEvents();
                }
                Application.DoEvents();
                Assert.Equal(new object[] { "AAPL" }, selector.GetSelectedItems());
            }
        }

        /// <summary>A key the price box refuses beeps and is swallowed: user32's MessageBeep, which Mono lacks, threw and closed the Shell.</summary>
        [Fact]
        public void ARefusedKeyInAPriceBoxBeepsWithoutThrowing()
        {
            object box = TradeModuleHost.Field(new PriceUpDown(), "priceUpDownInternal");
            var args = new KeyPressEventArgs('x');
            box.GetType().GetMethod("OnTextBoxKeyPress", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(box, new object[] { box, args });
            Assert.True(args.Handled);
        }

        /// <summary>Types text into a price box's editor as a key press does: the editor's text changes and the up/down base reports the change.</summary>
        private static void TypeIntoPriceBox(PriceUpDown price, string text)
        {
            object box = TradeModuleHost.Field(price, "priceUpDownInternal");
            box.GetType().GetProperty("Text").SetValue(box, text);
            box.GetType().GetMethod("OnChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { box, EventArgs.Empty });
        }

        /// <summary>A price typed in the box, then the box made read-only: the read-only copy kept showing the old price.</summary>
        [Fact]
        public void AReadOnlyPriceBoxShowsThePriceTypedBeforeIt()
        {
            var price = new PriceUpDown();
            TypeIntoPriceBox(price, "1.5");
            price.ReadOnly = true;
            Assert.Equal("1.5", ((TextBox)TradeModuleHost.Field(price, "textBoxPrice")).Text);
        }

        /// <summary>A price above the box's minimum typed digit by digit: each first digit was below the minimum, snapped to it and rewrote the text.</summary>
        [Fact]
        public void APriceAboveTheMinimumCanBeTypedDigitByDigit()
        {
            var price = new PriceUpDown { Minimum = 100 };
            TypeIntoPriceBox(price, "");
            foreach (char digit in "150")
            {
                TypeIntoPriceBox(price, price.Text + digit);
            }
            Assert.Equal("150", price.Text);
            Assert.Equal(150, price.Price);
        }

        /// <summary>Rows copied for an HTML paste say in their header where the HTML and the rows start and end (bytes of UTF-8): the header kept its placeholder markers.</summary>
        [Fact]
        public void CopiedRowsTellWhereTheirHtmlStartsAndEnds()
        {
            var control = new GridViewUserControl();
            var viewModel = new ObjectViewModel<Row>();
            control.GridView.ViewModel = viewModel;
            control.GridView.Columns.Add(GridViewConfigHelper.CreateColumn("Name", "Name"));
            viewModel.SetDatasource(new[] { new Row { Name = "Zürich" }, new Row { Name = "Genève" } });
            viewModel.SelectedLocations = new List<GridLocationKey> { new GridLocationKey { ItemKey = viewModel.DisplayList[0].ItemKey } };
            var data = new DataObject();
            control.SetDataToClipboard(data);

            string html = (string)data.GetData(DataFormats.Html);
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(html);
            Func<string, int> offset = name => int.Parse(System.Text.RegularExpressions.Regex.Match(html, name + @":(\d+)").Groups[1].Value);
            Func<string, string, string> text = (start, end) => System.Text.Encoding.UTF8.GetString(bytes, offset(start), offset(end) - offset(start));
            Assert.Equal(bytes.Length, offset("EndHTML"));
            Assert.StartsWith("<!DOCTYPE", text("StartHTML", "EndHTML"));
            Assert.Equal(control.GetGridExportViewForHTMLForCopy().GetHTMLTable(viewModel.SelectedRowItems, false), text("StartFragment", "EndFragment"));
            Assert.Contains("Zürich", text("StartSelection", "EndSelection"));
        }

        /// <summary>The default stop types offered tell a guaranteed trailing stop from a plain one: both showed the plain one's text.</summary>
        [Fact]
        public void TheDefaultStopTypesOfferedShowDifferentTexts()
        {
            var control = new OrderDistancesControl();
            control.SetPriceDistanceData(new OrderSettingsControlConfig(InstrumentTypes.CFD, Dalneza.Mits2.Communication.Clients.TradeSubTypes.None, false, true, false, true, true, true, true, false,
                new[] { OrderType.TrailingFlag | OrderType.GuaranteedStop, OrderType.TrailingFlag | OrderType.Stop }), Dalneza.FrontEnd.ClientStation.PriceDistanceData.Default);
            var offered = (List<Dalneza.FrontEnd.ClientStation.SimpleComboItem>)((ComboBox)TradeModuleHost.Field(control, "comboBoxDefaultStopType")).DataSource;
            Assert.Equal(2, offered.Select(i => i.Display).Distinct().Count());
        }

        /// <summary>An account that may trade forex and FX options is granted the forex and option strategies: the options needed every option type, contract options too.</summary>
        [Fact]
        public void AnAccountOfForexAndFxOptionsIsGrantedBothStrategies()
        {
            var selector = new StrategySelector { LegalAccountInstrumentTypes = InstrumentTypes.ArgusForex | InstrumentTypes.InstrumentPairFx };
            Assert.Equal(ForexOptionStrategyTypes.Forex | ForexOptionStrategyTypes.Option, selector.LegalAccountStrategyTypes);
        }

        /// <summary>An empty number of a DataTable row, read through the grid as null, can be written back: the row refused null for DBNull.</summary>
        [Fact]
        public void AnEmptyNumberReadFromADataTableRowCanBeWrittenBack()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Amount", typeof(double));
            var row = table.Rows.Add(DBNull.Value);
            var viewModel = new Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.DataTableModel.DataTableViewModel { DataTable = table };
            var item = (IGridRowItem)viewModel.DisplayList[0];
            object value = item["Amount"];

            item["Amount"] = value;
            Assert.Null(value);
            Assert.Equal(DBNull.Value, row["Amount"]);
        }

        /// <summary>A comment popup whose submit handler fails stays open and can be submitted again: it could neither submit nor abandon any more.</summary>
        [Fact]
        public void ACommentPopupWhoseSubmitFailedCanBeSubmittedAgain()
        {
            using (var form = new TextBoxPopUpForm())
            {
                int submits = 0;
                form.ClosedSubmitted += (sender, e) => { if (++submits == 1) throw new InvalidOperationException("not stored"); };
                form.Show(null, new Point(10, 10), "note", "Comment", false);
                form.Close();
                Assert.True(form.Visible);

                form.Close();
                Assert.Equal(2, submits);
                Assert.False(form.Visible);
            }
        }
    }
}
