namespace Dalneza.FrontEnd.ClientStation.Menus
{
    /// <summary>
    /// Ordered from small to large.
    /// </summary>
    public enum MenuItemSize
    {
        Small = 0,
        Medium = 1,
        Large = 2,

        // The ribbon's name (DalnezaRibbonUI) for the smallest size.
        Classic = Small
    }
}
