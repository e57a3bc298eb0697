/*
 * Shows a numeric cell value as a horizontal bar. The column wraps a DGVBarGraphicColumn whose
 * cells paint the normal background, then a gradient bar sized by the value's share of MaxValue,
 * then optionally the text on top. MaxValue is either FixedMaxValue or the largest visible value
 * in the view model's display list, kept in _cachedCalculatedMaxValue. The constructor subscribes
 * to the grid's ViewModelChanged, so the cache is recomputed when this column's data changes, and
 * the column is repainted only if the maximum moved. Cell values must be boxed doubles.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewBarGraphicColumn : GridViewTextBoxColumn
    {
        public enum BarGraphicStyle
        {
            SolidBar,
            Chunks,
        }

        protected class DGVBarGraphicColumn : DGVTextBoxColumn
        {
            protected internal DGVBarGraphicColumn() : base(new DGVBarGraphicCell())
            { }
        }

        protected class DGVBarGraphicCell : DGVTextBoxCell
        {
            /// <summary>
            /// Finds the owning GridViewBarGraphicColumn through the DataGridView column's Tag,
            /// where the bar settings are read from.
            /// </summary>
            private GridViewBarGraphicColumn GetGridViewColumn()
            {
                GridViewBarGraphicColumn gridViewColumn = this.OwningColumn.Tag as GridViewBarGraphicColumn;
                return gridViewColumn;
            }

            public override void PaintInternal(CellPaintMethodArgs args)
            {
                // The original parts are kept because the first base call runs with content and
                // selection removed, and the check below must see what was asked for.
                DataGridViewPaintParts originalPaintParts = args.PaintParts;
                args.PaintParts = GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts);
                base.PaintInternal(args);

                if (GridUtils.IsRenderingContent(originalPaintParts))
                {
                    GridViewCellStyle style = args.DgvCellStyle.Tag as GridViewCellStyle;
                    // The bar is drawn after the background and before the text, and the cell's
                    // back color is handed in for blending the gradient's corners.
                    RenderBarGraphic(args.CellBounds, args.Value, args.Graphics, style.BackColor);
                    if (GetGridViewColumn().DrawText)
                    {
                        // The second pass paints only the foreground, so the background does not
                        // cover the bar.
                        args.PaintParts = DataGridViewPaintParts.ContentForeground;
                        base.PaintInternal(args);
                    }
                }
            }

            private void RenderBarGraphic(Rectangle cellBounds, object value, Graphics graphics, Color cellBackColor)
            {
                GridViewBarGraphicColumn gridViewColumn = GetGridViewColumn();
                // Example: a cell 22 pixels tall and 100 wide with margins 4 and 2 gives a bar 14
                // tall at Y + (22 - 14) / 2 = Y + 4, and 96 wide starting at X + 2.
                int barHeight = cellBounds.Height - gridViewColumn.VerticalMargin * 2;
                Rectangle barBounds = new Rectangle(cellBounds.X + gridViewColumn.HorizontalMargin, cellBounds.Y + (cellBounds.Height- barHeight) / 2, cellBounds.Width - gridViewColumn.HorizontalMargin * 2, barHeight);

                // Color.Empty, the default, means no track is filled behind the bar.
                if (gridViewColumn.BarBackgroundColor != Color.Empty)
                {
                    using (Brush backBrush = new SolidBrush(gridViewColumn.BarBackgroundColor))
                    {
                        graphics.FillRectangle(backBrush, barBounds);
                    }
                }

                // The eight points walk the corners and edge midpoints clockwise from the top-left
                // and match surroundColors one to one. The brush spans the full bar bounds, not
                // just the filled part, so a pixel's color depends on its place in the whole bar,
                // not on the value. With the default colors, a short bar shows mostly the left
                // color.
                using (PathGradientBrush gradient = new PathGradientBrush(new Point[] {
                    new Point(barBounds.Left, barBounds.Top),
                    new Point(barBounds.Left + barBounds.Width / 2, barBounds.Top),
                    new Point(barBounds.Right, barBounds.Top) ,
                    new Point(barBounds.Right, barBounds.Top + barBounds.Height / 2),
                    new Point(barBounds.Right, barBounds.Bottom),
                    new Point(barBounds.Left + barBounds.Width / 2, barBounds.Bottom),
                    new Point(barBounds.Left, barBounds.Bottom) ,
                    new Point(barBounds.Left, barBounds.Top + barBounds.Height / 2)
                }))
                {

                    int alpha = gridViewColumn.BarAlpha;
                    Color left = gridViewColumn.BarLeftColor;
                    Color center = gridViewColumn.BarCenterColor;
                    Color right = gridViewColumn.BarRightColor;
                    // The left and right midpoints get the plain left and right colors. The
                    // corners and the top and bottom midpoints are passed through
                    // ColorHelper.InterpolateColor with the cell back color, using 2 for the top
                    // row and 3 for the bottom row. Every color takes the column's BarAlpha.
                    Color[] surroundColors = new Color[] {
                        Color.FromArgb(alpha, ColorHelper.InterpolateColor(left,cellBackColor,4, 2)),    // left-top
                        Color.FromArgb(alpha, ColorHelper.InterpolateColor(center,cellBackColor,4, 2)),   // top
                        Color.FromArgb(alpha, ColorHelper.InterpolateColor(right,cellBackColor,4, 2)),    // right-top

                        Color.FromArgb(alpha, right),    // right

                        Color.FromArgb(alpha, ColorHelper.InterpolateColor(right,cellBackColor,4, 3)),    // right-bottom
                        Color.FromArgb(alpha, ColorHelper.InterpolateColor(center,cellBackColor,4, 3)),   // bottom
                        Color.FromArgb(alpha, ColorHelper.InterpolateColor(left,cellBackColor,4, 3)),     // left bottom

                        Color.FromArgb(alpha, left)    // left
                    };
                    gradient.CenterColor = Color.FromArgb(alpha, center);
                    gradient.SurroundColors = surroundColors;

                    double maxValue = gridViewColumn.MaxValue;
                    // Unboxing needs a boxed double, so an int, a decimal or null throws here.
                    // Values above the maximum are clamped so the bar never runs past its bounds.
                    double realValue = (double)value;
                    if (realValue > maxValue) realValue = maxValue;

                    if (gridViewColumn.Style == BarGraphicStyle.SolidBar)
                    {
                        // Example: value 30, MaxValue 120 and a 96-pixel bar give a 24-pixel bar.
                        int barWidth = (int)Math.Round((realValue / maxValue) * barBounds.Width);
                        Rectangle realValueBar = new Rectangle(barBounds.Location, new Size(barWidth, barBounds.Height));
                        graphics.FillRectangle(gradient, realValueBar);
                    }
                    else if (gridViewColumn.Style == BarGraphicStyle.Chunks)
                    {
                        int chunks = gridViewColumn.NumberOfChunks;
                        int chunkSpacing = gridViewColumn.ChunkSpacing;
                        // Example with 10 chunks, spacing 1 and a 96-pixel bar: chunkWidth = (96 -
                        // 9) / 10 = 8. Value 30 of 120 gives Math.Round(2.5) = 2 chunks, because
                        // Math.Round rounds halves to the even number.
                        int chunkWidth = (barBounds.Width - ((chunks - 1) * chunkSpacing)) / chunks;
                        int chunksToDraw = (int)Math.Round((realValue / maxValue) * chunks);
                        // The bar is narrowed to what the whole chunks take, 10 * 8 + 9 = 89
                        // pixels here, so the border drawn later fits the chunks and not the
                        // leftover pixels.
                        barBounds.Width = chunks * chunkWidth + (chunks - 1) * chunkSpacing;

                        for (int i = 0; i < chunksToDraw; ++i)
                        {
                            // Each chunk starts one chunk plus one gap further right: 0, 9 and 18
                            // pixels from the left in the example.
                            int chunkX = barBounds.Left + i * chunkWidth + i * chunkSpacing;
                            Rectangle chunkBounds = new Rectangle(chunkX, barBounds.Top, chunkWidth, barBounds.Height);
                            graphics.FillRectangle(gradient, chunkBounds);
                        }
                    }

                }

                if (gridViewColumn.DrawBorder)
                {
                    Color lineColor = Color.Gray;
                    int spacing = gridViewColumn.BorderSpacing;
                    // The border leaves BorderSpacing free pixels around the bar, plus one more
                    // for the outline itself. With spacing 1, a bar at X=2 gets its border line at
                    // X=0.
                    Rectangle borderBounds = new Rectangle(barBounds.Left - spacing - 1, barBounds.Top - spacing - 1, barBounds.Width + spacing * 2 + 1, barBounds.Height + spacing * 2 + 1);
                    using (Pen gridPen = new Pen(lineColor))
                    {
                        graphics.DrawRectangle(gridPen, borderBounds);
                    }

                }


            }
        }

        public GridViewBarGraphicColumn(GridView gridView)
            : base(new DGVBarGraphicColumn())
        {
            // This subscription keeps the calculated maximum in step with the data shown.
            gridView.ViewModelChanged += new EventHandler<Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ViewModelChangedEventArgs>(GridView_ViewModelChanged);
            this.ReadOnly = true;
        }

        void GridView_ViewModelChanged(object sender, Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ViewModelChangedEventArgs e)
        {
            // A null property name counts as a change to every property, so it also triggers a
            // recompute.
            if (e.PropertyName == null || e.PropertyName == this.DataPropertyName)
            {
                // Hidden columns skip the scan, so their cached maximum can lag until a change
                // arrives while the column is visible.
                if (this.DataGridViewColumn.Visible)
                {
                    if (!FixedMaxValue.HasValue)
                    {
                        double newValue = CalculateMaxValue();
                        // While the cache is still null the comparison is true, so the column is
                        // invalidated; after that, only a changed maximum repaints it.
                        if (newValue != _cachedCalculatedMaxValue)
                        {
                            _cachedCalculatedMaxValue = newValue;
                            this.GridView.InvalidateColumn(this.Name);
                        }
                    }
                }
            }
        }

        private double? _cachedCalculatedMaxValue;

        protected double CalculateMaxValue()
        {
            // Starting at 0 means the result is never negative, and a list with no visible rows
            // gives 0.
            double maxValue = 0;
            foreach (IGridItem gridItem in this.GridView.ViewModel.DisplayList)
            {
                IGridRowItem row = gridItem as IGridRowItem;
                if (row != null && row.Visible)
                {
                    object value = row[this.DataPropertyName];
                    // Every visible row must hold a boxed double for this column, or the cast
                    // throws; NaN values are skipped.
                    double numeric = (double)value;
                    if (!Double.IsNaN(numeric))
                    {
                        if (numeric > maxValue)
                        {
                            maxValue = numeric;
                        }
                    }
                }
            }
            return maxValue;
        }

        private const int DefaultHorizontalMargin = 2;
        private const int DefaultVerticalMargin = 4;
        private const int DefaultBarAlpha = 255;
        private static readonly Color s_defaultBarBackgroundColor = Color.Empty;
        public static readonly Color DefaultBarLeftColor = Color.FromArgb(0, 238, 0);
        public static readonly Color DefaultBarCenterColor = Color.FromArgb(201, 220, 0);
        public static readonly Color DefaultBarRightColor = Color.FromArgb(255, 0, 0);

        private int _borderSpacing = 1;
        private int _numberOfChunks = 10;
        private int _chunkSpacing = 1;
        private Nullable<double> _fixedMaxValue = null;
        private Color _barBackgroundColor = s_defaultBarBackgroundColor;
        private int _horizontalMargin = DefaultHorizontalMargin;
        private int _verticalMargin = DefaultVerticalMargin;
        private int _barAlpha = DefaultBarAlpha;
        private Color _barLeftColor = DefaultBarLeftColor;
        private Color _barCenterColor = DefaultBarCenterColor;
        private Color _barRightColor = DefaultBarRightColor;
        private bool _drawText = true;
        private bool _drawBorder = false;

        /// <summary>
        /// When never set, the style is SolidBar, the enum's first member.
        /// </summary>
        private BarGraphicStyle _style;

        public int BorderSpacing { get { return _borderSpacing; } set { _borderSpacing = value; } }

        public int NumberOfChunks { get { return _numberOfChunks; } set { _numberOfChunks = value; } }

        public int ChunkSpacing { get { return _chunkSpacing; } set { _chunkSpacing = value; } }

        public BarGraphicStyle Style { get { return _style; } set { _style = value; } }
        public Color BarLeftColor { get { return _barLeftColor; } set { _barLeftColor = value; } }
        public Color BarCenterColor { get { return _barCenterColor; } set { _barCenterColor = value; } }
        public Color BarRightColor { get { return _barRightColor; } set { _barRightColor = value; } }
        public int BarAlpha { get { return _barAlpha; } set { _barAlpha = value; } }

        public Color BarBackgroundColor { get { return _barBackgroundColor; } set { _barBackgroundColor = value; } }
        public int HorizontalMargin { get { return _horizontalMargin; } set { _horizontalMargin = value; } }
        public int VerticalMargin { get { return _verticalMargin; } set { _verticalMargin = value; } }

        /// <summary>
        /// Setting a value, or setting null to go back to the calculated maximum, clears the cache,
        /// so MaxValue recomputes on its next read.
        /// </summary>
        public Nullable<double> FixedMaxValue { get { return _fixedMaxValue; } 
            set { 
                _fixedMaxValue = value;
                _cachedCalculatedMaxValue = null;
            } }

        public Boolean DrawText { get { return _drawText; } set { _drawText = value; } }

        public Boolean DrawBorder { get { return _drawBorder; } set { _drawBorder = value; } }

        /// <summary>
        /// A fixed maximum takes priority. Otherwise the calculated maximum is computed on first
        /// use and reused until FixedMaxValue clears it or ViewModelChanged replaces it.
        /// </summary>
        protected internal double MaxValue
        {
            get
            {
                if (_fixedMaxValue.HasValue)
                {
                    return _fixedMaxValue.Value;
                }
                else
                {
                    if (!_cachedCalculatedMaxValue.HasValue)
                    {
                        _cachedCalculatedMaxValue = CalculateMaxValue();
                    }
                    return _cachedCalculatedMaxValue.Value;
                }
            }
        }

    }

}
