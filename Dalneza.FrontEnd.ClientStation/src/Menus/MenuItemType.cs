/*
 * Kinds of menu item; the later members extend the list, and some alias earlier ones.
 */
namespace Dalneza.FrontEnd.ClientStation.Menus
{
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
        Trading = 11,

        // Further members the callers use.
        CheckButtonsFlow = 12,
        Command = 13,
        CommandButtonsFlow = 14,
        /// <summary>
        /// FileMruItem equals MruWorkspace, declared further down as 22; C# allows a member to
        /// refer to a later one.
        /// </summary>
        FileMruItem = MruWorkspace,
        Label = 16,
        MRU = 17,
        MRUItem = 18,
        MRUList = 19,
        Menu = 20,
        /// <summary>
        /// ModuleItemDiag equals ASP (2) and SystemMenuItem equals Label (16), so neither pair can
        /// be told apart; no member takes 15 or 21.
        /// </summary>
        ModuleItemDiag = ASP,
        MruWorkspace = 22,
        ReiteratedMenuItem = 23,
        SystemMenuItem = Label,
    }
}
