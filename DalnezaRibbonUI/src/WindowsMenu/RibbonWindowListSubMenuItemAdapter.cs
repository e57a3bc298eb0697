/*
 * Builds a window list entry that holds nested entries. The constructor makes one child adapter
 * per item of the model, chosen by item type, and adds each child's control to the ribbon menu
 * item in model order. The adapters are kept so that Dispose can dispose every one before the base
 * disposes itself.
 */
namespace Dalneza.FrontEnd.ClientStation.RibbonUI.WindowsMenu
{
    using System.Collections.Generic;

    using Dalneza.FrontEnd.ClientStation.Menus;

    /// <summary>
    /// An entry of the window list that holds others (a workspace and its windows): a ribbon menu
    /// item with a child adapter for each of the model's items.
    /// </summary>
    internal class RibbonWindowListSubMenuItemAdapter : RibbonWindowListMenuItemAdapter
    {
        /// <summary>
        /// Owned children; filled only in the constructor and emptied by Dispose.
        /// </summary>
        private readonly List<RibbonWindowListMenuItemAdapterBase> _children = new List<RibbonWindowListMenuItemAdapterBase>();

        internal RibbonWindowListSubMenuItemAdapter(IWindowMenuItemModel windowMenuItemModel) : base(windowMenuItemModel)
        {
            // A model with a null Items collection yields an entry with no children.
            if (this.MenuItem.Items == null)
            {
                return;
            }

            foreach (IWindowMenuItemModel childModel in this.MenuItem.Items)
            {
                RibbonWindowListMenuItemAdapterBase child;
                switch (childModel.MenuItemType)
                {
                    case WindowMenuItemType.Separator:
                        child = new RibbonWindowListSeparatorAdapter(childModel);
                        break;
                    case WindowMenuItemType.SubMenu:
                        // Sub menus recurse, so a whole nested tree is built, depth first, within
                        // one constructor call.
                        child = new RibbonWindowListSubMenuItemAdapter(childModel);
                        break;
                    default:
                        // Any type other than Separator and SubMenu becomes a plain entry.
                        child = new RibbonWindowListMenuItemAdapter(childModel);
                        break;
                }

                this._children.Add(child);
                this.RibbonMenuItem.Items.Add(child.MenuUI);
            }
        }

        public override void Dispose()
        {
            foreach (RibbonWindowListMenuItemAdapterBase child in this._children)
            {
                child.Dispose();
            }

            // Once the list is cleared, a second Dispose call finds it empty and does not dispose
            // the children again.
            this._children.Clear();
            base.Dispose();
        }
    }
}
