/*
 * Wraps a menu model item in a ribbon drop-down button whose children become ribbon menu items or
 * separators. InitUI must run before the other members are used, because it creates the button
 * that MenuUI returns and that RenderTooltipVisible and AddChild read. InitUI binds the button's
 * label, enabled state, visibility and images to the model. Each child from AddChildFromModel is
 * wrapped in its own adapter and its UI is added to the button's items.
 */
namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    using System.Windows;
    using System.Windows.Data;

    using Dalneza.FrontEnd.ClientStation.Menus;
    using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

    using System.Windows.Controls.Ribbon;

    /// <summary>
    /// Represents a RibbonMenuButtonAdapter
    /// </summary>
    internal class RibbonMenuButtonAdapter : RibbonMenuItemAdapterBase
    {
        /// <summary>
        /// Ribbon menu button with an added IsChecked dependency property, so bindings and styles
        /// can target IsChecked on this button.
        /// </summary>
        private class RibbonMenuButtonEx : RibbonMenuButton
        {
            /// <summary>
            /// Registered as a bool with a default of false, so an unset button reads as unchecked.
            /// </summary>
            public static readonly DependencyProperty IsCheckedProperty =
                DependencyProperty.Register("IsChecked", typeof(bool), typeof(RibbonMenuButtonEx), new PropertyMetadata(false));

            public bool IsChecked
            {
                get { return (bool)GetValue(IsCheckedProperty); }
                set { SetValue(IsCheckedProperty, value); }
            }

        }

        #region Fields

        /// <summary>
        /// UI control 
        /// </summary>
        private RibbonMenuButton _menuUI;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonMenuButtonAdapter"/> class.
        /// </summary>
        /// <param name="menuItem">
        /// The menu item.
        /// </param>
        /// <param name="ribbonAdapter">
        /// The ribbon adapter.
        /// </param>
        internal RibbonMenuButtonAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the menu ui.
        /// </summary>
        /// <value>The menu ui.</value>
        public override FrameworkElement MenuUI
        {
            get
            {
                // Null until InitUI has created the button.
                return this._menuUI;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the tooltip should be rendered visible
        /// </summary>
        public override bool RenderTooltipVisible
        {
            get
            {
                // Stays false when the model, the button or its ControlSizeDefinition is missing.
                bool isVisible = false;
                if (this.MenuItem != null && this._menuUI != null && this._menuUI.ControlSizeDefinition != null)
                {
                    // Any one reason is enough. For example, shortcut 0, empty LongText and a
                    // visible label give false, but hiding the label turns it true.
                    isVisible = this.MenuItem.Shortcut != 0 ||
                                !string.IsNullOrEmpty(this.MenuItem.LongText) ||
                                !this._menuUI.ControlSizeDefinition.IsLabelVisible;
                }
                return isVisible;
            }
        }

        #endregion

        /// <summary>
        /// Adds the child from model.
        /// </summary>
        /// <param name="menuItem">The menu item.</param>
        /// <returns></returns>
        public override RibbonMenuItemAdapterBase AddChildFromModel(IMenuItemModel menuItem)
        {
            RibbonMenuItemAdapterBase child;
            // Only separators get their own adapter type; every other child type, including a
            // nested menu button, becomes a plain RibbonMenuItemAdapter.
            if (menuItem.Type == MenuItemType.Separator)
            {
                child = new RibbonSeparatorAdapter(menuItem, this.RibbonAdapter);
            }
            else
            {
                child = new RibbonMenuItemAdapter(menuItem, this.RibbonAdapter);
            }

            this.AddChild(child);

            return child;
        }

        #region Methods

        /// <summary>
        /// Initialize UI
        /// </summary>
        protected override void InitUI()
        {
            this._menuUI = new RibbonMenuButtonEx();
            // Plain path bindings below read the model through the DataContext, while the image
            // bindings take this adapter as their source.
            this._menuUI.DataContext = this.MenuItem;
            this._menuUI.SetBinding(
                RibbonMenuButton.LabelProperty, StripAcceleratorKeysAndEllipsisConverter.CreateBinding(MenuItemModelProperties.Text));
            this._menuUI.SetBinding(UIElement.IsEnabledProperty, new Binding(MenuItemModelProperties.Enabled));
            // BooleanToVisibilityConverter maps false to Collapsed, so a hidden item takes up no
            // space in the ribbon.
            this._menuUI.SetBinding(
                UIElement.VisibilityProperty,
                new Binding(MenuItemModelProperties.Visible)
                    {
                        Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
                    });
            this._menuUI.SetBinding(
                RibbonMenuButton.SmallImageSourceProperty, ImageToBitmapSourceConverter.CreateBinding(PropNameRenderImage, this));
            this._menuUI.SetBinding(
                RibbonMenuButton.LargeImageSourceProperty, ImageToBitmapSourceConverter.CreateBinding(PropNameRenderLargeImage, this));
        }

        /// <summary>
        /// Adds the child.
        /// </summary>
        /// <param name="childMenuItemAdapter">The child menu item adapter.</param>
        private void AddChild(RibbonMenuItemAdapterBase childMenuItemAdapter)
        {
            IMenuItemModel menuItem = childMenuItemAdapter.MenuItem;
            // Runs only when GetBindingExpression finds no binding on
            // RibbonButton.SmallImageSourceProperty.
            if (this._menuUI.GetBindingExpression(RibbonButton.SmallImageSourceProperty) == null)
            {
                // Sets Source to the child's model, so the images come from that child and not
                // from this button's DataContext.
                this._menuUI.SetBinding(
                    RibbonButton.SmallImageSourceProperty,
                    new Binding { Path = new PropertyPath(MenuItemModelProperties.Image), Converter = new ImageToBitmapSourceConverter(), Source = menuItem });
                this._menuUI.SetBinding(
                    RibbonButton.LargeImageSourceProperty,
                    new Binding { Path = new PropertyPath(MenuItemModelProperties.LargeImage), Converter = new ImageToBitmapSourceConverter(), Source = menuItem });
            }

            // Uses the child's MenuUI, so the child adapter must already have built its UI.
            this._menuUI.Items.Add(childMenuItemAdapter.MenuUI);

            // Called only after the child's UI has been added to the button's items.
            this.OnChildAdded();
        }

        #endregion
    }
}
