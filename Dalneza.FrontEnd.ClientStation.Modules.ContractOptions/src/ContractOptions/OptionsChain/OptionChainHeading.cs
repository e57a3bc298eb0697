/*
 * Keeps a Calls label and a Puts label lined up over the grid's call and put column groups. After
 * SetGridView, each paint, persistence-state change or horizontal scroll of the grid queues a
 * reposition on the grid's UI thread. That pass takes the on-screen bounds of each group's columns
 * and spans them from leftmost to rightmost in display order. Each label gets that left edge and
 * width but keeps its own vertical position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    internal partial class OptionChainHeading : UserControl
    {
        private GridView _gridView;

        public OptionChainHeading()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The labels do not move until this is called. Calling it again adds a second set of
        /// handlers, and none are removed here.
        /// </summary>
        public void SetGridView(GridView gridView)
        {
            _gridView = gridView;

            _gridView.Paint += (s, e) => RepositionLabels();
            _gridView.PersistenceStateChanged += (s, e) => RepositionLabels();
            _gridView.HorizontalScrollBar.Scroll += (s, e) => RepositionLabels();
        }

        private void RepositionLabels()
        {
            // Move this to the next UI cycle
            // so that it happens after grid has repositioned and redrawn itself
            _gridView.BeginInvoke((MethodInvoker) (() =>
            {
                var callColumns = _gridView.Columns.Where(col => OptionChainExpiryGridView.IsCallColumn(col.Name));
                Rectangle rect = GetBounds(callColumns);

                _callsLabel.Location = new System.Drawing.Point(rect.Left, _callsLabel.Location.Y);
                _callsLabel.Width = rect.Width;
                
                var putColumns = _gridView.Columns.Where(col => OptionChainExpiryGridView.IsPutColumn(col.Name));
                rect = GetBounds(putColumns);

                _putsLabel.Location = new System.Drawing.Point(rect.Left, _putsLabel.Location.Y);
                _putsLabel.Width = rect.Width;
            }));
        }

        /// <summary>
        /// Suppose the display-ordered bounds are X 100 width 50 and X 150 width 60. The result
        /// then starts at X 100 with width 110, and takes Y and height from the first column. A
        /// hidden column between them does not shorten the span. If no column is visible, the
        /// result is Rectangle.Empty, which puts the label at X 0 with zero width.
        /// </summary>
        private Rectangle GetBounds(IEnumerable<GridViewColumn> columns)
        {
            List<GridViewColumn> gridViewColumns = columns.ToList();
            gridViewColumns.Sort(GridViewColumnIndexComparer.Instance);
            // Columns that are not on screen report no width (Mono gives a hidden column a zero-width
            // rectangle past the last column, not Rectangle.Empty) and are left out.
            IList<Rectangle> bounds = gridViewColumns.Select(col => _gridView.GetColumnBounds(col.Name)).Where(bound => bound.Width > 0).ToList();
            if (bounds.Count == 0)
            {
                return Rectangle.Empty;
            }

            Rectangle start = bounds.First();
            Rectangle end = bounds.Last();
            return new Rectangle(start.X, start.Y, end.X + end.Width - start.X, start.Height);
        }

        /// <summary>
        /// Orders columns by DisplayIndex, so the first and last entries in GetBounds are the
        /// leftmost and rightmost columns as drawn, not as declared.
        /// </summary>
        private class GridViewColumnIndexComparer : IComparer<GridViewColumn>
        {
            private static readonly GridViewColumnIndexComparer _instance = new GridViewColumnIndexComparer();

            public static GridViewColumnIndexComparer Instance
            {
                get { return _instance; }
            }

            public int Compare(GridViewColumn x, GridViewColumn y)
            {
                return x.DisplayIndex.CompareTo(y.DisplayIndex);
            }
        }
    }
}
