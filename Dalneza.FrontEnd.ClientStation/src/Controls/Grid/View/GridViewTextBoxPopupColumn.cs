using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <devdoc>
    /// <para>Represents a <see cref="GridViewColumn" /> that contains <see cref="GridViewImageCell" />
    /// cells, displaying image either from <see cref="GridViewColumn.DefaultCellStyle" />
    /// or from the local property <see cref="GridViewTextBoxPopupColumn.TextPresentIcon" /> etc.
    /// according to the fact whether or not the text is present and whether or not the mouse is over the cell.
    /// </para>
    /// </devdoc>
    public class GridViewTextBoxPopupColumn : GridViewImageColumn
    {
        /// <summary>
        /// The four icons are chosen per cell by whether its value is an empty string and whether
        /// the mouse is over the image; the setters accept null, and a null rollover icon set later
        /// is not replaced by the plain one.
        /// </summary>
        private Image _textPresentIcon;
        private Image _textPresentRolloverIcon;
        private Image _textMissingIcon;
        private Image _textMissingRolloverIcon;
        private Size _iconSize;
        private string _popUpTitleText;
        private bool _popUpControlBox;

        /// <summary>
        /// Kept as the fallback so TooltipTextFormatter never returns null while the base has no
        /// formatter.
        /// </summary>
        private IGridItemPropertyFormatter _toolTipFormatter = new IdentityFormatter();

        /// <devdoc>
        /// <para>Creates and initializes a <see cref="GridViewTextBoxPopupColumn" />.</para>
        /// </devdoc>
        public GridViewTextBoxPopupColumn(Image textPresentIcon, Image textPresentRolloverIcon, Image textMissingIcon, Image textMissingRolloverIcon)
            : base(new DGVTextBoxPopupColumn())
        {
            // The column must stay editable for the popup to open; ShowPopUp returns early on a
            // read-only column, and painting shows no rollover icon.
            ReadOnly = false;
            DataGridViewColumn.ValueType = typeof(String);

            _textPresentIcon = textPresentIcon;
            _textPresentRolloverIcon = textPresentRolloverIcon;
            _textMissingIcon = textMissingIcon;
            _textMissingRolloverIcon = textMissingRolloverIcon;

            // The size is taken from the text-present icon, so that argument must not be null, or
            // the constructor throws before any fallback runs.
            _iconSize = textPresentIcon.Size;

            // A missing rollover icon falls back to the plain icon, so the hover state simply
            // shows no change.
            if (_textPresentRolloverIcon == null)
            {
                _textPresentRolloverIcon = _textPresentIcon;
            }

            if (_textMissingRolloverIcon == null)
            {
                _textMissingRolloverIcon = _textMissingIcon;
            }
        }

        #region Properties

        /// <devdoc>
        /// <para>Gets or sets the default cell style that is applied to cells contained in the
        ///    <see cref="GridViewColumn" />.</para>
        /// </devdoc>
        public override GridViewCellStyle CellStyle
        {
            get
            {
                GridViewCellStyle style = base.CellStyle;
                // Only an unset alignment is replaced, so an alignment chosen by the caller is
                // kept; icons are centred by default.
                if (style.Alignment == DataGridViewContentAlignment.NotSet)
                {
                    style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                }

                return style;
            }
            set
            {
                base.CellStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets a formatter instance that is responsible for formatting the text to display in the cell tooltip.
        /// </summary>
        public override IGridItemPropertyFormatter TooltipTextFormatter
        {
            get
            {
                IGridItemPropertyFormatter formatter = base.TooltipTextFormatter;

                // if we haven't got a formatter then return our own identity formatter
                if (formatter == null)
                {
                    formatter = _toolTipFormatter;
                }

                return formatter;
            }
            set
            {
                base.TooltipTextFormatter = value;
            }
        }

        /// <summary>
        /// Gets or sets a title of the Cell Editor popup-window.
        /// </summary>
        public string PopUpTitleText
        {
            get { return _popUpTitleText; }
            set { _popUpTitleText = value; }
        }

        /// <summary>
        /// Gets or sets whether the window title bar contains a control box.
        /// </summary>
        public bool PopUpControlBox
        {
            get { return _popUpControlBox; }
            set { _popUpControlBox = value; }
        }

        /// <summary>
        /// <para>Gets or sets an image to display when text is present.</para>
        /// </summary>
        public Image TextPresentIcon
        {
            get
            {
                return _textPresentIcon;
            }
            set
            {
                _textPresentIcon = value;
            }
        }

        /// <summary>
        /// <para>Gets or sets an image to display when text is undered the cell and the text is present.</para>
        /// </summary>
        public Image TextPresentRolloverIcon
        {
            get
            {
                return _textPresentRolloverIcon;
            }
            set
            {
                _textPresentRolloverIcon = value;
            }
        }

        /// <summary>
        /// <para>Gets or sets an image to display when text is not present.</para>
        /// </summary>
        public Image TextMissingIcon
        {
            get
            {
                return _textMissingIcon;
            }
            set
            {
                _textMissingIcon = value;
            }
        }

        /// <summary>
        /// <para>Gets or sets an image to display when text is not present and the cell is under mouse.</para>
        /// </summary>
        public Image TextMissingRolloverIcon
        {
            get
            {
                return _textMissingRolloverIcon;
            }
            set
            {
                _textMissingRolloverIcon = value;
            }
        }
        #endregion

        #region Nested Types (Datagridview's column and cell classes)

        /// <summary>
        ///     Represents a DataGridViewImageColumn in which all contained cells share the same bitmap image.
        /// </summary>
        protected class DGVTextBoxPopupColumn : DGVImageColumnEx
        {
            /// <summary>
            /// The image column always receives DGVTextBoxPopupCell as its cell template, so every
            /// cell gets the popup behaviour.
            /// </summary>
            internal DGVTextBoxPopupColumn()
                : base(new DGVTextBoxPopupCell())
            {
                // A null NullValue means an empty cell is not given the grid's stock placeholder
                // image; the icon comes from GetCellImage instead.
                this.DefaultCellStyle.NullValue = null;
                // Using the reference source code of .NET 4.0's implementation of DataGridViewImageColumn class,
                // we can see in the constructor of this class that the variable ValueType not set like all the 
                // others derived columns, hence when getting value from the Data Source no conversion occurs
                // So, the following statement forces the conversion to occur
                ValueType = typeof(string);
            }
        }

        /// <summary>
        /// The cell holds a string value, paints an icon chosen from that string, and edits it
        /// through a popup form rather than an in-place editing control.
        /// </summary>
        protected class DGVTextBoxPopupCell : DGVImageCellEx, IDataGridViewEditingCell, IPaintableCell
        {
            private string _formattedVal;
            /// <summary>
            /// These fields carry the editing state between ShowPopUp, the popup close handlers and
            /// the grid's IDataGridViewEditingCell calls.
            /// </summary>
            private bool _valueChanged;
            private bool _isInRealEdit;

            /// <summary>
            /// Constructor
            /// </summary>
            public DGVTextBoxPopupCell()
                : base()
            {
            }

            #region DataGridViewImageCell and DataGridViewCell Overrides

            public override Type FormattedValueType
            {
                get
                {
                    return typeof(String);
                }
            }

            protected Image GetCellImage(object value, bool rolloverIcon)
            {
                // A value that is not a string, or that is null or empty, counts as missing text.
                string str = value as string;
                GridViewTextBoxPopupColumn dgvTextBoxPopupColumn = GetGridViewColumn();
                if (String.IsNullOrEmpty(str))
                {
                    if (rolloverIcon == false)
                    {
                        return dgvTextBoxPopupColumn.TextMissingIcon;
                    }
                    else
                    {
                        return dgvTextBoxPopupColumn.TextMissingRolloverIcon;
                    }
                }
                else
                {
                    if (rolloverIcon == false)
                    {
                        return dgvTextBoxPopupColumn.TextPresentIcon;
                    }
                    else
                    {
                        return dgvTextBoxPopupColumn.TextPresentRolloverIcon;
                    }
                }
            }

            protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter,
                                                        System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
            {
                // The raw value is returned unchanged so that PaintInternal still sees the string
                // and can swap in an icon.
                return value;
            }

            protected override Rectangle GetContentBounds(System.Drawing.Graphics graphics, DataGridViewCellStyle dgvCellStyle, int rowIndex)
            {
                GridView gridView = DataGridView.Tag as GridView;
                GridViewCellStyle cellStyle = dgvCellStyle.Tag as GridViewCellStyle;
                // The bounds are measured with the missing-text, non-rollover icon, so all four
                // icons are expected to share one size.
                Image cellImage = GetCellImage(null, false);
                Rectangle contentBounds = GetContentBounds(graphics, dgvCellStyle, rowIndex, gridView, cellStyle, cellImage);
                return contentBounds;
            }

            public override void PaintInternal(CellPaintMethodArgs args)
            {
                Rectangle imgContentBounds = GetContentBounds(args.Graphics, args.DgvCellStyle, args.RowIndex);
                // The content bounds are relative to the cell, so the cell origin is added to get
                // grid client coordinates for the hit test against the cursor.
                Rectangle imgBounds = new Rectangle(args.CellBounds.X + imgContentBounds.X,
                                        args.CellBounds.Y + imgContentBounds.Y,
                                        imgContentBounds.Width,
                                        imgContentBounds.Height);

                // Check whether it is rollover
                Point cursor = DataGridView.PointToClient(Cursor.Position);
                // A read-only column never shows the rollover icon, which matches ShowPopUp
                // refusing to open.
                bool rolloverIcon = imgBounds.Contains(cursor) && (OwningColumn.ReadOnly == false);

                // Get cell image accroding to the rollover state and column state (services by GridViewTextBoxPopupColumn)
                args.FormattedValue = GetCellImage(args.Value, rolloverIcon);

                // Paint image using logic of the base class method
                base.PaintInternal(args);
            }

            #endregion

            #region DataGridViewCell Events Overrides

            protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
            {
                // Repainting on every move keeps the rollover icon in step with the cursor; the
                // hit test runs in PaintInternal.
                DataGridView.InvalidateCell(e.ColumnIndex, e.RowIndex);
            }

            /// <summary>
            /// Open the popup editor when Space or F2 is pressed.
            /// </summary>
            /// <param name="e"></param>
            /// <param name="rowIndex"></param>
            protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
            {
                // KeyData includes modifiers, so Shift+Space or Ctrl+F2 do not match and go to the
                // base handler.
                Keys keyCode = e.KeyData;
                if (keyCode == Keys.Space ||
                    keyCode == Keys.F2)
                {
                    ShowPopUp();
                    // The key is marked handled so the grid does not act on it as well.
                    e.Handled = true;
                    return;
                }
                base.OnKeyDown(e, rowIndex);
            }

            /// <summary>
            /// Handle the mouse click on the popup button.
            /// </summary>
            /// <param name="e"></param>
            protected override void OnContentClick(DataGridViewCellEventArgs e)
            {
                ShowPopUp();
            }

            private void ShowPopUp()
            {
                if (OwningColumn.ReadOnly)
                {
                    return;
                }

                TextBoxPopUpForm _popUpForm = new TextBoxPopUpForm();
                _popUpForm.ClosedSubmitted += PopUpForm_ClosedSubmitted;
                _popUpForm.ClosedAbandoned += PopUpForm_ClosedAbandoned;

                var cell = DataGridView.CurrentCell;
                // With cutOverflow set to false, a partly scrolled cell still returns its full
                // rectangle.
                Rectangle rect = DataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);

                // A cell that is not displayed gives an empty rectangle, so no popup opens for
                // it.
                if (cell.Visible && !rect.IsEmpty)
                {
                    Point location = rect.Location;
                    location = DataGridView.PointToScreen(location);

                    // Start the editing session
                    _isInRealEdit = true;
                    DataGridView.BeginEdit(selectAll: false);

                    GridViewTextBoxPopupColumn dgvColumn = GetGridViewColumn();
                    // The popup is seeded from the editing value, which is null until an earlier
                    // submit has stored text.
                    _popUpForm.Show(GetGridView(), location, EditingCellFormattedValue as string, dgvColumn.PopUpTitleText, dgvColumn.PopUpControlBox);
                }
            }

            private void PopUpForm_ClosedAbandoned(object sender, EventArgs e)
            {
                TextBoxPopUpForm _popUpForm = sender as TextBoxPopUpForm;

                _isInRealEdit = false;
                // Clearing the dirty state before EndEdit makes the grid end the edit without
                // committing anything.
                _valueChanged = false;
                DataGridView.NotifyCurrentCellDirty(dirty: false);
                DataGridView.EndEdit();

                DisposePopUpForm(_popUpForm);
            }

            private void PopUpForm_ClosedSubmitted(object sender, EventArgs e)
            {
                TextBoxPopUpForm _popUpForm = sender as TextBoxPopUpForm;

                _isInRealEdit = false;
                // The text is stored before CommitEdit because the grid reads it back through
                // GetEditingCellFormattedValue while committing.
                _formattedVal = _popUpForm.TextBoxText;
                _valueChanged = true;
                DataGridView.NotifyCurrentCellDirty(dirty: true);
                DataGridView.CommitEdit(DataGridViewDataErrorContexts.Parsing);
                DataGridView.EndEdit();

                DisposePopUpForm(_popUpForm);
            }

            private void DisposePopUpForm(TextBoxPopUpForm popUpForm)
            {
                if (popUpForm != null)
                {
                    // The handlers are detached before Close so closing the form cannot raise
                    // these events again.
                    popUpForm.ClosedSubmitted -= PopUpForm_ClosedSubmitted;
                    popUpForm.ClosedAbandoned -= PopUpForm_ClosedAbandoned;
                    popUpForm.Close();
                    popUpForm.Dispose();
                }
            }

            private GridView GetGridView()
            {
                // Both the wrapper grid and the wrapper column are looked up through Tag, so they
                // are null if Tag holds something else.
                GridView gridView = DataGridView.Tag as GridView;

                return gridView;
            }

            private GridViewTextBoxPopupColumn GetGridViewColumn()
            {
                GridViewTextBoxPopupColumn dgvColumn = OwningColumn.Tag as GridViewTextBoxPopupColumn;

                return dgvColumn;
            }
            #endregion

            #region IDataGridViewEditingCell Members

            public void PrepareEditingCellForEdit(bool selectAll)
            {
                _valueChanged = false;

                // Any edit the grid starts by itself, such as from typing or a click, is ended at
                // once; only ShowPopUp keeps the cell in edit mode.
                if (!_isInRealEdit)
                {
                    DataGridView.EndEdit();
                }
            }

            #endregion

            #region IDataGridViewEditingCell Members

            public object EditingCellFormattedValue
            {
                get
                {
                    return _formattedVal;
                }
                set
                {
                    // A value that is not a string is stored as null.
                    _formattedVal = value as string;
                }
            }

            public bool EditingCellValueChanged
            {
                get
                {
                    return _valueChanged;
                }
                set
                {
                    _valueChanged = value;
                }
            }

            public object GetEditingCellFormattedValue(DataGridViewDataErrorContexts context)
            {
                return EditingCellFormattedValue;
            }
            #endregion
        }

        #endregion
    }
}
