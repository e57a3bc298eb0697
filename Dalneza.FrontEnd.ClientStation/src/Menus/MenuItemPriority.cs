namespace Dalneza.FrontEnd.ClientStation.Menus
{
    /// <summary>
    /// Gaps of five leave room for values in between.
    /// </summary>
    public enum MenuItemPriority
    {
        Low = 0,
        Normal = 5,
        High = 10,

        // Further members the callers use.
        RibbonTab = 15,

        // The ribbon's names (DalnezaRibbonUI): Classic shows a small image, Middle and Top the largest available.
        Classic = Low,
        Middle = Normal,
        Top = High,
    }
}
