/*
 * Builds a drop-down window menu item and fills its drop-down with one adapter per child model,
 * picking the adapter by the child's MenuItemType. A Menu-type child gets another
 * WindowSubMenuItemAdapter, so the whole model tree is built recursively while the adapters are
 * constructed.
 */
namespace Dalneza.FrontEnd.ClientStation.Menus.WindowMenus
{
    using System.Diagnostics;
    using System.Windows.Forms;
    
    /// <summary>
    /// Adapter to create and manage a window menu based on IWindowMenuItemModel.  This adapter wraps (adapts) a
    /// System.Windows.Forms.ToolStripMenuItem object.
    /// </summary>
    [DebuggerDisplay("WindowSubMenuItemAdapter {MenuItem.Text}")]
    internal class WindowSubMenuItemAdapter : WindowMenuItemAdapter
    {
        #region Construction
        /// <summary>Initializes a new instance of the <see cref="WindowSubMenuItemAdapter"/> class.</summary>
        /// <param name="windowMenuItemModel">IWindowMenuItemModel.</param>
        internal WindowSubMenuItemAdapter(IWindowMenuItemModel windowMenuItemModel) : base(windowMenuItemModel)
        {
        }
        #endregion

        /// <summary>
        /// base.InitUI runs first because the cast below needs MenuUI to exist as a
        /// ToolStripMenuItem. Items is null for models not built as Menu type, and then no children
        /// are added.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            if (this.MenuItem.Items != null)
            {
                foreach (var windowMenuItemModel in this.MenuItem.Items)
                {
                    #region Prepare

                    WindowMenuItemAdapterBase menuItem;

                    #endregion
                    #region Perform

                    // Separator and Menu types get their own adapters; any other type falls to the
                    // plain WindowMenuItemAdapter. Only each child adapter's MenuUI is added to
                    // this item's drop-down.
                    switch (windowMenuItemModel.MenuItemType)
                    {
                        case WindowMenuItemType.Separator:
                            menuItem = new WindowSeparatorAdapter(windowMenuItemModel);
                            break;
                        case WindowMenuItemType.Menu:
                            menuItem = new WindowSubMenuItemAdapter(windowMenuItemModel);
                            break;
                        default:
                            menuItem = new WindowMenuItemAdapter(windowMenuItemModel);
                            break;
                    }
                    ((ToolStripMenuItem)this.MenuUI).DropDownItems.Add(menuItem.MenuUI);

                    #endregion
                }


            }
        }
    }
}
