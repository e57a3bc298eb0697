using System.Windows;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// Adapter between a Ribbon menu item of type <see cref="System.Windows.Controls.Ribbon.RibbonSplitMenuItem"/>
    /// and <see cref="IMenuItemModelWritable"/>.
    /// </summary>
    internal class RibbonSplitMenuItemAdapter : RibbonMenuItemAdapterBase
    {
        private System.Windows.Controls.Ribbon.RibbonSplitMenuItem _menuUI;

        internal RibbonSplitMenuItemAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter) : base(menuItem, ribbonAdapter) { }

        /// <summary>
        /// Returns <see cref="_menuUI"/>.
        /// </summary>
        public override FrameworkElement MenuUI { get { return _menuUI; } }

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
                // Removes the handler wired in InitUI so the control's Click event no longer
                // refers to this adapter.
                _menuUI.Click -= MenuUI_Click;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create, attach to data model if needed, wire events and configure for the Ribbon menu UI element(s) of this instance.
        /// </summary>
        protected override void InitUI()
        {
            _menuUI = new System.Windows.Controls.Ribbon.RibbonSplitMenuItem();

            // Bindings that give only a path resolve against the model. The image binding sets
            // this adapter as Source instead.
            _menuUI.DataContext = MenuItem;

            // The header uses the converter that strips only accelerator keys, not the one that
            // also strips the ellipsis, which the button labels use.
            _menuUI.SetBinding(
                System.Windows.Controls.Ribbon.RibbonSplitMenuItem.HeaderProperty,
                StripAcceleratorKeysConverter.CreateBinding(MenuItemModelProperties.Text));

            _menuUI.SetBinding(
                UIElement.IsEnabledProperty,
                new Binding(MenuItemModelProperties.Enabled));

            _menuUI.SetBinding(
                UIElement.VisibilityProperty,
                new Binding(MenuItemModelProperties.Visible)
                    { Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });

            _menuUI.SetBinding(
                System.Windows.Controls.Ribbon.RibbonMenuItem.ImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(PropNameRenderImage, this));

            // This class does not override MenuUI_Click, so the base handler runs. Dispose removes
            // it.
            _menuUI.Click += MenuUI_Click;
        }
    }
}
