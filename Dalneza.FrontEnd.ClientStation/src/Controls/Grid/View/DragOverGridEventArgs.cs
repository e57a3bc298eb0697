/*
 * Extends DragEventArgs for a drag over the grid. The base part is copied field by field from an
 * existing DragEventArgs, and the class adds the hit-test result, a settable target position, a
 * settable list of items as model objects and a Handled flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class DragOverGridEventArgs : DragEventArgs
    {
        private DragEventArgs _dragArgs;
        private DragOverGridTargetPosition _targetPosition;
        private GridViewHitTestInfo _hitTestInfo;
        private Boolean _handled;

        /// <summary>
        /// Starts as an empty list, so it is null only if a caller assigns null through the setter.
        /// </summary>
        private List<Object> _dataAsModelItems = new List<object>();
        

        /// <summary>
        /// dragArgs must not be null, because its members are read in the base call before the body
        /// runs; an Effect set on this instance is stored here, not in dragArgs.
        /// </summary>
        public DragOverGridEventArgs(DragEventArgs dragArgs, GridViewHitTestInfo hitTestInfo, DragOverGridTargetPosition targetPosition)
            : base(dragArgs.Data, dragArgs.KeyState, dragArgs.X, dragArgs.Y, dragArgs.AllowedEffect, dragArgs.Effect)
        {
            _dragArgs = dragArgs;
            _hitTestInfo = hitTestInfo;
            _targetPosition = targetPosition;
        }

        public GridViewHitTestInfo HitTestInfo
        {
            get { return _hitTestInfo; }
        }

        public DragOverGridTargetPosition TargetPosition
        {
            get { return _targetPosition; }
            set { _targetPosition = value; }
        }

        public List<Object> DataAsModelItems
        {
            get { return _dataAsModelItems; }
            set { _dataAsModelItems = value; }
        }

        public Boolean Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }

    }
}
