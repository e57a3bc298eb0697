namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using System.Windows.Controls.Ribbon;

    using Dalneza.FrontEnd.ClientStation.Menus;
    using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

    /// <summary>
    /// Adapts the notification events and standardized menu item model data into a Ribbon tooltip facade.
    /// </summary>
    [DebuggerDisplay("RibbonToolTipAdapter Title: {MenuItemAdapter.RenderText}. Description: {MenuItem.LongText}.")]
    internal class RibbonToolTipAdapter : DisposableNotifyPropertyChangedBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonToolTipAdapter"/> class.
        /// </summary>
        /// <param name="menuItemAdapter">
        /// A <see cref="RibbonMenuItemAdapterBase"/> object that is used to create and manage a "native" <see cref="RibbonToolTip"/> object for presentation of a ToolTips.
        /// </param>
        internal RibbonToolTipAdapter(RibbonMenuItemAdapterBase menuItemAdapter)
        {
            // The adapter is required because every tooltip property reads through it and through
            // its MenuItem.
            if (menuItemAdapter == null)
            {
                throw new ArgumentNullException("menuItemAdapter", "Must provide a RibbonMenuItemAdapterBase for the RibbonToolTipAdapter");
            }

            this.MenuItemAdapter = menuItemAdapter;
            this.MenuItem = this.MenuItemAdapter.MenuItem;

            // The tooltip's DataContext is this adapter, so each binding below resolves by
            // property name. The PropName constants must match the property names, and
            // OnPropertyChanged must raise those same names, or the tooltip will not update.
            this.ToolTipUI = new RibbonToolTip();
            this.ToolTipUI.DataContext = this;
            this.ToolTipUI.SetBinding(RibbonToolTip.TitleProperty, new Binding(PropNameToolTipTitle));
            this.ToolTipUI.SetBinding(RibbonToolTip.DescriptionProperty, new Binding(PropNameToolTipDescription));
            this.ToolTipUI.SetBinding(RibbonToolTip.ImageSourceProperty, ImageToBitmapSourceConverter.CreateBinding(PropNameToolTipImage));
            this.ToolTipUI.SetBinding(UIElement.VisibilityProperty, new Binding(PropNameToolTipVisible) { Converter = new BooleanToVisibilityConverter() });

            // Allow the MenuItemAdapter to continue to manage the ToolTip.
            this.MenuItemAdapter.MenuUI.ToolTip = this.ToolTipUI;
            // Subscribed so the tooltip can be stopped from opening while ToolTipVisible is false.
            this.MenuItemAdapter.MenuUI.ToolTipOpening += this.MenuUI_ToolTipOpening;
            // These subscriptions are removed in Dispose, which must run before the adapter is
            // dropped.
            this.MenuItemAdapter.PropertyChanged += this.MenuItemAdapter_PropertyChanged;

            // We'll also monitor the MenuItem just in case a client application changes these directly while this ToolTip is being used.
            this.MenuItem.PropertyChanged += this.MenuItem_PropertyChanged;
        }

        #region Observable Properties

        /// <summary>
        /// An abstract definition of the Menu (CAB) Item Presentation model data that we are representing in the ribbon.
        /// </summary>
        public IMenuItemModel MenuItem { get; set; }

        /// <summary>
        /// A <see cref="RibbonMenuItemAdapterBase"/> object that is used to create and manage a "native" <see cref="RibbonToolTip"/> object for presentation of a ToolTips.
        /// </summary>
        public RibbonMenuItemAdapterBase MenuItemAdapter { get; set; }

        /// <summary>
        /// A Ribbon UI level object that represents the context specific tooltip that is being rendered near the surface.
        /// </summary>
        public RibbonToolTip ToolTipUI { get; private set; }

        /// <summary>
        /// Gets the current value of the ToolTipTitle data property.
        /// </summary>
        public string ToolTipTitle
        {
            get
            {
                // With no shortcut, the title is only the render text without accelerator markers.
                if (this.MenuItem.Shortcut == System.Windows.Forms.Keys.None)
                {
                    return Dalneza.FrontEnd.ClientStation.RibbonUI.UIHelper.StripAcceleratorKeys(this.MenuItemAdapter.RenderText);
                }

                // Formats the shortcut keys as display text, for example Control+S as "Ctrl+S".
                var keysConverter = new System.Windows.Forms.KeysConverter();
                var shortcutText = keysConverter.ConvertToString(this.MenuItem.Shortcut);

                var menuItemText = Dalneza.FrontEnd.ClientStation.RibbonUI.UIHelper.StripAcceleratorKeys(this.MenuItemAdapter.RenderText);

                // Use the plain "Save (Ctrl+S)" form when the flow is left-to-right, or when the
                // flow is right-to-left and the text itself begins with a right-to-left character.
                if (this.ToolTipUI.FlowDirection == FlowDirection.LeftToRight || 
                    (this.ToolTipUI.FlowDirection == FlowDirection.RightToLeft && RtlUtil.IsRTLCharacter(menuItemText[0])))
                {
                    return string.Format("{0} ({1})", menuItemText, shortcutText);
                }
                
                // If we get this far, then the menu item text is LTR but the overall render direction is RTL,
                //      so the shortcut is wrapped in right-to-left marks (\u200F).
                return
                    String.Format(
                        "{0} {1}({2}){1}", 
                        menuItemText,
                        '\u200F',
                        shortcutText);
            }
        }

        /// <summary>
        /// Gets the current value of the ToolTipDescription data property.
        /// </summary>
        public string ToolTipDescription
        {
            get
            {
                // An empty LongText returns null rather than an empty string.
                if (string.IsNullOrEmpty(this.MenuItem.LongText))
                {
                    return null;
                }

                return this.MenuItem.LongText;
            }
        }

        /// <summary>
        /// Gets the current value of the ToolTipImage data property.
        /// </summary>
        public System.Drawing.Image ToolTipImage
        {
            get
            {
                // The image depends on LongText, not on the image, so a command with no
                // description shows no image even if it has one.
                if (string.IsNullOrEmpty(this.MenuItem.LongText))
                {
                    return null;
                }

                return this.MenuItemAdapter.RenderImage;
            }
        }

        /// <summary>
        /// Gets the current value of the ToolTipVisible data property.
        /// </summary>
        public bool ToolTipVisible
        {
            get
            {
                return this.MenuItemAdapter.RenderTooltipVisible;
            }
        }

        #endregion

        #region Observable Properties Helper Attributes

        /// <summary>
        /// Name of the <see cref="ToolTipTitle"/> property.
        /// </summary>
        public static readonly string PropNameToolTipTitle = "ToolTipTitle";
        
        /// <summary>
        /// Name of the <see cref="ToolTipDescription"/> property.
        /// </summary>
        public static readonly string PropNameToolTipDescription = "ToolTipDescription";

        /// <summary>
        /// Name of the <see cref="ToolTipImage"/> property.
        /// </summary>
        public static readonly string PropNameToolTipImage = "ToolTipImage";

        /// <summary>
        /// Name of the <see cref="ToolTipVisible"/> property.
        /// </summary>
        public static readonly string PropNameToolTipVisible = "ToolTipVisible";

        #endregion

        #region Overrides of DisposableNotifyPropertyChangedBase

        /// <summary>
        /// Releases the event subscriptions held by this adapter.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Each handler is unsubscribed while its reference is still set. Reversing this order
            // would throw on the nulled reference.
            if (disposing)
            {
                this.MenuItemAdapter.PropertyChanged -= this.MenuItemAdapter_PropertyChanged;
                this.MenuItemAdapter.MenuUI.ToolTipOpening -= this.MenuUI_ToolTipOpening;
                this.MenuItemAdapter = null;

                this.MenuItem.PropertyChanged -= this.MenuItem_PropertyChanged;
                this.MenuItem = null;

                // Do not dispose this.
                this.ToolTipUI = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Prevents the display of the tooltip when it is not meant to be visible.
        /// </summary>
        private void MenuUI_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Marking ToolTipOpening as handled stops this opening of the tooltip. It is checked
            // on each opening, so later changes to visibility take effect.
            if (!this.ToolTipVisible)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Update our facade properties when the menu item changes so that tooltip changes are reflected appropriately.
        /// </summary>
        private void MenuItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These are separate ifs because one change can affect several properties. ShortCut
            // refreshes both title and visibility. LongText refreshes visibility, description and
            // image.
            if (e.PropertyName == MenuItemModelProperties.Text || e.PropertyName == MenuItemModelProperties.ShortCut)
            {
                this.OnPropertyChanged(PropNameToolTipTitle);
            }

            if (e.PropertyName == MenuItemModelProperties.LongText || e.PropertyName == MenuItemModelProperties.ShortCut)
            {
                this.OnPropertyChanged(PropNameToolTipVisible);
            }

            if (e.PropertyName == MenuItemModelProperties.LongText)
            {
                this.OnPropertyChanged(PropNameToolTipDescription);
            }

            if (e.PropertyName == MenuItemModelProperties.Image || e.PropertyName == MenuItemModelProperties.LongText)
            {
                this.OnPropertyChanged(PropNameToolTipImage);
            }
        }

        /// <summary>
        /// Update our facade properties when the menu item adapter changes so that tooltip changes are reflected appropriately.
        /// </summary>
        private void MenuItemAdapter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each adapter property maps to exactly one tooltip property, so the method returns
            // after the first match.
            if (e.PropertyName == RibbonMenuItemAdapterBase.PropNameRenderImage)
            {
                this.OnPropertyChanged(PropNameToolTipImage);
                return;
            }
            
            if (e.PropertyName == RibbonMenuItemAdapterBase.PropNameRenderText)
            {
                this.OnPropertyChanged(PropNameToolTipTitle);
                return;
            }
            
            if (e.PropertyName == RibbonMenuItemAdapterBase.PropNameRenderTooltipVisible)
            {
                this.OnPropertyChanged(PropNameToolTipVisible);
            }
        }
    }
}
