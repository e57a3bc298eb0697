/*
 * Wraps a menu model item as a ribbon application menu item, binding its header text, checked
 * state, enabled state, visibility and large image to the model or to this adapter. Child models
 * are turned into adapters by AddChildFromModel, and their elements are added beneath this item,
 * so nested submenus build recursively. InitUI creates the element and subscribes its Click
 * handler, and Dispose unsubscribes it. Visibility is never collapsed; a hidden model item is
 * shown disabled instead.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Mru;


using System.Windows.Controls.Ribbon;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// An <c>IMenuItemAdapter</c> which represents an <c>IMenuItemModel</c> whose
    /// <c>Type</c> is <c>MenuItemType.Command</c> and which should be rendered as an
    /// <see cref="System.Windows.Controls.Ribbon.RibbonApplicationMenuItem"/> 
    /// </summary>
    class RibbonApplicationMenuItemAdapter : RibbonMenuItemAdapterBase
    {
        internal RibbonApplicationMenuItemAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }

        #region IRibbonMenuItem
        
        /// <summary>
        /// Gets the MenuUI for this RibbonAdapter.
        /// </summary>
        public override FrameworkElement MenuUI
        {
            get { return RibbonApplicationMenuItem;  }
        }

        protected RibbonApplicationMenuItem RibbonApplicationMenuItem { get; set; }
    
        /// <summary>
        /// The <c>RibbonApplicationMenuItem</c> is always visible.
        /// </summary>
        public override Visibility RenderVisible
        {
            get { return Visibility.Visible; }
        }

        public override bool RenderEnabled
        {
            // Example: Enabled true and Visible false yields false, so the item stays on screen
            // but greyed out rather than disappearing.
            get { return MenuItem.Enabled && MenuItem.Visible; }
        }
        #endregion IRibbonMenuItem

        public override RibbonMenuItemAdapterBase AddChildFromModel(IMenuItemModel menuItem)
        {
            RibbonMenuItemAdapterBase childMenuItemAdapter;
            // Separators get the plain separator adapter; every other type becomes another item
            // adapter of this class, so deeper submenus are built through this same method.
            if (menuItem.Type == MenuItemType.Separator)
            {
                childMenuItemAdapter = new RibbonSeparatorAdapter(menuItem, RibbonAdapter);
            }
            else
            {
                childMenuItemAdapter = new RibbonApplicationMenuItemAdapter(menuItem, RibbonAdapter);
            }
            // The child's element goes into this item's Items, which makes it a submenu entry.
            RibbonApplicationMenuItem.Items.Add(childMenuItemAdapter.MenuUI);
            OnChildAdded();
            return childMenuItemAdapter;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching the handler attached in InitUI stops the menu element's event from
                // keeping a reference to this adapter after disposal.
                RibbonApplicationMenuItem.Click -= MenuUI_Click;

            }
            base.Dispose(disposing);
        }

        protected override void InitUI()
        {
            // This must be assigned first, because MenuUI returns this property and the bindings
            // below would otherwise act on null.
            RibbonApplicationMenuItem = new RibbonApplicationMenuItem();

            MenuUI.DataContext = MenuItem;
            MenuUI.SetBinding(HeaderedItemsControl.HeaderProperty, StripAcceleratorKeysConverter.CreateBinding(MenuItemModelProperties.Text));
            MenuUI.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty, new Binding(MenuItemModelProperties.Checked));
            // Enabled and visibility bind to this adapter (Source = this) rather than the model,
            // so they go through RenderEnabled and RenderVisible.
            MenuUI.SetBinding(RibbonMenuItem.IsEnabledProperty, new Binding(PropNameRenderEnabled) { Source = this });
            MenuUI.SetBinding(RibbonMenuItem.VisibilityProperty, new Binding(PropNameRenderVisible) { Source = this });
            MenuUI.SetBinding(RibbonMenuItem.ImageSourceProperty,
                 ImageToBitmapSourceConverter.CreateBinding(PropNameRenderLargeImage, this));

            RibbonApplicationMenuItem.Click += new RoutedEventHandler(MenuUI_Click);
        }

        /// <summary>
        /// Handles raising the <see cref="Dalneza.FrontEnd.Utils.NotifyPropertyChangedBase.PropertyChanged"/> event
        /// when certain <see cref="INotifyPropertyChanged.PropertyChanged"/> events are generated
        /// by this object's MenuItem.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void MenuItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // RenderEnabled depends on Visible, so a Visible change must also announce
            // RenderEnabled, or the IsEnabled binding would keep its stale value.
            if (e.PropertyName == MenuItemModelProperties.Visible)
                OnPropertyChanged(PropNameRenderEnabled);

            base.MenuItem_PropertyChanged(sender, e);
        }
    }
}
