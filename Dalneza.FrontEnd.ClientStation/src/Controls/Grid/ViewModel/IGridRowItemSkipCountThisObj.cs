/*
 * A single flag that objects can expose to opt out of counting.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel
{
    public interface IGridRowItemSkipCountThisObj
    {
        bool SkipCountThisObj { get; }
    }
}
