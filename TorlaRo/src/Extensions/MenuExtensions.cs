using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Menus;

namespace Dalneza.FrontEnd.ClientStation.Extensions
{
    /// <summary>
    /// Helpers used by the menu models and their adapters.
    /// </summary>
    internal static class MenuExtensions
    {
        /// <summary>
        /// Disposes every item, then empties the list; null entries are skipped.
        /// </summary>
        public static void ClearAndDispose<T>(this List<T> items) where T : IDisposable
        {
            foreach (var item in items)
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }
            items.Clear();
        }

        /// <summary>
        /// Adds a system entry placed by its level (order), root and parent entry and its position
        /// among the siblings (menuId); the text doubles as the long text.
        /// </summary>
        public static IMenuItemModel AddSystemMenuItem(this IMenuModel menu, SystemMenuItem itemId, string text, int order, int root, int parent, int menuId,
            MenuItemType type, int iconIndex, MenuItemSize size, MenuItemPriority priority, bool visible = true)
        {
            var menuItem = menu.AddSystemMenuItem(itemId, text, order, root, parent, menuId, type, iconIndex, text, false, size, priority);
            menuItem.Visible = visible;
            return menuItem;
        }
    }
}
