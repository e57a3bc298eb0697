/*
 * Holds one menu entry as a bindable model. It stores tree position (id, level, root id, parent
 * id, sort order), display data (text, images, size, priority) and state (checked, enabled,
 * visible, shortcut). Every setter goes through UpdateProperty so that bound views are notified.
 * Images are looked up lazily from the shared ImageLists by ImageIndex and cached until the index
 * or a list changes. The On... methods raise the three execute events; MenuModel relays
 * BeforeExecute and Execute, and MenuModel sorts its list with CompareTo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Extensions;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    [System.Diagnostics.DebuggerDisplay("MenuItemModel. {Text}, Type: {Type}, MenuLevel: {MenuLevel}")]
    public class MenuItemModel : DisposableNotifyPropertyChangedBase, IMenuItemModel, IComparable<IMenuItemModel>, IComparable, IDisposable
    {
        #region Private Properties

        /// <summary>
        /// The only field fixed at construction. MenuModel.Search returns the first item whose id
        /// matches it.
        /// </summary>
        private readonly int _menuItemId;
        private int _moduleItemId;
        private int _menuLevel;
        private int _level0MenuItemID;
        private int _parentMenuItemID;
        private bool _checked;
        private bool _isCheckable;
        private MenuItemSize _size;
        private MenuItemPriority _priority;
        private int _imageIndex;
        private Image _image;
        private Image _largeImage;
        private ImageList _imageList;
        private ImageList _imageLargeList;
        private MenuItemType _type;
        private bool _useButtonText;
        private bool _iconVisible;
        private string _text;
        private string _longText;
        private int _sortOrder;
        /// <summary>
        /// The constructor leaves _enabled, _checked, _useButtonText and _shortcut at their
        /// defaults, so a new item starts disabled and unchecked until these are set.
        /// </summary>
        private bool _enabled;
        private bool _visible;
        private Keys _shortcut;

        #endregion

        #region Events

        /// <summary>
        /// Raised by OnBeforeExecute, OnExecute and OnAfterExecute with this item as sender.
        /// Dispose drops all subscribers.
        /// </summary>
        public event EventHandler<EventArgs> BeforeExecute;
        public event EventHandler<EventArgs> Execute;
        public event EventHandler<EventArgs> AfterExecute;

        #endregion

        #region Constructor

        public MenuItemModel(int menuItemId, string text, string longText, int menuLevel, int level0MenuItemId,
          int parentMenuItemId, int sortOrder, MenuItemType type,
          ImageList imageList, ImageList imageLargeList, int imageIndex, bool visible, bool iconVisible, bool isCheckable,
          MenuItemSize size, MenuItemPriority priority)
        {
            _menuItemId = menuItemId;
            _text = text;
            _longText = longText;
            _menuLevel = menuLevel;
            _level0MenuItemID = level0MenuItemId;
            _parentMenuItemID = parentMenuItemId;
            _sortOrder = sortOrder;
            _type = type;
            _imageList = imageList;
            _imageLargeList = imageLargeList;
            // One index serves both image lists; a negative value means no image (see Image and
            // LargeImage).
            _imageIndex = imageIndex;
            _visible = visible;
            _iconVisible = iconVisible;
            _isCheckable = isCheckable;
            _size = size;
            _priority = priority;
        }

        #endregion

        #region IMenuItemModel Implementation

        public int MenuItemId
        {
            get { return _menuItemId; }
        }

        public int ModuleItemId
        {
            get { return _moduleItemId; }
            set { UpdateProperty(MenuItemModelProperties.ModuleItemId, ref _moduleItemId, value); }
        }

        public int MenuLevel
        {
            get { return _menuLevel; }
            set { UpdateProperty(MenuItemModelProperties.MenuLevel, ref _menuLevel, value); }
        }

        public int Level0MenuItemID
        {
            get { return _level0MenuItemID; }
            set { UpdateProperty(MenuItemModelProperties.Level0MenuItemId, ref _level0MenuItemID, value); }
        }

        public int ParentMenuItemID
        {
            get { return _parentMenuItemID; }
            set { UpdateProperty(MenuItemModelProperties.ParentMenuItemId, ref _parentMenuItemID, value); }
        }

        public bool Checked
        {
            get { return _checked; }
            set { UpdateProperty(MenuItemModelProperties.Checked, ref _checked, value); }
        }

        public bool IsCheckable
        {
            get { return _isCheckable; }
            set { UpdateProperty(MenuItemModelProperties.IsCheckable, ref _isCheckable, value); }
        }

        public MenuItemSize Size
        {
            get { return _size; }
            set { UpdateProperty(MenuItemModelProperties.Size, ref _size, value); }
        }

        public MenuItemPriority Priority
        {
            get { return _priority; }
            set { UpdateProperty(MenuItemModelProperties.Priority, ref _priority, value); }
        }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set
            {
                // Only an actual change clears both cached images and notifies Image and
                // LargeImage, so bound views re-read them for the new index.
                if (UpdateProperty(MenuItemModelProperties.ImageIndex, ref _imageIndex, value))
                {
                    _image = null;
                    _largeImage = null;
                    OnPropertyChanged(MenuItemModelProperties.Image);
                    OnPropertyChanged(MenuItemModelProperties.LargeImage);
                }
            }
        }

        /// <summary>
        /// Fetched from ImageList at ImageIndex on first read and cached. With a negative index the
        /// result is null, and because null is never cached it is recomputed on each read.
        /// </summary>
        public Image Image
        { get { return _image ?? (_image = ImageIndex >= 0 ? ImageList.Images[ImageIndex] : null); } }

        /// <summary>
        /// Uses the same lazy lookup as Image, but in LargeImageList with the same index, so both
        /// lists need the matching image at each index.
        /// </summary>
        public Image LargeImage
        { get { return _largeImage ?? (_largeImage = ImageIndex >= 0 ? LargeImageList.Images[ImageIndex] : null); } }

        public ImageList ImageList
        {
            get { return _imageList; }
            set
            {
                // Changing the small list clears only the small-image cache, since the large image
                // comes from LargeImageList.
                if (UpdateProperty(MenuItemModelProperties.ImageList, ref _imageList, value))
                {
                    _image = null;
                    OnPropertyChanged(MenuItemModelProperties.ImageList);
                    OnPropertyChanged(MenuItemModelProperties.Image);
                }
            }
        }

        public ImageList LargeImageList
        {
            get { return _imageLargeList; }
            set
            {
                if (UpdateProperty(MenuItemModelProperties.LargeImageList, ref _imageLargeList, value))
                {
                    // Clears the cached large image so the next LargeImage read uses the new list.
                    _largeImage = null;
                    OnPropertyChanged(MenuItemModelProperties.LargeImageList);
                }
            }
        }

        public MenuItemType Type
        {
            get { return _type; }
            set { UpdateProperty(MenuItemModelProperties.Type, ref _type, value); }
        }

        public bool UseButtonText
        {
            get { return _useButtonText; }
            set { UpdateProperty(MenuItemModelProperties.UseButtonText, ref _useButtonText, value); }
        }

        public bool IconVisible
        {
            get { return _iconVisible; }
            set { UpdateProperty(MenuItemModelProperties.IconVisible, ref _iconVisible, value); }
        }

        public string Text
        {
            get { return _text; }
            set { UpdateProperty(MenuItemModelProperties.Text, ref _text, value); }
        }

        public string LongText
        {
            get { return _longText; }
            set { UpdateProperty(MenuItemModelProperties.LongText, ref _longText, value); }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { UpdateProperty(MenuItemModelProperties.SortOrder, ref _sortOrder, value); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { UpdateProperty(MenuItemModelProperties.Enabled, ref _enabled, value); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { UpdateProperty(MenuItemModelProperties.Visible, ref _visible, value); }
        }

        public Keys Shortcut
        {
            get { return _shortcut; }
            set
            {
                UpdateProperty(MenuItemModelProperties.ShortCut, ref _shortcut, value);
            }
        }

        public void OnBeforeExecute()
        {
            // MenuModel subscribes to BeforeExecute and Execute and re-raises them as its own
            // events, passing this item in MenuModelExecuteEventArgs.
            BeforeExecute.SafeInvoke(this, EventArgs.Empty);
        }

        public void OnExecute()
        {
            Execute.SafeInvoke(this, EventArgs.Empty);
        }

        public void OnAfterExecute()
        {
            AfterExecute.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion

        #region IComparable Implementation

        /// <summary>
        /// A negative result sorts this item first, and a null argument gives -1. Level takes
        /// precedence over sort order: level 0 order 9 comes before level 1 order 1 (0 - 1 = -1).
        /// On equal levels, order 5 against order 3 gives 2, so this item comes after.
        /// </summary>
        public int CompareTo(IMenuItemModel menuItem)
        {
            if (menuItem == null)
                return -1;

            if (menuItem.MenuLevel != this._menuLevel)
                return this._menuLevel - menuItem.MenuLevel;

            return this._sortOrder - menuItem.SortOrder;
        }

        /// <summary>
        /// The non-generic form throws ArgumentException for null or for any object that is not an
        /// IMenuItemModel, where the generic form returns -1 for null.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            var by = obj as IMenuItemModel;
            if (by == null)
                throw new ArgumentException("Argument must be of itemType MenuItemModelImpl.", "obj");

            return CompareTo(by);
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping the event delegates releases references to subscribers, such as a
                // MenuModel, before the base disposal runs.
                BeforeExecute = null;
                Execute = null;
                AfterExecute = null;
            }
            base.Dispose(disposing);
        }
    }
}
