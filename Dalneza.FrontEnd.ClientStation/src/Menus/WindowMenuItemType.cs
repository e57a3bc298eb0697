/*
 * Three kinds of window menu entry; the added names alias them, so Command and Menu both equal
 * MenuItem (1).
 */
namespace Dalneza.FrontEnd.ClientStation.Menus
{
    public enum WindowMenuItemType
    {
        Separator = 0,
        MenuItem = 1,
        SubMenuItem = 2,

        // Further members the callers use.
        Menu = MenuItem,
        Command = MenuItem,
        SubMenu = SubMenuItem,
        WorkspaceItem = SubMenuItem,
    }
}
