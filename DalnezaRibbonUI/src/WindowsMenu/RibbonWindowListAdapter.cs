namespace Dalneza.FrontEnd.ClientStation.RibbonUI.WindowsMenu
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Diagnostics;

    using System.Windows.Controls.Ribbon;

    using Dalneza.FrontEnd.ClientStation.Menus;

    /// <summary>
    /// Attached properties that carry data and a template on ribbon menu items.
    /// </summary>
    public class RibbonMenuItemExtensions
    {
        /// <summary>
        /// Identifies the Data attached property.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.RegisterAttached("Data", typeof(object), typeof(RibbonMenuItemExtensions));

        /// <summary>
        /// Gets the Data attached property value.
        /// </summary>
        /// <param name="obj">The object to read from.</param>
        /// <returns>The attached data.</returns>
        public static object GetData(DependencyObject obj)
        {
            // Reads null until a value is set, since no default is registered.
            return obj.GetValue(DataProperty);
        }

        /// <summary>
        /// Sets the Data attached property value.
        /// </summary>
        /// <param name="obj">The object to write to.</param>
        /// <param name="value">The data to attach.</param>
        public static void SetData(DependencyObject obj, object value)
        {
            obj.SetValue(DataProperty, value);
        }

        /// <summary>
        /// Identifies the Template attached property.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.RegisterAttached("Template", typeof(DataTemplate), typeof(RibbonMenuItemExtensions));

        /// <summary>
        /// Gets the Template attached property value.
        /// </summary>
        /// <param name="obj">The object to read from.</param>
        /// <returns>The attached template.</returns>
        public static DataTemplate GetTemplate(DependencyObject obj)
        {
            // A cast of an unset value gives null rather than throwing.
            return (DataTemplate)obj.GetValue(TemplateProperty);
        }

        /// <summary>
        /// Sets the Template attached property value.
        /// </summary>
        /// <param name="obj">The object to write to.</param>
        /// <param name="value">The template to attach.</param>
        public static void SetTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(TemplateProperty, value);
        }
    }

    /// <summary>
    /// Represents a button control that presents the list of currently "active" or "managed" windows in the application.
    /// </summary>
    [DebuggerDisplay("RibbonWindowListAdapter {menuItem.Text}")]
    internal class RibbonWindowListAdapter : RibbonMenuButtonAdapter, IWindowListAdapter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonWindowListAdapter"/> class.
        /// </summary>
        /// <param name="menuItem">The menu item.</param>
        /// <param name="ribbonAdapter">The ribbon container.</param>
        internal RibbonWindowListAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
            // The list is created before the DropDownOpened subscription, so ClearContent always
            // has a list to work on.
            this.RibbonWindowListMenuItemAdapters = new List<RibbonWindowListMenuItemAdapterBase>();
            ((RibbonMenuButton)this.MenuUI).DropDownOpened += this.MenuUIDropDownOpened;
        }

        /// <summary>
        /// Gets or sets the ribbon window list menu item adapters for the menu items in the window list.
        /// </summary>
        private List<RibbonWindowListMenuItemAdapterBase> RibbonWindowListMenuItemAdapters { get; set; }

        /// <summary>
        /// Refreshes the window list menu with up to date list of non-workspace windows that are children of the current workspace.
        /// </summary>
        /// <param name="windowMenuItemModels">A list of <see cref="IWindowMenuItemModel"/> objects to be displayed as the window list.
        /// If this is null then the window list will be cleared.
        /// If this is empty then the window list will be cleared.</param>
        public void RefreshList(List<IWindowMenuItemModel> windowMenuItemModels)
        {
            // Existing items are cleared first. A null list and an empty list both leave the menu
            // with no items.
            this.ClearContent();
            if (windowMenuItemModels == null)
            {
                return;
            }

            // get the context menu for any new menu item to use.
            ContextMenu contextMenu;

            // The ribbon's context menu is shared by the new items. It is null when the container
            // is not a RibbonContainer or has no Ribbon.
            if (this.RibbonAdapter != null && this.RibbonAdapter.MenuUI is RibbonContainer && ((RibbonContainer)this.RibbonAdapter.MenuUI).Ribbon != null)
            {
                contextMenu = ((RibbonContainer)this.RibbonAdapter.MenuUI).Ribbon.ContextMenu;
            }
            else
            {
                contextMenu = null;
            }

            foreach (IWindowMenuItemModel windowMenuItemModel in windowMenuItemModels)
            {
                RibbonWindowListMenuItemAdapterBase ribbonWindowListMenuItemAdapterBase;
                switch (windowMenuItemModel.MenuItemType)
                {
                    case WindowMenuItemType.Separator:
                        ribbonWindowListMenuItemAdapterBase = new RibbonWindowListSeparatorAdapter(windowMenuItemModel);
                        // Separators never get a context menu.
                        ribbonWindowListMenuItemAdapterBase.MenuUI.ContextMenu = null;
                        break;
                    case WindowMenuItemType.WorkspaceItem:
                        ribbonWindowListMenuItemAdapterBase = new RibbonWindowListSubMenuItemAdapter(windowMenuItemModel);
                        ribbonWindowListMenuItemAdapterBase.MenuUI.ContextMenu = contextMenu;
                        break;
                    default:
                        ribbonWindowListMenuItemAdapterBase = new RibbonWindowListMenuItemAdapter(windowMenuItemModel);
                        ribbonWindowListMenuItemAdapterBase.MenuUI.ContextMenu = contextMenu;
                        break;
                }

                // The adapter list and the button's Items are filled together, so ClearContent can
                // dispose each adapter and then clear the UI.
                this.RibbonWindowListMenuItemAdapters.Add(ribbonWindowListMenuItemAdapterBase);
                ((RibbonMenuButton)this.MenuUI).Items.Add(ribbonWindowListMenuItemAdapterBase.MenuUI);
            }
        }

        /// <summary>
        /// Clears the window list and releases the drop down subscription.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Item adapters are disposed before the drop-down handler is removed and the base
                // adapter is released.
                this.ClearContent();
                ((RibbonMenuButton)this.MenuUI).DropDownOpened -= this.MenuUIDropDownOpened;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears the content of the window list menu, to scrub the list of those windows that are no longer childern of the current workspace.
        /// </summary>
        private void ClearContent()
        {
            // Each adapter is disposed before it leaves the list, so none is dropped undisposed.
            // Removing from the front empties the list one item at a time.
            while (this.RibbonWindowListMenuItemAdapters.Count > 0)
            {
                this.RibbonWindowListMenuItemAdapters[0].Dispose();
                this.RibbonWindowListMenuItemAdapters.RemoveAt(0);
            }

            ((RibbonMenuButton)this.MenuUI).Items.Clear();
        }

        /// <summary>
        /// Updates the available window list menu items when the window list menu is opened.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Empty list of event parameters for this event</param>
        private void MenuUIDropDownOpened(object sender, EventArgs e)
        {
            // Runs the model's before-execute step on every opening, so any list refresh happens
            // before the menu is shown.
            this.MenuItem.OnBeforeExecute();
        }
    }
}
