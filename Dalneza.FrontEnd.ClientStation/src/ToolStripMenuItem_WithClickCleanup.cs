/*
 * Menu item that, when disposed, tears down its submenu and detaches the click handler it was
 * built with. The three constructors that take a handler pass it to the base, which wires it to
 * Click, and also keep it in myOnClick. Dispose uses that stored delegate to remove exactly that
 * subscription, and it disposes every child item after emptying the drop-down list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ToolStripMenuItem_WithClickCleanup : ToolStripMenuItem
    {
        public ToolStripMenuItem_WithClickCleanup()
        {
        }

        public ToolStripMenuItem_WithClickCleanup(string text) : base(text)
        {
        }

        public ToolStripMenuItem_WithClickCleanup(string text, Image image, EventHandler onClick)
            : base(text, image, onClick)
        {
            myOnClick = onClick;
        }

        public ToolStripMenuItem_WithClickCleanup(string text, Image image, EventHandler onClick, Keys shortcutKeys)
            : base(text, image, onClick, shortcutKeys)
        {
            myOnClick = onClick;
        }

        public ToolStripMenuItem_WithClickCleanup(string text, Image image, EventHandler onClick, string name)
            : base(text, image, onClick, name)
        {
            myOnClick = onClick;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Children are copied out and the collection cleared first, so disposing an item
                // can't change the collection while it is being enumerated.
                List<ToolStripItem> itemsToDispose = new List<ToolStripItem>();
                foreach (ToolStripItem item in DropDownItems)
                {
                    itemsToDispose.Add(item);
                }
                DropDownItems.Clear();

                foreach (ToolStripItem item in itemsToDispose)
                {
                    item.Dispose();
                }

                if (DropDown != null)
                    DropDown.ImageList = null;

                if (myOnClick != null)
                {
                    // Unsubscribes the same delegate the base constructor attached to Click, then
                    // drops the reference.
                    Click -= myOnClick;
                    myOnClick = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Holds the constructor's click handler. The parameterless and text-only constructors
        /// leave it null, so Dispose detaches nothing for them.
        /// </summary>
        public event EventHandler myOnClick;
    }
}
