using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.FrontEnd.Utils;

using System.Windows.Controls.Ribbon;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    /// <summary>
    /// This <see cref="RibbonSeparatorAdapter"/> subclass adapts an <see cref="IMenuItemModel"/>
    /// whose Type is <see cref="MenuItemType.Separator"/> and which is placed
    /// in the Application Menu.
    /// </summary>
    class RibbonApplicationMenuSeparatorAdapter : RibbonSeparatorAdapter
    {
        private RibbonSeparator _menuUI;

        internal RibbonApplicationMenuSeparatorAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }
        
        #region IRibbonMenuItem

        /// <summary>
        /// Gets the separator element for this separator adapter.
        /// </summary>
        public override FrameworkElement MenuUI
        {
            get { return _menuUI; }
        }

        /// <summary>
        /// Disabled unless the model is both enabled and visible, so a hidden model item shows as a
        /// greyed separator instead of disappearing.
        /// </summary>
        public override bool RenderEnabled
        {
            get { return MenuItem.Enabled && MenuItem.Visible; }
        }

        /// <summary>
        /// Always Visible; the model's Visible flag only feeds RenderEnabled here.
        /// </summary>
        public override Visibility RenderVisible
        {
            get { return Visibility.Visible; }
        }

        #endregion IRibbonMenuItem

        protected override void InitUI()
        {
            _menuUI = new RibbonSeparator();
            MenuUI.DataContext = MenuItem;
            // Source is this adapter, not the model DataContext, because the Render properties
            // live on the adapter.
            MenuUI.SetBinding(UIElement.IsEnabledProperty, 
                new Binding(RibbonMenuItemAdapterBase.PropNameRenderEnabled) { Source = this });
            MenuUI.SetBinding(UIElement.VisibilityProperty,
                new Binding(RibbonMenuItemAdapterBase.PropNameRenderVisible) { Source = this });
        }


        /// <summary>
        /// Handles raising the <see cref="NotifyPropertyChangedBase.PropertyChanged"/> event
        /// when certain <see cref="INotifyPropertyChanged.PropertyChanged"/> events are generated
        /// by this object's MenuItem.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void MenuItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // RenderEnabled reads Visible, so a Visible change must raise RenderEnabled too, or
            // the IsEnabled binding keeps a stale value.
            if (e.PropertyName == MenuItemModelProperties.Visible)
                OnPropertyChanged(RibbonMenuItemAdapterBase.PropNameRenderEnabled);

            base.MenuItem_PropertyChanged(sender, e);
        }
    }
}
