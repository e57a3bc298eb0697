namespace Dalneza.FrontEnd.ClientStation
{
    public enum PriceMovement 
    {
        /// <summary>
        /// None is the default value, 0.
        /// </summary>
        None,
        Up,
        Down,

        // Names the callers use where no movement is shown (unchanged, or not known).
        Same = None,
        Unknown = None,
    }
}
