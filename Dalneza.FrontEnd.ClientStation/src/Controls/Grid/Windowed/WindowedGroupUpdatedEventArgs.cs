using System;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed
{
    /// <summary>
    /// Event arguments, commonly relative to WindowedGroupUpdated event in either an IWindowedListener or IWindowedGridViewModel
    /// </summary>
    public class WindowedGroupUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor requires an IWindowedGroupItem
        /// </summary>
        /// <param name="groupItem">The IWindowedGroupItem that has been updated</param>
        public WindowedGroupUpdatedEventArgs(IWindowedGroupItem groupItem )
        {
            // Carries the group whose window changed, for listeners of WindowedGroupUpdated.
            WindowedGroupItem = groupItem;
        }

        /// <summary>
        /// Gets the IWindowedGroupItem that has been updated
        /// </summary>
        public IWindowedGroupItem WindowedGroupItem { get; private set; }
    }
}
