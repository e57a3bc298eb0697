namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter
{
    /// <summary>
    /// An enumeration which defines the duration for which a grid view item highlight should remain active.
    /// </summary>
    public enum ItemHighlightDuration
    {
        /// <summary>
        /// Values rise with duration. NoIndication is zero, the enum default, so an unset duration
        /// shows no highlight.
        /// </summary>
        NoIndication = 0, VeryShort = 1, Short = 2, Moderate = 3, Long = 4, VeryLong = 5,
        None = NoIndication, Instant = VeryShort, Medium = Moderate
    }
}
