/*
 * Paints a grid group header row with its text, image and focus rectangle shifted right by the
 * width of the "Expand/Collapse" column, and starts in-place renaming of a group.
 */
using System.Drawing;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
  public class IndentedGroupHeaderRowRenderer : BaseGroupHeaderRowRenderer
  {
    public override void Render(
	    Graphics graphics,
	    Rectangle rowBounds,
	    IGridGroupItem groupItem,
	    GridView gridView,
	    GridViewGroupHeaderStyle style,
	    Point mouseLocation,
	    bool rowHasFocus)
    {
      // Background and border are drawn before the bounds shrink, so they span the full row.
      DrawBackground(graphics, rowBounds, style.BackColor, style.BackColor);
      DrawBorder(graphics, rowBounds, gridView.GridColor, style.BorderStyle);

      int indentWidth = gridView.DataGridView.Columns["Expand/Collapse"].Width;

      // Moving X and shrinking Width by the same amount keeps the right edge fixed; for example,
      // X=0, Width=300 with a 20-pixel indent gives X=20, Width=280.
      rowBounds.Width -= indentWidth;
      rowBounds.X += indentWidth;

      DrawTextAndImage(graphics, rowBounds, style, groupItem, gridView);
      DrawFocusRectangle(graphics, rowBounds, gridView, style.BorderStyle, rowHasFocus);
    }

    public override void EditGroupName(
	    Rectangle rowBounds,
	    IGridGroupItem groupItem,
	    GridView gridView,
	    GridViewGroupHeaderStyle style)
    {
      // The handler gets the style's own font style.
      var handler = new GroupHeaderEditHandler(rowBounds, gridView, groupItem, style, style.Font.Style);
      handler.EditGroupName();
    }
  }
}
