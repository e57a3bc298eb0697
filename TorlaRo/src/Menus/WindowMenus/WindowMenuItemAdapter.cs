namespace Dalneza.FrontEnd.ClientStation.Menus.WindowMenus
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Adapter to create and manage a window menu command based on IWindowMenuItemModel.  This adapter wraps (adapts) a
    /// System.Windows.Forms.ToolStripMenuItem object, kept in step with the model's properties; a click executes the model.
    /// </summary>
    [DebuggerDisplay("WindowMenuItemAdapter {MenuItem.Text}")]
    internal class WindowMenuItemAdapter : WindowMenuItemAdapterBase
    {
        #region Construction
        /// <summary>Initializes a new instance of the <see cref="WindowMenuItemAdapter"/> class.</summary>
        /// <param name="windowMenuItemModel">IWindowMenuItemModel.</param>
        internal WindowMenuItemAdapter(IWindowMenuItemModel windowMenuItemModel) : base(windowMenuItemModel)
        {
        }
        #endregion

        /// <summary>Creates the menu item from the model and hooks model changes and clicks.</summary>
        protected override void InitUI()
        {
            var menuUI = new ToolStripMenuItem
            {
                Text = MenuItem.Text,
                Image = MenuItem.Image,
                Checked = MenuItem.Checked,
                Enabled = MenuItem.Enabled,
                ShortcutKeys = MenuItem.ShortcutKeys
            };
            menuUI.Click += MenuUIClick;
            MenuItem.PropertyChanged += MenuItemPropertyChanged;
            MenuUI = menuUI;
        }

        /// <summary>Unhooks from the model before the base drops it, and disposes the menu item.</summary>
        public override void Dispose()
        {
            if (MenuItem != null)
            {
                MenuItem.PropertyChanged -= MenuItemPropertyChanged;
            }

            if (MenuUI != null)
            {
                MenuUI.Click -= MenuUIClick;
                MenuUI.Dispose();
                MenuUI = null;
            }

            base.Dispose();
        }

        private void MenuUIClick(object sender, EventArgs e)
        {
            MenuItem.OnExecute();
        }

        private void MenuItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var menuUI = (ToolStripMenuItem)MenuUI;
            switch (e.PropertyName)
            {
                case "Text":
                    menuUI.Text = MenuItem.Text;
                    break;
                case "Image":
                    menuUI.Image = MenuItem.Image;
                    break;
                case "Checked":
                    menuUI.Checked = MenuItem.Checked;
                    break;
                case "Enabled":
                    menuUI.Enabled = MenuItem.Enabled;
                    break;
                case "ShortcutKeys":
                    menuUI.ShortcutKeys = MenuItem.ShortcutKeys;
                    break;
            }
        }
    }
}
