namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// This enumeration defines the different locations (origins) for the Discrete Scale Panel
    /// </summary>
    public enum DiscreteScalePanelDock
    {
        /// <summary>
        /// Discrete Scale Panel has its origin at the top left of the top tile
        /// </summary>
        TopLeft,

        /// <summary>
        /// Discrete Scale Panel has its origin at the top right of the top tile
        /// </summary>
        TopRight,

        /// <summary>
        /// Discrete Scale Panel has its origin at the bottom left of the left tile
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Discrete Scale Panel has its origin at the bottom right of the right tile
        /// </summary>
        BottomRight
    }
}
