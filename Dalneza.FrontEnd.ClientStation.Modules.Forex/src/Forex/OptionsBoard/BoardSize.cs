/*
 * Stores a board's size as a count of tile columns (horizontal) and tile rows (vertical), fixed at
 * construction, and compares sizes by both counts.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
  // Its immutable
  public class BoardSize
  {
    private readonly int _verticalCount;

    private readonly int _horizontalCount;

    public int VerticalCount
    {
      get { return _verticalCount; }
    }

    public int HorizontalCount
    {
      get { return _horizontalCount; }
    }

    /// <summary>
    /// Either count at zero makes the board empty, so a 5 by 0 board is empty.
    /// </summary>
    public bool IsEmpty
    {
      get { return _verticalCount == 0 || _horizontalCount == 0; }
    }

    /// <summary>
    /// Takes the horizontal count first, the reverse of the field order.
    /// </summary>
    public BoardSize(
      int horizontal,
      int vertical)
    {
      _verticalCount = vertical;
      _horizontalCount = horizontal;
    }

    public override bool Equals(object obj)
    {
      var other = obj as BoardSize;
      return other != null && other.HorizontalCount == HorizontalCount && other.VerticalCount == VerticalCount;
    }

    public override int GetHashCode()
    {
      // The product of the counts, so 4 by 5 and 5 by 4 share a hash while Equals still tells them
      // apart.
      return HorizontalCount*VerticalCount;
    }
  }
}
