#define CODE_ANALYSIS

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using Dalneza.FrontEnd.ClientStation.Properties;
    using Dalneza.FrontEnd.ClientStation.UI;

    // ReSharper disable RedundantToStringCall
    /// <summary>
    /// Class <c>ItemSelector</c> provides a combination of textbox, dropdown and pop-up dialog. Text input is used to filter a list
    /// of available items.
    /// </summary>
    [DebuggerDisplay("Items={Items}")]
    [DefaultEvent("SelectionChanged")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use if this class prohibits the protected fields to be private")]
    public class ItemSelector : WpfChildUserControl, IItemSelector
    {
        /// <summary>
        /// Private member that stores the highlight tooltip
        /// </summary>
        private string _highLightToolTip;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Private member that stores control startpos for drag&drop
        /// </summary>
        private Point _dragDropStartPoint;

        /// <summary>
        /// Private member that stores control mouse foot status
        /// </summary>
        private bool _mouseFootStepsBeingCounted;

        /// <summary>
        /// Private member that stores control mouse hovering status
        /// </summary>
        private bool _mouseHovering;

        /// <summary>
        /// Private member that stores the behaviour of this control
        /// </summary>
        private readonly IItemSelectorBehavior _itemSelectorBehavior;

        /// <summary>
        /// Private member that stores the UiControlHelper
        /// </summary>
        private readonly IUIControlHelper _uiControlHelper;

        /// <summary>
        /// Private member that stores the controller handling the Items
        /// </summary>
        private readonly IItemSelectorController _controller;

        /// <summary>
        /// Private member that stores the main panel of this control
        /// </summary>
        private Control _mainPanel;

        /// <summary>
        /// Private member that stores the tooltip provider for this control and child controls.
        /// </summary>
        private ToolTip _toolTipProvider;

        /// <summary>
        /// Private member that stores the color of hidden text 
        /// </summary>
        private readonly Color _disabledColor;
        protected TableLayoutPanel panelRight;
        protected Panel panelLeft;
        protected Panel panelCenter;
        private PictureBox pictureBoxDragIcon;
        private TextBoxPlus textBoxInput;
        private DropDownButton buttonDropDown;

        private DialogueButton buttonDialog;
               
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ItemSelector"/> class.
        /// </summary>
        public ItemSelector()
            : this(new NoItemSelectorBehavior(), new UIControlHelper(), false, null)
        {
        }

        /// <summary>
        /// Window message sent when the system theme changes.
        /// </summary>
        private readonly int WM_THEMECHANGED = 0x31A;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemSelector"/> class.
        /// </summary>
        /// <param name="itemSelectorBehavior">The item selector behavior.</param>
        /// <param name="uiControlHelper">The UiControlHelper.</param>
        /// <param name="showButtonsPermanently">If <code>true</code>, button will not be toggled according to mouse hovering.</param>
        /// <param name="itemsComparer">The comparer used for sorting of the available items in the list shown when user has requested dropdown.</param>
        /// <exception cref="ArgumentNullException">
        ///  <para>Thrown when input argument <paramref name="itemSelectorBehavior"/> is null.</para>
        ///  <para> -or- </para>
        ///  <para>Thrown when input argument <paramref name="uiControlHelper"/> is null.</para>
        /// </exception>
        public ItemSelector(IItemSelectorBehavior itemSelectorBehavior, IUIControlHelper uiControlHelper, bool showButtonsPermanently, IComparer<object> itemsComparer)
        {
            // Both dependencies are checked before InitializeComponent, so a failed construction
            // creates no child controls.
            if (itemSelectorBehavior == null)
            {
                throw new ArgumentNullException("itemSelectorBehavior");
            }

            if (uiControlHelper == null)
            {
                throw new ArgumentNullException("uiControlHelper");
            }

            InitializeComponent();
            SetButtonStyle();
            _itemSelectorBehavior = itemSelectorBehavior;
            _uiControlHelper = uiControlHelper;
            ShowButtonsPermanently = showButtonsPermanently;
            // The controller needs the behavior and this control. Its selection events keep the
            // textbox tooltip up to date.
            _controller = new ItemSelectorController(_itemSelectorBehavior, this, itemsComparer);
            _controller.SelectedItemsChanged += ControllerSelectedItemsChanged;
            // FromArgb keeps only the numeric color value. This gives a fixed color rather than
            // the named system color.
            _disabledColor = Color.FromArgb(SystemColors.Window.ToArgb());
            SetCurrentItemImageIndex(-1);
            // The behavior gets the owner only after the controller and helpers are set, so it can
            // use the control at once.
            _itemSelectorBehavior.SetOwnerControl(this);

            // set default panel for setting Enabled border on this control.
            SetMainPanel(this);
        }
        #endregion Constructors

        /// <summary>
        /// Convenience method for setting the control to use to draw the ItemSelector's border
        /// </summary>
        /// <param name="mainPanel">The Control to use</param>
        protected void SetMainPanel(Control mainPanel)
        {
            // The main panel can only be swapped before OnLoad hands _mainPanel to
            // InitializeDropDownHandler; later calls are ignored. The null check covers calls made
            // before the constructor has created the controller.
            if (_controller == null || _controller.IsDropDownHandlerInitialized)
            {
                return;
            }

            UIHelper.SetDoubleBufferOnControl(mainPanel, true);

            // Remove our paint layer, added by default for legacy reasons, when using draggable maintanance screen components.
            Paint -= PanelMain_Paint;
            mainPanel.Paint += PanelMain_Paint;
            _mainPanel = mainPanel;
        }

        protected override void WndProc(ref Message m)
        {
            // Let the base class process the message first, then re-apply the button color for the
            // new visual style state.
            base.WndProc(ref m);

            if (m.Msg == WM_THEMECHANGED)
            {
                SetButtonStyle();
            }
        }

        private void SetButtonStyle()
        {
            // https://stackoverflow.com/questions/4386607/is-there-a-way-to-detect-whether-visual-styles-are-enabled-e-g-aero
            if (Application.RenderWithVisualStyles)
            {
                buttonDialog.BackColor = SystemColors.Window;
            }
            else
            {
                buttonDialog.BackColor = SystemColors.ButtonFace;
            }
        }

        /// <summary>
        /// Gets the DragIcon PictureBox that is also used for displaying current item icon
        /// </summary>
        [Browsable(false)]
        public PictureBox PictureBoxDragIcon
        {
            get
            {
                return pictureBoxDragIcon;
            }
        }

        /// <summary>
        /// Gets the itemSelectorBehavior
        /// </summary>
        [Browsable(false)]
        public IItemSelectorBehavior ItemSelectorBehavior
        {
            get
            {
                return _itemSelectorBehavior;
            }
        }

        /// <summary>
        /// Gets the UiControlHelper
        /// </summary>
        [Browsable(false)]
        protected IUIControlHelper UiControlHelper
        {
            get
            {
                return _uiControlHelper;
            }
        }

        /// <summary>
        /// Gets the Controller
        /// </summary>
        [Browsable(false)]
        protected IItemSelectorController Controller
        {
            get
            {
                return _controller;
            }
        }
        
        #region Properties

        /// <summary>
        /// Gets or sets the selector font.
        /// </summary>
        /// <value>The selector font.</value>
        /// <remarks>If the font has not been set explicitly, the form font will be used.</remarks>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(null)]
        [AmbientValue(null)]
        public Font SelectorFont
        {
            get
            {
                // Return null when the textbox uses the control's own font. This matches
                // DefaultValue and AmbientValue null, so the designer treats the font as not
                // explicitly set.
                if (Font == textBoxInput.Font)
                {
                    return null;
                }

                return textBoxInput.Font;
            }

            set
            {
                textBoxInput.Font = value;
            }
        }
        
        /// <summary>
        /// Whether to allow selection of no item, when input text input is empty.
        /// </summary>
        [Description("True to enable selection of no item when leaving control (e.g. using the Delete keyboard key).")]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool EnableSelectionOfNoItem
        {
            get
            {
                return _controller.EnableSelectionOfNoItem;
            }

            set
            {
                _controller.EnableSelectionOfNoItem = value;
            }
        }

        /// <summary>
        /// Whether to raise the selection changed event when navigating the dropdown using the keyboard. If false, the
        /// SelectionChanged event fires on Enter key only.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("True if navigating the dropdown using the keyboard should trigger a selection changed event. If false, the SelectionChanged event fires on Enter key and mouse click only.")]
        public bool SelectOnKeyboardNavigation
        {
            get
            {
                return _controller.SelectOnKeyboardNavigation;
            }

            set
            {
                _controller.SelectOnKeyboardNavigation = value;
            }
        }

        /// <summary>
        /// Gets the image list.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(null)]
        [Description("ImageList to use for e.g. the drag icon.")]
        [Browsable(false)]
        public ImageList ImageList
        {
            get
            {
                return _controller.ImageList;
            }
        }

        /// <summary>
        /// Gets the index of the current item image.
        /// </summary>
        [Browsable(false)]
        public int CurrentItemImageIndex { get; private set; }

        /// <summary>
        /// Gets or sets the cue text.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(null)]
        [Localizable(true)]
        [Description("The cue text displayed inside the control when it do not have input focus")]
        public string CueText
        {
            get
            {
                return _cueText;
            }

            set
            {
                // Null is stored as an empty string, so the getter never returns null after a set.
                _cueText = value ?? string.Empty;
                _uiControlHelper.SetCueText(textBoxInput, _cueText);
            }
        }

        /// <summary>
        /// Gets the Current Item Image Tooltip.
        /// </summary>
        [Browsable(false)]
        public string CurrentItemImageToolTip { get; private set; }

        /// <summary>
        /// Gets the dialog button tooltip.
        /// </summary>
        [Browsable(false)]
        public string DialogButtonToolTip { get; private set; }

        /// <summary>
        /// Gets the Input TextBox Tooltip.
        /// </summary>
        [Browsable(false)]
        public string TextBoxToolTip { get; private set; }

        [Browsable(false)]
        protected string HighLightToolTip
        {
            get
            {
                return _highLightToolTip;
            }

            set
            {
                // Tooltips are refreshed only on a real change.
                if (_highLightToolTip != value)
                {
                    _highLightToolTip = value;
                    UpdateToolTips();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether show current item icon.
        /// </summary>
        [Browsable(false)]
        public bool ShowCurrentItemIcon { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether the dialog button is visible.
        /// </summary>
        [Browsable(false)]
        public bool ShowDialogButton { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether drop down button should be visible.
        /// </summary>
        [Browsable(false)]
        public bool ShowDropDownButton { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether buttons are always shown or hidden dependent on mouse hovering.
        /// </summary>
        [Browsable(false)]
        public bool ShowButtonsPermanently { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether show item icons is enabled.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ShowItemIcons
        {
            get
            {
                return _controller.ShowItemIcons;
            }

            set
            {
                _controller.ShowItemIcons = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether input text should be trimmed after text is beeing pasted
        /// </summary>
        [DefaultValue(true)]
        public bool TrimInputText
        {
            get
            {
                return _controller.TrimInputText;
            }

            set
            {
                _controller.TrimInputText = value;
            }
        }

        /// <summary>
        /// Gets or sets the tooltip providing tooltips for child controls of this control.
        /// </summary>
        [DefaultValue(null)]
        [Description("Tooltip provider to use")]
        public ToolTip ToolTipProvider
        {
            get
            {
                return _toolTipProvider;
            }

            set
            {
                _toolTipProvider = value;
                UpdateToolTips();
            }
        }

        /// <summary>
        /// Gets the Items. An empty collection is returned if the Items Count is 0.
        /// </summary>
        [Browsable(false)]
        public System.Collections.ObjectModel.ReadOnlyCollection<object> Items
        {
            get
            {
                return _controller.Items;
            }
        }

        [Browsable(false)]
        protected Color HighLightColor
        {
            get
            {
                return _highLightColor;
            }

            set
            {
                // Invalidate only on a real change, so the border is redrawn with the new
                // highlight.
                if (_highLightColor != value)
                {
                    _highLightColor = value;
                    this.Invalidate();
                }
            }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Sets the edit mode.
        /// </summary>
        /// <param name="editMode">if set to <c>true</c> then edit mode is enabled.</param>
        public virtual void SetEditMode(bool editMode)
        {
            _controller.SetEditMode(editMode);
        }
        
        /// <summary>
        /// Gets the selected items
        /// </summary>
        /// <returns>A collection that is either empty or containing a single item</returns>
        public System.Collections.ObjectModel.ReadOnlyCollection<object> GetSelectedItems()
        {
            return _controller.SelectedItems;
        }

        /// <summary>
        /// Explicitly sets the selected items
        /// </summary>
        /// <param name="selectee">the item to set as selected</param>
        public virtual void SetSelectedItems(object selectee)
        {
            // The text, icon and tooltips are refreshed only when the controller reports that the
            // selection changed, so setting the same item again does nothing visible.
            if (_controller.SetSelectedItems(selectee))
            {
                SetNewItemSelection();
                SetInputTextBoxText();
                UpdateToolTipTexts();
            }
        }
        
        /// <summary>
        /// Sets the Items.
        /// </summary>
        public void SetItems(IEnumerable<object> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            _controller.SetItems(items);
        }

        /// <summary>
        /// Sets the image list.
        /// </summary>
        /// <param name="imageList">The ImageList.</param>
        public void SetImageList(ImageList imageList)
        {
            if (imageList == null)
            {
                throw new ArgumentNullException("imageList");
            }

            _controller.ImageList = imageList;
        
            UpdateControlIcons(CurrentItemImageIndex);
            this.Invalidate();                        
        }
             
        /// <summary>
        /// Sets the tooltip shown on the current item image.
        /// </summary>
        /// <param name="toolTip">ToolTip to show</param>
        public void SetCurrentItemImageToolTip(string toolTip)
        {
            CurrentItemImageToolTip = toolTip;
            UpdateToolTips();
        }

        /// <summary>
        /// Sets the tooltip shown on the dialog button.
        /// ONLY USED IF DIALOG BUTTON IS VISIBLE AND ENABLED
        /// </summary>
        /// <param name="toolTip">ToolTip to show</param>
        public void SetDialogButtonToolTip(string toolTip)
        {
            DialogButtonToolTip = toolTip;
            UpdateToolTips();
        }

        /// <summary>
        /// Sets the tooltip shown on the editable textbox inside the control.
        /// </summary>
        /// <param name="toolTip">ToolTip to show</param>
        public void SetTextBoxToolTip(string toolTip)
        {
            TextBoxToolTip = toolTip;
            UpdateToolTips();
        }

        /// <summary>
        /// Set whether to show the dialog button.
        /// </summary>
        /// <param name="show"><code>True</code> to show.</param>
        public void SetShowDialogButton(bool show)
        {
            ShowDialogButton = show;
            UpdateControls();
        }

        /// <summary>
        /// Set whether to show the dropdown button.
        /// </summary>
        /// <param name="show"><code>True</code> to show.</param>
        public void SetShowDropDownButton(bool show)
        {
            ShowDropDownButton = show;
            UpdateControls();
        }

        /// <summary>
        /// Sets whether to show all buttons even when the mouse is not hovering the control.
        /// </summary>
        /// <param name="show"><code>True</code> to show buttons permanently.</param>
        public void SetShowButtonsPermanently(bool show)
        {
            ShowButtonsPermanently = show;
            UpdateControls();
        }

        /// <summary>
        /// Sets the index of the current item image.
        /// </summary>
        /// <param name="currentItemImageIndex">Index of the current item image.</param>
        public void SetCurrentItemImageIndex(int currentItemImageIndex)
        {
            CurrentItemImageIndex = currentItemImageIndex;
            UpdateControlIcons(CurrentItemImageIndex);
            this.Invalidate();
        }

        /// <summary>
        /// Enables (or disables) the dropdownbutton.
        /// </summary>
        /// <param name="enableButton">if set to <c>true</c> button is enabled.</param>
        public void EnableDropDownButton(bool enableButton)
        {
            buttonDropDown.Enabled = enableButton;
        }

        /// <summary>
        /// Sets control to show specified selected item with relevant options.
        /// </summary>
        public void SetNewItemSelection()
        {
            UpdateToolTips();

            // The image index comes from the behavior for the first selected item, and -1 means no
            // icon. The behavior is notified last, after the icon and the tooltips reflect the new
            // selection.
            if (GetSelectedItems().Count > 0)
            {
                var selectedItem = GetSelectedItems()[0];
                SetCurrentItemImageIndex(_itemSelectorBehavior.GetCurrentItemImageIndex(selectedItem));
            }
            else
            {
                SetCurrentItemImageIndex(-1);
            }

            _itemSelectorBehavior.SelectionChanged();
        }

        /// <summary>
        /// Sets wether to show the selected item icon
        /// </summary>
        /// <param name="show"><code>True</code> to show selected item icon</param>
        public void SetShowCurrentItemIcon(bool show)
        {
            // One value drives both the stored flag and the picture box visibility.
            ShowCurrentItemIcon = pictureBoxDragIcon.Visible = show;
            UpdateControls();
        }

        /// <summary>
        /// Update text in the textbox located in the center of the item selector.
        /// </summary>
        public void SetInputTextBoxText()
        {
            // Detach the handler before changing the text here, so that text set from code is not
            // treated as typing. Without this, filtering would run and, with
            // EnableSelectionOfNoItem, an empty text would clear the selection. The handler is
            // attached again at the end.
            textBoxInput.TextChanged -= TextBoxInputTextChanged;
            if (_controller.SelectedItems.Count > 0)
            {
                var firstItem = _controller.SelectedItems[0];
                textBoxInput.Text = _itemSelectorBehavior.GetItemTextForSelection(firstItem);
                FontStyle fontStyle = _itemSelectorBehavior.GetItemFontStyle(firstItem);
                // A new Font is built from the current one with the item's style, which later
                // overrides by SelectorFont replace.
                textBoxInput.Font = new Font(textBoxInput.Font, fontStyle);
                textBoxInput.SelectionStart = 0;
                textBoxInput.SelectionLength = 0;
            }
            else
            {
                textBoxInput.Text = string.Empty;
            }

            textBoxInput.TextChanged += TextBoxInputTextChanged;
        }
        #endregion Methods

        /// <summary>
        /// Overrides Dispose method.
        /// </summary>
        /// <param name="disposing">A value indicating whether to report unmanaged resources release state.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                ((IDisposable)_controller).Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Override this method to handle toggling of control enabled.
        /// </summary>
        /// <param name="e">EventArgs.</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (!Enabled)
            {
                // Only disabling sets the textbox background. Enabling the control again leaves it
                // unchanged.
                textBoxInput.BackColor = _disabledColor;
            }
        }

        /// <summary>
        /// Method which is called before drag and drop to get data and effect. Available to derived controls for updating DataGridView dragging.
        /// </summary>
        protected internal void OnBeforeDragAndDrop()
        {
            if (_controller.SelectedItems.Count > 0)
            {
                IDataObject data = new DataObject();
                var args = new BeforeDragAndDropEventArgs(data);
                _itemSelectorBehavior.OnBeforeDragAndDrop(args);

                // If the behavior filled the data object in OnBeforeDragAndDrop, its formats are
                // used as they are. Otherwise the first selected item is stored, and its list text
                // is added only when storing the item did not already provide a Text format. Both
                // branches break, so only the first item is ever used.
                if (data.GetFormats().Length == 0)
                {
                    // Set the first as data object and text.
                    foreach (var item in _controller.SelectedItems)
                    {
                        data.SetData(item);
                        if (data.GetDataPresent(DataFormats.Text))
                        {
                            break;
                        }

                        // ReSharper disable once PossibleNullReferenceException
                        data.SetData(_itemSelectorBehavior.GetItemTextForList(item));
                        break;
                    }
                }

                // Start the drag only when some format exists, so an item that yields no data
                // starts no drag.
                if (data.GetFormats().Length > 0)
                {
                    DoDragDrop(data, args.DragDropEffects);
                }
            }
        }

        /// <summary>
        /// Sets the number of favorite items (must be the first items in the Items collection).
        /// </summary>
        /// <param name="favoriteCount">Number of favoriteitems</param>
        protected void SetFavoriteItemCount(int favoriteCount)
        {
            _controller.SetFavoriteItemCount(favoriteCount);
        }

        /// <summary>
        /// Gets the number of favorite items (located first in Items collection).
        /// </summary>
        /// <returns>The number of favorite items (located first in Items collection).</returns>
        protected int GetFavoriteItemCount()
        {
            return _controller.FavoriteItemCount;
        }

        /// <summary>
        /// Gets the original height of the input textbox. Used by DateTimeSelector.
        /// </summary>
        /// <returns>The original height of the input textbox.</returns>
        protected int GetInputTextBoxHeight()
        {
            return textBoxInput.Height;
        }

        /// <summary>
        /// Overrides OnLoad method.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnLoad(EventArgs e)
        {
            // W A R N I N G: Only do control initialization that does not require size of the control, because at this point the Load method has not ended
            SetDefaultBrowseButtonImage();
            // Buttons, icon visibility and tooltips are applied here rather than in the
            // constructor, so that the Show settings made by the owner after construction are
            // taken into account.
            UpdateControls();
            pictureBoxDragIcon.Visible = ShowCurrentItemIcon;
            DragDrop += OnDragDropBoilerPlate;
            DragEnter += OnDragEnterBoilerPlate;
            // The drop-down handler is created here, once the textbox and the main panel are
            // final. From this point on, SetMainPanel has no effect and textbox tooltips are
            // updated.
            _controller.InitializeDropDownHandler(textBoxInput, _mainPanel);
            UpdateToolTips();
            base.OnLoad(e);
        }

        /// <summary>
        /// Overrides OnLeave method.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnLeave(EventArgs e)
        {
            // Use grids option mouse over control leaves control child and fail to discover mouse leaving this parent.
            // Solution is to mimic what we really want, i.e. that we leave control (not its child control).
            if (!RectangleToScreen(ClientRectangle).Contains(Cursor.Position))
            {
                ResetMouseHovering();
            }

            base.OnLeave(e);
        }

        /// <summary>
        /// Return a text description of a selected item.
        /// </summary>
        /// <param name="selectedItem">The selected item.</param>
        /// <returns>The text description of the selectedItem</returns>
        protected virtual string GetSelectedItemDescription(object selectedItem)
        {
            // Child usercontrol might override the return of the string
            string result = selectedItem == null ? string.Empty : selectedItem.ToString();
            return result;
        }

        private void ControllerSelectedItemsChanged(object sender, EventArgs e)
        {
            var controller = (IItemSelectorController)sender;
            UpdateSelectedItemTooltips(controller.SelectedItems);
        }

        /// <summary>
        /// Updates the tooltips depending on the currently selected item(s).
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        protected virtual void UpdateSelectedItemTooltips(IList<object> selectedItems)
        {
            // With no selection, the textbox tooltip text is cleared and the method returns at
            // once.
            if (selectedItems == null || selectedItems.Count == 0)
            {
                TextBoxToolTip = string.Empty;
                return;
            }

            // The tooltip for the first selected item comes from the behavior, and the tooltips
            // are then refreshed.
            TextBoxToolTip = _itemSelectorBehavior.GetItemToolTipForSelection(selectedItems[0]);
            UpdateToolTips();
        }

        private void UpdateControls()
        {
            // Set visibility state for buttons, which by default is controlled by mouse hovering or focus.
            var visibleState = _mouseHovering || textBoxInput.Focused || ShowButtonsPermanently;
            bool showDialog = visibleState && ShowDialogButton;
            bool showDropDown = visibleState && ShowDropDownButton;
            buttonDialog.Visible = showDialog;
            buttonDropDown.Visible = showDropDown;
            // The dialog button is never a tab stop. Keyboard focus stays in the textbox.
            buttonDialog.TabStop = false;

            // Column tuning is skipped in the designer, so the designer keeps the fixed widths of
            // 25 and 21.
            if (!DesignMode)
            {
                int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;

                // Tune the column widths according to the buttons' visibility
                if (showDialog && showDropDown)
                {
                    buttonDialog.Margin = new Padding(0, 0, 2, 0);
                    panelRight.ColumnStyles[0].Width = scrollBarWidth + 4;
                    panelRight.ColumnStyles[1].Width = scrollBarWidth + 2;
                }
                else if (!showDialog && showDropDown)
                {
                    panelRight.ColumnStyles[0].Width = 0;
                    panelRight.ColumnStyles[1].Width = scrollBarWidth + 2;
                }
                else if (showDialog && !showDropDown)
                {
                    buttonDialog.Margin = new Padding(0);
                    panelRight.ColumnStyles[0].Width = scrollBarWidth + 2;
                    panelRight.ColumnStyles[1].Width = 0;
                }

                panelRight.Visible = showDialog || showDropDown;
                if (showDialog || showDropDown)
                {
                    // The panel width is the sum of both column widths. Example: with a 17 pixel
                    // scroll bar and both buttons shown, this is 21 + 19 = 40. A hidden button's
                    // column is set to 0 and adds nothing.
                    panelRight.Width = Convert.ToInt32(panelRight.ColumnStyles[0].Width) + Convert.ToInt32(panelRight.ColumnStyles[1].Width);
                }
            }
        }

        /// <summary>
        /// Updates the control tooltips.
        /// </summary>
        protected virtual void UpdateToolTips()
        {
            if (ToolTipProvider != null && !DesignMode)
            {
                _uiControlHelper.SetToolTip(ToolTipProvider, buttonDialog, DialogButtonToolTip);
                _uiControlHelper.SetToolTip(ToolTipProvider, pictureBoxDragIcon, CurrentItemImageToolTip);

                // The textbox tooltip is set only after the drop-down handler exists. It combines
                // the item tooltip and the highlight tooltip, one per line, and either part may be
                // empty.
                if (_controller.IsDropDownHandlerInitialized)
                {
                    // Concatenate the current textbox text and the HighLightToolTip
                    string newToolTipString;
                    if (string.IsNullOrEmpty(TextBoxToolTip) && string.IsNullOrEmpty(HighLightToolTip))
                    {
                        newToolTipString = string.Empty;
                    }
                    else if (string.IsNullOrEmpty(TextBoxToolTip))
                    {
                        newToolTipString = HighLightToolTip;
                    }
                    else if (string.IsNullOrEmpty(HighLightToolTip))
                    {
                        newToolTipString = TextBoxToolTip;
                    }
                    else
                    {
                        newToolTipString = TextBoxToolTip + Environment.NewLine + HighLightToolTip;
                    }

                    _uiControlHelper.SetToolTip(ToolTipProvider, textBoxInput, newToolTipString);
                }
            }
        }

        /// <summary>
        /// Updates the tooltip for the text in the textbox.
        /// </summary>
        protected virtual void UpdateToolTipTexts()
        {
            if (GetSelectedItems().Count == 0)
            {
                SetCurrentItemImageToolTip(string.Empty);
            }
        }

        /// <summary>
        /// Reset mouse hovering state.
        /// </summary>
        private void ResetMouseHovering()
        {
            // Change-only guards keep repeated enter and leave events from re-running the layout.
            if (_mouseHovering)
            {
                _mouseHovering = false;
                UpdateControls();
            }
        }

        /// <summary>
        /// Set mouse hovering state.
        /// </summary>
        private void SetMouseHovering()
        {
            if (!_mouseHovering)
            {
                _mouseHovering = true;
                UpdateControls();
            }
        }

        /// <summary>
        /// Method that is called when Drop down link is clicked.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ButtonDropDownClick(object sender, EventArgs e)
        {
            _controller.ActivateDropDownHandler();
            // The drop-down button is disabled once the list opens. EnableDropDownButton is the
            // public way to turn it back on.
            buttonDropDown.Enabled = false;
        }

        /// <summary>
        /// Method that is called when Dialog button is clicked.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ButtonDialogClick(object sender, EventArgs e)
        {
            _itemSelectorBehavior.DialogButtonClick();
        }

        /// <summary>
        /// Method called when take focus.
        /// </summary>
        /// <remarks>
        /// Note that this event triggers also when focus moves from one control in a composite control to another.
        /// </remarks>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ItemSelectorEnter(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// When mouse enters the control, add dialog button to the control.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ItemSelectorMouseEnter(object sender, EventArgs e)
        {
            SetMouseHovering();
        }

        /// <summary>
        /// When mouse leaves the control, remove dialog button from the control.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ItemSelectorMouseLeave(object sender, EventArgs e)
        {
            // Open grids option Mouse over control remove control child option leaves control and provides the wrong information about us leaving this parent.
            // Solution is to mimic what we really want, i.e. that we leave control (not its child control).
            if (!RectangleToScreen(ClientRectangle).Contains(Cursor.Position))
            {
                ResetMouseHovering();
            }
        }

        /// <summary>
        /// Handles the Double Click event. Calls things to do.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void PictureBoxDragIconDoubleClick(object sender, EventArgs e)
        {
            _itemSelectorBehavior.DragImageDoubleClick();
        }

        /// <summary>
        /// Method which initiates drag and drop
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void PictureBoxDragIconMouseDown(object sender, MouseEventArgs e)
        {
            // START DRAG AND DROP IF THE LEFT MOUSE BUTTON IS CLICKED
            if (e.Button == MouseButtons.Left)
            {
                _dragDropStartPoint = e.Location;
                // Counting starts only on a left-button press. A right or middle press never
                // begins a drag.
                _mouseFootStepsBeingCounted = true;
            }
        }

        /// <summary>
        /// Event to check how far the mouse went for picture icon drag and drop handling.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void PictureBoxDragIconMouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseFootStepsBeingCounted)
            {
                // CHECK IF USER HAS MADE A DRAG OPERATION
                var dragDistanceX = Math.Abs(_dragDropStartPoint.X - e.Location.X);
                var dragDistanceY = Math.Abs(_dragDropStartPoint.Y - e.Location.Y);

                // A drag starts only after the pointer has moved beyond the system drag rectangle
                // on either axis from the mouse-down point. Clearing the flag first ensures one
                // press starts at most one drag.
                if (dragDistanceX > SystemInformation.DragSize.Width || dragDistanceY > SystemInformation.DragSize.Height)
                {
                    // DRAG OCCURED, CALL THE METHOD.
                    _mouseFootStepsBeingCounted = false;
                    OnBeforeDragAndDrop();
                }
            }
        }
        
        /// <summary>
        /// Method that handles the enter event in the text box.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void TextBoxInputEnter(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Method that handles the Leave event in the text box.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void TextBoxInputLeave(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Method that is called when input text is changed.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void TextBoxInputTextChanged(object sender, EventArgs e)
        {
            try
            {
                // The flag is reset in the finally block, so an exception thrown while filtering
                // cannot leave the controller believing the user is still typing.
                _controller.UserTypingText = true;
                // Typing always falls back to regular style, because SetInputTextBoxText may have
                // applied the selected item's own font style (for example bold).
                textBoxInput.Font = new Font(textBoxInput.Font, FontStyle.Regular);

                // If the text is empty and the EnableSelectionOfNoItem is enabled then unselect item
                if (EnableSelectionOfNoItem && string.IsNullOrEmpty(textBoxInput.Text))
                {
                    _controller.SetSelectedItems(null);
                    SetNewItemSelection();
                }

                _controller.TextInputChanged(textBoxInput.Text);
            }
            finally
            {
                _controller.UserTypingText = false;
            }
        }

        /// <summary>
        /// Method to manage navigation using up and down arrows from keyboard.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                // The key is marked as handled only when another item was selected. Otherwise Up
                // and Down keep their normal textbox behavior.
                if (TrySelectNextItem(true))
                {
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (TrySelectNextItem(false))
                {
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Return rewrites the textbox with the selected item's text, replacing whatever
                // partial filter text was typed.
                SetInputTextBoxText();
            }
        }

        /// <summary>
        /// Paint child components of ItemSelector.
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void PanelMain_Paint(object sender, PaintEventArgs e)
        {
            var control = sender as Control;
            if (control != null)
            {
                // Use the themed textbox border when visual styles are available. Otherwise fall
                // back to a sunken 3D border.
                if (TextBoxRenderer.IsSupported)
                {
                    TextBoxRenderer.DrawTextBox(e.Graphics, control.ClientRectangle, TextBoxState.Normal);
                }
                else
                {
                    ControlPaint.DrawBorder3D(e.Graphics, control.ClientRectangle, Border3DStyle.Sunken);
                }

                // Transparent is the default and means no highlight. Only another color draws the
                // extra frame over the border.
                if (HighLightColor != Color.Transparent)
                {
                    using (var pen = new Pen(HighLightColor, 1))
                    {
                        // The rectangle is one pixel smaller in each direction because
                        // DrawRectangle with a 1 pixel pen covers the right and bottom edge pixels
                        // as well. At full size, those edges would fall outside the client area.
                        var rect = new Rectangle(0, 0, control.ClientRectangle.Width - 1, control.ClientRectangle.Height - 1);
                        e.Graphics.DrawRectangle(pen, rect);
                    }
                }
            }
        }

        /// <summary>
        /// Select next or previous item in relation to currently selected item. Disabled items are skipped.
        /// </summary>
        /// <param name="backwards">True to select the previous item, false for the next item.</param>
        /// <returns>True if an item was available for selection - false otherwise.</returns>
        protected virtual bool TrySelectNextItem(bool backwards)
        {
            // An empty list returns false at once, so the key keeps its default handling.
            if (Items.Count == 0)
            {
                return false;
            }

            var selectedItems = GetSelectedItems();
            // With no selection the search starts from index 0. If the selected item is not in
            // Items, IndexOf gives -1, and the clamping below turns that into 0. Example: 5 items
            // with the selection at 2. Up tests 1, then 0. Down tests 3, then 4. Unselectable
            // items are skipped.
            int selectedIndex = selectedItems.Count > 0 ? Items.IndexOf(selectedItems[0]) : 0;
            // Clamp the first candidate to the valid range [0, Count-1]. The loop then walks in
            // the chosen direction until it finds an item the behavior accepts or runs off either
            // end.
            int testIndex = backwards ? Math.Max(0, selectedIndex - 1) : Math.Min(Items.Count - 1, selectedIndex + 1);
            while (testIndex >= 0 && testIndex < Items.Count)
            {
                if (_itemSelectorBehavior.IsSelectable(Items[testIndex]))
                {
                    // SetSelectedItems refreshes the icon, the text and the tooltips only when the
                    // controller reports that the selection really changed.
                    SetSelectedItems(Items[testIndex]);
                    return true;
                }

                testIndex += backwards ? -1 : 1;
            }

            return false;
        }

        private Color _highLightColor = Color.Transparent;
        private string _cueText = string.Empty;

        /// <summary>
        /// Method that pick up the default image for the browsed button in ISDialgButton reuse. 
        /// </summary>
        private void SetDefaultBrowseButtonImage()
        {
            Type type = typeof(ItemSelector);
            using (var imageStream = type.Assembly.GetManifestResourceStream(type, "BrowseButtonImage.png"))
            {
                if (imageStream == null)
                {
                    // A missing embedded image stops loading with an exception instead of leaving
                    // the dialog button without an image. The lookup is scoped to the namespace of
                    // ItemSelector.
                    throw new InvalidOperationException("Embedded resource BrowseButtonImage.png could not be found.");
                }

                using (var streamImage = Image.FromStream(imageStream))
                {
                    buttonDialog.BackgroundImage = new Bitmap(streamImage);
                }
                // The text "..." from the designer is cleared so that only the background image
                // shows.
                buttonDialog.ResetText();
            }
        }

        /// <summary>
        /// Calls on EnterBehavior to allow it to do physical style replacements during drag and drop
        /// </summary>
        /// <param name="sender">The originating instance</param>
        /// <param name="e">Event arguments</param>
        private void OnDragEnterBoilerPlate(object sender, DragEventArgs e)
        {
            _itemSelectorBehavior.OnDragEnter(sender, e);
        }

        /// <summary>
        /// Calls OnDragDrop to allow e.g. subclasses to do special handling.
        /// </summary>
        /// <param name="sender">The originating instance</param>
        /// <param name="e">Event arguments</param>
        private void OnDragDropBoilerPlate(object sender, DragEventArgs e)
        {
            _itemSelectorBehavior.OnDragDrop(sender, e);
        }

        /// <summary>
        /// Update the control image and visibility.
        /// </summary>
        /// <param name="imageIndex">The imageIndex.</param>
        private void UpdateControlIcons(int imageIndex)
        {
            pictureBoxDragIcon.Image = _controller.GetImage(imageIndex);
                // The left panel is shown only when there is an image for the index and
                // ShowCurrentItemIcon is set. An index of -1 is passed when nothing is selected.
                panelLeft.Visible = pictureBoxDragIcon.Image != null && ShowCurrentItemIcon;
        }

        /// <summary>
        /// Method that centers textbox input vertically in it parent panelCenter
        /// </summary>
        /// <param name="sender">Object generating the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ItemSelectorCenterBoxInput(object sender, EventArgs e)
        {
            // Integer division centers the textbox inside the panel. Example: panel height 19 and
            // textbox height 14 give y = 2. Location is assigned only on a change, to avoid
            // needless layout passes.
            var y = (panelCenter.Height - textBoxInput.Height) / 2;
            if (y != textBoxInput.Location.Y)
            {
                textBoxInput.Location = new Point(textBoxInput.Location.X, y);
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()        
        {
            this.panelRight = new System.Windows.Forms.TableLayoutPanel();
            this.buttonDialog = new DialogueButton();
            this.buttonDropDown = new DropDownButton();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.pictureBoxDragIcon = new System.Windows.Forms.PictureBox();
            this.panelCenter = new System.Windows.Forms.Panel();
            this.textBoxInput = new TextBoxPlus();
            this.panelRight.SuspendLayout();
            this.panelLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDragIcon)).BeginInit();
            this.panelCenter.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelRight
            // 
            this.panelRight.AutoSize = true;
            this.panelRight.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelRight.BackColor = System.Drawing.SystemColors.Window;
            this.panelRight.ColumnCount = 2;
            this.panelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.panelRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 21F));
            this.panelRight.Controls.Add(this.buttonDialog, 0, 0);
            this.panelRight.Controls.Add(this.buttonDropDown, 1, 0);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelRight.Location = new System.Drawing.Point(152, 0);
            this.panelRight.Margin = new System.Windows.Forms.Padding(0);
            this.panelRight.Name = "panelRight";
            this.panelRight.RowCount = 1;
            this.panelRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.panelRight.Size = new System.Drawing.Size(46, 19);
            this.panelRight.TabIndex = 2;
            this.panelRight.MouseEnter += new System.EventHandler(this.ItemSelectorMouseEnter);
            this.panelRight.MouseLeave += new System.EventHandler(this.ItemSelectorMouseLeave);
            // 
            // buttonDialog
            // 
            this.buttonDialog.BackgroundImageLayout = ImageLayout.Center;
            this.buttonDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonDialog.Location = new System.Drawing.Point(0, 0);
            this.buttonDialog.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.buttonDialog.Name = "buttonDialog";
            this.buttonDialog.Size = new System.Drawing.Size(23, 19);
            this.buttonDialog.TabIndex = 0;
            this.buttonDialog.Text = "...";
            this.buttonDialog.Click += new System.EventHandler(this.ButtonDialogClick);
            this.buttonDialog.MouseLeave += new System.EventHandler(this.ItemSelectorMouseLeave);
            // 
            // buttonDropDown
            // 
            this.buttonDropDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonDropDown.Location = new System.Drawing.Point(25, 0);
            this.buttonDropDown.Margin = new System.Windows.Forms.Padding(0);
            this.buttonDropDown.Name = "buttonDropDown";
            this.buttonDropDown.Size = new System.Drawing.Size(21, 19);
            this.buttonDropDown.TabIndex = 1;
            this.buttonDropDown.Text = "...";
            this.buttonDropDown.Click += new System.EventHandler(this.ButtonDropDownClick);            
            this.buttonDropDown.MouseLeave += new System.EventHandler(this.ItemSelectorMouseLeave);
            // 
            // panelLeft
            // 
            this.panelLeft.BackColor = System.Drawing.SystemColors.Window;
            this.panelLeft.Controls.Add(this.pictureBoxDragIcon);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(20, 19);
            this.panelLeft.TabIndex = 0;
            this.panelLeft.MouseEnter += new System.EventHandler(this.ItemSelectorMouseEnter);
            this.panelLeft.MouseLeave += new System.EventHandler(this.ItemSelectorMouseLeave);
            // 
            // pictureBoxDragIcon
            // 
            this.pictureBoxDragIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)); 
            this.pictureBoxDragIcon.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBoxDragIcon.Location = new System.Drawing.Point(4, 1);
            this.pictureBoxDragIcon.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
            this.pictureBoxDragIcon.Name = "pictureBoxDragIcon";
            this.pictureBoxDragIcon.Size = new System.Drawing.Size(16, 17);
            this.pictureBoxDragIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxDragIcon.TabIndex = 0;
            this.pictureBoxDragIcon.TabStop = false;
            this.pictureBoxDragIcon.DoubleClick += new System.EventHandler(this.PictureBoxDragIconDoubleClick);
            this.pictureBoxDragIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureBoxDragIconMouseDown);
            this.pictureBoxDragIcon.MouseEnter += new System.EventHandler(this.ItemSelectorMouseEnter);
            this.pictureBoxDragIcon.MouseLeave += new System.EventHandler(this.ItemSelectorMouseLeave);
            this.pictureBoxDragIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PictureBoxDragIconMouseMove);
            // 
            // panelCenter
            // 
            this.panelCenter.BackColor = System.Drawing.SystemColors.Window;
            this.panelCenter.Controls.Add(this.textBoxInput);
            this.panelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCenter.Location = new System.Drawing.Point(20, 0);
            this.panelCenter.Margin = new System.Windows.Forms.Padding(0);
            this.panelCenter.Name = "panelCenter";
            this.panelCenter.Padding = new System.Windows.Forms.Padding(4, 3, 0, 3);
            this.panelCenter.Size = new System.Drawing.Size(132, 19);
            this.panelCenter.TabIndex = 1;
            this.panelCenter.SizeChanged += new System.EventHandler(this.ItemSelectorCenterBoxInput);
            this.panelCenter.MouseEnter += new System.EventHandler(this.ItemSelectorMouseEnter);
            this.panelCenter.MouseLeave += new System.EventHandler(this.ItemSelectorMouseLeave);
            // 
            // textBoxInput
            // 
            this.textBoxInput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxInput.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxInput.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxInput.Location = new System.Drawing.Point(4, 3);
            this.textBoxInput.Margin = new System.Windows.Forms.Padding(0);
            this.textBoxInput.Name = "textBoxInput";
            this.textBoxInput.SelectOnFocus = true;
            this.textBoxInput.Size = new System.Drawing.Size(126, 14);
            this.textBoxInput.TabIndex = 0;
            this.textBoxInput.SizeChanged += new System.EventHandler(this.ItemSelectorCenterBoxInput);
            this.textBoxInput.TextChanged += new System.EventHandler(this.TextBoxInputTextChanged);
            this.textBoxInput.Enter += new System.EventHandler(this.TextBoxInputEnter);
            this.textBoxInput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBoxKeyDown);
            this.textBoxInput.Leave += new System.EventHandler(this.TextBoxInputLeave);
            this.textBoxInput.MouseEnter += new System.EventHandler(this.ItemSelectorMouseEnter);
            this.textBoxInput.MouseLeave += new System.EventHandler(this.ItemSelectorMouseLeave);
            // 
            // ItemSelector
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panelCenter);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.panelLeft);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ItemSelector";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(198, 19);
            this.Enter += new System.EventHandler(this.ItemSelectorEnter);
            this.MouseEnter += new System.EventHandler(this.ItemSelectorMouseEnter);
            this.MouseLeave += new System.EventHandler(this.ItemSelectorMouseLeave);
            this.panelRight.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDragIcon)).EndInit();
            this.panelCenter.ResumeLayout(false);
            this.panelCenter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        /// <summary>
        /// Explicit implementation for the interface, returning the control's width.
        /// </summary>
        int IItemSelector.Width
        {
            get
            {
                return Width;
            }
        }
    }
}
