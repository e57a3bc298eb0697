using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The grid framework of the order-entry controls (part 012, Controls).</summary>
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

        [Fact]
        public void NumericColumnsAlignRightAndStayOutOfTheGroupSelector()
        {
            var column = GridViewConfigHelper.CreateColumn("Amount", "Amount", ColumnSetting.NumericField);
            Assert.Equal(DataGridViewContentAlignment.MiddleRight, column.CellStyle.Alignment);
            Assert.False(column.AppearsInGroupSelector);
            Assert.True(column.AppearsInColumnSelector);
        }

        private class OpenableSelector : ItemSelector
        {
            public void Open() { Controller.ActivateDropDownHandler(); }
        }

        [Fact]
        public void TheSelectorsDropDownShowsEveryRowInItsClientArea()
        {
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) })
            {
                var selector = new OpenableSelector { Width = 200 };
                form.Controls.Add(selector);
                form.Show();
                selector.SetItems(new object[] { "GER40.I", "AAPL" });
                selector.Open();
                Application.DoEvents();
                var dropDown = Application.OpenForms.OfType<ItemSelectorListViewDropDown>().Single();
                var list = dropDown.Controls.OfType<ListView>().Single();
                // The drop-down is sized to its rows plus a thin border: Mono's tool-window caption left no room for them.
                Assert.True(dropDown.ClientRectangle.Contains(list.Items[1].Bounds));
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
    }
}
