/*
 * Wraps a menu item model in a ribbon application split menu item whose enabled state binds to the
 * model and whose visibility binds to this adapter's render-visible property. InitUI builds the
 * control and hooks its click handler. AddChildFromModel adds a child control to it, and Dispose
 * unhooks the handler. Both depend on InitUI having run, since _menuUI is null until then.
 */
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.Menus;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// An application menu entry with neither text nor image: a split menu item that holds its
    /// children, added as the application menu item adapter adds them.
    /// </summary>
    internal class RibbonApplicationSplitMenuItemAdapter : RibbonMenuItemAdapterBase
    {
        /// <summary>
        /// Null until InitUI creates it; MenuUI hands it out as it is.
        /// </summary>
        private RibbonApplicationSplitMenuItem _menuUI;

        internal RibbonApplicationSplitMenuItemAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }

        public override FrameworkElement MenuUI
        {
            get { return _menuUI; }
        }

        public override RibbonMenuItemAdapterBase AddChildFromModel(IMenuItemModel menuItem)
        {
            // Separator models get a separator adapter; every other item type becomes an
            // application menu item adapter.
            RibbonMenuItemAdapterBase childMenuItemAdapter = menuItem.Type == MenuItemType.Separator
                ? (RibbonMenuItemAdapterBase)new RibbonSeparatorAdapter(menuItem, RibbonAdapter)
                : new RibbonApplicationMenuItemAdapter(menuItem, RibbonAdapter);
            _menuUI.Items.Add(childMenuItemAdapter.MenuUI);
            OnChildAdded();
            return childMenuItemAdapter;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Undoes the subscription made in InitUI, so the control no longer calls into this
                // adapter once it is disposed.
                _menuUI.Click -= MenuUI_Click;
            }
            base.Dispose(disposing);
        }

        protected override void InitUI()
        {
            _menuUI = new RibbonApplicationSplitMenuItem();

            // DataContext is the model, so the Enabled binding reads the model; the visibility
            // binding overrides that by setting this adapter as its Source.
            _menuUI.DataContext = MenuItem;
            _menuUI.SetBinding(UIElement.IsEnabledProperty, new Binding(MenuItemModelProperties.Enabled));
            _menuUI.SetBinding(UIElement.VisibilityProperty, new Binding(PropNameRenderVisible) { Source = this });

            _menuUI.Click += MenuUI_Click;
        }
    }
}
