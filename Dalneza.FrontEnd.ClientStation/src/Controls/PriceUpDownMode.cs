namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Chooses whether the spinner edits a price or a distance.
    /// </summary>
    public enum PriceUpDownMode
    {
        Normal,
        Distance,
        // Names the order forms use: stepping by the increment, or a distance from the base price.
        Regular = Normal, Manual = Normal, FreeStepping = Normal, InAbsoluteValue = Normal, UnsignedSeparateButtons = Normal,
        Pips = Distance, Offset = Distance
    }
}
