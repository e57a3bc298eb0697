/*
 * Builds a WinForms ContextMenuStrip from a menu model. Init stores the model, creates the strip
 * and calls UpdateMenu. UpdateMenu wraps each entry of the model's MenuItemList in a
 * ToolStripMenuItemAdapter and adds that adapter's control to the strip. The adapters are kept in
 * a list so that Dispose can release them together with the strip.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Extensions;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    internal class ContextMenuAdapter : IContextMenuAdapter, IDisposable
    {
        #region Members

        /// <summary>
        /// Owns the adapters that UpdateMenu creates. Dispose sets it to null, which makes a second
        /// Dispose call skip it.
        /// </summary>
        private List<ToolStripItemAdapterBase> _menuItemAdapterList = new List<ToolStripItemAdapterBase>();
        private ContextMenuStrip _menuUI = null;

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            if (_menuItemAdapterList != null)
            {
                _menuItemAdapterList.ClearAndDispose();
                _menuItemAdapterList = null;
            }

            if (_menuUI != null)
            {
                // The helper tears the strip down before the strip's own Dispose runs. The field
                // is then nulled, so a repeated Dispose does nothing here.
                ContextMenuHelper.TearDownContextMenu(_menuUI);
                _menuUI.Dispose();
                _menuUI = null;
            }

            GC.SuppressFinalize(this);
        }

        #endregion

        #region IContextMenuAdapter Interface

        public void Init(IMenuModel menu)
        {
            this.Menu = menu;
            this.MenuUI = new ContextMenuStrip();
            // This call must come last, because UpdateMenu reads both Menu and the strip that was
            // just assigned.
            this.UpdateMenu();
        }

        public ContextMenuStrip MenuUI
        {
            get { return this._menuUI; }
            set { this._menuUI = value; }
        }

        #endregion

        #region Public Properties

        private IMenuModel Menu
        {
            get;
            set;
        }

        private List<ToolStripItemAdapterBase> MenuItemAdapterList
        {
            get { return this._menuItemAdapterList; }
            set { this._menuItemAdapterList = value; }
        }

        #endregion

        #region Private Methods

        private void UpdateMenu()
        {
            // The strip is reset and the previous adapters are cleared and disposed before the
            // rebuild, so the strip reflects only the model's current list.
            ContextMenuHelper.ResetContextMenu(this._menuUI);

            MenuItemAdapterList.ClearAndDispose();

            foreach (IMenuItemModel menuItem in Menu.MenuItemList)
            {
                // create a new top level menu item adapter
                var topMenuItem = new ToolStripMenuItemAdapter(menuItem);
                this.MenuItemAdapterList.Add(topMenuItem);

                // Each model item is made visible as it is added, whatever its earlier Visible
                // value was.
                menuItem.Visible = true;
                // put the new menu item in the main menu
                this._menuUI.Items.Add(topMenuItem.MenuUI);
            }
        }

        #endregion
    }
}
