namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Chooses whether the spinner edits a price or a distance.
    /// </summary>
    public enum PriceUpDownMode
    {
        Normal,
        Distance
    }
}
