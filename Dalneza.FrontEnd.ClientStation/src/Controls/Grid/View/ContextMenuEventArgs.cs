/*
 * Cancelable event data that pairs a ContextMenuStrip with the GridViewHitTestInfo it was raised
 * for. Both are fixed at construction, and handlers can set the inherited Cancel or the Handled
 * flag.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class ContextMenuEventArgs : CancelEventArgs
    {
        private readonly ContextMenuStrip _contextMenuStrip;
        private readonly GridViewHitTestInfo _hitTest;

        internal ContextMenuEventArgs(ContextMenuStrip contextMenuStrip, GridViewHitTestInfo hitTest)
        {
            _contextMenuStrip = contextMenuStrip;
            _hitTest = hitTest;
            // An auto-property already defaults to false, so this assignment only makes the
            // starting state explicit.
            Handled = false;
        }

        public Boolean Handled
        {
            get;
            set;
        }

        public ContextMenuStrip ContextMenuStrip
        {
            get { return _contextMenuStrip; }
        }

        public GridViewHitTestInfo HitTestInfo
        {
            get { return _hitTest; }
        }

    }
}
