/*
 * Builds a trade-ticket context-menu item as a ToolStripMenuItem_WithClickCleanup. It sets the
 * given text, a null second constructor argument and the click handler, then the checked and
 * enabled states; enabled defaults to true.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Helpers
{
    public static class TradeTicketContextMenuHelper
    {
        public static ToolStripMenuItem GetMenuItem(string text, EventHandler clickHandler, bool isChecked, bool isEnabled = true)
        {
            return new ToolStripMenuItem_WithClickCleanup(text, null, clickHandler)
                {
                    Checked = isChecked,
                    Enabled = isEnabled
                };
        }
    }
}
