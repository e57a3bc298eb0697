namespace Dalneza.FrontEnd.ClientStation.RibbonUI.WindowsMenu
{
    using System;
    using System.Diagnostics;
    using System.Windows;

    using Dalneza.FrontEnd.ClientStation.Menus;

    /// <summary>
    /// Base of the adapters that show one entry of the window list (a window, a workspace with its
    /// windows, or a separator) in the ribbon's window list menu.
    /// </summary>
    [DebuggerDisplay("RibbonWindowListMenuItemAdapterBase")]
    internal abstract class RibbonWindowListMenuItemAdapterBase : IDisposable
    {
        internal RibbonWindowListMenuItemAdapterBase(IWindowMenuItemModel menuItem)
        {
            if (menuItem == null)
            {
                throw new ArgumentNullException("menuItem", "Must provide a IWindowMenuItemModel");
            }

            this.MenuItem = menuItem;
            this.InitUI();
        }

        public IWindowMenuItemModel MenuItem { get; private set; }

        public FrameworkElement MenuUI { get; protected set; }

        public virtual void Dispose()
        {
            this.MenuItem = null;
        }

        protected abstract void InitUI();
    }
}
