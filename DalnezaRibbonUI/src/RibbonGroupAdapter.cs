/*
 * Adapts a menu model item into a WPF RibbonGroup and builds its child controls from child model
 * items. InitUI creates the group collapsed and binds its header, enabled state and images to the
 * model. AddChildFromModel picks an adapter type for each child, and AddChild places the child's
 * control in the group. After each addition, AddChild rebuilds the group's size definitions from
 * every child collected so far. Children added further down the tree also trigger a rebuild
 * through their ChildAdded events.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Ribbon;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;
using Dalneza.FrontEnd.ClientStation.RibbonUI.WindowsMenu;


namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    internal class RibbonGroupAdapter : RibbonMenuItemAdapterBase
    {
        #region fields

        /// <summary>
        /// A child whose MenuItemId equals this value gets a window-list adapter instead of a
        /// button.
        /// </summary>
        private const int WindowsMenuParentId = -4;

        private RibbonGroup _menuUI;

        #endregion


        #region ctors

        internal RibbonGroupAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }

        #endregion


        #region properties

        public override FrameworkElement MenuUI
        {
            get { return _menuUI; }
        }


        /// <summary>
        /// Every child adapter in insertion order; the size definition builder reads the full list
        /// on each rebuild.
        /// </summary>
        private List<RibbonMenuItemAdapterBase> ChildGroupAdapters { get; set; }

        private RibbonGroupSizeDefinitionBuilder RibbonGroupSizeDefinitionBuilder { get; set; }

        #endregion


        #region public methods

        /// <summary>
        /// Separators are skipped and return null, so callers must handle a null result. The checks
        /// run in order: the window-list ID first, then items with a submenu, then checkable items,
        /// then a plain button. For example, an item with a submenu, empty Text and no Image
        /// becomes a split button, while the same item with Text becomes a menu button. A checkable
        /// item that also has a submenu becomes a menu or split button, because the submenu check
        /// comes first.
        /// </summary>
        public override RibbonMenuItemAdapterBase AddChildFromModel(IMenuItemModel menuItem)
        {
            if (menuItem.Type == MenuItemType.Separator)
            {
                return null;
            }

            RibbonMenuItemAdapterBase newChildMenuItem;

            if (menuItem.MenuItemId == WindowsMenuParentId)
            {
                newChildMenuItem = new RibbonWindowListAdapter(menuItem, RibbonAdapter);
            }
            else if (RibbonAdapter.Menu.MenuItemHasSubMenu(menuItem.MenuItemId))
            {
                if (string.IsNullOrEmpty(menuItem.Text) && menuItem.Image == null)
                {
                    newChildMenuItem = new RibbonSplitButtonAdapter(menuItem, RibbonAdapter);
                }
                else
                {
                    newChildMenuItem = new RibbonMenuButtonAdapter(menuItem, RibbonAdapter);
                }
            }
            else if (menuItem.IsCheckable)
            {
                newChildMenuItem = new RibbonToggleButtonAdapter(menuItem, RibbonAdapter);
            }
            else
            {
                newChildMenuItem = new RibbonButtonAdapter(menuItem, RibbonAdapter);
            }

            AddChild(newChildMenuItem);
            return newChildMenuItem;
        }

        #endregion


        #region protected methods

        /// <summary>
        /// The group starts collapsed and has no Visibility binding yet, so a group with no
        /// children stays hidden whatever the model's Visible says.
        /// </summary>
        protected override void InitUI()
        {
            _menuUI = new RibbonGroup {DataContext = MenuItem};

            _menuUI.SetBinding(RibbonGroup.HeaderProperty,
                StripAcceleratorKeysAndEllipsisConverter.CreateBinding(MenuItemModelProperties.Text));

            _menuUI.SetBinding(RibbonGroup.IsEnabledProperty,
                new Binding(MenuItemModelProperties.Enabled));

            _menuUI.SetBinding(RibbonGroup.SmallImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(MenuItemModelProperties.Image));

            _menuUI.SetBinding(RibbonGroup.LargeImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(MenuItemModelProperties.LargeImage));

            _menuUI.Visibility = Visibility.Collapsed;

            ChildGroupAdapters = new List<RibbonMenuItemAdapterBase>();
            RibbonGroupSizeDefinitionBuilder = new RibbonGroupSizeDefinitionBuilder();
        }

        #endregion


        #region private methods

        /// <summary>
        /// The first child replaces the fixed Collapsed value with a binding to the model's Visible
        /// flag. Later children keep that binding.
        /// </summary>
        private void AddChild(RibbonMenuItemAdapterBase childMenuItemAdapter)
        {
            if ((_menuUI.Items.Count == 0))
            {
                _menuUI.SetBinding(UIElement.VisibilityProperty,
                    new Binding(MenuItemModelProperties.Visible) {Converter = new BooleanToVisibilityConverter()});
            }

            // Subscribing here means items added deeper in the child's tree also trigger a
            // size-definition rebuild for this group.
            childMenuItemAdapter.ChildAdded += childMenuItemAdapter_ChildAdded;
            _menuUI.Items.Add(childMenuItemAdapter.MenuUI);
            ChildGroupAdapters.Add(childMenuItemAdapter);
            // Rebuilt from the whole list on every add, not updated incrementally.
            _menuUI.GroupSizeDefinitions = this.RibbonGroupSizeDefinitionBuilder.Build(ChildGroupAdapters);
            // Notifies this group's own parent in the same way the child's ChildAdded reaches this
            // group.
            OnChildAdded();
        }

        private void childMenuItemAdapter_ChildAdded(object sender, EventArgs e)
        {
            _menuUI.GroupSizeDefinitions = this.RibbonGroupSizeDefinitionBuilder.Build(this.ChildGroupAdapters);
        }

        #endregion
    }
}
