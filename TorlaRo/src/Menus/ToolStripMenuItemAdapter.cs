using System.Diagnostics.CodeAnalysis;
using Dalneza.FrontEnd.Utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    /// <summary>
    /// Adapter to create and manage a menu based on IMenuItemModel.  This adapter wraps (adapts) a
    /// System.Windows.Forms.ToolStripMenuItem object. We map the following IMenuItemModel properties to MenuUI properties:
    /// Text, LongText, Checked, Shortcut.
    /// </summary>
    internal class ToolStripMenuItemAdapter : ToolStripItemAdapterBase
    {
        /// <summary>
        /// The menu handled by this class.
        /// </summary>
        [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use of this field prohibits the protected field to be private")]
        private ToolStripMenuItem _menuUI;

        #region "Constructor"

        /// <summary>
        /// Subscribes to the model's PropertyChanged so later model changes reach the menu item;
        /// Dispose removes this subscription.
        /// </summary>
        internal ToolStripMenuItemAdapter(IMenuItemModel menuItem)
        {
            MenuItem = menuItem;
            MenuItem.PropertyChanged += MenuItemPropertyChanged;
            _menuUI = new ToolStripMenuItem();

            string langText;
            if (MenuItem.Type == MenuItemType.MruWorkspace)
            {
                // MRU ids run from -100 downward, so -(id + 99) gives the 1-based position used as
                // the access key: -100 gives 1, -103 gives 4.
                var idx = -(MenuItem.MenuItemId + 99);
                // The leading ampersand makes the digit the keyboard mnemonic for the item.
                langText = "&" + idx + " " + MenuItem.Text;
            }
            else
            {
                langText = MenuItem.Text;
            }
            _menuUI.Text = langText;
            _menuUI.ToolTipText = MenuItem.LongText;

            // The image is taken only when the model says the icon is visible; otherwise the item
            // shows text alone.
            if (MenuItem.IconVisible)
            {
                _menuUI.Image = MenuItem.Image;
            }

            _menuUI.Enabled = MenuItem.Enabled;

            _menuUI.ShortcutKeys = MenuItem.Shortcut;

            // DropDownOpening is routed to the same before-click handler, so submenus get a chance
            // to refresh before they open.
            _menuUI.DropDownOpening += MenuUIBeforeClick;

            _menuUI.Click += MenuUIClick;
        }
        #endregion

        #region "ToolStripItemAdapterBase overrides"

        /// <summary>
        /// Gets the underlying ToolStripMenuItem that this IMenuItem adapts. Implemented to access derived functionality.
        /// </summary>
        public override ToolStripItem MenuUI
        {
            get { return _menuUI; }
        }

        /// <summary>
        /// Unhooks from the model before dropping it, so a model that outlives this adapter no
        /// longer holds it alive through the event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {        
            if (!disposing)
            {
                return;
            }

            if (MenuItem != null)
            {
                MenuItem.PropertyChanged -= MenuItemPropertyChanged;
                MenuItem = null;
            }

            if (_menuUI != null)
            {
                // The image is cleared before Dispose because it belongs to the model, not to this
                // menu item.
                _menuUI.Image = null;
                _menuUI.DropDownOpening -= MenuUIBeforeClick;
                _menuUI.Click -= MenuUIClick;
                _menuUI.Dispose();
                _menuUI = null;
            }
        }

        /// <summary>
        /// An IMenuItemModel related property had been changed - update underlying MenuUI to support data binding scenarios.
        /// </summary>
        /// <param name="sender">The source of the event is the driving IMenuItemModel instance.</param>
        /// <param name="e">The PropertyChangedEventArgs object holds the changed property name.</param>
        protected override void MenuItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MenuItemModelProperties.Text)
            {
                if (MenuItem.Type == MenuItemType.MruWorkspace)
                {
                    var idx = -(MenuItem.MenuItemId + 99);
                    _menuUI.Text = "&" + idx + " " + Path.GetFileName(MenuItem.Text);
                }
                else
                {
                    _menuUI.Text = MenuItem.Text;
                }
            }
            else if (e.PropertyName == MenuItemModelProperties.LongText)
            {
                _menuUI.ToolTipText = MenuItem.LongText;
            }
            else if (e.PropertyName == MenuItemModelProperties.Checked)
            {
                _menuUI.Checked = MenuItem.Checked;
            }
            else if (e.PropertyName == MenuItemModelProperties.ShortCut)
            {
                _menuUI.ShortcutKeys = MenuItem.Shortcut;
                // Mono takes a shortcut up only as the item is added to its menu: it is added again in its place.
                ToolStrip owner = _menuUI.Owner;
                if (owner != null)
                {
                    int index = owner.Items.IndexOf(_menuUI);
                    owner.Items.Remove(_menuUI);
                    owner.Items.Insert(index, _menuUI);
                }
            }
            else
            {
                // Property names not handled here fall through to the base class.
                base.MenuItemPropertyChanged(sender, e);
            }
        }
        #endregion
    }
}
