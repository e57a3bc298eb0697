/*
 * Creates the main menu model and the ribbon adapter that displays it. CreateMenu initialises a
 * MenuModel and lets RibbonStyleSystemMenuBuilder add the system entries. It can then merge
 * dynamic entries described by MenuItemInfo records, and finally calls RefreshMenuContents to
 * reposition and sort everything. CreateMenuAdapter loads the ribbon assembly by name, creates its
 * adapter through reflection, and initialises it with the model, three branding logos and the
 * settings. The static CreateMenuItemModel overloads build MenuItemModel instances, and MenuModel
 * also uses them for its system entries.
 */
using Dalneza.FrontEnd.ClientStation.Extensions;
using Dalneza.FrontEnd.ClientStation.Menus.SystemMenus;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    /// <summary>
    /// Factory class creating system and other menus.
    /// </summary>
    public class MenuFactory
    {
        private const string RibbonMenuAssembly = "DalnezaRibbonUI";
        private const string DalnezaRibbonMenuClassFullName = "Dalneza.FrontEnd.ClientStation.RibbonUI.RibbonAdapter";

        /// <summary>
        /// Attaches a new Ribbon / MenuAdapter instance containing the DataSource of the param menu.
        /// Creates the branding model and attaches it to the MenuAdapter created.
        /// </summary>
        public IMenuAdapter CreateMenuAdapter(IMenuModel menu, IShellSettings settings)
        {
            // Create instance of Ribbon
            var ribbonMenuAssemblyToLoad = new AssemblyName { Name = RibbonMenuAssembly };
            // Assembly.Load throws if the assembly cannot be found. CreateInstance returns null
            // when the type is missing, and the as cast yields null when the object does not
            // implement IMenuAdapter; both null cases are handled below.
            Assembly ribbonMenuAssembly = Assembly.Load(ribbonMenuAssemblyToLoad);
            IMenuAdapter ribbonPanel = ribbonMenuAssembly.CreateInstance(DalnezaRibbonMenuClassFullName) as IMenuAdapter;

            if (ribbonPanel == null)
            {
                ClientStation.Log.Error("Failed to instanciate the Ribbon Menu");
                // When the ribbon type cannot be created, callers receive null rather than an
                // exception.
                return null;
            }

            var branding = new MenuBrandingModel
                {
                    LogoOne = ClientStation.Resources.GetImage(ImageType.LogoOne),
                    LogoTwo = ClientStation.Resources.GetImage(ImageType.ITGLogo),
                    LogoThree = ClientStation.Resources.GetImage(ImageType.CompanyLogo)
                };

            ribbonPanel.Init(menu, branding, settings);
            return ribbonPanel;
        }

        public IMenuModel CreateMenu(IShellSettings settings, bool loadDynamic, IModuleHandler moduleHandler,
          IEnumerable<MenuItemInfo> menuItemList)
        {
            // Create DalnezaMenu
            IMenuModel menu = new MenuModel();
            menu.Init(settings);

            // System entries must already be in the model before dynamic ones are added.
            // AddDynamicMenuItem searches for the system Tools, Help and Trading entries to decide
            // which dynamic entries to hold back for repositioning.
            BuildSystemMenu(settings, menu);
            if (loadDynamic) AddDynamicMenu(menuItemList, menu);

            // Moves held-back children under the system entries and sorts by level and then sort
            // order. Without this call the list stays in insertion order.
            menu.RefreshMenuContents();

            return menu;
        }

        private void BuildSystemMenu(IShellSettings settings, IMenuModel menuModel)
        {
            var systemMenuBuilder = new RibbonStyleSystemMenuBuilder();
            systemMenuBuilder.Build(settings, menuModel);
        }

        private static void AddDynamicMenu(IEnumerable<MenuItemInfo> menuList, IMenuModel menuModel)
        {
            if (menuList == null)
                return;

            foreach (MenuItemInfo menuItem in menuList)
            {
                // An entry of type 0 is skipped when no entry in the list names it as parent; for
                // example, Id 12 is skipped if no entry has ParentId 12. The check scans the whole
                // list for each entry.
                if (menuItem.Type == 0 && !menuList.Any(i => i.ParentId == menuItem.Id))
                    continue;

                int imageIndex;
                bool imageIsBig;
                // The sign of IconId picks the mapping. 0 means no image (index -1). A positive
                // value such as 7 gives GetIconIndex(7) with imageIsBig true. A negative value
                // such as -7 gives GetIconIndex(7) with imageIsBig false.
                if (menuItem.IconId == 0)
                {
                    imageIndex = -1; //there is no image for this menu item
                    imageIsBig = false;
                }
                else if (menuItem.IconId > 0)
                {
                    imageIndex = ClientStation.Resources.GetIconIndex(menuItem.IconId);
                    imageIsBig = true;
                }
                else
                {
                    imageIndex = ClientStation.Resources.GetIconIndex(-menuItem.IconId);
                    imageIsBig = false;
                }

                // imageIsBig is passed in the iconVisible position, so only positive IconIds
                // produce a visible icon. Every dynamic entry is created visible, not checkable,
                // Large, and with RibbonTab priority.
                var menuItemModel = CreateMenuItemModel(
                    menuItem.Id, menuItem.Text, menuItem.LongText,
                    menuItem.MenuLevel, menuItem.Level0Id, menuItem.ParentId, menuItem.SortOrder, (MenuItemType)menuItem.Type,
                    menuModel.ImageList, menuModel.ImageLargeList, imageIndex,
                    true, imageIsBig, false, MenuItemSize.Large, MenuItemPriority.RibbonTab);

                menuModel.AddDynamicMenuItem(menuItemModel);
                // This is set after the model has taken the item, including when the item is held
                // back as a placeholder rather than inserted into the list.
                menuItemModel.ModuleItemId = menuItem.ModuleItemId;
            }
        }

        /// <summary>
        /// A standalone entry (its own root and parent) in the given sorting group, placed by its
        /// position; used for entries outside the menu tree such as the recently used workspaces.
        /// </summary>
        public static IMenuItemModel CreateMenuItemModel(int id, string text, string longText, int iconIndex, int sortingGroup, int order, int position, MenuItemType menuType)
        {
            // sortingGroup becomes MenuLevel and position becomes SortOrder, so CompareTo orders
            // these entries by group and then by position. order becomes Level0MenuItemID, and id
            // is reused as the parent id. The icon is visible only for iconIndex >= 0; for
            // example, -1 gives no icon.
            return CreateMenuItemModel(id, text, longText, sortingGroup, order, id, position, menuType, ClientStation.Resources.Icons,
              ClientStation.Resources.LargeIcons, iconIndex, true, iconIndex >= 0, false, MenuItemSize.Small, MenuItemPriority.Normal);
        }

        public static IMenuItemModel CreateMenuItemModel(int menuItemId, string text, string longText, int menuLevel,
          int level0MenuItemId, int parentMenuItemId, int sortOrder, MenuItemType type, ImageList imageList,
          ImageList imageLargeList, int imageIndex, bool visible, bool iconVisible, bool isCheckable, MenuItemSize size, MenuItemPriority priority)
        {
            return new MenuItemModel(menuItemId, text, longText, menuLevel, level0MenuItemId, parentMenuItemId, sortOrder,
              type, imageList, imageLargeList, imageIndex, visible, iconVisible, isCheckable, size, priority);
        }
    }
}
