/*
 * Event data that exposes one GridViewColumn read-only; the constructor is internal, so only this
 * assembly can construct it.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class ColumnEventArgs : EventArgs
    {
        private GridViewColumn _column;

        internal ColumnEventArgs(GridViewColumn column)
        {
            _column = column;
        }

        public GridViewColumn Column
        {
            get { return _column; }
        }


    }
}
