/*
 * Toolstrip renderer that draws borders only on drop-down menus, status strips and menu strips,
 * and fills other strips with their own back color. WinForms raises the paint calls, and each
 * override decides whether to hand off to the professional renderer.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ClientStationToolStripRenderer : ToolStripProfessionalRenderer
    {
        public ClientStationToolStripRenderer(ProfessionalColorTable table)
            // As documented in http://www.infosysta.com/content/using-toolstripmenuwithcustomcolortable/,
            // this fixes some color and next-menu-rendering issues with toolstrips in an app.config-isolated app domain.
            : base(table)
        {
            // This changes the caller's table object itself, so anything else sharing that table
            // also switches to system colors.
            table.UseSystemColors = true;
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            Graphics g = e.Graphics;
            ToolStrip strip = e.ToolStrip;
            // Any other strip, such as a plain tool strip, gets no border at all.
            if(strip is ToolStripDropDownMenu || strip is StatusStrip || strip is MenuStrip)
            {
                base.OnRenderToolStripBorder(e);
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            Graphics g = e.Graphics;
            ToolStrip strip = e.ToolStrip;
            // && binds tighter than ||, so this branch takes menu strips plus every strip that is
            // neither a drop-down menu nor a status strip.
            if(strip is MenuStrip || !(strip is ToolStripDropDownMenu) && !(strip is StatusStrip))
            {
                // A transparent or unset back color falls back to the base background instead of a
                // solid fill.
                if(strip.BackColor != Color.Transparent && !strip.BackColor.IsEmpty)
                {
                    g.Clear(strip.BackColor);
                }
                else
                {
                    base.OnRenderToolStripBackground(e);
                }
            }
            else
            {
                // Drop-down menus and status strips reach here and get the base background either
                // way.
                if(strip is StatusStrip)
                {
                    base.OnRenderToolStripBackground(e);
                }
                else
                {
                    base.OnRenderToolStripBackground(e);
                }
            }
        }
    }
}
