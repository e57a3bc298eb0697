using System.Windows;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.Menus;
using ControlMicrosoft = System.Windows.Controls;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// Adapter between a Ribbon menu item of type <see cref="System.Windows.Controls.Ribbon.RibbonToggleButton"/>
    /// and <see cref="IMenuItemModelWritable"/>.
    /// </summary>
    internal class RibbonToggleButtonAdapter : RibbonMenuItemAdapterBase
    {
        private System.Windows.Controls.Ribbon.RibbonToggleButton _menuUI;

        internal RibbonToggleButtonAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter) : base(menuItem, ribbonAdapter) { }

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
                // Assumes InitUI has run, since _menuUI is only created there.
                _menuUI.Click -= MenuUI_Click;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create, attach to data model if needed, wire events and configure for the Ribbon menu UI element(s) of this instance.
        /// </summary>
        protected override void InitUI()
        {
            _menuUI = new System.Windows.Controls.Ribbon.RibbonToggleButton();

            _menuUI.DataContext = MenuItem;

            _menuUI.SetBinding(
                System.Windows.Controls.Ribbon.RibbonToggleButton.LabelProperty,
                StripAcceleratorKeysAndEllipsisConverter.CreateBinding(MenuItemModelProperties.Text));

            _menuUI.SetBinding(
                UIElement.IsEnabledProperty,
                new Binding(MenuItemModelProperties.Enabled));

            // ToggleButton.IsChecked binds two-way by default, so a user toggle writes the new
            // state back to the model's Checked property.
            _menuUI.SetBinding(ControlMicrosoft.Ribbon.RibbonToggleButton.IsCheckedProperty,
                new Binding(MenuItemModelProperties.Checked));

            _menuUI.SetBinding(
                UIElement.VisibilityProperty,
                new Binding(MenuItemModelProperties.Visible)
                    { Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });

            // The small and large images bind to this adapter's Render values rather than to the
            // model directly, so they use the same converter path as the other ribbon buttons.
            _menuUI.SetBinding(
                System.Windows.Controls.Ribbon.RibbonToggleButton.SmallImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(PropNameRenderImage, this));

            _menuUI.SetBinding(
                System.Windows.Controls.Ribbon.RibbonToggleButton.LargeImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(PropNameRenderLargeImage, this));

            // This class does not override MenuUI_Click, so the base handler runs. Dispose removes
            // it.
            _menuUI.Click += MenuUI_Click;
        }
    }
}
