using System.Drawing;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Interface that a class that knows how to render a group header row must implement
    /// </summary>
    public interface IGroupHeaderRowRenderer
    {
        /// <summary>
        /// Render the group header row itself
        /// </summary>
        void Render(Graphics graphics, Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style,
            Point mouseLocation, bool rowHasFocus);

        /// <summary>
        /// Handle a click on a group header row
        /// </summary>
        void MouseClick(Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation);

        /// <summary>
        /// Handle a double click on a group header row
        /// </summary>
        void MouseDoubleClick(Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style, Point mouseLocation);

        /// <summary>
        /// Edit the group name
        /// </summary>
        void EditGroupName( Rectangle rowBounds, IGridGroupItem groupItem, GridView gridView, GridViewGroupHeaderStyle style );
    }
}
