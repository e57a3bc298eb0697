/*
 * Builds context menus. One call picks four known entries out of a full menu model into a new
 * MenuModel. The other wraps a model in an initialised ContextMenuAdapter.
 */
using Dalneza.FrontEnd.ClientStation.Menus.SystemMenus;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    public static class ContextMenuFactory
    {
        public static IContextMenuAdapter CreateContextMenuAdapter(IMenuModel menu)
        {
            var contextMenu = new ContextMenuAdapter();
            contextMenu.Init(menu);
            return contextMenu;
        }

        public static IMenuModel CreateContextMenu(IMenuModel menu, IShellSettings settings)
        {
            IMenuModel contextMenuModel = new MenuModel();
            contextMenuModel.Init(settings);

            // Search returns null for an entry the source menu lacks, and InsertMenuItem ignores
            // null, so such entries are simply left out. The found instances themselves are
            // inserted, so the handlers the source model attached to them stay in place.
            var MenuViewQuote = menu.Search(SystemMenuItem.MenuViewQuote);
            var MenuApplGroup = menu.Search(SystemMenuItem.MenuApplGroup);
            var MenuSnapQuote = menu.Search(SystemMenuItem.MenuSnapQuote);
            var resetupTrade = menu.Search(SystemMenuItem.MenuTradeSingleOrder);

            contextMenuModel.InsertMenuItem(MenuViewQuote);
            contextMenuModel.InsertMenuItem(MenuApplGroup);
            contextMenuModel.InsertMenuItem(MenuSnapQuote);
            contextMenuModel.InsertMenuItem(resetupTrade);
            contextMenuModel.RefreshMenuContents();

            return contextMenuModel;
        }
    }
}
