namespace Dalneza.FrontEnd.ClientStation.Instruments
{
    public enum FolderState
    {
        /// <summary>
        /// Collapsed is the default value, 0.
        /// </summary>
        Collapsed,
        Expanded,

        // Further members the callers use.
        Closed,
    }
}
