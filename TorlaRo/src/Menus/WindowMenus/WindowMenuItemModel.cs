using System;using log4net;
using Dalneza.FrontEnd.Utils;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus.WindowMenus
{
    /// <summary>
    /// Window menu item model.
    /// </summary>
    [DebuggerDisplay("MenuItem {Text}")]
    internal class WindowMenuItemModel : DisposableNotifyPropertyChangedBase, IWindowMenuItemModel
    {
        #region Data Members

        /// <summary>Private impl of the menu item's text.</summary>
        private string _text = string.Empty;

        /// <summary>Private impl of the image index.</summary>
        private int _imageIndex;

        /// <summary>Private impl of the image.</summary>
        private Image _image;

        /// <summary>Private impl of the enabled property.</summary>
        private bool _enabled;

        /// <summary>Private impl of the checked property.</summary>
        private bool _checked;

        /// <summary>Private impl of the keys.</summary>
        private Keys _shortcutKeys;

        #endregion

        #region Event

        /// <summary>
        /// The execute event is raised by the corresponding IMenuItemAdapter and is handled by
        /// subscribers to the particular IMenuItem.
        /// </summary>
        public event EventHandler<EventArgs> Execute;
        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="WindowMenuItemModel"/> class.</summary>
        /// <param name="text">The menu item text.</param>
        /// <param name="imageIndex">The image index.</param>
        /// <param name="menuItemType">Indicates the type of menu item - command or workspace type will execute based on this value.</param>
        /// <param name="execute">The event to hook to when the menu item is "clicked".</param>
        internal WindowMenuItemModel(string text, int imageIndex, WindowMenuItemType menuItemType, EventHandler<EventArgs> execute)
            : this(text, imageIndex, menuItemType)
        {
            // The chained constructor runs first, so text, image and type are set before the
            // handler is attached.
            this.Execute = execute;
        }

        /// <summary>Initializes a new instance of the <see cref="WindowMenuItemModel"/> class.</summary>
        /// <param name="text">The menu item text.</param>
        /// <param name="imageIndex">The image index.</param>
        /// <param name="menuItemType">Indicates the type of menu item - command or workspace type will execute based on this value.</param>
        internal WindowMenuItemModel(string text, int imageIndex, WindowMenuItemType menuItemType, int handle = 0) 
        {
            this.Text = text;
            this.ImageIndex = imageIndex;
            this.Enabled = true;
            this.MenuItemType = menuItemType;
            this.Handle = handle;

            // Only Menu items get a child list; Add does nothing for the other types.
            if (menuItemType == WindowMenuItemType.Menu)
            {
                this.Items = new List<IWindowMenuItemModel>();
            }
        }


        /// <summary>Initializes a new instance of the <see cref="WindowMenuItemModel"/> class.</summary>
        /// <param name="menuItemType">Indicates the type of menu item - command or workspace type will execute based on this value.</param>
        internal WindowMenuItemModel(WindowMenuItemType menuItemType)
        {
            // This constructor leaves Enabled false, Text empty and ImageIndex 0, unlike the one
            // above, which enables the item.
            this.MenuItemType = menuItemType;
        }
        #endregion

        #region Properties

        /// <summary>Gets or sets the menu item's text.</summary>
        public string Text
        {
            get
            {
                return this._text;
            }

            set
            {
                this.UpdateProperty("Text", ref this._text, value);
            }
        }

        /// <summary>Gets or sets the image index for the image in the image list of the window menu adapter assigned.</summary>
        public int ImageIndex
        {
            get
            {
                return this._imageIndex;
            }

            set
            {
                // The Image notice is raised only when the index really changed. The cached image
                // is cleared so that it is looked up again on the next read.
                if (this.UpdateProperty("ImageIndex", ref this._imageIndex, value))
                {
                    this._image = null;

                    this.OnPropertyChanged("Image");
                }
            }
        }

        /// <summary>Gets the image attached to the menu item.</summary>
        public Image Image
        {
            get
            {
                // The image is loaded lazily from the shared icon list and cached. A negative
                // index means no image and gives null, which is not cached, so the lookup repeats
                // on each read.
                return this._image ?? (this._image = this.ImageIndex >= 0 ? ClientStation.Resources.Icons.Images[this.ImageIndex] : null);
            }
        }

        /// <summary>Gets or sets a value indicating whether the menu item is enabled.</summary>
        public bool Enabled
        {
            get
            {
                return this._enabled;
            }

            set
            {
                this.UpdateProperty("Enabled", ref this._enabled, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether the menu item is checked.</summary>
        public bool Checked
        {
            get
            {
                return this._checked;
            }

            set
            {
                this.UpdateProperty("Checked", ref this._checked, value);
            }
        }

        /// <summary>Gets or sets the menu shortcut keys.</summary>
        public Keys ShortcutKeys
        {
            get
            {
                return this._shortcutKeys;
            }

            set
            {
                this.UpdateProperty("ShortcutKeys", ref this._shortcutKeys, value);
            }
        }

        /// <summary>Gets the type of the menu item.</summary>
        public WindowMenuItemType MenuItemType { get; private set; }
        
        /// <summary>Gets the windows handle assigned to the menu item.</summary>
        public int Handle { get; private set; }

        /// <summary>
        /// Gets the child items of the menu item. Only set for items of the menu type.
        /// </summary>
        public ICollection<IWindowMenuItemModel> Items { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the item is a module link menu item.
        /// </summary>
        public virtual bool IsModuleLinkingMenuItem
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// This is used by IMenuItemAdapter instances to invoke the internal Execute event.
        /// </summary>
        public void OnExecute()
        {
            // SafeInvoke is used so that an item with no subscribers can still be executed.
            this.Execute.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>Adds a model to the group</summary>
        /// <param name="item">IWindowMenuItemModel that represents the model.</param>
        public void Add(IWindowMenuItemModel item)
        {
            if (Items != null)
            {
                Items.Add(item);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The Execute handlers are cleared only on an explicit dispose, which releases the
                // subscribers this model holds.
                Execute = null;
            }
            base.Dispose(disposing);
        }
    }
}
