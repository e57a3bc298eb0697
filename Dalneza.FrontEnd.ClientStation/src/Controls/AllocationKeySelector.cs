/*
 * Lets the user pick an allocation key for the current account from a drop-down, next to an Auto
 * checkbox, a position build-up checkbox and a preview button with a context menu. Setting
 * ClientInformation subscribes to its key and rule update events and fills the combo. Changing
 * Account refills it too. Filling keeps only valid keys of the current account, appends a
 * create-key entry, restores the previous selection and then raises AllocationKeysReady. Every
 * combo selection change updates the stored key and raises AllocationKeySelectionChanged, and
 * UpdateControls derives the enabled state of each child from the client information, the Auto box
 * and the preview flag. Single-line mode swaps in AllocationKeySelectorSingleLineLayout, which
 * places the visible children left to right.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [Serializable]
    [DefaultEvent("AllocationKeySelectionChanged")]
    public partial class AllocationKeySelector : WpfChildUserControl, IAllocationKeySelector
    {
        /// <summary>
        /// Caller-set flag from SetPreviewButtonEnableState; UpdateControls enables the preview
        /// button only when this is true and the combo has a selected item.
        /// </summary>
        private bool _previewEnabled;
        /// <summary>
        /// Decides both which engine LayoutEngine returns and whether UpdateControls resizes and
        /// repositions the combo and preview button.
        /// </summary>
        private AllocationKeySelectorViewMode _viewMode;

        /// <summary>
        /// Created on the first single-line request and reused afterwards, even if the view mode is
        /// switched away and back.
        /// </summary>
        private LayoutEngine _layoutEngine;

        /// <summary>
        /// Mirrors the combo selection and is normally written by
        /// comboBoxAllocationKey_SelectedIndexChanged; it is null when nothing is selected (Auto)
        /// and after the create-key entry is chosen.
        /// </summary>
        private AllocationKeyInfo _selectedAllocationKey;
        /// <summary>
        /// Source of the allocation keys and of AllocationRulesExist; its update events stay
        /// subscribed only while it is held here and are removed in CleanupClientInformation.
        /// </summary>
        private IClientInformation _clientInformation;
        /// <summary>
        /// Optional; while it is null UpdateTooltips does nothing.
        /// </summary>
        private ToolTip _toolTip;
        private string _positionBuildUpTooltip = string.Empty;

        /// <summary>
        /// The setter compares with != before acting, so assigning the current value again neither
        /// refills the combo nor clears the checkboxes.
        /// </summary>
        private Account _account = Account.None;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AllocationKeySelector()
        {
            // Creates the child controls and wires their handlers; every property accessor below
            // reads or writes those children, so they must exist first.
            this.InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Fired when allocation key is selected in the combobox.
        /// </summary>
        public event EventHandler<AllocationKeyChangedEventArgs> AllocationKeySelectionChanged;
        /// <summary>
        /// Raised both for context menu items (their Tag value and text) and for a plain button
        /// click when no arrow is shown (value 0, empty text).
        /// </summary>
        public event EventHandler<PreviewItemClieckedEventArgs> PreviewItemClicked;
        /// <summary>
        /// Raised at the end of each refill for a pre-allocation account, after the previous
        /// selection has been restored.
        /// </summary>
        public event EventHandler AllocationKeysReady;
        /// <summary>
        /// Raised on every change of the checkbox, including programmatic ones such as the Account
        /// setter clearing it.
        /// </summary>
        public event EventHandler PositionBuildUpCheckChanged;
        /// <summary>
        /// Raised on every change of the Auto checkbox, after UpdateControls has already applied
        /// the new enabled states.
        /// </summary>
        public event EventHandler AutoCheckChanged;

        #endregion

        /// <summary>
        /// Fires needed cleanup operations.
        /// </summary>
        /// <param name="disposing">True if disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing; unsubscribing first stops the client
            // information's event lists from referencing this control's handlers.
            if (disposing)
            {
                // unregister events and release reference to client account info
                CleanupClientInformation();

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            // The base class is disposed on both paths, whether or not disposing is true.
            base.Dispose(disposing);
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets whether to display the selector in single or double (default) line
        /// </summary>
        [Browsable(true)]
        [Category("Appearance"), DefaultValue(AllocationKeySelectorViewMode.DoubleLine)]
        [Description("Determines in which mode display the selector, SingleLine or DoubleLine (default).")]
        public AllocationKeySelectorViewMode ViewMode
        {
            get
            {
                return _viewMode;
            }
            set
            {
                // The equality guard avoids a layout pass when the mode does not change.
                if (_viewMode != value)
                {
                    _viewMode = value;
                    // PerformLayout makes the container query LayoutEngine again, so the new mode
                    // takes effect at once.
                    PerformLayout();
                }
            }
        }

        /// <summary>
        /// Gets the layout engine; the single line mode uses its own layout.
        /// </summary>
        public override LayoutEngine LayoutEngine
        {
            get
            {
                // Only single-line mode uses the custom engine; double-line falls back to the
                // default engine of the base control.
                if (_viewMode == AllocationKeySelectorViewMode.SingleLine)
                {
                    if (_layoutEngine == null)
                    {
                        _layoutEngine = new AllocationKeySelectorSingleLineLayout();
                    }
                    return _layoutEngine;
                }
                return base.LayoutEngine;
            }
        }

        /// <summary>
        /// Gets or sets whether the Preview button is visible.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior"), DefaultValue(true)]
        [Description("Determines whehter the Preview button is visible.")]
        public bool PreviewButtonVisible
        {
            get
            {
                return buttonPreview.Visible;
            }
            set
            {
                buttonPreview.Visible = value;
            }
        }

        /// <summary>
        /// Besides the arrow, this flag decides click behaviour: buttonPreview_Click raises
        /// PreviewItemClicked only while no arrow is shown.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance"), DefaultValue(true)]
        [Description("Determines whether the Preview button shows an arrow.")]
        public bool PreviewButtonShowArrow
        {
            get
            {
                return buttonPreview.ShowArrow;
            }
            set
            {
                if (buttonPreview.ShowArrow != value)
                {
                    buttonPreview.ShowArrow = value;
                    // The image moves to the left when the arrow is shown and returns to the
                    // centre when it is not.
                    buttonPreview.ImageAlign = value ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleCenter;
                }
            }
        }

        /// <summary>
        /// Gets or sets the coordinates of the upper-top corner of the control (relative to the upper-left corner of its container)
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("The coordinates of the upper-top corner of the preview button.")]
        public Point PreviewButtonLocation
        {
            get
            {
                return buttonPreview.Location;
            }
            set
            {
                buttonPreview.Location = value;
            }
        }

        /// <summary>
        /// Gets or sets the witdh of the combo box
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("The witdh of the combobox.")]
        public int ComboBoxWidth
        {
            // In single-line mode UpdateControls recomputes the combo width from the control
            // width, overwriting a value set here.
            get
            {
                return comboBoxAllocationKey.Width;
            }
            set
            {
                comboBoxAllocationKey.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the anchor style of the combobox
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("Defines where the combobox is anchored to.")]
        public AnchorStyles ComboBoxAnchor
        {
            get
            {
                return comboBoxAllocationKey.Anchor;
            }
            set
            {
                comboBoxAllocationKey.Anchor = value;
            }
        }

        /// <summary>
        /// Gets or sets the witdh of the checkbox
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("The witdh of the Auto checkbox.")]
        public int CheckboxAutoWithd
        {
            get
            {
                return checkBoxAuto.Width;
            }
            set
            {
                checkBoxAuto.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the coordinates of the upper-top corner of the control (relative to the upper-left corner of its container)
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("The coordinates of the upper-top corner of the control.")]
        public Point CheckboxAutoLocation
        {
            get
            {
                return checkBoxAuto.Location;
            }
            set
            {
                checkBoxAuto.Location = value;
            }
        }

        /// <summary>
        /// Gets or sets the anchor style of the Auto checkbox
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("Defines where the Auto checkbox is anchored to.")]
        public AnchorStyles CheckBoxAutoAnchor
        {
            get
            {
                return checkBoxAuto.Anchor;
            }
            set
            {
                checkBoxAuto.Anchor = value;
            }
        }

        /// <summary>
        /// Gets or sets the position build up checkbox tooltip
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Gets or sets the tooltip for the Position Build up checkbox.")]
        public string CheckboxPositionBuildupTooltip
        {
            get
            {
                return _positionBuildUpTooltip;
            }
            // Storing the text does not refresh the tooltip; it is applied on the next
            // UpdateTooltips call, that is, when ToolTipProvider is set or the combo selection
            // changes.
            set
            {
                _positionBuildUpTooltip = value;
            }
        }

        /// <summary>
        /// Gets or sets the witdh of the checkbox
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("The witdh of the Position build up checkbox.")]
        public int CheckboxPositionBuildupWidth
        {
            get
            {
                return checkBoxPositionBuilding.Width;
            }
            set
            {
                checkBoxPositionBuilding.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the coordinates of the upper-top corner of the control (relative to the upper-left corner of its container)
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("The coordinates of the upper-top corner of the control.")]
        public Point CheckboxPositionBuildupLocation
        {
            get
            {
                return checkBoxPositionBuilding.Location;
            }
            set
            {
                checkBoxPositionBuilding.Location = value;
            }
        }

        /// <summary>
        /// Gets or sets the anchor style of the Position build-up checkbox
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [Description("Defines where the Position build-up checkbox is anchored to.")]
        public AnchorStyles CheckBoxPositionBuildUpAnchor
        {
            get
            {
                return checkBoxPositionBuilding.Anchor;
            }
            set
            {
                checkBoxPositionBuilding.Anchor = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the Position Build up checkbox is enabled.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior"), DefaultValue(false)]
        [Description("Determines whehter the Position Build-up checkbox is enabled.")]
        public bool CheckboxPositionBuildupEnabled
        {
            get
            {
                return checkBoxPositionBuilding.Enabled;
            }
            set
            {
                checkBoxPositionBuilding.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the Position Build up checkbox is visible.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior"), DefaultValue(true)]
        [Description("Determines whehter the Position Build-up checkbox is visible.")]
        public bool CheckboxPositionBuildupVisible
        {
            get
            {
                return checkBoxPositionBuilding.Visible;
            }
            set
            {
                checkBoxPositionBuilding.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the Auto checkbox is visible.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior"), DefaultValue(true)]
        [Description("Determines whehter the Auto checkbox is visible.")]
        public bool AutoCheckboxVisible
        {
            get
            {
                return checkBoxAuto.Visible;
            }
            set
            {
                checkBoxAuto.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the state of the position build-up checkbox
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool PositionBuildUpChecked
        {
            get
            {
                return checkBoxPositionBuilding.Checked;
            }
            set
            {
                // Changing Checked fires CheckedChanged, so a programmatic change also raises
                // PositionBuildUpCheckChanged.
                checkBoxPositionBuilding.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets the state of the Auto checkbox
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AutoChecked
        {
            get
            {
                return checkBoxAuto.Checked;
            }
            set
            {
                // A change here goes through checkBoxAuto_CheckedChanged, so it updates the
                // enabled states and raises AutoCheckChanged.
                checkBoxAuto.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets the account
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Account Account
        {
            get
            {
                return _account;
            }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    // The combo is refilled before the checkboxes are touched; for a null account
                    // PopulateAllocationKeyCombo returns early and the combo items stay as they
                    // were.
                    PopulateAllocationKeyCombo();
                    // For a null or non-pre-allocation account both checkboxes are cleared, and
                    // each clearing that changes a value raises its change event.
                    if (Account == null || Account.IsPreAllocationAccount == false)
                    {
                        this.AutoChecked = false;
                        this.PositionBuildUpChecked = false;
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets the selected allocation key
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AllocationKeyInfo SelectedAllocationKey
        {
            get
            {
                return _selectedAllocationKey;
            }
            set
            {
                if (_selectedAllocationKey != value)
                {
                    _selectedAllocationKey = value;
                    // SelectAllocationKey moves the combo, and the resulting SelectedIndexChanged
                    // writes this field again from the combo item; if no matching item is found,
                    // the field ends up null rather than holding the assigned key.
                    SelectAllocationKey(value);
                }

            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IClientInformation ClientInformation
        {
            get
            {
                return _clientInformation;
            }
            set
            {
                if (value != _clientInformation)
                {
                    // The order matters: unsubscribing also nulls the field, then the new value is
                    // stored, then HandleNewClientInformation subscribes to it, fills the combo
                    // and updates the enabled states.
                    CleanupClientInformation();
                    _clientInformation = value;
                    HandleNewClientInformation();
                }
            }
        }

        [Browsable(true)]
        [DefaultValue(null)]
        [Description("Tooltip provider to use")]
        public ToolTip ToolTipProvider
        {
            get
            {
                return _toolTip;
            }
            set
            {
                // There is no equality check, so assigning the same provider still reapplies every
                // tooltip.
                _toolTip = value;
                UpdateTooltips();
            }
        }
        #endregion  

        #region Public Methods
        /// <summary>
        /// Changes preview button enable state
        /// </summary>
        /// <param name="enabled"></param>
        public void SetPreviewButtonEnableState(bool enabled)
        {
            _previewEnabled = enabled;
            // Takes effect at once, because UpdateControls recomputes the preview button's enabled
            // state from this flag.
            UpdateControls();
        }

        /// <summary>
        /// Adds new preview item to the preview button context menu
        /// </summary>
        /// <param name="value">Item value</param>
        /// <param name="text">Item text</param>
        public void AddPreviewItem(int value, string text)
        {
            ToolStripItem item = new ToolStripMenuItem(text);
            // The int is kept in Tag and read back with Convert.ToInt32 when the item is clicked.
            item.Tag = value;
            this.contextMenuStrip.Items.Add(item);
        }

        /// <summary>
        /// Clears the preview context menu
        /// </summary>
        public void ClearPreviewItems()
        {
            this.contextMenuStrip.Items.Clear();
            UpdateControls();
        }

        #endregion

        #region Private Event handlers
        private void checkBoxAuto_CheckedChanged(object sender, EventArgs e)
        {
            // Enabled states are refreshed before listeners run, so handlers of AutoCheckChanged
            // already see the combo enabled or disabled for the new state.
            UpdateControls();
            OnAutoCheckChanged(EventArgs.Empty);
        }

        private void checkBoxPositionBuilding_CheckedChanged(object sender, EventArgs e)
        {
            OnPositionBuildUpCheckChanged(EventArgs.Empty);
        }

        private void comboBoxAllocationKey_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
            UpdateTooltips();
            AllocationKeyComboItem item = this.comboBoxAllocationKey.SelectedItem as AllocationKeyComboItem;

            // Compares references with the shared CreateKey entry; casting to object makes this a
            // reference check rather than any overloaded operator.
            if ((object)item == (object)AllocationKeyComboItem.CreateKey)
            {
                _selectedAllocationKey = null;
                // Listeners get a null key with the create flag set.
                OnAllocationKeySelectionChanged(new AllocationKeyChangedEventArgs(null, true));
                // Clearing the selection re-enters this handler with a null item, which raises a
                // second event with a null key and the flag false, so the create entry never stays
                // selected.
                comboBoxAllocationKey.SelectedIndex = -1;
            }
            else
            {
                // A null item, meaning nothing is selected, maps to a null key, which stands for
                // Auto.
                _selectedAllocationKey = item == null ? null : item.AllocationKey;
                OnAllocationKeySelectionChanged(new AllocationKeyChangedEventArgs(_selectedAllocationKey, false));
            }
        }

        private void comboBoxAllocationKey_DropDown(object sender, EventArgs e)
        {
            // Widens the drop-down list before it opens so that long entries fit.
            UIHelper.AdjustComboBoxDropDownWidth(comboBoxAllocationKey);
        }

        private void ClientInformation_AllocationKeysUpdated(object sender, EventArgs e)
        {
            // Refilling keeps the current selection if a matching key is still present, otherwise
            // it falls back to no selection.
            PopulateAllocationKeyCombo();
        }

        private void ClientInformation_AllocationRulesUpdated(object sender, EventArgs e)
        {
            // Whether rules exist decides if Auto can be checked and if the combo stays enabled
            // while Auto is checked.
            UpdateControls();
        }

        private void contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Convert.ToInt32 reads back the int stored in Tag by AddPreviewItem.
            OnPreviewItemClicked(new PreviewItemClieckedEventArgs(Convert.ToInt32(e.ClickedItem.Tag), e.ClickedItem.Text));
        }

        private void buttonPreview_Click(object sender, EventArgs e)
        {
            // With an arrow shown this handler raises nothing; a plain click without an arrow
            // raises the event with value 0 and empty text.
            if (!buttonPreview.ShowArrow)
            {
                OnPreviewItemClicked(new PreviewItemClieckedEventArgs(0, string.Empty));
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Fires allocation key selection changed event
        /// </summary>
        protected virtual void OnAllocationKeySelectionChanged(AllocationKeyChangedEventArgs e)
        {
            AllocationKeySelectionChanged.SafeInvoke(this, e);
        }

        /// <summary>
        /// Fires preview menu item clicked event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPreviewItemClicked(PreviewItemClieckedEventArgs e)
        {
            PreviewItemClicked.SafeInvoke(this, e);
        }
        /// <summary>
        /// Fires auto check changed event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnAutoCheckChanged(EventArgs e)
        {
            AutoCheckChanged.SafeInvoke(this, e);
        }
        /// <summary>
        /// Fires position build up check changed event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPositionBuildUpCheckChanged(EventArgs e)
        {
            PositionBuildUpCheckChanged.SafeInvoke(this, e);
        }
        #endregion

        #region Private methods

        private void UpdateControls()
        {
            // Without client information both the combo and the Auto checkbox are disabled.
            bool enabled = _clientInformation != null;

            if (enabled)
            {
                // The combo is disabled only when Auto is checked and rules exist; for example,
                // with Auto checked but no rules the combo stays enabled.
                enabled = !checkBoxAuto.Checked || !_clientInformation.AllocationRulesExist;
            }

            checkBoxAuto.Enabled = _clientInformation != null && _clientInformation.AllocationRulesExist;
            comboBoxAllocationKey.Enabled = enabled;
            // The preview needs both a selected combo item and the flag from
            // SetPreviewButtonEnableState.
            buttonPreview.Enabled = comboBoxAllocationKey.SelectedIndex != -1 && _previewEnabled;
            if (_viewMode == AllocationKeySelectorViewMode.SingleLine)
            {
                // A two-pixel gap scaled by the factor from UIHelper and truncated to an int; a
                // factor of 1.5 gives 3.
                int dpiFactor = (int)(2 * UIHelper.Get96DpiScaleFactor(this).Width);
                comboBoxAllocationKey.Anchor = AnchorStyles.None;
                buttonPreview.Anchor = AnchorStyles.None;
                // The combo fills the width left beside the button; for a width of 200, a button
                // of 24 and a gap of 2 the combo becomes 174 wide.
                comboBoxAllocationKey.Width = Width - buttonPreview.Width - dpiFactor;
                // The button sits flush against the right edge, one pixel above the combo.
                buttonPreview.Location = new Point(Width - buttonPreview.Width, comboBoxAllocationKey.Location.Y - 1);
            }
        }

        private void PopulateAllocationKeyCombo()
        {
            // Nothing is done until both client information and an account are set; this method is
            // called again from each of their setters.
            if (_clientInformation == null || _account == null)
                return;

            // if it's not a PA account then clear the combo and 
            // set selected allocation key to null and exit.
            if (!_account.IsPreAllocationAccount)
            {
                comboBoxAllocationKey.Items.Clear();
                // Goes through the property setter, so it only acts when a key was stored before.
                this.SelectedAllocationKey = null;
                return;
            }

            // store the currently selected item
            //
            AllocationKeyInfo selectedKey = GetSelectedAllocationKey();

            // BeginUpdate and EndUpdate keep the combo from redrawing while it is rebuilt.
            this.comboBoxAllocationKey.BeginUpdate();
            comboBoxAllocationKey.Items.Clear();

            // Created lazily, so null here means no key matched the account and status filter.
            List<AllocationKeyComboItem> keys = null;
            foreach (AllocationKeyInfo key in _clientInformation.AllocationKeys)
            {
                // use only those allocation keys
                // 1) for the current account
                // 2) they have the status Valid
                //
                if (key.Status == AllocationKeyStatus.Valid
                    && key.AccountId == _account.AccountId)
                {
                    if (keys == null)
                    {
                        keys = new List<AllocationKeyComboItem>();
                    }
                    keys.Add(new AllocationKeyComboItem(key));
                }
            }

            if (keys != null)
            {
                comboBoxAllocationKey.Items.AddRange(keys.ToArray());
            }
            // The create entry is always added last, so the combo of a pre-allocation account is
            // never empty.
            comboBoxAllocationKey.Items.Add(AllocationKeyComboItem.CreateKey);

            this.comboBoxAllocationKey.EndUpdate();

            // select the key that was previously selected;
            // if there is no such key, revert to auto (null selected)
            SelectAllocationKey(selectedKey);
            // Raised only after the selection is restored, so listeners see the final state of the
            // combo.
            OnAllocationKeysReady();
        }

        /// <summary>
        /// Returns null when nothing is selected and also for the create entry, whose AllocationKey
        /// is never set.
        /// </summary>
        private AllocationKeyInfo GetSelectedAllocationKey()
        {
            if (this.comboBoxAllocationKey.SelectedItem != null)
            {
                return ((AllocationKeyComboItem)this.comboBoxAllocationKey.SelectedItem).AllocationKey;
            }
            return null;
        }

        private void SelectAllocationKey(AllocationKeyInfo key)
        {
            bool keySelected = false;
            if (key != null)
            {
                // for existing keys, we look if a key with the such Id already exists in the list
                // and then select it
                //
                if (key.Status == AllocationKeyStatus.Invalid || key.Status == AllocationKeyStatus.Deleted)
                {
                    // Invalid and deleted keys are filtered out when the combo is filled, so such
                    // a key gets its own entry at the top and is selected, keeping it visible.
                    AllocationKeyComboItem keyItem = new AllocationKeyComboItem(key);
                    comboBoxAllocationKey.Items.Insert(0, keyItem);
                    comboBoxAllocationKey.SelectedItem = keyItem;
                    keySelected = true;
                }
                else
                {
                    foreach (AllocationKeyComboItem item in comboBoxAllocationKey.Items)
                    {
                        // Skips the create entry, whose AllocationKey is null.
                        if (item.AllocationKey != null)
                        {
                            // Matches by Guid when the key has one, otherwise by Id; a key with an
                            // empty Guid and Id 5 matches any item whose key has Id 5, whatever
                            // its Guid.
                            if ((key.Guid != Guid.Empty && item.AllocationKey.Guid == key.Guid)
                                || (key.Guid == Guid.Empty && item.AllocationKey.Id == key.Id))
                            {
                                comboBoxAllocationKey.SelectedItem = item;
                                keySelected = true;
                                break;
                            }
                        }
                    }
                }
            }

            // if the selected key wasn't found or no key was passed (null key), mark the Auto mode
            if (keySelected == false)
            {
                // Clearing an existing selection fires SelectedIndexChanged by itself; when
                // nothing was selected no event would fire, so the handler is called directly to
                // still publish the null (Auto) selection.
                if (comboBoxAllocationKey.SelectedIndex != -1)
                {
                    comboBoxAllocationKey.SelectedItem = null;
                }
                else
                {
                    this.comboBoxAllocationKey_SelectedIndexChanged(this, EventArgs.Empty);
                }

            }
        }

        /// <summary>
        /// Also nulls the field, so callers must store the new value only after this call.
        /// </summary>
        private void CleanupClientInformation()
        {
            if (_clientInformation != null)
            {
                _clientInformation.AllocationKeysUpdated -= ClientInformation_AllocationKeysUpdated;
                _clientInformation.AllocationRulesUpdated -= ClientInformation_AllocationRulesUpdated;
                _clientInformation = null;
            }
        }

        private void HandleNewClientInformation()
        {
            // A null value leaves the combo and enabled states unchanged, because there is nothing
            // to subscribe to or read.
            if (_clientInformation != null)
            {
                _clientInformation.AllocationKeysUpdated += ClientInformation_AllocationKeysUpdated;
                _clientInformation.AllocationRulesUpdated += ClientInformation_AllocationRulesUpdated;
                PopulateAllocationKeyCombo();
                UpdateControls();
            }
        }

        private void UpdateTooltips()
        {
            if (_toolTip != null)
            {
                string allocKey = string.Empty;
                AllocationKeyComboItem item = comboBoxAllocationKey.SelectedItem as AllocationKeyComboItem;
                if (item != null)
                {
                    // With no selected item the combo tooltip is set to an empty string.
                    allocKey = item.Display;
                }

                UIHelper.SetToolTip(_toolTip, comboBoxAllocationKey, allocKey);
                UIHelper.SetToolTip(_toolTip, buttonPreview, ClientStation.Strings.AllocationKeySelectorPreviewTooltip);
                UIHelper.SetToolTip(_toolTip, checkBoxAuto, ClientStation.Strings.AllocationKeySelectorAutoTooltip);
                UIHelper.SetToolTip(_toolTip, checkBoxPositionBuilding, _positionBuildUpTooltip);
            }
        }

        private void OnAllocationKeysReady()
        {
            AllocationKeysReady.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion

        #region AllocationKeyComboItem class
        /// <summary>
        /// Combo entry wrapping an allocation key; one shared instance with a null key serves as
        /// the create-key entry.
        /// </summary>
        class AllocationKeyComboItem : SimpleComboItem
        {
            /// <summary>
            /// Shows the name followed by the formatted units in parentheses, with a left-to-right
            /// mark before the parenthesis so the amount keeps its order in right-to-left text.
            /// </summary>
            private const string DisplayFormatLrm = "{0} \u200E({1})";
            /// <summary>
            /// A single shared instance, so the selection handler can find it by reference
            /// comparison.
            /// </summary>
            public static readonly AllocationKeyComboItem CreateKey = new AllocationKeyComboItem(ClientStation.Strings.AllocationKeyCreateKeySelected);

            /// <summary>
            /// The second base argument is the plain units string, while the displayed text uses
            /// the formatted amount.
            /// </summary>
            public AllocationKeyComboItem(AllocationKeyInfo key) :
                base(string.Format(DisplayFormatLrm, key.Name, Formatting.FormatAmount(key.Units)), key.Units.ToString())
            {
                AllocationKey = key;
            }

            private AllocationKeyComboItem(string text)
                : base(text, text)
            { }

            public AllocationKeyInfo AllocationKey { get; private set; }
        }
        #endregion

    }

    /// <summary>
    /// Carries the Tag value and text of the clicked preview item, or 0 and an empty string for a
    /// plain button click.
    /// </summary>
    public class PreviewItemClieckedEventArgs : EventArgs
    {
        public string Text { get; private set; }
        public int Value { get; private set; }

        public PreviewItemClieckedEventArgs(int value, string text)
        {
            Text = text;
            Value = value;
        }
    }

    /// <summary>
    /// A null Key with IsCreateItemSelected false means Auto or no selection; with the flag true it
    /// means the create entry was chosen.
    /// </summary>
    public class AllocationKeyChangedEventArgs : EventArgs
    {
        public AllocationKeyChangedEventArgs(AllocationKeyInfo key, bool isCreateItemSelected)
        {
            Key = key;
            IsCreateItemSelected = isCreateItemSelected;
        }

        public AllocationKeyInfo Key { get; private set; }
        public bool IsCreateItemSelected { get; private set; }
    }

    //Layout control for design the AllocationKeySelector in single line mode
    public class AllocationKeySelectorSingleLineLayout : LayoutEngine
    {
        /// <summary>
        /// Places the visible children in tab order in one row, starting at the top-left corner.
        /// </summary>
        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            // The container is expected to be a Control, because GetNextVisibleControl calls
            // GetNextControl on it.
            Control parent = container as Control;

            //Find first visible child control
            Control nextControl = GetNextVisibleControl(parent, parent, true);

            // With no visible child there is nothing to place.
            if (nextControl == null)
                return false;

            //Set location of first visible control to 0, 0
            nextControl.Location = new Point(0, 0);
            nextControl.Anchor = AnchorStyles.Left | AnchorStyles.Top;

            //Iterate controls and place each control to the right of the previous one
            Control currentControl = null;
            while (nextControl != null)
            {

                currentControl = nextControl;
                nextControl = GetNextVisibleControl(parent, currentControl, true);
                if (nextControl != null)
                {
                    // Checkboxes get a 10-pixel gap and a right anchor, all other controls a
                    // 2-pixel gap; a combo at 0 with width 150 puts the next button at 152, and a
                    // 24-wide button then puts a checkbox at 186.
                    if (nextControl is CheckBox)
                    {
                        nextControl.Anchor = AnchorStyles.Right | AnchorStyles.Top;
                        // Controls after the first are placed at y = -1, one pixel above the first
                        // control.
                        nextControl.Location = new Point(currentControl.Location.X + currentControl.Width + 10, -1);
                    }
                    else
                    {
                        nextControl.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                        nextControl.Location = new Point(currentControl.Location.X + currentControl.Width + 2, -1);
                    }
                }

            }

            // Returning false tells the caller that the parent's own layout does not need to run
            // again.
            return false;
        }

        /// <summary>
        /// Walks the tab order with GetNextControl and skips hidden controls; passing the parent
        /// itself as the control returns the first visible child.
        /// </summary>
        private static Control GetNextVisibleControl(Control parent, Control control, bool forward)
        {
            Control nextControl = parent.GetNextControl(control, forward);

            while (nextControl != null)
            {
                if (nextControl.Visible)
                {
                    return nextControl;
                }

                nextControl = parent.GetNextControl(nextControl, forward);
            }

            return null;
        }
    }
}
