/*
 * Highlights, in grid cells of chosen properties, the first part of the text that matches the
 * filter control's text. It handles the grid's CellPaintingInternal event: the cell is painted
 * normally, the match position is measured against the laid out text, a translucent rectangle is
 * filled over it and the event is marked handled. A change of filter text invalidates the whole
 * grid, and disposing the grid unhooks all three handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Marks, in the cells of the given properties, the part of the text that matches the text of
    /// a filter and highlight control.
    /// </summary>
    public class CellTextHighlighter
    {
        private const int ImageMargin = 2;
        /// <summary>
        /// Out of 255, so the cell text stays readable through the highlight.
        /// </summary>
        private const int HighlightAlpha = 110;
        /// <summary>
        /// The same layout flags are used for both measurements so prefix and match widths line up
        /// with each other.
        /// </summary>
        private const TextFormatFlags MeasureFlags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine;

        private readonly GridView _gridView;
        private readonly FilterAndHighlightControl _filterAndHighlightControl;
        private readonly string[] _properties;

        public CellTextHighlighter(GridView gridView, FilterAndHighlightControl filterAndHighlightControl, string[] properties)
        {
            _gridView = gridView;
            _filterAndHighlightControl = filterAndHighlightControl;
            _properties = properties;
            // Unless changed, matching is a case-sensitive substring search.
            HighlightMode = HighlightMode.PartWord;

            _gridView.CellPaintingInternal += GridView_CellPaintingInternal;
            _filterAndHighlightControl.TextChanged += FilterAndHighlightControl_TextChanged;
            _gridView.Disposed += GridView_Disposed;
        }

        public HighlightMode HighlightMode { get; set; }

        /// <summary>
        /// Where the search text is in the cell text, or -1. CaseInsensitive ignores case; the
        /// other modes compare as written.
        /// </summary>
        internal int FindMatch(string text, string searchText)
        {
            // In the word modes a match needs a non-alphanumeric character or the text edge on its
            // sides. For text "carpet car" and search "car", the hit at 0 fails WholeWord because
            // 'p' follows, and the hit at 7 passes, giving 7; WholeWordWithTerminatingWildcard
            // only checks the start and returns 0.
            switch (HighlightMode)
            {
                case HighlightMode.EntireString:
                    // The whole cell text must equal the search text; the match then starts at 0.
                    return string.Equals(text, searchText, StringComparison.CurrentCulture) ? 0 : -1;
                case HighlightMode.CaseInsensitive:
                    return text.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase);
                case HighlightMode.WholeWord:
                case HighlightMode.WholeWordWithTerminatingWildcard:
                    // Each next search begins one past the last hit, so overlapping hits are tried
                    // too.
                    for (int index = text.IndexOf(searchText, StringComparison.CurrentCulture); index >= 0;
                         index = text.IndexOf(searchText, index + 1, StringComparison.CurrentCulture))
                    {
                        int end = index + searchText.Length;
                        bool startsWord = index == 0 || !char.IsLetterOrDigit(text[index - 1]);
                        bool endsWord = end == text.Length || !char.IsLetterOrDigit(text[end]);
                        if (startsWord && (endsWord || HighlightMode == HighlightMode.WholeWordWithTerminatingWildcard))
                        {
                            return index;
                        }
                    }
                    return -1;
                default:
                    // Covers PartWord and any other mode: a case-sensitive substring search.
                    return text.IndexOf(searchText, StringComparison.CurrentCulture);
            }
        }

        private void GridView_CellPaintingInternal(object sender, CellPaintingInternalEventArgs e)
        {
            string searchText = _filterAndHighlightControl.Text;
            string text = e.FormattedValue as string;
            // Empty search or cell text, a value that is not a string, a non-row item or a paint
            // without content leaves the default painting in place.
            if (String.IsNullOrEmpty(searchText) || String.IsNullOrEmpty(text) || !(e.GridItem is IGridRowItem)
                || !GridUtils.IsRenderingContent(e.PaintParts))
            {
                return;
            }

            GridViewColumn column = _gridView.GetColumnByDGVColumnIndex(e.ColumnIndex);
            // Only columns bound to one of the given property names are highlighted.
            if (column == null || Array.IndexOf(_properties, column.DataPropertyName) < 0)
            {
                return;
            }

            int index = FindMatch(text, searchText);
            if (index < 0)
            {
                return;
            }

            // The cell is painted in full first, then the highlight goes on top of it.
            e.Paint(e.PaintParts);

            Font font = e.DGVCellStyle.Font;
            Image image = _gridView.GetImageForCell(e.RowIndex, e.ColumnIndex);
            // Gives where the text lands once the cell's image and alignment are taken into
            // account, so the highlight follows the drawn text.
            Rectangle textBounds = GridUtils.TextAndImageRenderAndMeasure(e.Graphics, text, font, e.CellBounds, e.Style,
                ImageMargin, image, false, false, true, false);
            // The highlight starts after the text before the match; for "carpet car" with a match
            // at 7 this measures "carpet ".
            int prefixWidth = TextRenderer.MeasureText(e.Graphics, text.Substring(0, index), font, Size.Empty, MeasureFlags).Width;
            // Math.Min keeps the substring inside the text when fewer characters remain after
            // index than the search text has.
            int matchWidth = TextRenderer.MeasureText(e.Graphics, text.Substring(index, Math.Min(searchText.Length, text.Length - index)), font, Size.Empty, MeasureFlags).Width;
            Rectangle highlight = new Rectangle(textBounds.X + prefixWidth, textBounds.Y, matchWidth, textBounds.Height);
            // Clipping to the cell keeps the highlight from painting over neighbouring cells.
            highlight.Intersect(e.CellBounds);

            using (Brush brush = new SolidBrush(Color.FromArgb(HighlightAlpha, ClientStation.Resources.GetColor(ColorType.SearchHighlight))))
            {
                e.Graphics.FillRectangle(brush, highlight);
            }
            // Handled stops the default painting, which would draw the cell again over the
            // highlight.
            e.Handled = true;
        }

        private void FilterAndHighlightControl_TextChanged(object sender, EventArgs e)
        {
            // Every visible cell is repainted so highlights follow the new text.
            _gridView.Invalidate();
        }

        private void GridView_Disposed(object sender, EventArgs e)
        {
            // Unhooking drops the delegates the grid and filter control hold to this highlighter
            // once the grid is gone.
            _gridView.CellPaintingInternal -= GridView_CellPaintingInternal;
            _filterAndHighlightControl.TextChanged -= FilterAndHighlightControl_TextChanged;
            _gridView.Disposed -= GridView_Disposed;
        }
    }
}
