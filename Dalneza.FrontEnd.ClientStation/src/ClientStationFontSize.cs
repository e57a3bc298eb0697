namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Note: this should be in text measurement unit (the same as Font.Size)
    /// </summary>
    public enum ClientStationFontSize
    {
        /// <summary>
        /// Values are steps relative to the default size, so Default is 0 and steps run from -2 to
        /// 2.
        /// </summary>
        Smallest = -2,
        Smaller = -1,
        Default = 0,
        Larger = 1,
        Largest = 2
    }
}
