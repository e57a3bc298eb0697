/*
 * Wraps one menu item model for the ribbon, with subclasses supplying the WPF element through
 * InitUI and MenuUI. The constructor stores the model and ribbon adapter, builds the element,
 * names it, attaches a tooltip adapter and subscribes to element and model events. The Render
 * properties turn model values into view values, such as Visibility or a fallback large image.
 * MenuItem_PropertyChanged re-raises model changes under the matching Render property names.
 * Dispose removes the same subscriptions and drops the references.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// The debugger display reads MenuItem, which Dispose sets to null.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("RibbonBaseMenuItemAdapter Text: {MenuItem.Text}. Level : {MenuItem.MenuLevel}. Priority : {MenuItem.Priority}")]
    internal abstract class RibbonMenuItemAdapterBase : DisposableNotifyPropertyChangedBase
    {
        #region Constants

        /// <summary>
        /// These names are passed to OnPropertyChanged and must match the Render property names
        /// that bindings listen to.
        /// </summary>
        internal static readonly string PropNameRenderImage = "RenderImage";
        internal static readonly string PropNameRenderLargeImage = "RenderLargeImage";
        internal static readonly string PropNameRenderText = "RenderText";
        internal static readonly string PropNameRenderTooltipVisible = "RenderTooltipVisible";
        internal static readonly string PropNameRenderVisible = "RenderVisible";
        internal static readonly string PropNameRenderEnabled = "RenderEnabled";

        protected static readonly string MenuUINamePrefix = "RibbonMenuItemAdapterBase";

        #endregion
        #region Private Fields

        private RibbonToolTipAdapter _ribbonToolTipAdapter;

        #endregion
        #region Events

        public event EventHandler<EventArgs> ChildAdded;

        #endregion
        #region Constructors

        /// <summary>
        /// Both arguments are required because the Render properties and the naming step
        /// dereference them.
        /// </summary>
        internal RibbonMenuItemAdapterBase(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
        {
            if (ribbonAdapter == null)
            {
                throw new ArgumentNullException("ribbonAdapter", "Must provide an RibbonAdapter");
            }
            if (menuItem == null)
            {
                throw new ArgumentNullException("menuItem", "Must provide an MenuItemModel");
            }

            MenuItem = menuItem;
            RibbonAdapter = ribbonAdapter;

            // MenuItem and RibbonAdapter are set first so InitUI can use them, and MenuUI must be
            // non-null after InitUI because the next lines dereference it.
            InitUI();
            MenuUI.Name = BuildMenuUIControlName();
            _ribbonToolTipAdapter = new RibbonToolTipAdapter(this);

            MenuUI.Loaded += new RoutedEventHandler(MenuUI_Loaded);
            MenuUI.SizeChanged += new SizeChangedEventHandler(MenuUI_SizeChanged);

            MenuItem.PropertyChanged += new PropertyChangedEventHandler(MenuItem_PropertyChanged);
        }

        #endregion
        #region Properties

        public abstract FrameworkElement MenuUI { get; }

        public IMenuItemModel MenuItem { get; private set; }

        public RibbonAdapter RibbonAdapter { get; private set; }

        public virtual MenuItemSize RenderSize
        {
            get { return (MenuItem.Size); }
        }

        public virtual MenuItemPriority RenderPriority
        {
            get { return (MenuItem.Priority); }
        }

        public virtual string RenderText
        {
            get { return (MenuItem.Text); }
        }

        public virtual System.Drawing.Image RenderImage
        {
            get { return (MenuItem.Image); }
        }

        /// <summary>
        /// A negative ImageIndex makes the menu's default large image replace the model's own large
        /// image.
        /// </summary>
        public virtual System.Drawing.Image RenderLargeImage
        {
            get
            {
                if (MenuItem.ImageIndex < 0)
                {
                    return (RibbonAdapter.Menu.DefaultLargeImage);
                }

                return (MenuItem.LargeImage);
            }
        }

        public virtual Visibility RenderVisible
        {
            get
            {
                if (MenuItem.Visible == false)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public virtual bool RenderEnabled
        {
            get { return (MenuItem.Enabled); }
        }

        /// <summary>
        /// A tooltip is worth showing only when there is a keyboard shortcut or long text to put in
        /// it.
        /// </summary>
        public virtual bool RenderTooltipVisible
        {
            get
            {
                return ((MenuItem.Shortcut != System.Windows.Forms.Keys.None) || (string.IsNullOrEmpty(MenuItem.LongText) == false));
            }
        }

        #endregion
        #region Methods

        #region Public Methods

        /// <summary>
        /// The base type has no children and returns null. Subclasses that hold child items
        /// override this.
        /// </summary>
        public virtual RibbonMenuItemAdapterBase AddChildFromModel(IMenuItemModel menuItem)
        {
            return (null);
        }

        internal virtual void ApplyBranding(IBrandingModel branding)
        {
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // Clearing the event drops every subscriber at once, so listeners do not keep this
                // adapter alive.
                ChildAdded = null;

                // Unsubscribing with a new delegate works because delegates compare equal by
                // target and method.
                MenuUI.Loaded -= new RoutedEventHandler(MenuUI_Loaded);
                MenuUI.SizeChanged -= new SizeChangedEventHandler(MenuUI_SizeChanged);

                MenuItem.PropertyChanged -= new PropertyChangedEventHandler(MenuItem_PropertyChanged);
                MenuItem = null;

                RibbonAdapter = null;

                if (_ribbonToolTipAdapter != null)
                {
                    _ribbonToolTipAdapter.Dispose();
                    _ribbonToolTipAdapter = null;
                }
            }

            base.Dispose(disposing);
        }

        protected abstract void InitUI();

        protected virtual void OnChildAdded()
        {
            // SafeInvoke is the project's own helper, so its handling of a null event is not
            // covered here.
            ChildAdded.SafeInvoke(this, new EventArgs());
        }

        protected virtual void MenuUI_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional makes a click after Dispose, when MenuItem is null, do nothing.
            MenuItem?.OnExecute();
        }

        protected virtual void MenuUI_Loaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void MenuUI_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A size change only raises a RenderTooltipVisible change notification, leaving
            // bindings to re-read that value.
            OnPropertyChanged(PropNameRenderTooltipVisible);
        }

        /// <summary>
        /// Only the five listed model properties are forwarded, each under its Render name. Any
        /// other property name is ignored.
        /// </summary>
        protected virtual void MenuItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MenuItemModelProperties.Image)
            {
                OnPropertyChanged(PropNameRenderImage);
                return;
            }

            if (e.PropertyName == MenuItemModelProperties.LargeImage)
            {
                OnPropertyChanged(PropNameRenderLargeImage);
                return;
            }

            if (e.PropertyName == MenuItemModelProperties.Text)
            {
                OnPropertyChanged(PropNameRenderText);
                return;
            }

            if (e.PropertyName == MenuItemModelProperties.Visible)
            {
                OnPropertyChanged(PropNameRenderVisible);
                return;
            }

            if (e.PropertyName == MenuItemModelProperties.Enabled)
            {
                OnPropertyChanged(PropNameRenderEnabled);
                return;
            }
        }


        #region Private Methods

        /// <summary>
        /// For example, the prefix plus an id containing hyphens becomes a name with underscores.
        /// The GUID branch is used only when MenuItem is null, which the constructor's check rules
        /// out during construction.
        /// </summary>
        private string BuildMenuUIControlName()
        {
            System.Text.StringBuilder name = new System.Text.StringBuilder(MenuUINamePrefix);
            if (MenuItem == null)
            {
                name.Append(System.Guid.NewGuid().ToString());
            }
            else
            {
                name.Append(MenuItem.MenuItemId);
            }
            // Hyphens are not allowed in a WPF element Name, and GUID strings contain them.
            name.Replace("-", "_");
            return (name.ToString());
        }

        #endregion
        #endregion
    }
}
