/*
 * Builds a WinForms menu bar from a flat menu model and keeps two changing regions of it current:
 * the recently used workspaces appended to the workspace entry, and the window list that fills the
 * window entry. Init must run first. It registers each created drop down in an id map that later
 * entries use to find their parent, and it records the two changing menus; without them the
 * adapter properties return null. Refresh and RefreshList each remove what they added before
 * adding again, and Dispose removes both regions before the fixed entries and the host control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Extensions;
using Dalneza.FrontEnd.ClientStation.Menus.WindowMenus;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    /// <summary>
    /// A top level menu adapter presenting the menu model as a System.Windows.Forms.MenuStrip, one
    /// ToolStripMenuItemAdapter per entry, placed under its parent entry. Entries without text group
    /// their children in the parent's drop down. The workspace entry (-24) also lists the recently
    /// used workspaces and the window entry (-4) the windows of the current view.
    /// </summary>
    internal sealed class MenuStripAdapter : IMenuAdapter, IMruMenuAdapter, IWindowListAdapter
    {
        private const int MruMenuId = -24;
        private const int WindowListMenuId = -4;

        private readonly List<ToolStripItemAdapterBase> _menuItemAdapterList = new List<ToolStripItemAdapterBase>();
        /// <summary>
        /// Maps a model id to the menu item that receives its children. A group without text maps
        /// to its parent's item, while skipped roots and separators are absent, so their children
        /// are skipped too.
        /// </summary>
        private readonly Dictionary<int, ToolStripMenuItem> _menuItems = new Dictionary<int, ToolStripMenuItem>();
        private readonly List<ToolStripItemAdapterBase> _mruItemAdapterList = new List<ToolStripItemAdapterBase>();
        /// <summary>
        /// The separator and workspace entries that Refresh appended, tracked so they can be
        /// removed without touching the workspace menu's fixed items.
        /// </summary>
        private readonly List<ToolStripItem> _mruItems = new List<ToolStripItem>();
        /// <summary>
        /// Models that Refresh subscribed to, kept so their Execute handlers can be removed later.
        /// </summary>
        private readonly List<IMenuItemModel> _mruModels = new List<IMenuItemModel>();
        private readonly List<WindowMenuItemAdapterBase> _windowItemAdapterList = new List<WindowMenuItemAdapterBase>();
        private MenuStrip _menuStrip;
        private ToolStripMenuItem _mruMenu;
        private ToolStripMenuItem _windowListMenu;
        private IShellSettings _shellSettings;

        public event EventHandler<MenuModelExecuteEventArgs> MruModelItemExecute;

        public BaseMenuUI MenuUI { get; set; }

        public IMruMenuAdapter MruMenuAdapter
        {
            // Null when Init registered no -24 entry, so callers can tell there is no menu to hold
            // the workspace list.
            get { return _mruMenu != null ? this : null; }
        }

        public IWindowListAdapter WindowListAdapter
        {
            get { return _windowListMenu != null ? this : null; }
        }

        /// <summary>
        /// Builds the menu strip from the model; the model lists parents before their children.
        /// </summary>
        public void Init(IMenuModel menu, IBrandingModel brandingModel, IShellSettings shellSettings)
        {
            _shellSettings = shellSettings;
            _menuStrip = new MenuStrip { Dock = DockStyle.Fill };

            foreach (IMenuItemModel menuItem in menu.MenuItemList)
            {
                if (menuItem.ParentMenuItemID == menuItem.MenuItemId)
                {
                    // Only level 0 roots with a text become top level menus.
                    if (menuItem.MenuLevel == 0 && !string.IsNullOrEmpty(menuItem.Text))
                    {
                        var root = new ToolStripMenuItemAdapter(menuItem);
                        _menuItemAdapterList.Add(root);
                        _menuStrip.Items.Add(root.MenuUI);
                        _menuItems[menuItem.MenuItemId] = (ToolStripMenuItem)root.MenuUI;
                    }
                    continue;
                }

                ToolStripMenuItem parent;
                if (!_menuItems.TryGetValue(menuItem.ParentMenuItemID, out parent))
                {
                    // The parent was skipped, so its children are too.
                    continue;
                }

                if (menuItem.Type == MenuItemType.Separator)
                {
                    parent.DropDownItems.Add(new ToolStripSeparator());
                }
                else if (string.IsNullOrEmpty(menuItem.Text))
                {
                    // A group without text: its children join the parent's drop down.
                    _menuItems[menuItem.MenuItemId] = parent;
                }
                else
                {
                    var child = new ToolStripMenuItemAdapter(menuItem);
                    _menuItemAdapterList.Add(child);
                    parent.DropDownItems.Add(child.MenuUI);
                    _menuItems[menuItem.MenuItemId] = (ToolStripMenuItem)child.MenuUI;
                }

                // Runs for each registered non-root entry, after the map is updated. For example,
                // a -24 group without text under entry 5 makes _mruMenu the entry 5 item, so the
                // workspaces are appended to entry 5's drop down.
                switch (menuItem.MenuItemId)
                {
                    case MruMenuId:
                        _mruMenu = _menuItems[menuItem.MenuItemId];
                        break;
                    case WindowListMenuId:
                        _windowListMenu = _menuItems[menuItem.MenuItemId];
                        break;
                }
            }

            MenuUI = new BaseMenuUI();
            MenuUI.Controls.Add(_menuStrip);
            // The strip is docked to fill the host control, so the host takes the strip's
            // preferred height.
            MenuUI.Height = _menuStrip.PreferredSize.Height;
            MenuUI.Visible = !_shellSettings.MenuMinimizeState;
        }

        /// <summary>
        /// Shows or hides the menu bar and stores the state in the shell settings.
        /// </summary>
        public void ToggleMenuState()
        {
            // The settings flag is flipped first and the bar's visibility is derived from it, so
            // the two stay in agreement.
            _shellSettings.MenuMinimizeState = !_shellSettings.MenuMinimizeState;
            MenuUI.Visible = !_shellSettings.MenuMinimizeState;
        }

        /// <summary>
        /// Replaces the recently used workspaces at the end of the workspace menu, after a separator.
        /// </summary>
        public void Refresh(List<IMenuItemModel> mruItemModel)
        {
            // Clearing first removes the previous list even when the new one is null or empty.
            ClearMruItems();
            if (mruItemModel == null || mruItemModel.Count == 0)
            {
                return;
            }

            // The separator goes into _mruItems with the entries, so the next clear removes it
            // too; three models append four items.
            _mruItems.Add(new ToolStripSeparator());
            foreach (IMenuItemModel model in mruItemModel)
            {
                var adapter = new ToolStripMenuItemAdapter(model);
                // A click on an entry raises Execute on its model, which MruModelExecute forwards.
                model.Execute += MruModelExecute;
                _mruModels.Add(model);
                _mruItemAdapterList.Add(adapter);
                _mruItems.Add(adapter.MenuUI);
            }
            _mruMenu.DropDownItems.AddRange(_mruItems.ToArray());
        }

        /// <summary>
        /// Replaces the window list with the windows given; null or empty clears it.
        /// </summary>
        public void RefreshList(List<IWindowMenuItemModel> model)
        {
            // Adapters are disposed before the drop down is cleared. A null model leaves the list
            // empty, and an empty one adds nothing.
            _windowItemAdapterList.ForEach(adapter => adapter.Dispose());
            _windowItemAdapterList.Clear();
            _windowListMenu.DropDownItems.Clear();
            if (model == null)
            {
                return;
            }

            foreach (IWindowMenuItemModel windowMenuItemModel in model)
            {
                WindowMenuItemAdapterBase adapter;
                switch (windowMenuItemModel.MenuItemType)
                {
                    case WindowMenuItemType.Separator:
                        adapter = new WindowSeparatorAdapter(windowMenuItemModel);
                        break;
                    case WindowMenuItemType.SubMenu:
                        adapter = new WindowSubMenuItemAdapter(windowMenuItemModel);
                        break;
                    // Any type other than separator or submenu becomes a plain command.
                    default:
                        adapter = new WindowMenuItemAdapter(windowMenuItemModel);
                        break;
                }
                _windowItemAdapterList.Add(adapter);
                _windowListMenu.DropDownItems.Add(adapter.MenuUI);
            }
        }

        public void Dispose()
        {
            // When no workspace entries were added, _mruItems is empty and the removal loop never
            // touches _mruMenu.
            ClearMruItems();
            // RefreshList uses _windowListMenu directly, so it runs only when Init found a window
            // entry.
            if (_windowListMenu != null)
            {
                RefreshList(null);
            }
            _menuItemAdapterList.ClearAndDispose();
            _menuItems.Clear();

            // Disposing the host control also disposes the strip it contains.
            if (MenuUI != null)
            {
                MenuUI.Dispose();
                MenuUI = null;
            }
            _menuStrip = null;
        }

        private void ClearMruItems()
        {
            foreach (ToolStripItem item in _mruItems)
            {
                _mruMenu.DropDownItems.Remove(item);
            }
            _mruItems.Clear();
            _mruItemAdapterList.ClearAndDispose();
            // Unhooking stops replaced models from raising MruModelItemExecute.
            _mruModels.ForEach(model => model.Execute -= MruModelExecute);
            _mruModels.Clear();
        }

        private void MruModelExecute(object sender, EventArgs e)
        {
            // The sender is the model whose Execute fired, passed on so subscribers know which
            // workspace was chosen.
            MruModelItemExecute.SafeInvoke(this, new MenuModelExecuteEventArgs((IMenuItemModel)sender));
        }
    }
}
