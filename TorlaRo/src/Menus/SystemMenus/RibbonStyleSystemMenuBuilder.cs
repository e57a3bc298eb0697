/*
 * Builds the shell's system menu into an IMenuModel by a fixed sequence of AddSystemMenuItem
 * calls, each giving an item, its caption, an order value, a root, a parent and a menuId. Build
 * adds three top-level entries, each naming itself as root and parent, and hands the first two to
 * static helpers that nest items beneath them. Each helper follows the same pattern: it adds an
 * item, then immediately adds that item's children with it as parent. In these calls the order
 * value rises by one per nesting level: 0 for top entries, 1 under them, 2 and 3 deeper. ISettings
 * is read only to decide whether the change-password item is added.
 */
using System;using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Dalneza.FrontEnd.ClientStation.Extensions;
using StringResources=Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings;
using ShellStringResources=Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings;

namespace Dalneza.FrontEnd.ClientStation.Menus.SystemMenus
{
    /// <summary>
    /// Uses a ribbon style to build the shell's default system menu
    /// </summary>
    internal class RibbonStyleSystemMenuBuilder
    {
        /// <summary>
        /// Adds the File entry and its subtree, then the second top entry and its subtree, then a
        /// closing MergeEnd label, so the subtrees are filled before that last label is added.
        /// </summary>
        public void Build(ISettings settings, IMenuModel systemMenu)
        {
            // The resource handler is fetched once and passed to every helper; each one calls
            // GetIconIndex on it to turn a SystemIcon into the icon index.
            var rh = ClientStation.Resources;

            // The top entry is of Menu type at order 0, with menuId -2 and Normal priority; the
            // second top entry below uses -1 and High priority.
            systemMenu.AddSystemMenuItem(SystemMenuItem.NoFile, StringResources.SystemMenuFile, order: 0, root: (int)SystemMenuItem.NoFile, parent: (int)SystemMenuItem.NoFile, menuId: -2, type: MenuItemType.Menu, iconIndex: -1, size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            // Passing NoFile as both root and parent places every item AddFileMenu adds directly
            // under this entry.
            AddFileMenu(settings, systemMenu, rh, SystemMenuItem.NoFile, SystemMenuItem.NoFile);

            systemMenu.AddSystemMenuItem(SystemMenuItem.NoTrading, ShellStringResources.SystemMenuTrading, order: 0, root: (int)SystemMenuItem.NoTrading, parent: (int)SystemMenuItem.NoTrading, menuId: -1, type: MenuItemType.Menu, iconIndex: -1, size: MenuItemSize.Large, priority: MenuItemPriority.High);
            // The 99 is not an order level: AddPlatformMenu passes its order argument on as the
            // Platform item's menuId and fixes that item's order at 1.
            AddPlatformMenu(systemMenu, rh, SystemMenuItem.NoTrading, SystemMenuItem.NoTrading, 99);

            // MergeEnd has a null caption, order 0 (passed by position), Label type and Small
            // size.
            systemMenu.AddSystemMenuItem(SystemMenuItem.MergeEnd, null, 0, root: (int)SystemMenuItem.MergeEnd, parent: (int)SystemMenuItem.MergeEnd, menuId: 0, type: MenuItemType.Label, iconIndex: -1, size: MenuItemSize.Small, priority: MenuItemPriority.Normal);
        }

        /// <summary>
        /// Adds the File entry's own items at order 1 under parent and calls a helper right after
        /// each item that owns a sub-menu, passing that item as the new parent while root stays
        /// unchanged. At this level menuIds run 0, 2, 3, 4, 5, 6, 7, 9, 10 and on to 15; the
        /// children of each sub-menu number their own menuIds from 0.
        /// </summary>
        private static void AddFileMenu(ISettings settings, IMenuModel systemMenu, ResourceHandler rh, SystemMenuItem root, SystemMenuItem parent)
        {
            #region File Menu

            systemMenu.AddSystemMenuItem(SystemMenuItem.FileWorkspace, StringResources.Workspace, order: 1, root: (int)root, parent: (int)parent, menuId: 0, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Workspace), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            // The workspace items get FileWorkspace as parent, so they nest one level below the
            // label just added.
            AddWorkSpaceMenu(systemMenu, rh, root, SystemMenuItem.FileWorkspace);
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileSave, StringResources.SystemMenuFileSave, order: 1, root: (int)root, parent: (int)parent, menuId: 2, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.FileSave), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileSaveAs, StringResources.SystemMenuFileSaveAs, order: 1, root: (int)root, parent: (int)parent, menuId: 3, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.FileSaveAs), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);

            // Every separator uses the same SystemMenuItem.Separator value and the literal caption
            // "Separator". Within one parent they differ only by menuId, here 4, later 6 and 9.
            systemMenu.AddSystemMenuItem(SystemMenuItem.Separator, "Separator", order: 1, root: (int)root, parent: (int)parent, menuId: 4, type: MenuItemType.Separator, iconIndex: -1, size: MenuItemSize.Small, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileView, StringResources.SystemMenuView, order: 1, root: (int)root, parent: (int)parent, menuId: 5, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.FileView), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            AddViewMenu(systemMenu, rh, root, SystemMenuItem.FileView);

            systemMenu.AddSystemMenuItem(SystemMenuItem.Separator, "Separator", order: 1, root: (int)root, parent: (int)parent, menuId: 6, type: MenuItemType.Separator, iconIndex: -1, size: MenuItemSize.Small, priority: MenuItemPriority.Normal);

            // FileOptions has an empty caption, no icon (-1) and High priority; its two print
            // items are added inline just below with FileOptions as parent at order 2, not through
            // a helper.
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileOptions, string.Empty, order: 1, root: (int)root, parent: (int)parent, menuId: 7, type: MenuItemType.Label, iconIndex: -1, size: MenuItemSize.Large, priority: MenuItemPriority.High);
            systemMenu.AddSystemMenuItem(SystemMenuItem.FilePrint, StringResources.SystemMenuFilePrint, order: 2, root: (int)root, parent: (int)SystemMenuItem.FileOptions, menuId: 0, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.FilePrint), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.FilePrintPreview, StringResources.SystemMenuFilePrintPreview, order: 2, root: (int)root, parent: (int)SystemMenuItem.FileOptions, menuId: 1, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.FilePrintPreview), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);

            systemMenu.AddSystemMenuItem(SystemMenuItem.Separator, "Separator", order: 1, root: (int)root, parent: (int)parent, menuId: 9, type: MenuItemType.Separator, iconIndex: -1, size: MenuItemSize.Small, priority: MenuItemPriority.Normal);
            // This item uses the same caption resource and icon as PlatformEnableTrading under the
            // second top entry. FileLogin and PlatformLogin likewise share a caption and icon, so
            // each command appears under both top entries.
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileEnableTrading, StringResources.SystemMenuToolsEnableTrading, order: 1, root: (int)root, parent: (int)parent, menuId: 10, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.EnableTrading), size: MenuItemSize.Large, priority: MenuItemPriority.High);
            // FileTrading, like FileOptions, has an empty caption and no icon; AddOptionsMenu
            // fills it and receives settings for the federated check.
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileTrading, string.Empty, order: 1, root: (int)root, parent: (int)parent, menuId: 11, type: MenuItemType.Label, iconIndex: -1, size: MenuItemSize.Large, priority: MenuItemPriority.High);
            AddOptionsMenu(settings, systemMenu, rh, root, SystemMenuItem.FileTrading);
            systemMenu.AddSystemMenuItem(SystemMenuItem.FilePopUpTradeConfirmations, StringResources.SystemMenuViewTradeConfirmations, order: 1, root: (int)root, parent: (int)parent, menuId: 12, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Confirmations), size: MenuItemSize.Large, priority: MenuItemPriority.High);
            systemMenu.AddSystemMenuItem(SystemMenuItem.ToolsKeybindings, StringResources.SystemMenuToolsKeybindings, order: 1, root: (int)root, parent: (int)parent, menuId: 13, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Keybindings), size: MenuItemSize.Large, priority: MenuItemPriority.High);

            systemMenu.AddSystemMenuItem(SystemMenuItem.FileLogin, StringResources.SystemMenuFileLogin, order: 1, root: (int)root, parent: (int)parent, menuId: 14, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Login), size: MenuItemSize.Large, priority: MenuItemPriority.High);
            // FileExit takes a literal icon index instead of a GetIconIndex lookup and is the only
            // Small item at this level.
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileExit, StringResources.SystemMenuFileExit, order: 1, root: (int)root, parent: (int)parent, menuId: 15, type: MenuItemType.Label, iconIndex: 14, size: MenuItemSize.Small, priority: MenuItemPriority.Normal);
            #endregion
        }

        /// <summary>
        /// Adds five items at order 2 under parent with menuIds 0 to 4, a separator at 3. Both
        /// "new" items share the WorkspaceNew icon and the properties item reuses the Workspace
        /// icon.
        /// </summary>
        private static void AddWorkSpaceMenu(IMenuModel systemMenu, ResourceHandler rh, SystemMenuItem root, SystemMenuItem parent)
        {
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileOpen, StringResources.SystemMenuFileOpen, order: 2, root: (int)root, parent: (int)parent, menuId: 0, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.FileOpen), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.WorkspaceNewEmpty, StringResources.SystemMenuFileNewEmptyWorkspace, order: 2, root: (int)root, parent: (int)parent, menuId: 1, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.WorkspaceNew), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.FileNew, StringResources.SystemMenuFileNew, order: 2, root: (int)root, parent: (int)parent, menuId: 2, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.WorkspaceNew), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.Separator, "Separator", order: 2, root: (int)root, parent: (int)parent, menuId: 3, type: MenuItemType.Separator, iconIndex: -1, size: MenuItemSize.Small, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.WorkspaceOpenVSProperties, StringResources.SystemMenuFileProperties, order: 2, root: (int)root, parent: (int)parent, menuId: 4, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Workspace), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
        }

        /// <summary>
        /// Adds three Small items (add, clone, delete) with menuIds 0 to 2, a separator at 3, then
        /// a Large properties item at 4 that reuses the FileView icon.
        /// </summary>
        private static void AddViewMenu(IMenuModel systemMenu, ResourceHandler rh, SystemMenuItem root, SystemMenuItem parent)
        {
            systemMenu.AddSystemMenuItem(SystemMenuItem.NewViewAdd, StringResources.SystemMenuViewAdd, order: 2, root: (int)root, parent: (int)parent, menuId: 0, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.ViewAdd), size: MenuItemSize.Small, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.NewViewClone, StringResources.SystemMenuViewClone, order: 2, root: (int)root, parent: (int)parent, menuId: 1, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.ViewClone), size: MenuItemSize.Small, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.NewViewDelete, StringResources.SystemMenuViewDelete, order: 2, root: (int)root, parent: (int)parent, menuId: 2, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.ViewDelete), size: MenuItemSize.Small, priority: MenuItemPriority.Normal);

            systemMenu.AddSystemMenuItem(SystemMenuItem.Separator, "Separator", order: 2, root: (int)root, parent: (int)parent, menuId: 3, type: MenuItemType.Separator, iconIndex: -1, size: MenuItemSize.Small, priority: MenuItemPriority.Normal);

            systemMenu.AddSystemMenuItem(SystemMenuItem.ViewProperties, StringResources.SystemMenuViewProperties, order: 2, root: (int)root, parent: (int)parent, menuId: 4, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.FileView), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
        }

        /// <summary>
        /// Adds the options item (menuId 0), the change-password item (menuId 1) only when
        /// settings.IsFederated is false, then the non-tradable item (menuId 3). When federated,
        /// the menuIds present are 0 and 3; otherwise 0, 1 and 3.
        /// </summary>
        private static void AddOptionsMenu(ISettings settings, IMenuModel systemMenu, ResourceHandler rh, SystemMenuItem root, SystemMenuItem parent)
        {
            systemMenu.AddSystemMenuItem(SystemMenuItem.FilePopUpTradeSetting, StringResources.SystemMenuToolsOption, order: 2, root: (int)root, parent: (int)parent, menuId: 0, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Options), size: MenuItemSize.Large, priority: MenuItemPriority.High);

            if (!settings.IsFederated)
            {
                // This call and the next pass visible: true explicitly; the other calls in this
                // builder do not pass visible.
                systemMenu.AddSystemMenuItem(SystemMenuItem.ToolsChangePassword, StringResources.SystemMenuChangePassword, order: 2, root: (int)root, parent: (int)parent, menuId: 1, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.ChangePassword), visible: true, size: MenuItemSize.Large, priority: MenuItemPriority.High);
            }
            systemMenu.AddSystemMenuItem(SystemMenuItem.ToolsEnableNonTradableInstrument, StringResources.SystemMenuToolsEnableNonTradableInstruments, order: 2, root: (int)root, parent: (int)parent, menuId: 3, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.EnableNonTradable), visible: true, size: MenuItemSize.Large, priority: MenuItemPriority.High);
        }

        /// <summary>
        /// Adds Platform at order 1 under parent, using the order argument as its menuId. Its
        /// children go in at order 2 with menuIds 0 to 4: module, the help group, options,
        /// enable-trading and login. The help group's own order-3 children are added before the
        /// later Platform children.
        /// </summary>
        private void AddPlatformMenu(IMenuModel systemMenu, ResourceHandler rh, SystemMenuItem root, SystemMenuItem parent, int order)
        {
            systemMenu.AddSystemMenuItem(SystemMenuItem.Platform, StringResources.SystemMenuPlatform, order: 1, root: (int)root, parent: (int)parent, menuId: order, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Platform), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.ModuleMenu, StringResources.SystemMenuModule, order: 2, root: (int)root, parent: (int)SystemMenuItem.Platform, menuId: 0, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Platform), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            // HelpGroup is a Menu-type entry with a null caption and no icon; the next four calls
            // add their items under it.
            systemMenu.AddSystemMenuItem(SystemMenuItem.HelpGroup, null, order: 2, root: (int)root, parent: (int)SystemMenuItem.Platform, menuId: 1, type: MenuItemType.Menu, iconIndex: -1, size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            // Under HelpGroup the menuIds are -99 for Help, then 99, 100 and 101 for the
            // separator, the disclaimer and About.
            systemMenu.AddSystemMenuItem(SystemMenuItem.Help, StringResources.SystemMenuHelp, order: 3, root: (int)root, parent: (int)SystemMenuItem.HelpGroup, menuId: -99, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Help), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.Separator, "Separator", order: 3, root: (int)root, parent: (int)SystemMenuItem.HelpGroup, menuId: 99, type: MenuItemType.Separator, iconIndex: -1, size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            // The disclaimer caption comes from ClientStation.Strings, not the shell resource
            // strings used for the other captions.
            systemMenu.AddSystemMenuItem(SystemMenuItem.DataDisclaimer, ClientStation.Strings.DataDisclaimerLabel, order: 3, root: (int)root, parent: (int)SystemMenuItem.HelpGroup, menuId: 100, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.About), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.HelpAbout, StringResources.SystemMenuHelpAbout1, order: 3, root: (int)root, parent: (int)SystemMenuItem.HelpGroup, menuId: 101, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.About), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.PlatformOptions, StringResources.SystemMenuToolsTradeSettings, order: 2, root: (int)root, parent: (int)SystemMenuItem.Platform, menuId: 2, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.PlatformOptions), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.PlatformEnableTrading, StringResources.SystemMenuToolsEnableTrading, order: 2, root: (int)root, parent: (int)SystemMenuItem.Platform, menuId: 3, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.EnableTrading), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
            systemMenu.AddSystemMenuItem(SystemMenuItem.PlatformLogin, StringResources.SystemMenuFileLogin, order: 2, root: (int)root, parent: (int)SystemMenuItem.Platform, menuId: 4, type: MenuItemType.Label, iconIndex: rh.GetIconIndex(SystemIcon.Login), size: MenuItemSize.Large, priority: MenuItemPriority.Normal);
        }
    }
}
