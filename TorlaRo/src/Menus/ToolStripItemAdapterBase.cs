/*
 * Base for adapters that link a menu item model to a WinForms ToolStripItem. Click handlers
 * forward to the model's execute hooks, and property changes copy the model's enabled, visible and
 * image state onto the UI item. Subclasses supply MenuUI and implement Dispose(bool), which the
 * finalizer and public Dispose both route through.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    abstract class ToolStripItemAdapterBase : IDisposable
    {
        #region destructor and disposing
        ~ToolStripItemAdapterBase()
        {
            Dispose(disposing: false);
        }

        public virtual void Dispose()
        {
            Dispose(disposing: true);
        }
        /// <summary>
        /// Receives false from the finalizer and true from the public Dispose.
        /// </summary>
        protected abstract void Dispose(bool disposing);

        #endregion destructor and disposing

        #region IMenuItem properties

        protected IMenuItemModel MenuItem
        {
            get;
            set;
        }

        public abstract ToolStripItem MenuUI
        {
            get;
        }
        #endregion IMenuItem properties

        #region Events

        /// <summary>
        /// MenuItem must be assigned before these handlers fire, since each one dereferences it.
        /// </summary>
        protected virtual void MenuUIBeforeClick(Object sender, EventArgs e)
        {
            MenuItem.OnBeforeExecute();
        }

        protected virtual void MenuUIClick(Object sender, EventArgs e)
        {
            MenuItem.OnExecute();
        }
        protected virtual void MenuItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MenuItemModelProperties.Enabled || e.PropertyName == MenuItemModelProperties.Visible)
            {
                // A hidden model item is disabled rather than hidden. For example, Enabled true
                // and Visible false gives false here.
                MenuUI.Enabled = MenuItem.Enabled && MenuItem.Visible;
            }
            else if (e.PropertyName == MenuItemModelProperties.Image || e.PropertyName == MenuItemModelProperties.IconVisible)
            {
                // When IconVisible is false, the current image is kept, not cleared.
                if (MenuItem.IconVisible)
                {
                    MenuUI.Image = MenuItem.Image;
                }
            }
        }
        #endregion Events
    }
}
