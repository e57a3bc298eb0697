namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using Dalneza.FrontEnd.ClientStation.Menus;
    using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

    using System.Windows.Controls.Ribbon;

    /// <summary>
    /// Represents a RibbonMenuItemAdapter
    /// </summary>
    internal class RibbonMenuItemAdapter : RibbonMenuItemAdapterBase
    {
        #region Fields

        /// <summary>
        /// UI control 
        /// </summary>
        private RibbonMenuItem _menuUI;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonMenuItemAdapter"/> class.
        /// </summary>
        /// <param name="menuItem">
        /// The menu item.
        /// </param>
        /// <param name="ribbonAdapter">
        /// The ribbon adapter.
        /// </param>
        internal RibbonMenuItemAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Main ui for this ribbon menu item
        /// </summary>
        public override FrameworkElement MenuUI
        {
            get
            {
                return this._menuUI;
            }
        }

        #endregion

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler added in InitUI is removed here, so InitUI must have run before a
                // disposing call.
                this._menuUI.Click -= this.MenuUI_Click;
            }

            // The base class is released only after this class's own handler is detached.
            base.Dispose(disposing);
        }

        #region Methods

        /// <summary>
        /// Initialize UI
        /// </summary>
        protected override void InitUI()
        {
            this._menuUI = new RibbonMenuItem();
            this._menuUI.DataContext = this.MenuItem;
            // Enabled, visible and header text all resolve against the model through the
            // DataContext.
            this._menuUI.SetBinding(UIElement.IsEnabledProperty, new Binding(MenuItemModelProperties.Enabled));
            // A model value of false maps to Collapsed, so a hidden item takes no space in the
            // menu.
            this._menuUI.SetBinding(
                UIElement.VisibilityProperty,
                new Binding(MenuItemModelProperties.Visible)
                    {
                        Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
                    });
            // Accelerator keys are stripped, but unlike the drop-down button's label, a trailing
            // ellipsis is kept.
            this._menuUI.SetBinding(
                HeaderedItemsControl.HeaderProperty,
                new Binding(MenuItemModelProperties.Text) { Converter = new StripAcceleratorKeysConverter() });
            // A menu item shows a single image; unlike the drop-down button, no large image is
            // bound.
            this._menuUI.SetBinding(
                RibbonMenuItem.ImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(PropNameRenderImage, this));
            // This subscription is undone in Dispose; subscribing again without that would run the
            // handler twice per click.
            this._menuUI.Click += this.MenuUI_Click;
        }

        #endregion
    }

    /// <summary>
    /// Represents a RibbonSeparatorAdapter
    /// </summary>
    internal class RibbonSeparatorAdapter : RibbonMenuItemAdapterBase
    {
        #region Fields

        /// <summary>
        /// UI control 
        /// </summary>
        private RibbonSeparator _menuUI;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonSeparatorAdapter"/> class.
        /// </summary>
        /// <param name="menuItem">
        /// The menu item.
        /// </param>
        /// <param name="ribbonAdapter">
        /// The ribbon adapter.
        /// </param>
        internal RibbonSeparatorAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Main ui for this ribbon seperator
        /// </summary>
        public override FrameworkElement MenuUI
        {
            get
            {
                return this._menuUI;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize UI
        /// </summary>
        protected override void InitUI()
        {
            // A separator binds only enabled and visible state; it has no text, image or click
            // handling.
            this._menuUI = new RibbonSeparator();
            this._menuUI.DataContext = this.MenuItem;
            this._menuUI.SetBinding(UIElement.IsEnabledProperty, new Binding(MenuItemModelProperties.Enabled));
            // Hiding the model collapses the separator, so a group can be hidden together with its
            // divider.
            this._menuUI.SetBinding(
                UIElement.VisibilityProperty,
                new Binding(MenuItemModelProperties.Visible)
                    {
                        Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
                    });
        }

        #endregion
    }
}
