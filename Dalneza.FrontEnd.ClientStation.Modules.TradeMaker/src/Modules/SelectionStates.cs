/*
 * Enumerates four selection states: None, Open, Closed and Deleted.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public enum SelectionStates
    {
        None,
        Open,
        Closed,
        Deleted
    }
}
