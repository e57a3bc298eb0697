namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.Windows.Media.Imaging;

    using Dalneza.FrontEnd.ClientStation.Menus;
    using Dalneza.FrontEnd.ClientStation.RibbonUI.Converters;

    using System.Windows.Controls.Ribbon;

    using FlowDirection = System.Windows.FlowDirection;
    using RibbonButton = System.Windows.Controls.Ribbon.RibbonButton;

    /// <summary>
    /// Represents a RibbonHelpPaneAdapter
    /// </summary>
    internal class RibbonHelpPaneAdapter : RibbonMenuItemAdapterBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonHelpPaneAdapter"/> class.
        /// </summary>
        /// <param name="menuItem">
        /// The menu item.
        /// </param>
        /// <param name="ribbonAdapter">
        /// The ribbon adapter.
        /// </param>
        internal RibbonHelpPaneAdapter(IMenuItemModel menuItem, RibbonAdapter ribbonAdapter)
            : base(menuItem, ribbonAdapter)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the help button that serves as the UI of this adapter.
        /// </summary>
        public override FrameworkElement MenuUI
        {
            // The help button exists only after InitUI has run; before that this returns null.
            get
            {
                return this.HelpButton;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the help button.
        /// </summary>
        /// <value>The help button.</value>
        private RibbonButton HelpButton { get; set; }

        /// <summary>
        /// Gets the expanded text.
        /// </summary>
        /// <value>The expanded text.</value>
        private string ExpandText
        {
            get
            {
                // With no container or ribbon yet, there is no tooltip text, so the tooltip stays
                // empty.
                if (this.RibbonAdapter.RibbonContainer == null || this.RibbonAdapter.RibbonContainer.Ribbon == null)
                {
                    return null;
                }

                return this.BuildToolTipText(Strings.TooltipExpandRibbon);
            }
        }

        /// <summary>
        /// Gets the collapse button tool tip text.
        /// </summary>
        public string CollapseText
        {
            get
            {
                if (this.RibbonAdapter.RibbonContainer == null || this.RibbonAdapter.RibbonContainer.Ribbon == null)
                {
                    return null;
                }

                return this.BuildToolTipText(Strings.TooltipCollapseRibbon);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize UI
        /// </summary>
        protected override void InitUI()
        {
            // Click goes to the shared menu handler, so the model's command runs like any other
            // item.
            this.HelpButton = new RibbonButton();
            this.HelpButton.Click += this.MenuUI_Click;
        }

        /// <summary>
        /// Handles the Loaded event of the MenuUI control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        protected override void MenuUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Image and tooltip bindings list the max1/expand value and the min1/collapse value in
            // the same order, so they always switch together.
            BitmapSource max1 = RibbonResourceHandler.GetExpanderImageSourceResource(
                                        RibbonResourceHandler.ExpanderIcon.Max1);
            BitmapSource min1 = RibbonResourceHandler.GetExpanderImageSourceResource(
                                        RibbonResourceHandler.ExpanderIcon.Min1);

            // The binding path "IsMinimized" resolves against the ribbon itself, so the container
            // and ribbon must both exist when Loaded fires.
            this.HelpButton.DataContext = this.RibbonAdapter.RibbonContainer.Ribbon;
            this.HelpButton.SetBinding(RibbonButton.SmallImageSourceProperty,
                                       BoolToObjectRepresentationConverter.CreateBinding("IsMinimized", max1, min1));
            // The texts are computed once here; a later change to the shortcut or flow direction
            // is not reflected until the next Loaded.
            this.HelpButton.SetBinding(FrameworkElement.ToolTipProperty,
                                       BoolToObjectRepresentationConverter.CreateBinding(
                                           "IsMinimized", this.ExpandText, this.CollapseText));

            // Right-clicking the button shows the ribbon's own context menu.
            this.HelpButton.ContextMenu = this.RibbonAdapter.RibbonContainer.Ribbon.ContextMenu;

            base.MenuUI_Loaded(sender, e);
        }


        /// <summary>
        /// Builds the tool tip text.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <returns></returns>
        private string BuildToolTipText(string title)
        {
            if (this.RibbonAdapter.RibbonContainer == null || this.RibbonAdapter.RibbonContainer.Ribbon == null)
            {
                return null;
            }

            // The Windows Forms KeysConverter turns the model's shortcut into display text, e.g.
            // "Ctrl+F1".
            KeysConverter kc = new KeysConverter();
            string accellerator = kc.ConvertToString(this.MenuItem.Shortcut);
            // title[0] needs a non-empty title. A left-to-right button never inspects the title. A
            // right-to-left button whose title starts with a non-RTL character gets the
            // accelerator wrapped in RTL marks.
            if (this.HelpButton.FlowDirection == FlowDirection.LeftToRight
                || (this.HelpButton.FlowDirection == FlowDirection.RightToLeft
                    && RtlUtil.IsRTLCharacter(title[0])))
            {
                // The title text is strong directional and its direction is the
                // same as the tooltip panel - no need to add a RTL mark
                return string.Format("{0} ({1})", title, accellerator);
            }

            // The title text is strong directional, and its direction is different
            // than the direction of the tooltip panel. Add a RTL mark to ensure
            // the accelerator will appear after string title and Not before.
            return string.Format("{0} {1}({2}){1}", title, '\u200F', accellerator);

        }

        #endregion
    }
}
