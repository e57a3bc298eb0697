/*
 * Builds one ribbon application menu entry for a single model and binds its header, enabled state
 * and visibility to that model. InitUI creates the control and subscribes its click handler, and
 * Dispose(true) detaches that handler again, so disposal relies on InitUI having run.
 */
namespace Dalneza.FrontEnd.ClientStation.RibbonUI.Mru
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Dalneza.FrontEnd.ClientStation.Menus;
    using System.Windows.Controls.Ribbon;

    // 1 class
    internal class RibbonMruMenuItemAdapter : RibbonMenuItemAdapterBase
    {
        private RibbonApplicationMenuItem _menuUI;

        internal RibbonMruMenuItemAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter) : base(menuItem, ribbonAdapter)
        {
        }

        /// <summary>
        /// Null until InitUI has created the control.
        /// </summary>
        public override FrameworkElement MenuUI
        {
            get { return _menuUI; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _menuUI.Click -= MenuUI_Click;
            }

            base.Dispose(disposing);
        }

        protected override void InitUI()
        {
            _menuUI = new RibbonApplicationMenuItem();
            // The model becomes the data context, so the binding paths below resolve against it.
            _menuUI.DataContext = MenuItem;
            _menuUI.SetBinding(HeaderedItemsControl.HeaderProperty,
                new Binding(MenuItemModelProperties.Text));
            _menuUI.SetBinding(UIElement.IsEnabledProperty,
                new Binding(MenuItemModelProperties.Enabled));
            // The converter maps true to Visible and false to Collapsed, so a hidden entry takes
            // no space.
            _menuUI.SetBinding(UIElement.VisibilityProperty,
                new Binding(MenuItemModelProperties.Visible)
                {
                    Converter = new BooleanToVisibilityConverter()
                });

            _menuUI.Click += MenuUI_Click;
        }

    }
}
