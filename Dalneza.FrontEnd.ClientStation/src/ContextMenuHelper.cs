/*
 * Builds the client station's WinForms context menus and a toolkit-neutral menu model from them.
 * It styles, resets and tears down a ContextMenuStrip, fills the "Modules" section for selected
 * instruments, an account or a client, and builds the submenus for user grouping, highlight
 * duration and module linking, plus the standard edit and window items. For instruments, the
 * public overloads turn the selection into compatibility flags and (instrument type mask,
 * tradable) pairs. GetModules asks the shell for matching modules, filters them and sorts them.
 * PopulateItemsToAdd sorts them into categories, with null entries standing for separators, and
 * PopulateMenu or AddModuleItemsSection turns that list into menu items grouped under level-0
 * parent entries. The submenus keep the caller's handler in the top item's Tag, and the private
 * click handlers read it back through OwnerItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Menu;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// public static methods to build context menus.
    /// </summary>
    public static class ContextMenuHelper
    {
        /// <summary>
        /// These expression-bodied shortcuts read the ClientStation static members again on every
        /// access, so they always reflect the current Resources, Shell and Strings instances rather
        /// than values captured at type initialization.
        /// </summary>
        private static ResourceHandler Resources => ClientStation.Resources;
        private static IShell Shell => ClientStation.Shell;
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;

        /// <summary>
        /// Module names that GetModules removes unless includeDialogModules is true. The match uses
        /// List.Contains, so it is exact and case-sensitive.
        /// </summary>
        private static readonly List<string> s_dialogModeModules = new List<string>
        {
            "Trade.ContractOptions.AdvancedTradeDialog",
            "Trade.Forex.OptionsDialog"
        };

        /// <summary>
        /// In PopulateItemsToAdd, a stock-category module whose CompatibleInstruments lie entirely
        /// inside this mask is given a different category, depending on the preferred instrument
        /// type.
        /// </summary>
        private const InstrumentTypes StrategyTradableInstrumentTypes = InstrumentTypes.ForexOptionsAll;

        /// <summary>
        /// GetModules always removes any module that has at least one of these attribute bits set,
        /// whatever the caller asked for.
        /// </summary>
        private const ObjectAttributes UnitTestModuleAttributes = (ObjectAttributes)67108992;

        #region Context Menu Initialization methods

        /// <summary>
        /// Sets up the context menu drawing specific to the instance of the control, loosing any per theme customization.
        /// </summary>
        /// <param name="menu"></param>
        public static void InitializeContextMenu(ContextMenuStrip menu)
        {
            // Delegates using the current theme style.
            InitializeContextMenu(menu, Resources.ThemeStyle);
        }

        /// <summary>
        /// Every call assigns the shared icon list and a fresh renderer with a new color table,
        /// which replaces any renderer set on this menu instance earlier.
        /// </summary>
        private static void InitializeContextMenu(ContextMenuStrip menu, ThemeStyle style)
        {
            menu.ImageList = Resources.Icons;
            menu.Renderer = new ClientStationToolStripRenderer(new ClientStationColorTable());          
        }

        /// <summary>
        /// Resets the context menu to its default drawing state, good for resetting the drawing after modifying a theme object per control instance.
        /// </summary>
        /// <param name="menu"></param>
        public static void ResetContextMenu(ContextMenuStrip menu)
        {
            // A null menu, or one without an item collection, is left alone.
            if ((menu == null) || (menu.Items == null))
            {
                return;
            }

            // A menu that was never initialized gets its image list and renderer here first, so a
            // reset also works as first-time setup.
            if (menu.ImageList == null)
            {
                InitializeContextMenu(menu);
            }

            // The items are copied out so they can be disposed after the collection is cleared,
            // not while menu.Items is being enumerated.
            var items = new List<ToolStripItem>();
            foreach (ToolStripItem item in menu.Items)
            {
                items.Add(item);

            }

            // Clearing first detaches the items from the menu, so disposing them afterwards cannot
            // change the collection that was just walked.
            menu.Items.Clear();
            foreach (ToolStripItem item in items)
            {
                item.Dispose();
            }
        }

        /// <summary>
        /// Destructive to the context menu, will make it completely unusable.
        /// </summary>
        /// <param name="menu"></param>
        public static void TearDownContextMenu(ContextMenuStrip menu)
        {
            if ((menu == null) || (menu.Items == null))
            {
                return;
            }

            // Removing the image list and renderer is what leaves the menu unusable until
            // InitializeContextMenu runs again.
            menu.ImageList = null;
            menu.Renderer = null;

            // The walk goes from the last index down, so indexes not yet visited stay valid even
            // if disposing an item removes it from the collection.
            for (int item_index = menu.Items.Count - 1; item_index >= 0; item_index--)
            {
                menu.Items[item_index].Dispose();
            }

            // Clears whatever items remain after disposal.
            menu.Items.Clear();
        }
#endregion

        /// <summary>
        /// Maps one instrument to the strictest compatibility level it meets. The checks run in
        /// order, so an instrument that is both tradable and in Mits yields TradableRequired, and
        /// one that is neither yields AllowNoInstrument.
        /// </summary>
        private static CompatibleParameters GetCompatibleInstrumentKind(InstrumentData instrument)
        {
            CompatibleParameters compatibleInstrumentType;

            if (instrument.IsTradable)
            {
                compatibleInstrumentType = CompatibleParameters.TradableRequired;
            }
            else if (instrument.IsInMits)
            {
                compatibleInstrumentType = CompatibleParameters.InMitsRequired;
            }
            else
            {
                compatibleInstrumentType = CompatibleParameters.AllowNoInstrument;
            }

            return compatibleInstrumentType;
        }

        /// <summary>
        /// Adds the "Modules" section of the right click menu for instrument objects.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="imageList"></param>
        /// <param name="instrument"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public static int AddModulesMenuSection(ToolStripItemCollection menu, ImageList imageList, InstrumentData instrument, EventHandler handler, ModuleItem thisItem)
        {
            // Wraps the single instrument in a one-element array and supplies a placement function
            // that returns NoChange for every module, so no module is hidden or promoted.
            return AddModulesMenuSection(menu, imageList, new[] { instrument }, handler, thisItem, mi => ModulePlacementInMenu.NoChange);
        }

        /// <summary>
        /// Wraps the instrument in an array and routes it through the state-provider overload, so
        /// the provider can hide or promote its own module.
        /// </summary>
        public static int AddModulesMenuSection(ToolStripItemCollection menu, ImageList imageList, InstrumentData instrument, EventHandler handler, ModuleItem thisItem, IInstrumentStateProvider stateProvider)
        {
            return AddModulesMenuSection(menu, imageList, new[] { instrument }, handler, thisItem, stateProvider);
        }
        /// <summary>
        /// Adds the "Modules" section of the right click menu for Instrument objects.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="imageList"></param>
        /// <param name="selected"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public static int AddModulesMenuSection(ToolStripItemCollection menu, ImageList imageList, IList<InstrumentData> selected, EventHandler handler, ModuleItem thisItem, IInstrumentStateProvider stateProvider)
        {
            // A null or empty selection adds nothing and returns 0. A null provider falls through
            // to NoChange placement.
            if (selected != null && selected.Count > 0 )
            {
                if (stateProvider != null)
                {
                    ModulePlacementFunction func;
                    // With one selection, that instrument's open state decides the provider's own
                    // module: Promote when it is open, Hide otherwise. With several, inAlert is
                    // false, so the provider's module is hidden and all other modules are
                    // unchanged.
                    if (selected.Count == 1)
                    {
                        var data = selected[0];
                        // An invalid single selection returns 0 before the provider is queried.
                        if (data == null || !data.IsValid)
                            return 0;

                        // The open state is read once, while the menu is built; the lambda
                        // captures this value, not a live query.
                        var isOpen = stateProvider.GetInstrumentOpen(data);

                        func = mi => AlertAndCorrectModule(isOpen, mi.ModuleName, stateProvider.ModuleName);
                    }
                    else
                    {
                        func = mi => AlertAndCorrectModule(false, mi.ModuleName, stateProvider.ModuleName);
                    }

                    return AddModulesMenuSection(menu, imageList, selected, handler, thisItem, func);
                }
                return AddModulesMenuSection(menu, imageList, selected, handler, thisItem, o => ModulePlacementInMenu.NoChange);
            }

            return 0;
        }

        /// <summary>
        /// Adds the "Modules" section of the right click menu for Instrument objects.
        /// </summary>
        /// <param name="menu">The menu to add to.</param>
        /// <param name="imageList">The images used by the menu.</param>
        /// <param name="selected">Items selected.</param>
        /// <param name="handler">The event handler for all menu items.</param>
        /// <param name="func">A func to further manage items being added to the menu.</param>
        /// <returns>The number of items added to the menu.</returns>
        public static int AddModulesMenuSection(ToolStripItemCollection menu, ImageList imageList, IList<InstrumentData> selected, EventHandler handler, ModuleItem thisItem, ModulePlacementFunction func, bool includeDialogModules = false)
        {
            // A null menu throws. A null or empty selection is not an error and returns 0.
            if (menu == null) throw new ArgumentNullException("menu");

            if (selected != null && selected.Count > 0)
            {
                var isSingleSelection = false;
                CompatibleParameters compatibleInstrumentType;
                CompatibleParameters requiredParameters;
                CompatibleParameters excludeParameters;
                // Each pair holds an instrument type mask and whether the selection is tradable as
                // that mask. Later steps use the Value to drop modules that require tradability.
                var selectTypes = new List<KeyValuePair<InstrumentTypes, bool>>();
                var preferredType = InstrumentTypes.None;
                // A single selection is filtered inclusively against its own type. Multiple
                // selections are filtered by the union of their type masks.
                if (selected.Count == 1)
                {
                    var instrument = selected[0];

                    // One null or invalid instrument means no modules are shown at all.
                    if (instrument == null || !instrument.IsValid)
                        return 0;

                    preferredType = instrument.Type;
                    if (instrument.TradableInstrumentTypes != InstrumentTypes.None)
                    {
                        // The instrument's tradable types are entered as one pair marked tradable.
                        selectTypes.Add(new KeyValuePair<InstrumentTypes, bool>(instrument.TradableInstrumentTypes, true));
                    }

                    var relatedInstruments = Shell.Instruments.GetRelatedInstruments(instrument);
                    // Distinct removes duplicate (type, tradable) pairs among related instruments;
                    // KeyValuePair equality compares both key and value. A related pair equal to
                    // the tradable-types pair added above is still kept.
                    selectTypes.AddRange(relatedInstruments.Select(ri => new KeyValuePair<InstrumentTypes, bool>(ri.Type, ri.IsTradable)).Distinct());

                    compatibleInstrumentType = GetCompatibleInstrumentKind(instrument);

                    requiredParameters = CompatibleParameters.None;
                    // Strategy-only modules are excluded unless the instrument carries forex
                    // option strategy types. Admin-permission modules are excluded unless the
                    // instrument or one of its base instruments has research data.
                    excludeParameters = instrument.ForexOptionStrategyTypes != ForexOptionStrategyTypes.None
                        ? CompatibleParameters.None
                        : CompatibleParameters.ExcludeForexOptionStrategy;

                    excludeParameters |= (instrument.HasResearchData || Shell.Instruments.GetBaseInstruments(instrument).Any(it => it.HasResearchData))
                        ? CompatibleParameters.None
                        : CompatibleParameters.ExcludeNoAdminPerm;

                    // This flag is passed on as inclusiveInstrumentFilter.
                    isSingleSelection = true;
                }
                else
                {
                    // Each flag starts true and is cleared by any valid item that lacks the
                    // property. Null or invalid items are skipped entirely, so a selection of only
                    // invalid items keeps all flags true and adds no select types.
                    var allTradable = true;
                    var allInMits = true;
                    var hasResearchData = true;
                    foreach (var data in selected)
                    {
                        if (data == null || !data.IsValid) continue;

                        if (!data.IsTradable)
                            allTradable = false;

                        if (!data.IsInMits)
                            allInMits = false;

                        if (!data.HasResearchData)
                            hasResearchData = false;

                        // Each valid item adds one pair: its own type OR'd with its related types,
                        // and whether it is tradable as that combined mask. Example: type bit A
                        // with related bit B gives the pair (A|B, IsTradableAs(A|B)).
                        var instrumentTypeMask = data.Type | data.RelatedInstrumentTypes;
                        selectTypes.Add(new KeyValuePair<InstrumentTypes, bool>(instrumentTypeMask, data.IsTradableAs(instrumentTypeMask)));
                    }

                    // Same precedence as GetCompatibleInstrumentKind, applied to all items at
                    // once: all tradable beats all in Mits, which beats allowing no instrument.
                    if (allTradable)
                        compatibleInstrumentType = CompatibleParameters.TradableRequired;
                    else if (allInMits)
                        compatibleInstrumentType = CompatibleParameters.InMitsRequired;
                    else
                        compatibleInstrumentType = CompatibleParameters.AllowNoInstrument;

                    excludeParameters = CompatibleParameters.None;
                    if (!hasResearchData)
                        excludeParameters |= CompatibleParameters.ExcludeNoAdminPerm;

                    // A multiple selection always requires ExcludeValidInstrument and leaves
                    // preferredType at None.
                    requiredParameters = CompatibleParameters.ExcludeValidInstrument;
                }

                return AddModulesMenuSection(menu, imageList, selectTypes,
                    preferredType, isSingleSelection, handler, thisItem, compatibleInstrumentType, requiredParameters, excludeParameters, func, selected, includeDialogModules);
            }

            return 0;
        }

        /// <summary>
        /// Final method in adding the "Modules" section of most right click menu.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="imageList"></param>
        /// <param name="selectTypes">Currently selected items.</param>
        /// <param name="preferredType">The most preferred instrument type of the "selected" list; used to inclusively filter modules' CompatibleInstruments flags</param>
        /// <param name="inclusiveInstrumentFilter">True to require all instrument flags match the modules CompatibleInstruments flags. False causes any inner itersection of flags in the modules CompatibleInstruments flags to match.</param>
        /// <param name="handler"></param>
        /// <param name="compatibleParameters"></param>
        /// <param name="requiredParameters"></param>
        /// <param name="excludeParameters"></param>
        /// <param name="func"></param>
        /// <param name="selectedInstruments"></param>
        /// <param name="categorys">Categories to be displayed, will be separated by a line.</param>
        /// <returns></returns>
        public static int AddModulesMenuSection(
            ToolStripItemCollection menu,
            ImageList imageList,
            IEnumerable<KeyValuePair<InstrumentTypes, bool>> selectTypes,
            InstrumentTypes preferredType,
            bool inclusiveInstrumentFilter,
            EventHandler handler,
            ModuleItem thisItem,
            CompatibleParameters compatibleParameters,
            CompatibleParameters requiredParameters,
            CompatibleParameters excludeParameters,
            ModulePlacementFunction func,
            IList<InstrumentData> selectedInstruments, 
            bool includeDialogModules, 
            ModuleInstrumentMenuCategorys categorys = ModuleInstrumentMenuCategorys.All)
        {
            // selectedType drives the Generic and TradeRelated tests. In inclusive (single) mode
            // it is the preferred type alone; otherwise it is the OR of every select-type key.
            // Example: pairs with keys A and B give A|B.
            var modules = GetModules(compatibleParameters, requiredParameters, excludeParameters, selectTypes, preferredType, inclusiveInstrumentFilter, includeDialogModules);
            var selectedType = inclusiveInstrumentFilter
                ? preferredType
                : InstrumentTypes.None;

            // In inclusive mode this loop changes nothing.
            foreach (var kvp in selectTypes)
            {
                if(!inclusiveInstrumentFilter)
                    selectedType |= kvp.Key;
            }

            // itemsToAddFirst collects promoted modules, and itemsToAdd collects category results
            // in category order. A null in either list asks for a separator.
            var itemsToAdd = new List<ModuleItem>();
            var itemsToAddFirst = new List<ModuleItem>();
            // menu.Count is passed so that the first category gets a leading separator when the
            // menu already has entries.
            PopulateItemsToAdd(
                modules,
                thisItem,
                preferredType,
                selectedType,
                func,
                menu.Count,
                categorys,
                selectTypes,
                itemsToAddFirst,
                itemsToAdd);

            if (itemsToAddFirst.Count > 0)
            {
                //need to enfore single separators to be there
                itemsToAddFirst.Insert(0, null);
                // PopulateMenu drops a separator request when the collection is empty or already
                // ends in a separator. Bracketing the promoted block with nulls therefore gives at
                // most one separator on each side of it.
                itemsToAddFirst.Add(null);
                itemsToAdd.InsertRange(0, itemsToAddFirst);
            }

            // The return value counts module entries only, not separators or level-0 submenu
            // headers.
            return PopulateMenu(menu, imageList, handler, itemsToAdd);
        }

        /// <summary>
        /// Turns an ordered module list into ToolStrip items. A null entry requests a separator,
        /// and MenuLevel0Id chooses the target collection: a submenu built from the MenuItemList
        /// entry with that id, or the top menu for -1.
        /// </summary>
        private static int PopulateMenu(ToolStripItemCollection menu, ImageList imageList, EventHandler handler, IEnumerable<ModuleItem> modules)
        {
            int count = 0;
            // moduleGroupId holds the MenuLevel0Id of the previous module entry; -1 before the
            // first one. currentCollection is where entries go.
            int moduleGroupId = -1;
            var currentCollection = menu;

            foreach (ModuleItem item in modules)
            {
                if (item == null)
                {
                    // A separator is added only after a non-separator entry, which prevents
                    // leading and doubled separators.
                    if (currentCollection.Count > 0 && !(currentCollection[currentCollection.Count - 1] is ToolStripSeparator))
                    {
                        currentCollection.Add(new ToolStripSeparator());
                    }

                    continue;
                }

                // A new target collection is chosen only when the previous module's group id is
                // not -1 and differs from this module's id. Modules that follow a -1 module stay
                // in the current collection.
                if ((moduleGroupId != -1) && (moduleGroupId != item.MenuLevel0Id))
                {
                    var needToReAddMenuSeparator = false;
                    // A separator left at the end of a submenu is taken out of it and re-added at
                    // top level before the next group, so it divides groups instead of trailing
                    // inside a submenu.
                    if (currentCollection != menu && currentCollection.Count > 0 && currentCollection[currentCollection.Count - 1] is ToolStripSeparator)
                    {
                        currentCollection.RemoveAt(currentCollection.Count - 1);
                        needToReAddMenuSeparator = true;
                    }

                    if (item.MenuLevel0Id != -1)
                    {
                        // A new submenu is created on every group change, so modules with the same
                        // level-0 id share a submenu only if they are adjacent in the list.
                        MenuItemInfo parent = Shell.Connection.MenuItemList.Find(item.MenuLevel0Id);
                        var level0 = new ToolStripMenuItem_WithClickCleanup(parent.Text);
                        // The drop-down shares the caller's image list, so the ImageIndex values
                        // set on its items resolve.
                        level0.DropDown.ImageList = imageList;

                        if (needToReAddMenuSeparator)
                        {
                            menu.Add(new ToolStripSeparator());
                        }
                        
                        menu.Add(level0);

                        // The modules that follow go into this submenu until the group id changes
                        // again.
                        currentCollection = level0.DropDownItems;
                    }
                    else
                    {
                        //currentCollection does not have a trailing separator
                        if (needToReAddMenuSeparator)
                        {
                            menu.Add(new ToolStripSeparator());
                        }

                        // Modules with no group go back onto the top menu.
                        currentCollection = menu;
                    }
                }
                count++;
                var level1 = new ToolStripMenuItem_WithClickCleanup(item.DisplayName, null, handler);
                // An IconId of zero or less leaves the item without an image.
                if (item.IconId > 0)
                {
                    level1.ImageIndex = Resources.GetIconIndex(item.IconId);
                }

                // The Tag carries the ModuleItem, so one shared handler can tell which module was
                // clicked.
                level1.Tag = item;
                currentCollection.Add(level1);

                moduleGroupId = item.MenuLevel0Id;
            }

            // Only the last target collection is checked for a trailing separator. Separators
            // ending earlier submenus were already moved out at group changes.
            if(currentCollection.Count > 0 && currentCollection[currentCollection.Count-1] is ToolStripSeparator)
                currentCollection.RemoveAt(currentCollection.Count-1);

            return count;
        }

        /// <summary>
        /// Asks the shell for matching modules. It then replaces old order modules with the new
        /// trade ticket where mapped, drops the allocation preview, drops dialog-mode modules
        /// unless they were requested, drops modules carrying the unit-test attribute bits, and
        /// sorts the rest into menu order.
        /// </summary>
        private static IEnumerable<ModuleItem> GetModules(CompatibleParameters compatibleParameters, CompatibleParameters requiredParameters, CompatibleParameters excludeParameters, IEnumerable<KeyValuePair<InstrumentTypes, bool>> selectTypes, InstrumentTypes preferredType, bool inclusiveInstrumentFilter, bool includeDialogModules)
        {
            var modules = Shell.GetModules(compatibleParameters, requiredParameters, excludeParameters, selectTypes, preferredType, inclusiveInstrumentFilter);

            // The shell's result is copied into a list so the steps below can remove entries and
            // sort in place.
            var list = new List<ModuleItem>(modules);

            AdjustModuleListForNewTradeTicket(list);
            AdjustModuleListForTradeAllocationPreview(list);

            if (!includeDialogModules)
            {
                // Matches are collected with FindAll and removed afterwards, because removing from
                // a List<T> while enumerating it throws.
                var toRemove = list.FindAll(module => s_dialogModeModules.Contains(module.ModuleName));

                foreach (var item in toRemove)
                    list.Remove(item);
            }

            var unitTestModules = list.FindAll(module => (module.ObjectAttributes & UnitTestModuleAttributes) != 0);

            foreach (var item in unitTestModules)
                list.Remove(item);

            // Sorting by menu position puts modules with the same level-0 parent next to each
            // other in most cases, which PopulateMenu needs in order to group them into one
            // submenu.
            list.Sort(new ModuleItemComparerMenuSortOrder(Shell.Connection.MenuItemList));
            return list;
        }

        /// <summary>
        /// Orders modules by where their entries sit in the server menu tree. Modules without an
        /// entry go after those with one, and two modules without entries are ordered by
        /// DisplayName using current-culture comparison.
        /// </summary>
        private class ModuleItemComparerMenuSortOrder : Comparer<ModuleItem>
        {
            private readonly MenuItemInfoList _menuList;
            private readonly Comparer<MenuItemInfo> _comparer;

            public ModuleItemComparerMenuSortOrder(MenuItemInfoList menuList)
            {
                _menuList = menuList;
                _comparer = new MenuItemComparer(_menuList);
            }
            public override int Compare(ModuleItem ix, ModuleItem iy)
            {
                // Null modules, or a missing menu list, compare as equal. List.Sort is not stable,
                // so their relative order is not defined.
                if(ix == iy)
                    return 0;

                if (ix == null || iy == null)
                    return 0;

                if(_menuList == null)
                    return 0;

                var xMenuEntries = new List<MenuItemInfo>();
                var yMenuEntries = new List<MenuItemInfo>();

                // A module can own several menu entries. The entry that sorts first under
                // MenuItemComparer represents it, and matching uses ToSortByModuleItemId rather
                // than ModuleItemId.
                _menuList.FindAll(mi => mi.ModuleItemId == ix.ToSortByModuleItemId, xMenuEntries);
                _menuList.FindAll(mi => mi.ModuleItemId == iy.ToSortByModuleItemId, yMenuEntries);

                xMenuEntries.Sort(_comparer);
                yMenuEntries.Sort(_comparer);

                MenuItemInfo x = xMenuEntries.Count > 0 ? xMenuEntries[0] : null;
                MenuItemInfo y = yMenuEntries.Count > 0 ? yMenuEntries[0] : null;

                if (x == null || y == null)
                {
                    if (x == null && y == null)
                        return String.Compare(ix.DisplayName, iy.DisplayName, StringComparison.CurrentCulture);

                    // Returning 1 when x has no entry puts ix after iy.
                    return x == null ? 1 : -1;
                }

                return _comparer.Compare(x, y);
            }

            /// <summary>
            /// Compares menu entries by their position in the parent/child tree, where a root entry
            /// has ParentId equal to its own Id.
            /// </summary>
            class MenuItemComparer : Comparer<MenuItemInfo>
            {
                private readonly MenuItemInfoList _menuList;
                public MenuItemComparer(MenuItemInfoList menuList)
                {
                    _menuList = menuList;
                }
                /// <summary>
                /// Counts steps to the root by walking ParentId. Example: root R, child C with
                /// parent R, grandchild G with parent C gives G a depth of 2.
                /// </summary>
                private int ItemDepth(MenuItemInfo item)
                {
                    if (item.ParentId == item.Id)
                    {
                        return 0;
                    }

                    return ItemDepth(_menuList.Find(mi => mi.Id == item.ParentId)) + 1;
                }
                /// <summary>
                /// Compares two entries at the same depth. Siblings compare by SortOrder. Otherwise
                /// both are replaced by their parents until they share a parent or are both roots.
                /// Example: siblings with SortOrder 3 and 7 give -4, so the first sorts earlier.
                /// </summary>
                private int InnerCompare(MenuItemInfo item1, MenuItemInfo item2)
                {
                    if (item1 == item2)
                        return 0;

                    if (item1 == null || item2 == null)
                        return 0;

                    if (item1.ParentId != item2.ParentId)
                    {
                        //if both ones are the top level parents, then we can just compare their sort order.
                        if (item1.Id == item1.ParentId && item2.Id == item2.ParentId)
                            return item1.SortOrder - item2.SortOrder;

                        //otherwise favor the top level parents
                        var parentItem1 = item1.Id == item1.ParentId ? item1 : _menuList.Find(mi => mi.Id == item1.ParentId);
                        var parentItem2 = item2.Id == item2.ParentId ? item2 : _menuList.Find(mi => mi.Id == item2.ParentId);

                        // Both arguments are at equal depth when Compare calls this, so both are
                        // roots or neither is, and each step climbs one level on both sides.
                        return InnerCompare(parentItem1, parentItem2);
                    }

                    return item1.SortOrder - item2.SortOrder;
                }

                public override int Compare(MenuItemInfo item1, MenuItemInfo item2)
                {
                    if (_menuList == null)
                        return 0;

                    if (item1 == item2)
                        return 0;

                    if (item1 == null || item2 == null)
                        return 0;

                    //Make sure they are level - compare their parents if not;
                    var depth1 = ItemDepth(item1);
                    var depth2 = ItemDepth(item2);

                    while (depth1 > depth2)
                    {
                        item1 = _menuList.Find(mi => mi.Id == item1.ParentId);
                        depth1--;
                    }

                    // If lifting item1 reaches item2, then item2 is an ancestor of item1, and the
                    // descendant sorts after it.
                    if (item1 == item2)
                        return 1;

                    while (depth2 > depth1)
                    {
                        item2 = _menuList.Find(mi => mi.Id == item2.ParentId);
                        depth2--;
                    }

                    // Symmetric case: item1 is an ancestor of item2 and sorts first. Example: a
                    // parent entry always precedes its own children.
                    if (item1 == item2)
                        return -1;


                    return InnerCompare(item1, item2);
                }
            }
        }

        /// <summary>
        /// Walks every ModuleInstrumentMenuCategorys value in enum order that intersects the
        /// filter. Each pass tests all modules and appends one category's results to toAdd;
        /// promoted modules go to toAddFirst instead. The Generic, Trade and TradeRelated tests
        /// exclude each other, so a module passes at most one of them. Any other enum value reaches
        /// the default case and adds nothing.
        /// </summary>
        private static void PopulateItemsToAdd(
            IEnumerable<ModuleItem> modules,
            ModuleItem thisItem,
            InstrumentTypes preferredType,
            InstrumentTypes selectType,
            ModulePlacementFunction func,
            int menuItemCount,
            ModuleInstrumentMenuCategorys moduleCatagoryFilter,
            IEnumerable<KeyValuePair<InstrumentTypes, bool>> selectTypes,
            List<ModuleItem> toAddFirst,
            List<ModuleItem> toAdd
            )
        {
            Array allCategorys = Enum.GetValues(typeof(ModuleInstrumentMenuCategorys));
            // Shared by all category passes. Once the menu's own item, or an accepted module, has
            // a name containing "BasicOrder", later "Trade.Forex.Orders" modules are skipped.
            bool foundOrderants = false;

            foreach (ModuleInstrumentMenuCategorys category in allCategorys)
            {
                if ((category & moduleCatagoryFilter) != 0)
                {
                    int addCount = 0;
                    List<ModuleItem> _toAdd = new List<ModuleItem>();
                    foreach (ModuleItem item in modules)
                    {
                        // The menu's own module is never listed, but its name still counts for the
                        // BasicOrder check.
                        if (thisItem != null && item.ModuleItemId == thisItem.ModuleItemId)
                        {
                            if (thisItem.ModuleName.IndexOf("BasicOrder") != -1)
                                foundOrderants = true;
                            continue;
                        }

                        // preferredTypes is recomputed for each module because the adjustments
                        // below change it for that module only.
                        var currentTypes = InstrumentData.GetInstrumentCategory(item.CompatibleInstruments);
                        var preferredTypes = InstrumentData.GetInstrumentCategory(preferredType);
                        // A forex module seen with a SecDef preference is treated as matching it,
                        // so it can land in the Trade category.
                        if (currentTypes == InstrumentCategory.Forex && preferredTypes == InstrumentCategory.SecDef)
                        {
                            preferredTypes = InstrumentCategory.Forex;
                        }
                        // A stock module limited to the strategy mask takes the preferred category
                        // when that category is contract option or warrant. With a stock
                        // preference it is moved to ContractOption, so it no longer matches Trade
                        // and falls into TradeRelated.
                        if (currentTypes == InstrumentCategory.Stock
                            && (item.CompatibleInstruments & StrategyTradableInstrumentTypes) ==
                            item.CompatibleInstruments)
                        {
                            if (preferredTypes == InstrumentCategory.ContractOption ||
                                preferredTypes == InstrumentCategory.Warrant)
                            {
                                currentTypes = preferredTypes;
                            }
                            if (preferredTypes == InstrumentCategory.Stock)
                            {
                                currentTypes = InstrumentCategory.ContractOption;
                            }
                        }

                        bool isTradeCategory;

                        switch (category)
                        {
                            case ModuleInstrumentMenuCategorys.Generic:
                                // Generic accepts only modules with no instrument category, when
                                // the preferred category is not None, and whose mask has bits
                                // outside selectType. Example: selectType A and module mask A|B
                                // are accepted; module mask A is skipped.
                                if ((currentTypes != InstrumentCategory.None) || (preferredTypes == currentTypes))
                                    continue;
                                if ((item.CompatibleInstruments & ~selectType) == 0)
                                    continue;

                                isTradeCategory = true;
                                break;
                            case ModuleInstrumentMenuCategorys.Trade:
                                // Trade accepts modules whose category equals a non-None preferred
                                // category.
                                if (currentTypes != preferredTypes || preferredTypes == InstrumentCategory.None)
                                    continue;

                                isTradeCategory = false;
                                break;
                            case ModuleInstrumentMenuCategorys.TradeRelated:
                                // TradeRelated takes everything that is neither Generic nor Trade,
                                // which includes every module when the preferred category is None.
                                if ((currentTypes == InstrumentCategory.None) && (preferredTypes != currentTypes) && ((item.CompatibleInstruments & ~selectType) != 0))
                                    continue;
                                if (currentTypes == preferredTypes && preferredTypes != InstrumentCategory.None)
                                    continue;

                                // TradeRelated modules keep their group only when it is the sole
                                // category requested.
                                isTradeCategory = (moduleCatagoryFilter == category);
                                break;
                            default:
                                continue;
                        }

                        // The placement function runs only for modules that passed a category.
                        // Hide drops the module, and Promote moves a copy with no group to the
                        // front block, skipping the BasicOrder, tradability and separator checks
                        // below. Any other value continues like NoChange.
                        var placement = func(item);

                        switch (placement)
                        {
                            case ModulePlacementInMenu.NoChange:
                                break;
                            case ModulePlacementInMenu.Hide:
                                continue;
                            case ModulePlacementInMenu.Promote:
                                toAddFirst.Add(new ModuleItem(item) { MenuLevel0Id = -1 });
                                continue;
                        }

                        // The name comparison is case-insensitive and culture-invariant.
                        if (String.Compare(item.ModuleName, "Trade.Forex.Orders", true, CultureInfo.InvariantCulture) == 0)
                        {
                            if (foundOrderants)
                                continue;
                        }
                        else if (item.ModuleName.IndexOf("BasicOrder") != -1)
                            foundOrderants = true;

                        // A module requiring tradability is dropped unless some select type marked
                        // tradable shares a bit with its compatible instruments. With no tradable
                        // pairs, All over an empty set is true, so the module is dropped. Example:
                        // pairs (A,true) and (B,false) drop a module compatible with B only.
                        if ((item.CompatibleParameters & CompatibleParameters.TradableRequired) == CompatibleParameters.TradableRequired)
                        {
                            if (selectTypes.Where(kvp => kvp.Value).All(kvp => (kvp.Key & item.CompatibleInstruments) == 0))
                            {
                                continue;
                            }
                        }

                        // The first accepted module of a category may be preceded by a separator,
                        // but only when something is already before it and either the category
                        // keeps groups or all categories were requested.
                        if (addCount++ == 0)
                        {
                            if ((menuItemCount > 0 || _toAdd.Count > 0 || toAdd.Count > 0 || toAddFirst.Count>0) && (isTradeCategory || moduleCatagoryFilter == ModuleInstrumentMenuCategorys.All))
                                _toAdd.Add(null);
                        }

                        // Copies with MenuLevel0Id -1 make PopulateMenu place the module at top
                        // level without changing the shell's ModuleItem. Modules in a grouping
                        // category keep their level-0 id and go under a submenu.
                        if (!isTradeCategory)
                            _toAdd.Add(new ModuleItem(item) { MenuLevel0Id = -1 });
                        else
                            _toAdd.Add(item);
                    }
                    // TradeRelated results are resorted. Nulls come first, so a leading separator
                    // stays at the front; then come ascending group ids; then, at the first select
                    // type that one module matches and the other does not, the matching module
                    // first; then menu order.
                    if (category == ModuleInstrumentMenuCategorys.TradeRelated && selectTypes != null)
                    {
                        var comparer = new ModuleItemComparerMenuSortOrder(Shell.Connection.MenuItemList);
                        _toAdd.Sort((x, y) =>
                        {
                            if (x == y)
                                return 0;
                            if (x == null)
                                return -1;
                            if (y == null)
                                return 1;
                            // Items in different groups are ordered by their group id.
                            if (x.MenuLevel0Id != y.MenuLevel0Id)
                                return x.MenuLevel0Id.CompareTo(y.MenuLevel0Id);
                            foreach (var selectedInstrumentType in selectTypes)
                            {
                                if ((x.CompatibleInstruments & selectedInstrumentType.Key) != 0 && (y.CompatibleInstruments & selectedInstrumentType.Key) == 0)
                                    return -1;
                                if ((x.CompatibleInstruments & selectedInstrumentType.Key) == 0 && (y.CompatibleInstruments & selectedInstrumentType.Key) != 0)
                                    return 1;
                            }

                            return comparer.Compare(x, y);
                        });
                        // The bound is re-read on every pass because Insert grows the list, and
                        // ++i steps over the inserted null. Example: one select-type key K, with
                        // M1 matching K and M2 not in the same group, gives M1, null, M2.
                        for (int i = 0; i < _toAdd.Count() - 1; i++)
                            if (_toAdd[i] != null && (_toAdd[i].CompatibleInstruments != _toAdd[i + 1].CompatibleInstruments))
                            {
                                // A separator goes between neighbours that differ in whether they
                                // match any select type, and at most one is added per pair.
                                foreach (var selectedInstrumentType in selectTypes)
                                {
                                    if (((_toAdd[i].CompatibleInstruments & selectedInstrumentType.Key) != 0 && (_toAdd[i + 1].CompatibleInstruments & selectedInstrumentType.Key) == 0) ||
                                        ((_toAdd[i].CompatibleInstruments & selectedInstrumentType.Key) == 0 && (_toAdd[i + 1].CompatibleInstruments & selectedInstrumentType.Key) != 0))
                                    {
                                        _toAdd.Insert(++i, null);
                                        break;
                                    }
                                }

                            }
                    }

                    if (_toAdd.Count > 0)
                    {
                        // Category blocks are appended in enum order, after whatever earlier
                        // categories produced.
                        toAdd.AddRange(_toAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the "Modules" section of the right click menu for Account objects.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="imageList"></param>
        /// <param name="selected"></param>
        /// <param name="handler"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static int AddModulesMenuSection(ToolStripItemCollection menu, ImageList imageList, Account selected, EventHandler handler, ModuleItem thisItem, ModulePlacementFunction func, bool includeDialogModules = false)
        {
            if (menu == null)
                throw new ArgumentNullException("menu");

            if (selected == null)
            {
                return 0;
            }

            // An account menu has no instrument types. Modules are fetched with AccountRequired,
            // Client and PreferLogin in the compatible, required and exclude positions, and are
            // listed in menu order without categories or placement.
            var compatible = CompatibleParameters.AccountRequired;
            var required = CompatibleParameters.Client;
            var selectType = CompatibleParameters.PreferLogin;
            var selectTypes = new List<KeyValuePair<InstrumentTypes, bool>>();

            var modules = GetModules(compatible, required, selectType, selectTypes, InstrumentTypes.None, false, includeDialogModules).ToList();

            return PopulateMenu(menu, imageList, handler, modules);
        }

        /// <summary>
        /// Adds the "Modules" section of the right click menu for base Client objects.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="imageList"></param>
        /// <param name="selected"></param>
        /// <param name="handler"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static int AddModulesMenuSection(ToolStripItemCollection menu, ImageList imageList, Client selected, EventHandler handler, ModuleItem thisItem, ModulePlacementFunction func, bool includeDialogModules = false)
        {
            if (menu == null)
                throw new ArgumentNullException("menu");

            if (selected == null)
            {
                return 0;
            }

            var required = CompatibleParameters.Client;
            var excludeParameters = CompatibleParameters.AccountRequired;
            var selectTypes = new List<KeyValuePair<InstrumentTypes, bool>>();

            CompatibleParameters selectType = CompatibleParameters.PreferLogin;

            // For a client, Client, AccountRequired and PreferLogin go in the compatible, required
            // and exclude positions, and the sorted modules go straight to PopulateMenu.
            var modules = GetModules(required, excludeParameters, selectType, selectTypes, InstrumentTypes.None, false, includeDialogModules);

            return PopulateMenu(menu, imageList, handler, modules);
        }

        /// <summary>
        /// Builds the user grouping submenu. The top item's Tag holds the caller's handler, which
        /// the private click handlers fetch through OwnerItem. The submenu lists the existing
        /// groups in sorted order, a "new group" item with a free name, and "remove" when any
        /// selected row is grouped.
        /// </summary>
        public static ToolStripMenuItem GetUserGroupingMenuSection(IGridViewModel viewModel, IEnumerable selectedItems,
            EventHandler<UserGroupingEventArgs> clickHandler)
        {
            var topLevelMenu = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuUserGrouping);

            topLevelMenu.Tag = clickHandler;

            List<string> groups = viewModel.GetAllUserGroupNames();
            groups.Sort();

            List<ToolStripItem> topLevelCollection = new List<ToolStripItem>();
            bool anyItemsHaveGroupName = false;
            bool allItemsHaveTheSameGroupNames = true;
            string firstItemGroupName = null;
            // allItemsHaveTheSameGroupNames is cleared by a row without a group or by a second
            // distinct name. Example: "A","A" keeps it true; "A" then no group clears it. An empty
            // selection keeps it true with no name, so no group item is disabled.
            foreach (var item in selectedItems)
            {
                var rowItem = viewModel.FindRowItemForModelItem(item);
                if (rowItem != null && rowItem.UserGroup != null)
                {
                    anyItemsHaveGroupName = true;
                    if (allItemsHaveTheSameGroupNames)
                    {
                        if (firstItemGroupName != null && rowItem.UserGroup != firstItemGroupName)
                            allItemsHaveTheSameGroupNames = false;
                        else
                            firstItemGroupName = rowItem.UserGroup;
                    }
                }
                else
                    allItemsHaveTheSameGroupNames = false;
            }

            if (groups.Count > 0)
            {
                foreach (var g in groups)
                {
                    var item = new ToolStripMenuItem_WithClickCleanup(g, null, UserGroup_OnClick);
                    item.Tag = g;
                    // Moving rows into the group they all already share would do nothing, so that
                    // entry is disabled.
                    if (allItemsHaveTheSameGroupNames && g == firstItemGroupName)
                        item.Enabled = false;

                    topLevelCollection.Add(item);
                }
                // The separator appears only when at least one existing group is listed.
                topLevelCollection.Add(new ToolStripSeparator());
            }

            var moveToNewGroup = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuAddToNewGroup, null,
                UserGroup_OnClick);
            string name = Strings.ContextMenuDefaultNewGroupName;
            int tag = 0;
            bool fail;

            // Passes repeat until one finds no clash, appending an increasing number to the
            // default name. Example: with groups D and "D 1", the first pass renames to "D 1" and
            // then "D 2" if "D 1" sorts after D; otherwise the next pass does. The result is "D
            // 2".
            do
            {
                fail = false;
                foreach (var g in groups)
                {
                    if (g == name)
                    {
                        tag++;
                        name = Strings.ContextMenuDefaultNewGroupName + " " + tag;
                        fail = true;
                    }
                }
            } while (fail);

            // The new name travels in the Tag, so UserGroup_OnClick reports it exactly like an
            // existing group's name.
            moveToNewGroup.Tag = name;
            topLevelCollection.Add(moveToNewGroup);

            // The remove item has no Tag and is handled by RemoveFromGroup_OnClick.
            if (anyItemsHaveGroupName)
            {
                topLevelCollection.Add(new ToolStripSeparator());

                var removeFromGroup = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuRemoveFromGroup, null,
                    RemoveFromGroup_OnClick);
                topLevelCollection.Add(removeFromGroup);
            }

            topLevelMenu.DropDownItems.AddRange(topLevelCollection.ToArray());
            return topLevelMenu;
        }

        /// <summary>
        /// Finds the caller's handler in the parent item's Tag and the group name in the clicked
        /// item's Tag, and does nothing if either is missing.
        /// </summary>
        private static void UserGroup_OnClick(object source, EventArgs args)
        {
            if (source is ToolStripMenuItem)
            {
                var item = (ToolStripMenuItem)source;
                if (item.OwnerItem != null)
                {
                    var topItem = item.OwnerItem;
                    var onClick = topItem.Tag as EventHandler<UserGroupingEventArgs>;
                    var groupName = item.Tag != null ? item.Tag.ToString() : null;

                    if (onClick != null && groupName != null)
                    {
                        onClick(item, new UserGroupingEventArgs(groupName));
                    }
                }
            }
        }

        private static void RemoveFromGroup_OnClick(object source, EventArgs args)
        {
            if (source is ToolStripMenuItem)
            {
                var item = (ToolStripMenuItem)source;
                if (item.OwnerItem != null)
                {
                    var topItem = item.OwnerItem;
                    var onClick = topItem.Tag as EventHandler<UserGroupingEventArgs>;

                    if (onClick != null)
                    {
                        // Removal passes a null group name together with a true flag.
                        onClick(item, new UserGroupingEventArgs(null, true));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the highlight submenu. Six duration items each carry their duration in Tag and
        /// are checked against the current value. The fade item has no Tag, which is how
        /// HighlightDuration_OnClick tells it apart.
        /// </summary>
        public static ToolStripMenuItem GetHighlightDurationMenuSection(ItemHighlightDuration currentDuration,
            EventHandler<HighlightDurationEventArgs> clickHandler, bool fadeEnabled)
        {
            var topLevelMenu = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuItemHighlight);

            topLevelMenu.Tag = clickHandler;

            var noneItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHighlightNoIndication, null,
                HighlightDuration_OnClick);
            noneItem.Tag = ItemHighlightDuration.NoIndication;

            var veryShortItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHighlightVeryShort, null,
                HighlightDuration_OnClick);
            veryShortItem.Tag = ItemHighlightDuration.VeryShort;

            var shortItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHighlightShort, null,
                HighlightDuration_OnClick);
            shortItem.Tag = ItemHighlightDuration.Short;

            var moderateItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHighlightModerate, null,
                HighlightDuration_OnClick);
            moderateItem.Tag = ItemHighlightDuration.Moderate;

            var longItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHighlightLong, null,
                HighlightDuration_OnClick);
            longItem.Tag = ItemHighlightDuration.Long;

            var veryLongItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHighlightVeryLong, null,
                HighlightDuration_OnClick);
            veryLongItem.Tag = ItemHighlightDuration.VeryLong;

            var fadeItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuHighlightFade, null,
                HighlightDuration_OnClick);
            // The fade item reflects the current fade setting at build time.
            fadeItem.Checked = fadeEnabled;

            var durationItemList = new[] {noneItem, veryShortItem, shortItem, moderateItem, longItem, veryLongItem};
            // Each Tag in this array was set to a duration above, so the unboxing cast matches,
            // and exactly the item equal to currentDuration is checked.
            foreach (var item in durationItemList)
                item.Checked = currentDuration == (ItemHighlightDuration) item.Tag;

            topLevelMenu.DropDownItems.AddRange(durationItemList);
            topLevelMenu.DropDownItems.Add(new ToolStripSeparator());
            topLevelMenu.DropDownItems.Add(fadeItem);

            return topLevelMenu;
        }

        private static void HighlightDuration_OnClick(object source, EventArgs args)
        {
            if (source is ToolStripMenuItem)
            {
                var item = (ToolStripMenuItem) source;
                if (item.OwnerItem != null)
                {
                    var topItem = item.OwnerItem;
                    var onClick = topItem.Tag as EventHandler<HighlightDurationEventArgs>;

                    if (onClick != null)
                    {
                        HighlightDurationEventArgs e = new HighlightDurationEventArgs();
                        // A fade click asks for the opposite of the checked state the menu showed;
                        // a duration click passes the chosen duration. Each click sets only one of
                        // the two properties.
                        if (item.Tag == null)
                            e.EnableFade = !item.Checked;
                        else
                            e.SelectedDuration = (ItemHighlightDuration) item.Tag;

                        onClick(item, e);
                    }
                }
            }
        }

        /// <summary>
        /// Only the module whose name equals the provider's name, compared case-insensitively and
        /// culture-invariantly, is affected: Promote when in alert, Hide otherwise. Example:
        /// ("Trade.X", "trade.x", true) gives Promote, and any other name gives NoChange.
        /// </summary>
        public static ModulePlacementInMenu AlertAndCorrectModule(bool inAlert, string moduleName1, string moduleName2)
        {
            if (String.Compare(moduleName1, moduleName2, true, CultureInfo.InvariantCulture) != 0)
                return ModulePlacementInMenu.NoChange;

            return inAlert ? ModulePlacementInMenu.Promote : ModulePlacementInMenu.Hide;
        }

        public static ToolStripMenuItem MakeModuleMenuSelectAllItem(EventHandler onClick)
        {
            var item = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuEditSelectAll, null, onClick);
            // Each edit factory creates an item wired to the given handler, takes an icon from
            // Resources where one applies, and shows the matching shortcut keys.
            item.ShortcutKeys = Keys.Control | Keys.A;
            return item;
        }

        public static ToolStripMenuItem MakeModuleMenuCopyItem(EventHandler onClick)
        {
            var item = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuEditCopy, null, onClick);
            item.ImageIndex = Resources.GetIconIndex(SystemIcon.EditCopy);
            item.ShortcutKeys = Keys.Control | Keys.C;
            return item;
        }

        public static ToolStripMenuItem MakeModuleMenuPasteItem(EventHandler onClick)
        {
            var item = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuEditPaste, null, onClick);
            item.ImageIndex = Resources.GetIconIndex(SystemIcon.EditPaste);
            item.ShortcutKeys = Keys.Control | Keys.V;
            return item;
        }

        public static ToolStripMenuItem MakeModuleMenuCutItem(EventHandler onClick)
        {
            var item = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuEditCut, null, onClick);
            item.ImageIndex = Resources.GetIconIndex(SystemIcon.EditCut);
            item.ShortcutKeys = Keys.Control | Keys.X;
            return item;
        }

        public static ToolStripMenuItem MakeModuleMenuDeleteItem(EventHandler onClick)
        {
            var item = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuEditDelete, null, onClick);
            item.ImageIndex = Resources.GetIconIndex(SystemIcon.EditDelete);
            item.ShortcutKeys = Keys.Delete;
            return item;
        }

        public static ToolStripMenuItem MakeModuleMenuDeleteAllItem(EventHandler onClick)
        {
            var item = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuEditDeleteAll, null, onClick);
            return item;
        }

        public static ToolStripMenuItem MakeModuleMenuFullScreenItem(IModule PlugIn, EventHandler onClick)
        {
            // Text and icon reflect the full-screen state when the item is built, so a menu built
            // before a toggle shows the earlier state.
            bool fullscreen = PlugIn.Host.IsFullScreen(PlugIn);

            var item = new ToolStripMenuItem_WithClickCleanup(
                fullscreen ? Strings.ContextMenuFullScreenCollapse : Strings.ContextMenuFullScreen, null, onClick);
            item.ImageIndex = Resources.GetIconIndex(fullscreen ? SystemIcon.WindowRestore : SystemIcon.WindowMaximize);
            item.ShortcutKeys = Keys.F11;

            return item;
        }

        public static ToolStripMenuItem MakeModuleMenuCloseItem(EventHandler onClick)
        {
            var item = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuClose, null, onClick);
            // The close item gets an icon but no shortcut keys.
            item.ImageIndex = Resources.GetIconIndex(SystemIcon.WindowClose);
            return item;
        }

        public static ToolStripMenuItem MakeModuleMenuSwitchAccount(EventHandler onClick, Account account)
        {
            var item = new ToolStripMenuItem_WithClickCleanup(string.Format(Strings.ContextMenuSwitchAccount1, account.AccountId), null,onClick);
            // The account id is formatted into the localized label through string.Format.
            item.ImageIndex = Resources.GetIconIndex(OtherIcon.Account);
            return item;
        }

        /// <summary>
        /// new trade ticket should be used instead of basic order
        /// if the trade ticket module selector says so
        /// </summary>
        /// <param name="modules"></param>
        private static void AdjustModuleListForNewTradeTicket(List<ModuleItem> modules)
        {
            //check if we need need New Trade Ticket
            for (int i = modules.Count - 1; i >= 0; i--)
                {
                    // The walk runs from the end so that removing modules[i] does not shift the
                    // indexes still to be visited below it.
                    string newModuleName;
                    // Only modules with a mapping are considered, and nothing changes when the
                    // mapped module is not in the list.
                    if (TradeTicketModuleSelector.TryGetMappedModule(modules[i].ModuleName, out newModuleName))
                    {
                        var ticket = modules.Find(mi => mi.ModuleName == newModuleName);
                        if (ticket != null)
                        {
                            // The selector chooses which of the pair stays: the new ticket is
                            // removed when it should not be used, and the module at i is removed
                            // when it should.
                            if (!TradeTicketModuleSelector.UseNewTradeTicket(ticket))
                                modules.Remove(ticket);
                            else
                            {
                                // remove old activator of basic order
                                modules.Remove(modules[i]);
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Trade Allocation Preview module should not be shown in the list. This module used like a renderer, not an activator.
        /// </summary>
        /// <param name="modules"></param>
        private static void AdjustModuleListForTradeAllocationPreview(List<ModuleItem> modules)
        {
            // Only the first module with this name is removed, compared case-insensitively and
            // culture-invariantly.
            ModuleItem tradeAllocationPreviewModuleToRemove = modules.FirstOrDefault(o => string.Compare(o.ModuleName, "TradeAllocation.Preview.Display", true, CultureInfo.InvariantCulture) == 0);

            if (tradeAllocationPreviewModuleToRemove != null)
            {
                modules.Remove(tradeAllocationPreviewModuleToRemove);
            }
        }

        #region menu Items Model-View

        /// <summary>
        /// A toolkit-neutral menu node filled by AddModuleItemsSection. In a list of these nodes, a
        /// null entry stands for a separator.
        /// </summary>
        [DebuggerDisplay("Title = {Title}")]
        public class MenuItemBase : IMenuItem<ModuleItem>, ISimpleFamily<ModuleItem>
        {
            public MenuItemBase(string title) : this(title, 0)
            {
            }

            public MenuItemBase(string title, int iconId)
            {
                Title = title;
                IconId = iconId;
            }

            /// <summary>
            /// A null moduleItem leaves Title null and IconId 0.
            /// </summary>
            public MenuItemBase(ModuleItem moduleItem)
            {
                if(moduleItem != null)
                {
                    Title = moduleItem.DisplayName;
                    IconId = moduleItem.IconId;
                }
                Item = moduleItem;
            }

            /// <summary>
            /// Returns a new list on every read, so adding to it does not change this node. Items
            /// must be added through Children.
            /// </summary>
            IList<ISimpleFamily<ModuleItem>> ISimpleFamily<ModuleItem>.Children
            {
                get { return Children.Cast<ISimpleFamily<ModuleItem>>().ToList(); }
            }

            public IList<IMenuItem<ModuleItem>> Children
            {
                // The children list is created on first access. HasChildren reads the field, so
                // checking it does not allocate.
                get { return _children ?? (_children = new List<IMenuItem<ModuleItem>>()); }
            }

            public bool HasChildren { get { return _children != null && _children.Count > 0; } }
            public int IconId { get; private set; }
            public ModuleItem Item { get; private set; }
            public string Title { get; private set; }

            private IList<IMenuItem<ModuleItem>> _children;
        }

        /// <summary>
        /// Runs the same selection analysis as the instrument AddModulesMenuSection overload but
        /// returns a MenuItemBase tree. Null, empty or invalid single selections give an empty
        /// list.
        /// </summary>
        public static IList<IMenuItem<ModuleItem>> AddModulesItemsSection(IList<InstrumentData> selected, ModuleItem thisItem, ModulePlacementFunction func, bool includeDialogModules = false)
        {
            var items = new List<IMenuItem<ModuleItem>>();
            if (selected != null && selected.Count > 0)
            {
                bool isSingleSelection = false;
                CompatibleParameters compatibleInstrumentType;
                CompatibleParameters requiredParameters;
                CompatibleParameters excludeParameters;
                List<KeyValuePair<InstrumentTypes, bool>> selectTypes = new List<KeyValuePair<InstrumentTypes, bool>>();
                InstrumentTypes preferredType = InstrumentTypes.None;
                if (selected.Count == 1)
                {
                    var instrument = selected[0];

                    // An invalid single instrument gives an empty list.
                    if (instrument == null || !instrument.IsValid)
                        return items;

                    preferredType = instrument.Type;
                    if (instrument.TradableInstrumentTypes != InstrumentTypes.None)
                    {
                        selectTypes.Add(new KeyValuePair<InstrumentTypes, bool>(instrument.TradableInstrumentTypes, true));
                    }

                    var relatedInstruments = Shell.Instruments.GetRelatedInstruments(instrument);
                    // Related pairs are deduplicated the same way as in the ToolStrip path.
                    selectTypes.AddRange(relatedInstruments.Select(ri => new KeyValuePair<InstrumentTypes, bool>(ri.Type, ri.IsTradable)).Distinct());

                    compatibleInstrumentType = GetCompatibleInstrumentKind(instrument);

                    requiredParameters = CompatibleParameters.None;
                    excludeParameters = instrument.ForexOptionStrategyTypes != ForexOptionStrategyTypes.None
                        ? CompatibleParameters.None
                        : CompatibleParameters.ExcludeForexOptionStrategy;

                    // Uses the same research-data rule as the ToolStrip path: the instrument or
                    // any base instrument must have research data.
                    excludeParameters |= (instrument.HasResearchData || Shell.Instruments.GetBaseInstruments(instrument).Any(it => it.HasResearchData))
                        ? CompatibleParameters.None 
                        : CompatibleParameters.ExcludeNoAdminPerm;

                    isSingleSelection = true;
                }
                else
                {
                    bool allTradable = true;
                    bool allInMits = true;
                    bool hasResearchData = true;
                    // Null or invalid items are skipped, and any valid item lacking a property
                    // clears that flag.
                    foreach (var data in selected)
                    {
                        if (data == null || !data.IsValid)
                            continue;

                        if (!data.IsTradable)
                            allTradable = false;

                        if (!data.IsInMits)
                            allInMits = false;

                        if (!data.HasResearchData)
                            hasResearchData = false;

                        var instrumentTypeMask = data.Type | data.RelatedInstrumentTypes;
                        selectTypes.Add(new KeyValuePair<InstrumentTypes, bool>(instrumentTypeMask, data.IsTradableAs(instrumentTypeMask)));
                    }

                    if (allTradable)
                        compatibleInstrumentType = CompatibleParameters.TradableRequired;
                    else if (allInMits)
                        compatibleInstrumentType = CompatibleParameters.InMitsRequired;
                    else
                        compatibleInstrumentType = CompatibleParameters.AllowNoInstrument;

                    excludeParameters = CompatibleParameters.None;
                    if(!hasResearchData)
                        excludeParameters |= CompatibleParameters.ExcludeNoAdminPerm;

                    // A multiple selection always requires ExcludeValidInstrument and leaves
                    // preferredType at None.
                    requiredParameters = CompatibleParameters.ExcludeValidInstrument;
                }

                return AddModuleItemsSection(items, selectTypes,
                    preferredType, isSingleSelection, thisItem, compatibleInstrumentType, requiredParameters, excludeParameters, func, selected, includeDialogModules);
            }

            return items;
        }

        /// <summary>
        /// Follows AddModulesMenuSection and PopulateMenu, with a menu count of 0 and all
        /// categories, writing MenuItemBase nodes and null separators into the caller's list.
        /// </summary>
        private static IList<IMenuItem<ModuleItem>> AddModuleItemsSection(
            IList<IMenuItem<ModuleItem>> menu,
            IEnumerable<KeyValuePair<InstrumentTypes, bool>> selectTypes,
            InstrumentTypes preferredType,
            bool inclusiveInstrumentFilter,
            ModuleItem thisItem,
            CompatibleParameters compatibleParameters,
            CompatibleParameters requiredParameters,
            CompatibleParameters excludeParameters,
            ModulePlacementFunction func,
            IList<InstrumentData> selectedInstruments,
            bool includeDialogModules)
        {

            var modules = GetModules(compatibleParameters, requiredParameters, excludeParameters, selectTypes, preferredType, inclusiveInstrumentFilter, includeDialogModules);
            // Inclusive mode uses the preferred type; otherwise it uses the union of all
            // select-type keys.
            var selectedType = inclusiveInstrumentFilter
                ? preferredType
                : InstrumentTypes.None;

            foreach (var kvp in selectTypes)
            {
                if (!inclusiveInstrumentFilter)
                    selectedType |= kvp.Key;
            }

            var itemsToAdd = new List<ModuleItem>();
            var itemsToAddFirst = new List<ModuleItem>();
            // The count of 0 means no separator is requested before the first category, even if
            // the caller's list already has entries.
            PopulateItemsToAdd(
                modules,
                thisItem,
                preferredType,
                selectedType,
                func,
                0,
                ModuleInstrumentMenuCategorys.All,
                selectTypes,
                itemsToAddFirst,
                itemsToAdd);

            // The nulls around the promoted block are reduced to single separators by the null
            // checks below.
            if (itemsToAddFirst.Count > 0)
            {
                //need to enfore single separators to be there
                itemsToAddFirst.Insert(0, null);
                itemsToAddFirst.Add(null);
                itemsToAdd.InsertRange(0, itemsToAddFirst);
            }

            // level0Menu is where entries go: the caller's list, or the Children of the current
            // group node.
            int moduleGroupId = -1;
            var level0Menu = menu;

            foreach (ModuleItem item in itemsToAdd)
            {
                if (item == null)
                {
                    // A null is appended only after a non-null entry, which prevents leading and
                    // doubled separators.
                    if (level0Menu.Count > 0 && level0Menu[level0Menu.Count - 1] != null)
                    {
                        level0Menu.Add(null);
                    }

                    continue;
                }

                // As in PopulateMenu, the target switches only when the previous group id is not
                // -1 and differs from this one, and a trailing null is moved from the old group to
                // the top level.
                if ((moduleGroupId != -1) && (moduleGroupId != item.MenuLevel0Id))
                {
                    var needToReAddMenuSeparator = false;
                    if (level0Menu != menu && level0Menu.Count > 0 && level0Menu[level0Menu.Count - 1] == null)
                    {
                        level0Menu.RemoveAt(level0Menu.Count - 1);
                        needToReAddMenuSeparator = true;
                    }

                    if (item.MenuLevel0Id != -1)
                    {
                        // The group node's title comes from the server menu entry with that id.
                        var parent = Shell.Connection.MenuItemList.Find(item.MenuLevel0Id);
                        var level0 = new MenuItemBase(parent.Text);

                        if (needToReAddMenuSeparator)
                        {
                            menu.Add(null);
                        }

                        menu.Add(level0);

                        // The modules that follow are added as children of this group node.
                        level0Menu = level0.Children;
                    }
                    else
                    {
                        //currentCollection does not have a trailing separator
                        if (needToReAddMenuSeparator)
                        {
                            menu.Add(null);
                        }

                        // Ungrouped modules return to the top-level list.
                        level0Menu = menu;
                    }
                }

                level0Menu.Add(new MenuItemBase(item));

                // The group id is recorded so the next module can detect a group change.
                moduleGroupId = item.MenuLevel0Id;
            }

            // see previous algorithms that may have left a trainling empty/null entry
            if (level0Menu.Count > 0 && level0Menu[level0Menu.Count - 1] == null)
                level0Menu.RemoveAt(level0Menu.Count - 1);

            // always returning the top level, not what ever user added
            return menu;
        }
        
        #endregion

        /// <summary>
        /// Builds the module linking submenu. Every item shares one handler and carries an int Tag:
        /// -1 on the top item and on "unlink", and the GroupId on each group item. Unlink is
        /// enabled only when the module is linked, and the module's current group is checked.
        /// </summary>
        public static ToolStripMenuItem BuildContextMenuForModuleLinking(ImageList imageList, EventHandler handler, IModule module)
        {
            var groupForThisModule = Shell.ModuleLinkingGroups.GetGroup(module);
            // The top icon is the current group's icon, or the unlink icon when the module is in
            // no group.
            var iconId = (ModuleLinkingIcon)(groupForThisModule != null ? groupForThisModule.IconId : ModuleLinkingIcon.Unlink);
            var topLevelMenu = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuModuleLinking);
            
            topLevelMenu.ImageIndex = Resources.GetIconIndex(iconId);
            topLevelMenu.Tag = -1;
            topLevelMenu.DropDown.ImageList = imageList;

            // A null value means the module is not linked to any group.
            int? currentModuleGroupId = groupForThisModule?.GroupId;
            var moduleLinkGroupCollection = Shell.ModuleLinkingGroups.Groups;

            var unlinkGroup = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuModuleLinkingUnlink, null, handler);
            unlinkGroup.ImageIndex = Resources.GetIconIndex(ModuleLinkingIcon.Unlink);
            unlinkGroup.Tag = -1;
            unlinkGroup.Enabled = currentModuleGroupId != null;
            topLevelMenu.DropDownItems.Add(unlinkGroup);
            topLevelMenu.DropDownItems.Add(new ToolStripSeparator());

            // Groups are listed in the order the collection returns them, and none is checked when
            // the module is unlinked.
            foreach (IModuleLinkingGroup linkingGroup in moduleLinkGroupCollection)
            {
                var item = new ToolStripMenuItem_WithClickCleanup(linkingGroup.Name, null, handler);
                item.ImageIndex = Resources.GetIconIndex(linkingGroup.IconId);
                item.Tag = linkingGroup.GroupId;

                item.Checked = currentModuleGroupId != null
                    ? (currentModuleGroupId == linkingGroup.GroupId)
                    : false;

                topLevelMenu.DropDownItems.Add(item);
            }

            return topLevelMenu;
        }
    }
}
