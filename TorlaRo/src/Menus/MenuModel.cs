/*
 * Holds the flat list of items that makes up a menu, plus the shared icon lists they draw images
 * from. Init must run first: it sets the image lists and the map used to hold back dynamic
 * placeholder entries. AddDynamicMenuItem keeps a Tools, Help or Trading placeholder out of the
 * list whenever a matching system entry exists. RefreshMenuContents then moves that placeholder's
 * children under the system entry, sorts the list and notifies binders. Item BeforeExecute and
 * Execute events are re-raised as model events that carry the item.
 */
using System;

using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Extensions;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    public class MenuModel : DisposableNotifyPropertyChangedBase, IMenuModel
    {
        #region Events

        public event EventHandler<MenuModelExecuteEventArgs> BeforeMenuItemExecute;
        public event EventHandler<MenuModelExecuteEventArgs> MenuItemExecute;
        public event EventHandler<MenuModelExecuteEventArgs> AfterMenuItemExecute;
        public event EventHandler<EventArgs> BrandingExecute;

        #endregion

        #region Private Properties

        /// <summary>
        /// The list is flat; hierarchy is expressed through each item's ParentMenuItemID and
        /// Level0MenuItemID, not by nesting.
        /// </summary>
        private List<IMenuItemModel> _menuItemList = new List<IMenuItemModel>();
        private Image _defaultImage;
        private Image _defaultLargeImage;

        #endregion

        #region DalnezaMenu Implementation

        public List<IMenuItemModel> MenuItemList { get { return _menuItemList; } }

        /// <summary>
        /// Looks up the User system icon on first read and caches it. It stays null until Init has
        /// assigned the image lists.
        /// </summary>
        public Image DefaultImage
        {
            get
            {
                if (_defaultImage == null && ImageLargeList != null)
                    _defaultImage = ImageList.Images[ClientStation.Resources.GetIconIndex(SystemIcon.User)];
                return _defaultImage;
            }
        }

        public Image DefaultLargeImage
        {
            get
            {
                if (_defaultLargeImage == null && ImageLargeList != null)
                    _defaultLargeImage = ImageLargeList.Images[ClientStation.Resources.GetIconIndex(SystemIcon.User)];
                return _defaultLargeImage;
            }
        }

        private IShellSettings ShellSettings { get; set; }

        #endregion

        #region IMenuModel Implementation

        public ImageList ImageList { get; private set; }

        public ImageList ImageLargeList { get; private set; }

        /// <summary>
        /// Maps the id of each held-back dynamic placeholder to that placeholder's type.
        /// RefreshMenuContents uses it to find which system entry adopts the items whose root is
        /// that id.
        /// </summary>
        private Dictionary<int, MenuItemType> MergedDynamicLevel0MenuItemId { get; set; }

        #endregion

        #region Public Methods

        public void Init(IShellSettings shellSettings)
        {
            ShellSettings = shellSettings;
            ImageList = ClientStation.Resources.Icons;
            ImageLargeList = ClientStation.Resources.LargeIcons;
            // Because the map is created here, AddDynamicMenuItem, Clear and RefreshMenuContents
            // all require Init to have run first.
            MergedDynamicLevel0MenuItemId = new Dictionary<int, MenuItemType>();
        }

        public IMenuItemModel AddSystemMenuItem(SystemMenuItem itemId, string text,
          int menuLevel, int level0MenuItemID, int parentMenuItemID, int sortOrder,
          MenuItemType type, int imageIndex, string longText, bool isCheckable, MenuItemSize size,
           MenuItemPriority priority)
        {
            string menuText = text;
            // Only the Help About entry has its text replaced, with the formatted caption.
            UpdateMenuTextForHelpAbout(type, itemId, ref menuText);
            IMenuItemModel menuItem = MenuFactory.CreateMenuItemModel((int)itemId, menuText, longText, menuLevel, level0MenuItemID, parentMenuItemID, sortOrder,
              type, ImageList, ImageLargeList, imageIndex, true, true, isCheckable, size, priority);
            AssignEventHandlers(menuItem);
            this.InsertMenuItem(menuItem);

            return menuItem;
        }

        private void UpdateMenuTextForHelpAbout(MenuItemType type, SystemMenuItem itemId, ref string menuText)
        {
            // Separators and reiterated entries keep the given text even when their id is
            // MenuHelpAbout.
            if (type == MenuItemType.Separator || type == MenuItemType.ReiteratedMenuItem || itemId != SystemMenuItem.MenuHelpAbout)
                return;

            try
            {
                // The caption is filled with the application name. If formatting throws
                // ArgumentException or FormatException, the unformatted resource string is used
                // instead.
                menuText = FormatHelpAboutMenuText();
            }
            catch (ArgumentException e)
            {
                ClientStation.Log.Error("DalnezaMenu.AddMenuItem() failed to get HelpAbout language resource; reverting to English.", e);
                menuText = Resources.Shell.Strings.SystemMenuHelpAbout1;
            }
            catch (FormatException e)
            {
                ClientStation.Log.Error("DalnezaMenu.AddMenuItem() failed to get HelpAbout language resource; reverting to English.", e);
                menuText = Resources.Shell.Strings.SystemMenuHelpAbout1;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different caption. If an override throws either of
        /// the two exception types caught above, the unformatted string is used.
        /// </summary>
        protected virtual string FormatHelpAboutMenuText()
        {
            return string.Format(Resources.Shell.Strings.SystemMenuHelpAbout1, ClientStation.Resources.GetString("Application_Name"));
        }

        public void AddDynamicMenuItem(IMenuItemModel menuItem)
        {
            // Handlers are attached even to placeholders that are held back below and never enter
            // the list.
            AssignEventHandlers(menuItem);
            if (MustBeRepositionedLater(menuItem))
            {
                // Dictionary.Add throws if the same placeholder id is held back twice.
                MergedDynamicLevel0MenuItemId.Add(menuItem.MenuItemId, menuItem.Type);
            }
            else
            {
                this.InsertMenuItem(menuItem);
            }
        }

        public bool MenuItemHasSubMenu(IMenuItemModel item)
        {
            return MenuItemHasSubMenu(item.MenuItemId);
        }

        /// <summary>
        /// Scans the list in order and returns true as soon as any item names this id as its
        /// parent.
        /// </summary>
        public bool MenuItemHasSubMenu(int menuItemId)
        {
            foreach (IMenuItemModel item in _menuItemList)
            {
                if (item.ParentMenuItemID == menuItemId)
                    return true;
            }

            return false;
        }

        public void InsertMenuItem(IMenuItemModel item)
        {
            // Null items are ignored and duplicates are not checked, so the same instance can be
            // added twice.
            if (MenuItemList == null || item == null)
                return;
            MenuItemList.Add(item);
        }

        public void RemoveMenuItem(IMenuItemModel item)
        {
            if (MenuItemList == null || item == null)
                return;
            MenuItemList.Remove(item);
        }

        /// <summary>
        /// Handlers are detached before the items are disposed, so the model keeps no subscriptions
        /// to them. The placeholder map is emptied as well.
        /// </summary>
        public void Clear()
        {
            foreach (IMenuItemModel menuItem in MenuItemList)
            {
                RemoveEventHandlers(menuItem);
            }
            MenuItemList.ClearAndDispose();
            MergedDynamicLevel0MenuItemId.Clear();
        }

        public void RefreshMenuContents()
        {
            // Repositioning must finish before the sort, because it changes MenuLevel, the primary
            // sort key.
            foreach (IMenuItemModel menuItem in _menuItemList)
            {
                RepositionFromPlaceholderDynamicMenuItemToRealSystemMenuItem(menuItem);
                UpdateDynamicPlaceholdersIfSystemMenuNotPresent(menuItem);
            }
            this._menuItemList.Sort();
            this.OnPropertyChanged(MenuModelProperties.MenuItemList);
        }

        public virtual IMenuItemModel Search(SystemMenuItem menuItemId)
        {
            return Search((int)menuItemId);
        }

        public IMenuItemModel Search(int menuItemId)
        {
            foreach (IMenuItemModel item in _menuItemList)
            {
                if (item.MenuItemId == menuItemId)
                    return item;
            }
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Applies only when the item's root id belongs to a held-back placeholder. Example: Tools
        /// placeholder 900 is held back, and an item has root 900, parent 900 and level 1. If the
        /// system Tools entry has id T, level L and root R, the item gets parent T, level 1 + L and
        /// root R. A deeper item with parent 901 keeps its parent but gets the same level shift and
        /// root. If the system entry cannot be found, nothing changes.
        /// </summary>
        private void RepositionFromPlaceholderDynamicMenuItemToRealSystemMenuItem(IMenuItemModel menuItem)
        {
            if (MergedDynamicLevel0MenuItemId.ContainsKey(menuItem.Level0MenuItemID))
            {
                IMenuItemModel parentMenuItem = null;
                switch (MergedDynamicLevel0MenuItemId[menuItem.Level0MenuItemID])
                {
                    case MenuItemType.Tools:
                        parentMenuItem = Search(SystemMenuItem.MenuTools);
                        break;
                    case MenuItemType.Help:
                        parentMenuItem = Search(SystemMenuItem.MenuHelp);
                        break;
                    case MenuItemType.Trading:
                        parentMenuItem = Search(SystemMenuItem.MenuTrading);
                        break;
                }
                if (parentMenuItem != null)
                {
                    if (menuItem.ParentMenuItemID == menuItem.Level0MenuItemID)
                    {
                        menuItem.ParentMenuItemID = parentMenuItem.MenuItemId;
                    }
                    menuItem.MenuLevel += parentMenuItem.MenuLevel;
                    menuItem.Level0MenuItemID = parentMenuItem.Level0MenuItemID;
                }
            }
        }

        /// <summary>
        /// When no system Help, Trading or Tools entry exists, an item of that type gets the
        /// standard localized caption instead of its own text. Only the first matching condition
        /// applies.
        /// </summary>
        private void UpdateDynamicPlaceholdersIfSystemMenuNotPresent(IMenuItemModel menuItem)
        {
            if ((menuItem.Type == MenuItemType.Help) && Search(SystemMenuItem.MenuHelp)==null)
            {
                menuItem.Text = Resources.Shell.Strings.SystemMenuHelp;
            }
            else if ((menuItem.Type == MenuItemType.Trading) && Search(SystemMenuItem.MenuTrading) == null)
            {
                menuItem.Text = Resources.Shell.Strings.SystemMenuTrading;
            }
            else if ((menuItem.Type == MenuItemType.Tools) && Search(SystemMenuItem.MenuTools) == null)
            {
                menuItem.Text = Resources.Shell.Strings.SystemMenuTools;
            }
        }

        private bool MustBeRepositionedLater(IMenuItemModel menuItem)
        {
            // Trading entries are held back only at level 0. Tools and Help entries of any level
            // are held back whenever the matching system entry is present.
            return ((menuItem.MenuLevel == 0) && (menuItem.Type == MenuItemType.Trading) && (Search(SystemMenuItem.MenuTrading) != null)) ||
                ((menuItem.Type == MenuItemType.Tools) && (Search(SystemMenuItem.MenuTools) != null)) ||
                ((menuItem.Type == MenuItemType.Help) && (Search(SystemMenuItem.MenuHelp) != null));
        }

        /// <summary>
        /// Only BeforeExecute and Execute are relayed, and RemoveEventHandlers detaches the same
        /// pair.
        /// </summary>
        private void AssignEventHandlers(IMenuItemModel menuItem)
        {
            menuItem.BeforeExecute += OnBeforeMenuItemExecute;
            menuItem.Execute += OnMenuItemExecute;
        }

        private void RemoveEventHandlers(IMenuItemModel menuItem)
        {
            menuItem.BeforeExecute -= OnBeforeMenuItemExecute;
            menuItem.Execute -= OnMenuItemExecute;
        }

        private IMenuItemModel AddMenuItem(SystemMenuItem itemId, string text, int menuLevel, int level0MenuItemID, int parentMenuItemID, int sortOrder,
         MenuItemType type, int imageIndex, string longText, bool isCheckable, MenuItemSize size, MenuItemPriority priority)
        {
            IMenuItemModel menuItem = MenuFactory.CreateMenuItemModel((int)itemId, text, longText, menuLevel, level0MenuItemID, parentMenuItemID, sortOrder,
              type, ImageList, ImageLargeList, imageIndex, true, true, isCheckable, size, priority);
            AssignEventHandlers(menuItem);

            return menuItem;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Casts the sender to IMenuItemModel and re-raises the event with the model as sender, but
        /// only when the model event has subscribers.
        /// </summary>
        private void OnBeforeMenuItemExecute(object sender, EventArgs e)
        {
            if (BeforeMenuItemExecute != null)
            {
                BeforeMenuItemExecute(this, new MenuModelExecuteEventArgs((IMenuItemModel)sender));
            }
        }

        private void OnMenuItemExecute(object sender, EventArgs e)
        {
            if (MenuItemExecute != null)
            {
                MenuItemExecute(this, new MenuModelExecuteEventArgs((IMenuItemModel)sender));
            }
        }

        private void OnAfterMenuItemExecute(object sender, EventArgs e)
        {
            if (AfterMenuItemExecute != null)
            {
                AfterMenuItemExecute(this, new MenuModelExecuteEventArgs((IMenuItemModel)sender));
            }
        }

        public void OnBrandingExecute()
        {
            BrandingExecute.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion

        #region DisposableNotifyPropertyChanged Implementation

        /// <summary>
        /// Clearing events on disposal also clears the menu: items are unhooked and disposed, and
        /// the placeholder map is emptied.
        /// </summary>
        protected override void DoClearEvents()
        {
            Clear();
        }

        #endregion
    }
}
