/*
 * A narrow, read-only, centered column kept out of the group selector. Its cells draw a Marlett
 * glyph and, when clicked, open the owning grid's context menu at the mouse pointer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class GridViewContextMenuColumn : GridViewTextBoxColumn
    {
        public GridViewContextMenuColumn()
            : base(new DGVTextBoxColumn(new DGVContextMenuCellEx()))
        {
            AppearsInGroupSelector = false;
            CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            DisplayTextForColumnSelector = string.Empty;
            ReadOnly = true;
            MinimumWidth = 16;
        }

        protected class DGVContextMenuCellEx : DGVTextBoxCell
        {
            public override void PaintInternal(CellPaintMethodArgs args)
            {
                base.PaintInternal(args);
                // Glyph size is two thirds of the shorter cell side, in integer math: a 24×18 cell
                // gives 18*2/3 = 12.
                using (var font = new Font("Marlett", (int)(Math.Min(args.CellBounds.Width, args.CellBounds.Height) * 2 / 3)))
                {
                    args.DgvCellStyle.Font = font;
                    TextFormatFlags flags = GridUtils.MapToTextAlignment(args.DgvCellStyle.Alignment) | TextFormatFlags.NoPrefix;
                    TextRenderer.DrawText(args.Graphics, "8", font, args.CellBounds, args.DgvCellStyle.ForeColor, flags);
                }
            }

            protected override void OnClick(DataGridViewCellEventArgs e)
            {
                // The inner grid's Tag must hold the owning GridView. PointToClient turns the
                // screen mouse position into grid coordinates for the menu.
                var grid = this.DataGridView.Tag as GridView;
                grid.ContextMenuStrip.Show(grid, grid.PointToClient(Control.MousePosition));
                base.OnClick(e);
            }
        }
    }
}
