namespace Dalneza.FrontEnd.ClientStation
{
    public enum PriceMovement 
    {
        /// <summary>
        /// None is the default value, 0.
        /// </summary>
        None,
        Up,
        Down
    }
}
