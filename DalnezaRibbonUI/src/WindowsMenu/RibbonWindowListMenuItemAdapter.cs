namespace Dalneza.FrontEnd.ClientStation.RibbonUI.WindowsMenu
{
    using System.Windows;
    using System.Windows.Controls.Ribbon;
    using System.Windows.Data;

    using Dalneza.FrontEnd.ClientStation.Menus;
    using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

    /// <summary>
    /// A window of the window list as a ribbon menu item: its text, image, check mark and enabled
    /// state follow the model; a click runs the model's command.
    /// </summary>
    internal class RibbonWindowListMenuItemAdapter : RibbonWindowListMenuItemAdapterBase
    {
        internal RibbonWindowListMenuItemAdapter(IWindowMenuItemModel windowMenuItemModel) : base(windowMenuItemModel)
        {
        }

        protected RibbonMenuItem RibbonMenuItem
        {
            get { return (RibbonMenuItem)this.MenuUI; }
        }

        protected override void InitUI()
        {
            var menuUI = new RibbonMenuItem { DataContext = this.MenuItem };
            menuUI.SetBinding(RibbonMenuItem.HeaderProperty, StripAcceleratorKeysConverter.CreateBinding(WindowMenuItemModelProperties.Text));
            menuUI.SetBinding(RibbonMenuItem.ImageSourceProperty, ImageToBitmapSourceConverter.CreateBinding(WindowMenuItemModelProperties.Image));
            menuUI.SetBinding(RibbonMenuItem.IsCheckedProperty, new Binding(WindowMenuItemModelProperties.Checked) { Mode = BindingMode.OneWay });
            menuUI.SetBinding(UIElement.IsEnabledProperty, new Binding(WindowMenuItemModelProperties.Enabled));
            menuUI.Click += this.MenuUIClick;
            this.MenuUI = menuUI;
        }

        public override void Dispose()
        {
            if (this.MenuUI != null)
            {
                this.RibbonMenuItem.Click -= this.MenuUIClick;
                this.MenuUI = null;
            }

            base.Dispose();
        }

        private void MenuUIClick(object sender, RoutedEventArgs e)
        {
            // A click on a child item also bubbles up through its parent; only the item clicked runs.
            if (e.OriginalSource == this.MenuUI)
            {
                this.MenuItem.OnExecute();
            }
        }
    }
}
