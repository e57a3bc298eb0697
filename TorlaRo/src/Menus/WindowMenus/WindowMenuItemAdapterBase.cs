using System;

namespace Dalneza.FrontEnd.ClientStation.Menus.WindowMenus
{
    using System.Diagnostics;
    using System.Windows.Forms;
    
    /// <summary>
    /// Adapter to create and manage a window menu based on IWindowMenuModel.  This adapter wraps (adapts) a
    /// System.Windows.Forms.ToolStripMenuItem object.
    /// </summary>
    [DebuggerDisplay("WindowMenuItemAdapterBase")]
    internal abstract class WindowMenuItemAdapterBase : IDisposable
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="WindowMenuItemAdapterBase"/> class.</summary>
        /// <param name="menuItem">IWindowMenuItemModel.</param>
        internal WindowMenuItemAdapterBase(IWindowMenuItemModel menuItem)
        {
            // The check comes before InitUI, because InitUI reads MenuItem.
            if (menuItem == null)
            {
                throw new ArgumentNullException("menuItem", "Must provide a IWindowMenuItemModel");
            }

            this.MenuItem = menuItem;

            // A virtual call made from the constructor: derived InitUI runs before the derived
            // constructor bodies do, so it must not rely on fields that those bodies set.
            this.InitUI();
        }

        #endregion

        #region Properties

        /// <summary>Gets Model and underlying implement IWindowMenuItemModel.</summary>
        public IWindowMenuItemModel MenuItem { get; private set; }

        /// <summary>Gets the MenuUI that this window menu item uses to display on the window.</summary>
        public ToolStripItem MenuUI { get; protected set; }

        #endregion

        /// <summary>Perform application defined dispose.</summary>
        public virtual void Dispose()
        {
            // Only the model reference is dropped here; derived adapters dispose their own UI.
            MenuItem = null;
        }

        /// <summary>Initialization of ToolStripItem.</summary>
        protected abstract void InitUI();
    }
}
