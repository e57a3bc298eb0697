namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Raised when a command of a GridViewCommandColumn cell is invoked.
    /// </summary>
    public class CommandEventArgs : CellEventArgs
    {
        public GridViewCommand Command { get; set; }
    }
}
