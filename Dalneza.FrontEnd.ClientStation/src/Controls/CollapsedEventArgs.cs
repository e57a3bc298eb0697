/*
 * Carries immutable event data: whether the sender is now collapsed, and the integer height change
 * that went with it.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using System;

    public class CollapsedEventArgs : EventArgs
    {
        public CollapsedEventArgs ( bool isCollapsed, int heightChange )
        {
            this.IsCollapsed = isCollapsed;
            this.HeightChange = heightChange;
        }

        public bool IsCollapsed { get; private set; }
        public int HeightChange { get; private set; }
    }
}
