/*
 * Provides a grid column of checkboxes whose checked state changes only when the click lands on
 * the box itself, and is committed as soon as the content is clicked. A click elsewhere in the
 * cell sets _preventEdit, which makes PrepareEditingCellForEdit end the edit instead of starting
 * one, while a key press or a click inside the box clears it. Painting goes through GridUtils, and
 * the box itself is drawn with no padding or border so that it lines up with the zero-padding hit
 * area from GetContentBounds. Clipboard content uses the edited formatted value and is handed to
 * ExportUtils.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <inheritdoc/>
    public class GridViewCheckBoxColumn : GridViewColumn
    {
        /// <inheritdoc/>
        public GridViewCheckBoxColumn() : base(new DataGridViewCheckBoxColumnEx())
        {
            // Centered alignment keeps the box in the middle of the cell. GetContentBounds and
            // PaintInternal then drop the padding so the hit area and the drawn box match.
            this.CellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
        }

        /// <inheritdoc/>
        public override GridViewColumn.CellDragMode GetCellDragMode(int rowIndex)
        {
            // A drag can start from the cell area outside the box, but not from the box itself.
            return GridViewColumn.CellDragMode.NotInContentBounds;
        }

        /// <inheritdoc/>
        protected class DataGridViewCheckBoxColumnEx : DataGridViewColumn
        {
            /// <inheritdoc/>
            internal DataGridViewCheckBoxColumnEx() : base(new DataGridViewCheckBoxCellEx())
            {
                // A null cell value is displayed as unchecked.
                base.DefaultCellStyle.NullValue = false;
            }
        }

        /// <inheritdoc/>
        protected class DataGridViewCheckBoxCellEx : DataGridViewCheckBoxCell, IPaintableCell
        {
            #region DataGridViewCheckBoxCell overrides

            /// <summary/>
            public Size GetPreferredSizeInternal(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
            {
                // Public pass-throughs so shared grid code can reach the protected size and
                // clipboard methods.
                return this.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }

            /// <summary/>
            public object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
            }
            
            /// <summary/>
            protected override Rectangle GetContentBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
            {
                DataGridViewCellStyle style = GetInheritedStyle(null, rowIndex, false);
                // Padding is zeroed on the style that was passed in, so the hit test in
                // OnMouseDown covers the box as it is drawn without padding.
                cellStyle.Padding = new Padding(0);
                return base.GetContentBounds(graphics, cellStyle, rowIndex);
            }

            /// <summary/>
            protected override void OnContentClick(DataGridViewCellEventArgs e)
            {
                base.OnContentClick(e);
                // Ending the edit right after the box toggles commits the new value at once,
                // instead of waiting for the cell to lose focus.
                this.DataGridView.EndEdit();
            }

            /// <summary/>
            protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
            {
                // this deals with an issue where the user clicks
                // on the cell, but NOT in the checkbox itself
                // and the checkbox goes into edit mode. This
                // SHOULD NOT be the case for Grid.View, or any
                // user experience it supports. So, this code
                // checks for mouse being over the checkbox,
                // before going through with editing. If mouse
                // is over padding or outside of the checkbox,
                // editing is prevented

                // if the mouse is over the checkbox
                // like 'usual', go ahead editing this cell
                if (base.GetContentBounds(e.RowIndex).Contains(e.Location))
                {
                    _preventEdit = false;
                    base.OnMouseDown(e);
                }
                // if not, prevent editing from happening
                else
                {
                    _preventEdit = true;
                    this.DataGridView.EndEdit();
                }
            }

            /// <summary/>
            protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
            {
                // Keyboard input always allows editing, even if the last mouse click was outside
                // the box.
                _preventEdit = false;
                base.OnKeyDown(e, rowIndex);
            }

            /// <summary/>
            public override void PrepareEditingCellForEdit(bool selectAll)
            {
                // A pending mouse click outside the box ends the edit here instead of preparing
                // the editor.
                if (_preventEdit)
                {
                    this.DataGridView.EndEdit();
                }
                else
                {
                    base.PrepareEditingCellForEdit(selectAll);
                }
            }

            /// <summary/>
            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
                object value, object formattedValue, string errorText, DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle,
                DataGridViewPaintParts paintParts)
            {
                GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, dgvCellStyle,
                    dgvAdvancedBorderStyle, paintParts, this, this, true);
            }

            /// <summary/>
            public void PaintInternal(CellPaintMethodArgs args)
            {
                GridViewCellStyle style = args.DgvCellStyle.Tag as GridViewCellStyle;

                args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(style, args.DgvAdvancedBorderStyle);

                // XOR clears ContentForeground, which is known to be set here. Example: Background
                // | Border | ContentForeground becomes Background | Border for the first pass.
                if ((args.PaintParts & DataGridViewPaintParts.ContentForeground) == DataGridViewPaintParts.ContentForeground)
                {
                    // first, draw everything except the checkbox itself
                    base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                        args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle,
                        args.PaintParts ^ DataGridViewPaintParts.ContentForeground);
                    // then, draw the checkbox without padding and border
                    args.DgvCellStyle.Padding = new Padding(0);
                    // The padding and border are changed on the style and border objects passed
                    // in, only after the first pass has drawn the border. The second pass then
                    // draws the box alone.
                    args.DgvAdvancedBorderStyle.All = DataGridViewAdvancedCellBorderStyle.None;

                    base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                        args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle,
                        DataGridViewPaintParts.ContentForeground);
                }
                else
                {
                    // When the foreground is not requested, everything is painted in one pass with
                    // the normal padding.
                    base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState, args.Value,
                        args.FormattedValue, args.ErrorText, args.DgvCellStyle, args.DgvAdvancedBorderStyle, args.PaintParts);
                }

            }

            /// <summary/>
            public override DataGridViewCellStyle GetInheritedStyle(DataGridViewCellStyle inheritedCellStyle, int rowIndex, bool includeColors)
            {
                DataGridViewCellStyle inhStyle = base.GetInheritedStyle(inheritedCellStyle, rowIndex, includeColors);
                return GridUtils.GetInheritedStyle(inhStyle, rowIndex, DataGridView, ColumnIndex);
            }

            /// <summary/>
            protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow, bool inLastRow, string format)
            {
                GridView gridView = this.DataGridView.Tag as GridView;
                // The edited value is used, so text copied during an edit reflects the unsaved
                // checkbox state.
                object value = GetEditedFormattedValue(rowIndex, DataGridViewDataErrorContexts.Formatting | DataGridViewDataErrorContexts.ClipboardContent);
                return ExportUtils.GetClipboardContentForCell(gridView, this, value, rowIndex,
                    firstCell, lastCell, inFirstRow, inLastRow, format);
            }
            #endregion

            /// <summary>
            /// Set when a mouse press misses the box. Cleared by a press on the box or by any key
            /// down.
            /// </summary>
            private bool _preventEdit;
        }
    }
}
