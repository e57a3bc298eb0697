/*
 * Holds the per-group scroll offset that WindowedGroupItem reads and writes through its parent
 * view model.
 */
#pragma warning disable 1591
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.Windowed
{
    class WindowedGroupData
    {
        public int FirstIndexOffset { get; set; }
        public WindowedGroupData()
        {
        }
    }
}
#pragma warning restore 1591
