using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;
using Dalneza.FrontEnd.ClientStation.RibbonUI.Mru;
using Dalneza.FrontEnd.ClientStation.Menus;

using System.Windows.Controls.Ribbon;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    internal class RibbonApplicationMenuAdapter : RibbonMenuItemAdapterBase
    {
        /// <summary>
        /// Model ids that select a special adapter; AddChildFromModel and AddChild both compare
        /// MenuItemId against them.
        /// </summary>
        private const int IdMruList = -24;
        private const int IdExitMenuItem = -22;

        private RibbonApplicationMenu _menuUI;

        internal RibbonApplicationMenuAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {    
        } 
        #region IRibbonMenuItem

        /// <summary>
        /// Gets the application menu for this adapter.
        /// </summary>
        public override FrameworkElement MenuUI
        {
            get { return _menuUI; }
        }
        #endregion IRibbonMenuItem

        /// <summary>
        /// Adds the given <c>IMenuItemModel</c> to this RibbonAdapter's underlying set of Children,
        /// creating an: <see cref="RibbonApplicationMenuSeparatorAdapter"/>, <see cref="RibbonMruMenuAdapter"/>,
        /// <see cref="ExitMenuItemAdapter"/>, <see cref="RibbonApplicationSplitMenuItemAdapter"/> or
        /// <see cref="RibbonApplicationMenuItemAdapter"/> as appropriate.
        /// </summary>
        /// <param name="menuItem"></param>
        /// <returns></returns>
        public override RibbonMenuItemAdapterBase AddChildFromModel(IMenuItemModel menuItem)
        {
            RibbonMenuItemAdapterBase childMenuItemAdapter;

            // Order matters: an MRU or Exit item with no text and no image must match its id
            // before the split-item test below.
            if (menuItem.Type == MenuItemType.Separator)
            {
                childMenuItemAdapter = new RibbonApplicationMenuSeparatorAdapter(menuItem, RibbonAdapter);            
            }
            else if (menuItem.MenuItemId == IdMruList)
            {
                childMenuItemAdapter = new RibbonMruMenuAdapter(menuItem, RibbonAdapter);
            }
            else if (menuItem.MenuItemId == IdExitMenuItem)
            {
                childMenuItemAdapter = new ExitMenuItemAdapter(menuItem, RibbonAdapter);
            }
            else if (string.IsNullOrEmpty(menuItem.Text) && menuItem.Image == null)
            {
                childMenuItemAdapter = new RibbonApplicationSplitMenuItemAdapter(menuItem, RibbonAdapter);
            }
            else
            {
                childMenuItemAdapter = new RibbonApplicationMenuItemAdapter(menuItem, RibbonAdapter);
            }
            AddChild(childMenuItemAdapter);
            return childMenuItemAdapter;
        }

        /// <summary>
        /// Each call adds another footer logo to the grid but replaces the auxiliary panel.
        /// </summary>
        internal override void ApplyBranding(IBrandingModel branding)
        {
            ApplyFooterBranding(branding);
            AddAuxiliaryPanelBranding(branding);
        }

        protected override void InitUI()
        {
            _menuUI = new RibbonApplicationMenu();

            // Since we're using the Footer for Exit, it makes sense to
            // create the custom footer for containing the secondary branding
            // here, given we're doing it once specifically when we know there's
            // a RibbonApplicationMenu which we need it in
            var footerGrid = new Grid();
            // The footer grid is made here so ApplyFooterBranding and AddChild can find it. Both
            // do nothing if FooterPaneContent is not a Grid.
            footerGrid.Height = 32;
            _menuUI.FooterPaneContent = footerGrid;
            
            MenuUI.DataContext = MenuItem;
            // The menu itself binds straight to the model's Enabled and Visible, so a hidden model
            // collapses it, unlike the child adapters.
            MenuUI.SetBinding(UIElement.IsEnabledProperty, new Binding(MenuItemModelProperties.Enabled));
            MenuUI.SetBinding(UIElement.VisibilityProperty, new Binding(MenuItemModelProperties.Visible)
                { Converter = new BooleanToVisibilityConverter() });
            MenuUI.SetBinding(RibbonMenuButton.LabelProperty, 
                new Binding(MenuItemModelProperties.Text) { Converter = new StripAcceleratorKeysConverter() });
        }

        /// <summary>
        /// Takes the given <c>IBrandingModel</c> and applies the appropriate
        /// property bindings to the component parts of the secondary logo area
        /// of the <c>Footer</c> of this RibbonApplicationMenuAdapter's menu UI.
        /// </summary>
        /// <param name="branding">The <c>IBrandingModel</c> containing the configuration
        /// specific to secondary branding in the footer.</param>
        private void ApplyFooterBranding(IBrandingModel branding)
        {
            var footerGrid = _menuUI.FooterPaneContent as Grid;
            if (footerGrid != null)
            {
                // DataContext is the branding model so the logo binding path resolves there, not
                // on the menu item.
                var secondaryLogo = new Image {DataContext = branding};
                // Fixed left-to-right so the logo is not mirrored under right-to-left layout.
                secondaryLogo.FlowDirection = FlowDirection.LeftToRight;
                secondaryLogo.SetBinding(Image.SourceProperty, 
                    new Binding(BrandingModelProperties.PropLogoTwo){ Converter = new ImageToBitmapSourceConverter() } );
            
                // The Exit item also goes into this grid's single cell, so right alignment sets
                // where the logo sits relative to it.
                secondaryLogo.HorizontalAlignment = HorizontalAlignment.Right;

                footerGrid.Children.Add(secondaryLogo);
            }
        }

        /// <summary>
        /// Takes the given <c>IBrandingModel</c> and applies the appropriate
        /// property bindings to the component parts of the tertiary logo area
        /// of the Auxiliary section of this RibbonApplicationMenuAdapter's menu UI.
        /// </summary>
        /// <param name="branding">The <c>IBrandingModel</c> containing the configuration
        /// specific to tertiary branding in the auxiliary panel.</param>
        private void AddAuxiliaryPanelBranding(IBrandingModel branding)
        {
            var panel = new StackPanel();
            panel.FlowDirection = FlowDirection.LeftToRight;
            panel.DataContext = branding;
            panel.SetBinding(Panel.BackgroundProperty, new Binding(BrandingModelProperties.PropLogoThree)
            {
                Converter = new ImageToImageBrushConverter()
            });
            // Replaces any earlier auxiliary content; only the latest panel is kept.
            _menuUI.AuxiliaryPaneContent = panel;
        }

        private void AddChild(RibbonMenuItemAdapterBase childMenuItemAdapter)
        {
            // Exit goes into the footer rather than Items. If the footer is not a Grid, Exit is
            // not shown, yet OnChildAdded still runs.
            if (childMenuItemAdapter.MenuItem.MenuItemId == IdExitMenuItem)
            {
                var footerRow = _menuUI.FooterPaneContent as Grid;

                if (footerRow != null)
                {
                    footerRow.Children.Add(childMenuItemAdapter.MenuUI);
                }
            }
            else
            {
                _menuUI.Items.Add(childMenuItemAdapter.MenuUI);
            }
            OnChildAdded();
        }
    }
}
