namespace Dalneza.FrontEnd.ClientStation.Menus.WindowMenus
{
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Adapter to show a separator window menu model as a System.Windows.Forms.ToolStripSeparator.
    /// </summary>
    [DebuggerDisplay("WindowSeparatorAdapter")]
    internal class WindowSeparatorAdapter : WindowMenuItemAdapterBase
    {
        #region Construction
        /// <summary>Initializes a new instance of the <see cref="WindowSeparatorAdapter"/> class.</summary>
        /// <param name="windowMenuItemModel">IWindowMenuItemModel.</param>
        internal WindowSeparatorAdapter(IWindowMenuItemModel windowMenuItemModel) : base(windowMenuItemModel)
        {
        }
        #endregion

        /// <summary>Creates the separator.</summary>
        protected override void InitUI()
        {
            MenuUI = new ToolStripSeparator();
        }

        /// <summary>Disposes the separator before the base drops the model.</summary>
        public override void Dispose()
        {
            if (MenuUI != null)
            {
                MenuUI.Dispose();
                MenuUI = null;
            }

            base.Dispose();
        }
    }
}
