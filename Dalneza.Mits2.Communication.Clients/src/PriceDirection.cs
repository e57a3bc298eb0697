namespace Dalneza.Mits2.Communication.Clients
{
    // ReSharper disable once InconsistentNaming
    public enum PriceDirection
    {
        /// <summary>
        /// None is the default value, which a zero-initialized field also takes.
        /// </summary>
        None = 0,
        Up = 1,
        Down = 2,

        // Other names of the same directions
        Undecided = None,
        Unknown = None,
        NoChange = None,
        Increase = Up,
        Decrease = Down
    }
}
