/*
 * Adapts one menu model item into a WPF RibbonButton that stays in sync with the model through
 * data bindings. The base class supplies the model and calls InitUI, which creates the button,
 * sets the model as its DataContext and binds label, enabled state, visibility and images.
 * Visibility and images bind to this adapter's own computed properties rather than to the model,
 * so MenuItem_PropertyChanged re-raises RenderVisible whenever the inputs it reads change. Dispose
 * unhooks the click handler attached in InitUI.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Ribbon;

using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    internal class RibbonButtonAdapter : RibbonMenuItemAdapterBase
    {
        private RibbonButton _menuUI;


        internal RibbonButtonAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }


        public override FrameworkElement MenuUI
        {
            get { return _menuUI; }
        }


        /// <summary>
        /// Shows the button only when the model is Visible and it has text or an image to display;
        /// a visible item with empty text and no image collapses.
        /// </summary>
        public override Visibility RenderVisible
        {
            get
            {
                if (this.MenuItem.Visible)
                {
                    if (!String.IsNullOrEmpty(this.MenuItem.Text) || this.MenuItem.Image != null)
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
        }


        /// <summary>
        /// A tooltip is needed when there is a shortcut or long text to show, or when the current
        /// size definition hides the label. Before InitUI has created the button, the label clause
        /// counts as false.
        /// </summary>
        public override bool RenderTooltipVisible
        {
            get
            {
                return this.MenuItem.Shortcut != System.Windows.Forms.Keys.None
                       || !string.IsNullOrEmpty(this.MenuItem.LongText) || _menuUI != null && !_menuUI.ControlSizeDefinition.IsLabelVisible;
            }
        }


        /// <summary>
        /// Assumes InitUI has already run, because the handler removed here was attached to the
        /// button it creates.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _menuUI.Click -= MenuUI_Click;
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// DataContext must be the model so the path-only bindings (label, enabled) resolve against
        /// it, while the visibility and image bindings set this adapter as Source.
        /// </summary>
        protected override void InitUI()
        {
            _menuUI = new RibbonButton();

            _menuUI.DataContext = MenuItem;

            _menuUI.SetBinding(RibbonButton.LabelProperty,
                               StripAcceleratorKeysAndEllipsisConverter.CreateBinding(MenuItemModelProperties.Text));

            _menuUI.SetBinding(RibbonButton.IsEnabledProperty,
                               new Binding(MenuItemModelProperties.Enabled));

            _menuUI.SetBinding(RibbonButton.VisibilityProperty,
                               new Binding(PropNameRenderVisible) {Source = this});

            _menuUI.SetBinding(RibbonButton.SmallImageSourceProperty,
                               ImageToBitmapSourceConverter.CreateBinding(PropNameRenderImage, this));

            _menuUI.SetBinding(RibbonButton.LargeImageSourceProperty,
                               ImageToBitmapSourceConverter.CreateBinding(PropNameRenderLargeImage, this));

            _menuUI.Click += MenuUI_Click;
        }


        /// <summary>
        /// RenderVisible depends on Text and Image, so a change to either (or to LargeImage) raises
        /// a change for it, keeping the bound Visibility current. The base handler still runs for
        /// every property.
        /// </summary>
        protected override void MenuItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MenuItemModelProperties.Text ||
                e.PropertyName == MenuItemModelProperties.Image ||
                e.PropertyName == MenuItemModelProperties.LargeImage)
            {
                OnPropertyChanged(PropNameRenderVisible);
            }
            base.MenuItem_PropertyChanged(sender, e);
        }
    }
}
