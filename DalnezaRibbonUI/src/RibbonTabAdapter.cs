using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.Menus;
using System.Collections.Specialized;
using System;
using ControlsMicrosoft = System.Windows.Controls;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// Adapter between a Ribbon menu item of type <see cref="ControlsMicrosoft.Ribbon.RibbonTab"/>
    /// and <see cref="IMenuItemModelWritable"/>.
    /// </summary>
    internal class RibbonTabAdapter : RibbonMenuItemAdapterBase
    {
        /// <summary>
        /// Becomes true when any child group first reports a child, and is never reset. It makes
        /// the visibility binding happen once.
        /// </summary>
        private bool _haveChildGroupsChildren;

        internal RibbonTabAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter) : base(menuItem, ribbonAdapter)
        {
        }

        /// <summary>
        /// Returns <see cref="RibbonTabMenuUI"/>.
        /// </summary>
        public override FrameworkElement MenuUI { get { return RibbonTabMenuUI; } }

        /// <summary>
        /// The Ribbon branded menu item instance for this menu item.
        /// </summary>
        public BrandedRibbonTab RibbonTabMenuUI { get; private set; }

        /// <summary>
        /// A list of child Ribbon group adapters added to this <see cref="RibbonTabAdapter"/>.
        /// This does not include groups of type <see cref="MenuItemType.CommandButtonsFlow"/> or <see cref="MenuItemType.CheckButtonsFlow"/>
        /// as those will be added as a flow button in another Ribbon group, thus treating this container's user interface as a pseudo group.
        /// </summary>
        private List<RibbonGroupAdapter> ChildGroupAdapters { get; set; }

        /// <summary>
        /// When the dispose pattern is triggered by calls to <see cref="IDisposable.Dispose"/>
        /// or <see cref="ObjectExtensions.Dispose"/>.
        /// </summary>
        /// <param name="disposing">Set to `true` if called within a call to
        /// <see cref="IDisposable.Dispose"/>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ChildGroupAdapters = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Add a child to this Ribbon menu item (for the parent or child already created from <paramref name="menuItem"/>).
        /// If the given child <paramref name="menuItem"/> is a <see cref="MenuItemType.Separator"/> then it is ignored.
        /// </summary>
        /// <param name="menuItem">A <see cref="IMenuItemModel"/> instance from which to create a child Ribbon menu item.</param>
        /// <returns>Returns the new <see cref="RibbonMenuItemAdapterBase"/> (specific for the type of menu item) create from
        /// the given <see cref="IMenuItemModel"/>. Or <c>null</c>, if the given <paramref name="menuItem"/> is ignored by design.</returns>
        public override RibbonMenuItemAdapterBase AddChildFromModel(IMenuItemModel menuItem)
        {
            // Callers must cope with a null result for separators.
            if (menuItem.Type == MenuItemType.Separator)
            {
                // MUST NOT add separators to the Ribbon tab UI element.
                return null;
            }

            RibbonMenuItemAdapterBase childMenuItem;

            // A flow item becomes a flow button in the group added before it, not a group of its own.
            if ((menuItem.Type == MenuItemType.CommandButtonsFlow || menuItem.Type == MenuItemType.CheckButtonsFlow)
                && RibbonTabMenuUI.Items.Count > 0)
            {
                var lastGroupUI = RibbonTabMenuUI.Items[RibbonTabMenuUI.Items.Count - 1];
                return ChildGroupAdapters.Find(groupAdapter => groupAdapter.MenuUI == lastGroupUI).AddChildFromModel(menuItem);
            }

            // Every other child that is not a separator is wrapped as a group, as is a flow item
            // that comes before any group.
            childMenuItem = new RibbonGroupAdapter(menuItem, RibbonAdapter);

            AddChild(childMenuItem);

            return childMenuItem;
        }

        /// <summary>
        /// Create, attach to data model if needed, wire events and configure for the Ribbon menu UI element(s) of this instance.
        /// </summary>
        protected override void InitUI()
        {
            RibbonTabMenuUI = new BrandedRibbonTab();

            RibbonTabMenuUI.DataContext = MenuItem;

            RibbonTabMenuUI.SetBinding(
                UIElement.IsEnabledProperty,
                new Binding(MenuItemModelProperties.Enabled));

            RibbonTabMenuUI.SetBinding(
                ControlsMicrosoft.HeaderedItemsControl.HeaderProperty,
                StripAcceleratorKeysAndEllipsisConverter.CreateBinding(MenuItemModelProperties.Text));

            // MUST hide this RibbonTab from the UI, as we show only child ribbon groups,
            // NOT the tab which contains them. It simulates pseudo group containers instead.
            RibbonTabMenuUI.Visibility = Visibility.Collapsed;

            ChildGroupAdapters = new List<RibbonGroupAdapter>();

            // Passing true still delivers Click events that were already marked handled, such as
            // those from the branding buttons and from buttons inside the groups.
            RibbonTabMenuUI.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(MenuUIBranding_Click), true);
        }

        internal override void ApplyBranding(Menus.IBrandingModel branding)
        {
            // Uses RibbonTabMenuUI, so this must be called after InitUI.
            RibbonTabMenuUI.SetBinding(
                BrandedRibbonTab.LeftImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(BrandingModelProperties.PropLogoOne, branding));
            RibbonTabMenuUI.SetBinding(
                BrandedRibbonTab.RightImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(BrandingModelProperties.PropLogoTwo, branding));
        }


        /// <summary>
        /// Add a child to this Ribbon tab menu item, for the parent or child already created from <paramref name="childMenuItemAdapter"/>.
        /// </summary>
        /// <param name="childMenuItemAdapter">The <see cref="RibbonMenuItemAdapterBase"/> instance for the new child.</param>
        private void AddChild(RibbonMenuItemAdapterBase childMenuItemAdapter)
        {
            // Added to the tab even if the child turns out not to be a group. Only groups are
            // tracked and counted below.
            RibbonTabMenuUI.Items.Add(childMenuItemAdapter.MenuUI);

            var childGroupMenuItemAdapter = childMenuItemAdapter as RibbonGroupAdapter;

            if (childGroupMenuItemAdapter != null)
            {
                // Have to subscribe to this event to determine if the container can show 
                // itself due to having non-group children (such as non grouped menu items).
                childGroupMenuItemAdapter.ChildAdded += childMenuItemAdapter_ChildAdded;

                // Remember the child so when it is disposed this instance is also.
                ChildGroupAdapters.Add(childGroupMenuItemAdapter);

                // Rebuilt on every group added, so the order always covers all groups added so
                // far.
                RefreshGroupSizeReductionOrder();

                OnChildAdded();
            }
        }

        /// <summary>
        /// Refreshes the layout size reduction due to collapsed cluster order (<see cref="RibbonTab.GroupSizeReductionOrder"/>)
        /// which defined in which order groups are collapsed (removed), based on their <see cref="IMenuItemModel.Priority"/> value.
        /// If the <see cref="IMenuItemModel.Priority"/> indicates that the group will be trimmed by size reduction, such as the case
        /// for <see cref="MenuItemPriority.Low"/>, then it is removed alphabetically, starting with the children of the group
        /// which are of type <see cref="MenuItemType.CheckButtonsFlow"/> or <see cref="MenuItemType.CommandButtonsFlow"/>.
        /// <para/>
        /// NOTE: The higher the position in the <see cref="RibbonTab.GroupSizeReductionOrder"/> collection, the first it is removed.
        /// For example, items with index 0 and 1 are removed first, then 2 and 3, and so on.
        /// </summary>
        private void RefreshGroupSizeReductionOrder()
        {
            // Prioritize removing (reducing size) by priority first, with the
            // Priority being the highest possible (DescendingOrder).
            ChildGroupAdapters.Sort(RibbonGroupAdapterByPriorityDescThenSortOrderDesc.Instance);

            // A new collection is built each time and replaces the previous order entirely.
            var removalOrder = new StringCollection();

            // Enum.GetValues returns the priorities in ascending numeric order. For each value,
            // groups are taken in list order until one has a higher Priority than that value, and
            // the rest of the list is skipped for that value.
            foreach (MenuItemPriority itemPriority in Enum.GetValues(typeof(MenuItemPriority)))
            {
                foreach (var groupAdapter in ChildGroupAdapters)
                {
                    var groupUI = groupAdapter.MenuUI as ControlsMicrosoft.Ribbon.RibbonGroup;
                    if (itemPriority < groupAdapter.MenuItem.Priority)
                    {
                        // Can't remove high priority groups from here, only low and medium
                        break;
                    }

                    /*
                     * A Ribbon group contains a child of the same name up to 3 additional times.
                     * THIS IS A BUG WITH THE RIBBON LIBRARY.
                     * As a result, we must add each item to RibbonGroupSizeReductionOrder twice,
                     * to ensure each group is removed only once, otherwise there is an 
                     * Index out of bounds error.
                     */
                    removalOrder.Add(groupUI.Name);
                    removalOrder.Add(groupUI.Name);
                }
            }

            // The names added here must match the Name of the RibbonGroup elements inside this
            // tab.
            RibbonTabMenuUI.GroupSizeReductionOrder = removalOrder;
        }

        /// <summary>
        /// Method run when a child group (<see cref="RibbonGroupAdapter"/>) is added. Used to subscribe the child
        /// for events that are then (when received) used to determine if this tab shows its UI or not based on
        /// having children of type <see cref="RibbonGroupAdapter"/> or not.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void childMenuItemAdapter_ChildAdded(object sender, System.EventArgs e)
        {
            // Only the first time a group gets a child does the tab switch from forced Collapsed
            // to following the model's Visible flag. Groups that never get children keep the tab
            // hidden.
            if (sender is RibbonGroupAdapter && !_haveChildGroupsChildren)
            {
                // Once we have group children, there is no reason to unsubscribe this event.
                _haveChildGroupsChildren = true;

                // Show the Ribbon tab user interface, since it now has children which are groups.
                RibbonTabMenuUI.SetBinding(
                    UIElement.VisibilityProperty,
                    new Binding(MenuItemModelProperties.Visible)
                        { Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });
            }
        }

        /// <summary>
        /// Handles the event thrown when the Ribbon tab's branding graphic buttons are clicked on.
        /// This will raise <see cref="IMenuItemModel.OnBrandingExecute"/> of the data model only if the 
        /// image buttons themselves are clicked on, NOT if any other portion of the Ribbon tab is clicked on (such as
        /// the padding or empty space to the left or right of the ribbon tab's menu items).
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        public void MenuUIBranding_Click(object sender, RoutedEventArgs e)
        {
            // Clicks from any other element inside the tab also reach this handler, but they are
            // not RepeatButtons named as the logo buttons, so they are ignored.
            RepeatButton orgSourceButton = e.OriginalSource as RepeatButton;

            if (orgSourceButton != null)
            {
                if (orgSourceButton.Name == BrandedRibbonTab.LeftImageButtonName
                    || orgSourceButton.Name == BrandedRibbonTab.RightImageButtonName)
                {
                    // Raised on the menu model shared through RibbonAdapter, not on this tab's own
                    // item.
                    RibbonAdapter.Menu.OnBrandingExecute();
                }
            }
        }
    }
}
