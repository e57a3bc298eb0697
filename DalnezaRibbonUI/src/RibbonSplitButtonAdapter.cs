using System;
using System.Drawing;
using System.Windows;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// Adapter between a Ribbon menu item of type <see cref="System.Windows.Controls.Ribbon.RibbonSplitButton"/>
    /// and <see cref="IMenuItemModelWritable"/>.
    /// </summary>
    internal class RibbonSplitButtonAdapter : RibbonMenuItemAdapterBase
    {
        /// <summary>
        /// Stays null until InitUI runs. RenderTooltipVisible, Dispose and AddChild all dereference
        /// it, so they assume InitUI has already run.
        /// </summary>
        private System.Windows.Controls.Ribbon.RibbonSplitButton _menuUI; 

        /// <summary>
        /// The first menu item of this split button (a value representing the primary, default action of the button).
        /// </summary>
        private RibbonMenuItemAdapterBase FirstChildMenuItemAdapter { get; set; }

        internal RibbonSplitButtonAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter) : base(menuItem, ribbonAdapter) { }

        /// <summary>
        /// Returns <see cref="_menuUI"/>.
        /// </summary>
        public override FrameworkElement MenuUI { get { return _menuUI; } }

        /// <summary>
        /// For <see cref="RibbonSplitButtonAdapter"/>, if there is at least one child menu item, the rendering text is the rendering text of the
        /// first child menu item. Otherwise, null.
        /// </summary>
        public override string RenderText
        {
            // With no children the label binding receives null, and the button shows no text.
            get { return FirstChildMenuItemAdapter == null ? (string)null : FirstChildMenuItemAdapter.RenderText; }
        }

        /// <summary>
        /// For <see cref="RibbonSplitButtonAdapter"/>, if there is at least one child menu item, the rendering image is the rendering image of
        /// the first child menu item. Otherwise, null.
        /// </summary>
        public override Image RenderImage
        {
            get { return FirstChildMenuItemAdapter == null ? (Image)null : FirstChildMenuItemAdapter.RenderImage; }
        }

        /// <summary>
        /// For <see cref="RibbonSplitButtonAdapter"/>, if there is at least one child menu item, the rendering large image is the rendering large image
        /// of the first child menu item. Otherwise, the default large image (if any). 
        /// </summary>
        public override Image RenderLargeImage
        {
            // Unlike the text and small image, the large image falls back to the menu's default,
            // so an empty split button still has a large image.
            get { return FirstChildMenuItemAdapter == null ? RibbonAdapter.Menu.DefaultLargeImage : FirstChildMenuItemAdapter.RenderLargeImage; }
        }

        /// <summary>
        /// For <see cref="RibbonSplitButtonAdapter"/>, tooltip is always displayed if there is a shortcut or a long text value, or in case the button is displayed
        /// as "large," i.e., if labels are not displayed, even if there is no shortcut or a long text value, because the label
        /// is not displayed.
        /// </summary>
        public override bool RenderTooltipVisible
        {
            // Reads the current size definition of the control, so the result depends on the
            // ribbon's layout at the time of the call. AddChild raises a change for it when the
            // first child arrives.
            get { return MenuItem.Shortcut != System.Windows.Forms.Keys.None || !string.IsNullOrEmpty(MenuItem.LongText) || !_menuUI.ControlSizeDefinition.IsLabelVisible; }
        }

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
        /// Add a child to this Ribbon menu item (for the parent or child already created from <paramref name="menuItem"/>).
        /// If the given child <paramref name="menuItem"/> is a <see cref="MenuItemType.Separator"/> then a separator is added,
        /// otherwise a split menu item is added.
        /// </summary>
        /// <param name="menuItem">A <see cref="IMenuItemModel"/> instance from which to create a child Ribbon menu item.</param>
        /// <returns>Returns the new <see cref="RibbonMenuItemAdapterBase"/> (specific for the type of menu item) create from
        /// the given <see cref="IMenuItemModel"/>.</returns>
        public override RibbonMenuItemAdapterBase AddChildFromModel(IMenuItemModel menuItem)
        {
            RibbonMenuItemAdapterBase childMenuItem;

            // Separators keep their own adapter. Every other type becomes a split menu entry,
            // whatever its Type, so nothing else is nested inside a split button.
            if (menuItem.Type == MenuItemType.Separator)
            {
                childMenuItem = new RibbonSeparatorAdapter(menuItem, RibbonAdapter);
            }
            else
            {
                childMenuItem = new RibbonSplitMenuItemAdapter(menuItem, RibbonAdapter);
            }

            AddChild(childMenuItem);

            return childMenuItem;
        }

        /// <summary>
        /// Handle a Click event sent from the UI.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data of type <see cref="RoutedEventArgs"/>.</param>
        protected override void MenuUI_Click(object sender, RoutedEventArgs e)
        {
            // If there is an OnClick handler on one of the child ribbon menu item, and the original event
            // was sent from the button at the top (the button itself), the call the OnClick handler of the 
            // first child menu item, for the OnClick handler to be used if the button itself is clicked:
            if (FirstChildMenuItemAdapter != null && FirstChildMenuItemAdapter.MenuItem != null && MenuUI == e.OriginalSource)
            {
                // Runs the first entry's model action directly, so clicking the top button acts as
                // if that entry were chosen from the drop-down.
                FirstChildMenuItemAdapter.MenuItem.OnExecute();
            }
        }

        /// <summary>
        /// Create, attach to data model if needed, wire events and configure for the Ribbon menu UI element(s) of this instance.
        /// </summary>
        protected override void InitUI()
        {
            _menuUI = new System.Windows.Controls.Ribbon.RibbonSplitButton();

            // Bindings that give only a path resolve against the model. The image and label
            // bindings below set this adapter as Source instead, because those values come from
            // the first child.
            _menuUI.DataContext = MenuItem;

            _menuUI.SetBinding(
                UIElement.IsEnabledProperty,
                new Binding(MenuItemModelProperties.Enabled));

            _menuUI.SetBinding(
                UIElement.VisibilityProperty,
                new Binding(MenuItemModelProperties.Visible)
                    { Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });

            _menuUI.SetBinding(
                System.Windows.Controls.Ribbon.RibbonMenuButton.SmallImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(PropNameRenderImage, this));

            _menuUI.SetBinding(
                System.Windows.Controls.Ribbon.RibbonMenuButton.LargeImageSourceProperty,
                ImageToBitmapSourceConverter.CreateBinding(PropNameRenderLargeImage, this));

            // Reads RenderText from this adapter rather than the model's Text, so the label
            // follows the first child and is null while there are no children.
            _menuUI.SetBinding(
                System.Windows.Controls.Ribbon.RibbonMenuButton.LabelProperty,
                new Binding(PropNameRenderText) { Source = this, Converter = new StripAcceleratorKeysAndEllipsisConverter() });

            _menuUI.Click += MenuUI_Click;
        }

        /// <summary>
        /// Add a child to this split button Ribbon menu item, for the parent or child already created from <paramref name="childMenuItemAdapter"/>.
        /// </summary>
        /// <param name="childMenuItemAdapter">The <see cref="RibbonMenuItemAdapterBase"/> instance for the new child.</param>
        private void AddChild(RibbonMenuItemAdapterBase childMenuItemAdapter)
        {
            // Only the first child added becomes the primary action. Later children only appear in
            // the drop-down.
            if (FirstChildMenuItemAdapter == null)
            {
                FirstChildMenuItemAdapter = childMenuItemAdapter;

                // These values now come from the new first child, so the bindings created in
                // InitUI must be told to read them again.
                OnPropertyChanged(PropNameRenderImage);
                OnPropertyChanged(PropNameRenderLargeImage);
                OnPropertyChanged(PropNameRenderText);
                OnPropertyChanged(PropNameRenderTooltipVisible);
            }

            // Must come after InitUI, which creates _menuUI.
            _menuUI.Items.Add(childMenuItemAdapter.MenuUI);

            OnChildAdded();
        }
    }
}
