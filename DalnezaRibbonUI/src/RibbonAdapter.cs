using Dalneza.FrontEnd.ClientStation.Menus;
using System.Windows.Controls.Ribbon;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFBinding = System.Windows.Data.Binding;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;
using Dalneza.FrontEnd.ClientStation;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// A top level menu adapter.  Manages the Ribbon.
    /// </summary>
    [DebuggerDisplay("RibbonAdapter. Count: {MenuItemAdapterList.Count}")]
    class RibbonAdapter : IMenuAdapter, IDisposable
    {
        #region Properties

        /// <summary>
        /// A value that is not a RibbonContainer leaves RibbonContainer null, because the setter
        /// uses an 'as' cast.
        /// </summary>
        public BaseMenuUI MenuUI
        {
            get
            {
                return RibbonContainer;
            }
            set
            {
                RibbonContainer = value as RibbonContainer;
            }
        }


        /// <summary>
        /// Returns the ribbon container.
        /// </summary>
        public RibbonContainer RibbonContainer { get; private set; }


        /// <summary>
        /// Gets a reference to the Menus which this Adapter manages.
        /// </summary>
        public IMenuModel Menu { get; private set; }


        /// <summary>
        /// Gets a reference to the MRU Menu Adapter.
        /// </summary>
        public IMruMenuAdapter MruMenuAdapter { get; private set; }


        /// <summary>
        /// Gets a reference to the Window List Adapter.
        /// </summary>
        public IWindowListAdapter WindowListAdapter { get; private set; }


        /// <summary>
        /// Gets/sets the branding information.
        /// </summary>
        private IBrandingModel Branding { get; set; }


        /// <summary>
        /// Gets/Sets the Shell Settings.
        /// </summary>
        private IShellSettings ShellSettings { get; set; }


        /// <summary>
        /// Gets the helpdata in help pane
        /// </summary>
        private RibbonHelpPaneAdapter HelpPaneAdapter { get; set; }


        /// <summary>
        /// The list of menu item adapters that this adapter manages.
        /// </summary>
        private List<RibbonMenuItemAdapterBase> MenuItemAdapterList
        {
            get { return _menuItemAdapterList; }
            set { _menuItemAdapterList = value; }
        }
        private List<RibbonMenuItemAdapterBase> _menuItemAdapterList = new List<RibbonMenuItemAdapterBase>();
        private static readonly string themePathTemplate = "pack://application:,,,/{0};component/Themes/{1}";
        private static readonly string defaultTheme = "CustomTheme.xaml";

        #endregion Properties

        /// <summary>
        /// Constructor.
        /// </summary>
        public RibbonAdapter()
        {
        }


        /// <summary>
        /// Initializes this menu with the contents of the MenuData provided.
        /// </summary>
        /// <param name="menu">The menu content to initialize from.</param>
        public void Init(IMenuModel menu, IBrandingModel branding, IShellSettings shellSettings)
        {
            // These must be set before BuildRibbon runs. Menu drives the build, Branding goes to
            // every child, and ShellSettings is read when the ribbon loads or changes state.
            Menu = menu;
            ShellSettings = shellSettings;
            Branding = branding;

            // Create the ribbon container to hold the Ribbon.
            RibbonContainer = new RibbonContainer();

            // Now build the Ribbon structure.
            RibbonContainer.Ribbon = BuildRibbon();
            RibbonContainer.Resize += RibbonContainer_Resize;
        }

        /// <summary>
        /// Disposes of any managed and unmanaged (if applicable) resources held by this instance.
        /// </summary>
        public void Dispose()
        {
            // The listener is removed while RibbonContainer.Ribbon is still set, because it is
            // cleared below. A second Dispose call finds RibbonContainer null and skips this.
            RemoveMinimizedPropertyListener(RibbonContainer != null ? RibbonContainer.Ribbon : null);

            // Destroy each of the child adapters.
            foreach (RibbonMenuItemAdapterBase child in MenuItemAdapterList)
            {
                child.Dispose();
            }

            // Destroy the control.
            if (RibbonContainer != null)
            {
                // Unsubscribe before the Ribbon reference is cleared, since it is reached only
                // through the container.
                RibbonContainer.Ribbon.Loaded -= Ribbon_Loaded;

                // Set this to null to avoid circular references.
                RibbonContainer.Ribbon = null;
                RibbonContainer.Resize -= RibbonContainer_Resize;
                RibbonContainer.Dispose();
                RibbonContainer = null;
            }

            if (HelpPaneAdapter != null)
            {
                HelpPaneAdapter.Dispose();
                HelpPaneAdapter = null;
            }
        }

        /// <summary>
        /// Toggles the state of the ribbon menu bar
        /// </summary>
        public void ToggleMenuState()
        {
            // Requires Init to have run and Dispose not yet, since RibbonContainer is null
            // otherwise. The change goes through MinimizedChanged, which stores it and resizes.
            this.RibbonContainer.Ribbon.IsMinimized = !this.RibbonContainer.Ribbon.IsMinimized;
        }

        /// <summary>
        /// Builds the ribbon menu bar content.
        /// </summary>
        private System.Windows.Controls.Ribbon.Ribbon BuildRibbon()
        {
            var newRibbon = new System.Windows.Controls.Ribbon.Ribbon();
            // The stored minimize state and the expand-button changes are applied on Loaded, not
            // during the build.
            newRibbon.Loaded += Ribbon_Loaded;
            // The listener is attached before any IsMinimized change, so every later toggle is
            // stored in ShellSettings.
            ConfigureMinimizePropertyListener(newRibbon);

            // Apply the default theme.
            UpdateRibbonTheme(newRibbon, defaultTheme);

            // Search finds parents in this list, so adapters left from an earlier build must not
            // remain here.
            MenuItemAdapterList.Clear();

            // One disabled, collapsed menu is shared by every item whose Level0MenuItemID is -1.
            // Those items then show no context menu.
            ContextMenu blankContextMenu = new ContextMenu();
            blankContextMenu.IsEnabled = false;
            blankContextMenu.Visibility = Visibility.Collapsed;
            foreach (IMenuItemModel menuItem in Menu.MenuItemList)
            {
                if (menuItem.Type == MenuItemType.MRU |
                    menuItem.Type == MenuItemType.MRUItem |
                    menuItem.Type == MenuItemType.Separator)
                {
                    continue;
                }

                RibbonMenuItemAdapterBase child = null;
                // An item whose parent ID equals its own ID is a root. Any other item needs its
                // parent already in MenuItemAdapterList, so MenuItemList must list parents before
                // children. If the parent is missing or was skipped, the item is dropped without a
                // warning.
                if (menuItem.ParentMenuItemID != menuItem.MenuItemId)
                {
                    RibbonMenuItemAdapterBase parentMenu = Search(menuItem.ParentMenuItemID);
                    if (parentMenu != null)
                    {
                        child = parentMenu.AddChildFromModel(menuItem);
                        // When AddChildFromModel returns null, the item is not added to the list,
                        // so its own children cannot find a parent either.
                        if (child == null)
                            continue;

                        if (menuItem.Level0MenuItemID == -1)
                        {
                            child.MenuUI.ContextMenu = blankContextMenu;
                        }
                        else
                        {
                            child.MenuUI.ContextMenu = newRibbon.ContextMenu;
                        }
                    }
                }
                else if (menuItem.MenuLevel == 0)
                {
                    child = CreateChildMenuItemAdapter(menuItem, newRibbon);
                }
                else
                {
                    // A root whose level is not 0 gets no adapter and is only logged.
                    ClientStation.Log.Warn(String.Format("RibbonAdapter.UpdateRibbon() - Menu tree is corrupt, Menu item '{0}' does not have a parent and is not a top level menu item", menuItem.MenuItemId));
                }

                if (child != null)
                {
                    // IDs -24 and -4 select the MRU and window-list adapters. If the adapter lacks
                    // the interface, the property stays null. A later item with the same ID
                    // replaces it.
                    switch (menuItem.MenuItemId)
                    {
                        case -24: // MRU menu
                            MruMenuAdapter = child as IMruMenuAdapter;
                            break;
                        case -4: // Window list
                            WindowListAdapter = child as IWindowListAdapter;
                            break;
                    }
                    MenuItemAdapterList.Add(child);
                    child.ApplyBranding(Branding);
                }
            }

            if (newRibbon.Items.Count > 0)
            {
                // Items holds only tabs, because the application menu and help pane are set
                // separately. Index 0 is therefore the first tab.
                newRibbon.SelectedIndex = 0;
            }

            return newRibbon;
        }

        private static void UpdateRibbonTheme(System.Windows.Controls.Ribbon.Ribbon newRibbon, string themeName)
        {
            ResourceDictionary themeDictionary = new ResourceDictionary();
            string themePath = string.Format(themePathTemplate, Assembly.GetExecutingAssembly().GetName().Name, themeName);
            themeDictionary.Source = new Uri(themePath);
            // Clearing first keeps exactly one theme dictionary merged.
            newRibbon.Resources.MergedDictionaries.Clear();
            newRibbon.Resources.MergedDictionaries.Add(themeDictionary);
        }

        /// <summary>
        /// Searches the managed adapters for the Menu Item with the Menu Item ID specified.
        /// </summary>
        /// <param name="menuItemId">The id to look for.</param>
        /// <returns>The external object if found or null.</returns>
        private RibbonMenuItemAdapterBase Search(int menuItemId)
        {
            // This is a linear scan where the first match wins, so a duplicate ID resolves to the
            // adapter added earliest.
            foreach (RibbonMenuItemAdapterBase menu in MenuItemAdapterList)
            {
                if (menu.MenuItem.MenuItemId == menuItemId)
                {
                    return menu;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a listner so we can listen for when the ribbon is collapsed/minimized.
        /// </summary>
        /// <param name="ribbon"></param>
        private void ConfigureMinimizePropertyListener(System.Windows.Controls.Ribbon.Ribbon ribbon)
        {
            DependencyPropertyDescriptor myPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Ribbon.Ribbon.IsMinimizedProperty,
                                                                        typeof(System.Windows.Controls.Ribbon.Ribbon));
            myPropertyDescriptor.AddValueChanged(ribbon,
                                                 MinimizedChanged);
        }

        /// <summary>
        /// Removes the listener so we can listen for when the ribbon is collapsed/minimized.
        /// </summary>
        /// <param name="ribbon"></param>
        private void RemoveMinimizedPropertyListener(System.Windows.Controls.Ribbon.Ribbon ribbon)
        {
            if (ribbon != null)
            {
                DependencyPropertyDescriptor myPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Ribbon.Ribbon.IsMinimizedProperty,
                                                                            typeof(System.Windows.Controls.Ribbon.Ribbon));
                myPropertyDescriptor.RemoveValueChanged(ribbon,
                                                     MinimizedChanged);
            }
        }

        /// <summary>
        /// When the ribbon has minimized/restored, store it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void MinimizedChanged(object sender, EventArgs args)
        {
            // The comparison skips the write and the resize when nothing differs, as when
            // Ribbon_Loaded restores the stored state.
            if (ShellSettings.MenuMinimizeState != RibbonContainer.Ribbon.IsMinimized)
            {
                ShellSettings.MenuMinimizeState = RibbonContainer.Ribbon.IsMinimized;
                RibbonContainer.ForceResize();
            }
        }

        /// <summary>
        /// Set the minimize/restore state of the ribbon and add dynamic adjustment of the
        /// expand buttons icon and tooltip when the context menu is loaded.
        /// To accomplish this we set bindings on the menu items to the "IsMinimized" property
        /// of the Ribbon.
        /// </summary>
        /// <param name="sender">The Ribbon</param>
        /// <param name="e">Router Event args</param>
        void Ribbon_Loaded(object sender, RoutedEventArgs e)
        {
            var ribbon = sender as System.Windows.Controls.Ribbon.Ribbon;
            if (ribbon != null)
            {
                // Remove "Maximize Ribbon" and "Minimize Ribbon" menu items from expand button menu.
                if (ribbon.ContextMenu != null && ribbon.ContextMenu.Items != null && ribbon.ContextMenu.Items.Count >= 3)
                {
                    // Removing at index 0 twice drops the first two entries. After that, the old
                    // third entry (the expander button) is at index 0. The count check of at least
                    // 3 makes sure it is still there.
                    ribbon.ContextMenu.Items.RemoveAt(0);
                    ribbon.ContextMenu.Items.RemoveAt(0);
                }

                // The expander button is the first item on this context menu
                if (ribbon.ContextMenu != null &&
                    ribbon.ContextMenu.Items != null &&
                    ribbon.ContextMenu.Items.Count >= 1 &&
                    ribbon.ContextMenu.Items[0] is System.Windows.Controls.Ribbon.RibbonMenuItem)
                {
                    RibbonMenuItem menuItem = (RibbonMenuItem)ribbon.ContextMenu.Items[0];
                    BitmapSource maxImgSrc = RibbonResourceHandler.GetExpanderImageSourceResource(RibbonResourceHandler.ExpanderIcon.Max1);
                    BitmapSource minImgSrc = RibbonResourceHandler.GetExpanderImageSourceResource(RibbonResourceHandler.ExpanderIcon.Min1);
                    // The image and header follow IsMinimized through bindings, so they update on
                    // every collapse or expand without more code.
                    menuItem.SetBinding(RibbonMenuItem.ImageSourceProperty,
                        new WPFBinding("IsMinimized")
                        {
                            Converter = new BoolToObjectRepresentationConverter(maxImgSrc, minImgSrc),
                            Source = ribbon
                        });
                    menuItem.SetBinding(RibbonMenuItem.HeaderProperty,
                        new WPFBinding("IsMinimized")
                        {
                            Converter = new BoolToObjectRepresentationConverter(Strings.TooltipExpandRibbon, Strings.TooltipCollapseRibbon),
                            Source = ribbon
                        });
                }

                // This runs after the bindings are set. MinimizedChanged then finds the stored
                // value equal to the new one, so it neither writes the setting nor forces a
                // resize.
                ribbon.IsMinimized = ShellSettings.MenuMinimizeState;
            }
        }

        /// <summary>
        /// Redraws UI to fit the shell window after it has been resized.
        /// </summary>
        /// <param name="o">the reference to the window itself</param>
        /// <param name="args">the event args</param>
        void RibbonContainer_Resize(object o, EventArgs args)
        {
            if (RibbonContainer != null && RibbonContainer.Ribbon != null)
            {
                // Divides the container width by its scale factor and truncates. For example,
                // width 1920 with factor 1.5 gives 1280.
                RibbonContainer.Ribbon.Width = (int)(RibbonContainer.Width /
                    UIHelper.Get96DpiScaleFactor(RibbonContainer).Width);
            }
        }

        private RibbonMenuItemAdapterBase CreateChildMenuItemAdapter(IMenuItemModel menuItem, System.Windows.Controls.Ribbon.Ribbon ribbon)
        {
            RibbonMenuItemAdapterBase child = null;
            // Top-level MRUList items get no adapter.
            if (menuItem.Type == MenuItemType.MRUList)
            {
                return null;
            }

            switch (menuItem.MenuItemId)
            {
                case -1: // Application menu
                {
                    child = new RibbonApplicationMenuAdapter(menuItem, this);
                    // -1 becomes the application menu and -58 the help pane. Neither is added to
                    // Items.
                    ribbon.ApplicationMenu = child.MenuUI as RibbonApplicationMenu;
                    break;
                }
                case -58: // Help pane
                {
                    child = new RibbonHelpPaneAdapter(menuItem, this);
                    ribbon.HelpPaneContent = child.MenuUI;
                    break;
                }
                default:
                {
                    child = new RibbonTabAdapter(menuItem, this);
                    ribbon.Items.Add(child.MenuUI);
                    child.MenuUI.ContextMenu = ribbon.ContextMenu;
                    break;
                }
            }
            return child;
        }

    }
}
