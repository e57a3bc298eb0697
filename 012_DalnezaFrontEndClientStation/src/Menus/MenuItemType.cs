namespace Dalneza.FrontEnd.ClientStation.Menus
{
    /// <summary>
    /// Values are explicit. Keep them unchanged when adding members.
    /// </summary>
    public enum MenuItemType
    {
        MenuItemMenu = 0,
        ModuleItem = 1,
        ASP = 2,
        Separator = 3,
        MenuItem = 4,
        Template = 5,
        Help = 6,
        Tools = 7,
        System = 8,
        MruItem = 9,
        MruViewItem = 10,
        Trading = 11
    }
}
