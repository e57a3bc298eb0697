/*
 * A 3 px marker header that paints only a red line when either guide flag is set. It has no text
 * or icon, and its empty OnResize skips the base minimum height. Mouse-move tracking is unhooked,
 * so Click never toggles the group, but DoubleClick still does.
 */
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using System;

    public class EndGroupHeader:BoardGroupHeader
    {
        public EndGroupHeader(IGridGroupItem item, BoardDisplay display, GridViewGroupHeaderStyleCollection styleCollection) : base(item, display, styleCollection)
        {
            // Applied after the base constructor. The empty OnResize override then keeps 3 px from
            // being raised.
            Height = 3;
            MouseMove -= BoardGroupHeader_MouseOver;
            TabStop = false;
        }

        protected override void OnResize(EventArgs e)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            var g = pevent.Graphics;
            // Both guide flags draw the same line near the bottom edge.
            g.Clear(BackColor);

            // draw bottom guide
            if (ShowGuideBottom || ShowGuideTop)
            {
                using (var pen = new Pen(Color.Red, 3))
                {
                    var ptLeft = new Point(ClientRectangle.Left, ClientRectangle.Bottom - 2);
                    var ptRight = new Point(ClientRectangle.Right, ClientRectangle.Bottom - 2);
                    g.DrawLine(pen, ptLeft, ptRight);
                }
            }
        }
    }
}
