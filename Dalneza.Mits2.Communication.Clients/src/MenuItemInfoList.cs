/*
 * A ListBase of MenuItemInfo that adds read-only snapshots and lookup of an item by its Id.
 */
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class MenuItemInfoList : ListBase<MenuItemInfo>
    {
        public MenuItemInfoList() { }
        public MenuItemInfoList(int capacity) : base(capacity) { }
        public MenuItemInfoList(System.Collections.Generic.IEnumerable<MenuItemInfo> source) : base(source) { }

        /// <summary>
        /// A list that is already read-only is returned as it is. Otherwise its items are copied
        /// into a new list and only that copy is frozen, so this list stays writable.
        /// </summary>
        public MenuItemInfoList AsReadOnly()
        {
            if (IsReadOnly)
                return this;

            MenuItemInfoList newMenuItemInfoList = new MenuItemInfoList(this);
            newMenuItemInfoList.MakeReadOnly();
            return newMenuItemInfoList;
        }

        public MenuItemInfo Find(int menuItemId)
        {
            // Returns the first item whose Id equals menuItemId.
            return this.InnerList.Find(mi => mi.Id == menuItemId);
        }
    }
}
