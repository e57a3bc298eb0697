namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Indicates the view mode for the price display module.    
    /// </summary>
    public enum PriceListViewMode
    {
        /// <summary>
        /// Grid mode
        /// </summary>
        Grid = 0x00000000,

        /// <summary>
        /// Board mode
        /// </summary>
        Board = 0x00000002
    }
}
