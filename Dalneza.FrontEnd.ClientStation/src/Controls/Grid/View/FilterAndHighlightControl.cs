/*
 * A search box for a grid that turns the typed text into either a row filter or a row highlight on
 * a grid view model. The search text, the filter toggle, assigning ViewModel or GridView, and a
 * column visibility change all lead to ApplyFilterOrHighlight. That method first raises
 * FilterOrHighlightChanged so a subscriber can take over. Otherwise it builds a PropertyMatcher
 * and passes it to ApplyFilter or ApplyHighlight, clearing the other with null. Text,
 * filter-toggle and column-visibility changes also raise PersistenceStateChanged so a holder can
 * read GetState. The mouse handlers swap the filter button's image between the normal, hover and
 * press variants of the active or inactive icon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// User control for filtering and highlighting
    /// </summary>
    public partial class FilterAndHighlightControl : 
        Dalneza.FrontEnd.ClientStation.Controls.SearchBox.SearchTextBoxBase,
        IStatefulControl<FilterAndHighlightControlState>
    {
        /// <summary>
        /// Target of filtering and highlighting; while it is null, ApplyFilterOrHighlight returns
        /// at once and nothing is applied.
        /// </summary>
        private Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridViewModel _viewModel;

        /// <summary>
        /// When set, matching runs over the formatted text of this grid's visible columns instead
        /// of raw property values, and this control listens to its ColumnVisibilityChanged event.
        /// </summary>
        private GridView _gridView;
        /// <summary>
        /// Property names to search; the same array reference is passed to every new
        /// PropertyMatcher.
        /// </summary>
        private string[] _matchedProperty;
        private ToolTip _toolTipProvider;
        private bool _isFiltered;


        /// <summary>
        /// Constructor
        /// </summary>
        public FilterAndHighlightControl()
        {
            // The designer must create _filterEnabledButton first, because the ImageList
            // assignment and UpdateFilterButton below use it.
            InitializeComponent();
            SetupButtons();
            SubscribeEvents();

            // The indices returned by GetIconIndex in the update and mouse handlers are positions
            // in this image list.
            _filterEnabledButton.ImageList = ButtonImages;

            // Shows the inactive icon for the initial unfiltered state; UpdateToolTips does
            // nothing until a ToolTipProvider is assigned.
            UpdateFilterButton();
            UpdateToolTips();
            Disposed += ControlDisposed;
        }

        /// <summary>
        /// Unsubscribes from the grid so the grid's event no longer references this control, drops
        /// the image list from the button, then detaches this handler itself.
        /// </summary>
        private void ControlDisposed(object sender, EventArgs e)
        {
            if (_gridView != null)
            {
                _gridView.ColumnVisibilityChanged -= GridView_ColumnVisibilityChanged;
                _gridView = null;
            }

            if (_filterEnabledButton != null)
            {
                _filterEnabledButton.ImageList = null;
                _filterEnabledButton = null;
            }

            Disposed -= ControlDisposed;
        }

        /// <summary>
        /// Hover state for the filter button
        /// </summary>
        bool IsFilterHovering { get; set; }

        /// <summary>
        /// GridViewModel to operate on
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridViewModel ViewModel
        {
            get { return _viewModel; }
            set 
            {
                // Assigning null keeps whatever filter or highlight the previous model had,
                // because ApplyFilterOrHighlight returns early without a model.
                _viewModel = value;

                ApplyFilterOrHighlight();
            }
        }

        /// <summary>
        /// The gridview which the viewmodel is connected to
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridView GridView
        {
            get { return _gridView; }
            set
            {
                // Detach from the old grid first, so a replaced grid no longer triggers
                // reapplying.
                if (_gridView != null)
                    _gridView.ColumnVisibilityChanged -= GridView_ColumnVisibilityChanged;

                _gridView = value;

                if (_gridView != null)
                    _gridView.ColumnVisibilityChanged += GridView_ColumnVisibilityChanged;

                // Reapplies because whether a grid is present decides between formatted and
                // unformatted matching.
                ApplyFilterOrHighlight();
            }
        }

        /// <summary>
        /// List of properties to use when filtering/highlighting
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string[] MatchedProperty
        {
            get { return _matchedProperty; }
            // Does not reapply; a new list takes effect on the next text, filter, model, grid or
            // column change.
            set { _matchedProperty = value; }
        }

        /// <summary>
        /// Tooltip provider to use for the buttons inside the control
        /// </summary>
        [Description("Tooltip provider to use")]
        [DefaultValue(null)]
        public ToolTip ToolTipProvider
        {
            get { return _toolTipProvider; }
            set 
            {
                _toolTipProvider = value;
                // Refreshes at once so the new provider shows the tooltip for the current filter
                // state.
                UpdateToolTips();
            }
        }

        /// <summary>
        /// Order: button image and tooltip reflect the new state, then rows are refiltered, then
        /// holders are told the persisted state changed.
        /// </summary>
        private void HandleFilterChanged()
        {
            UpdateFilterButton();
            UpdateToolTips();
            ApplyFilterOrHighlight();
            OnPersistenceStateChanged();
        }

        private void UpdateFilterButton()
        {
            if (IsFiltered)
            {
                _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterActive);
            }
            else
            {
                _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterInactive);
            }
        }

        private void UpdateToolTips()
        {
            // Tooltips are skipped at design time and when no provider is set.
            if (ToolTipProvider != null && !DesignMode)
            {
                if (IsFiltered)
                {
                    UIHelper.SetToolTip(ToolTipProvider, _filterEnabledButton, ClientStation.Strings.TooltipTurnFilterOff);
                }
                else
                {
                    UIHelper.SetToolTip(ToolTipProvider, _filterEnabledButton, ClientStation.Strings.TooltipTurnFilterOn);
                }
            }
        }

        /// <summary>
        /// Filter button visibilit
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFilterVisible
        {
            // Only shows or hides the button; IsFiltered keeps its value either way.
            get { return _filterEnabledButton.Visible; }
            set { _filterEnabledButton.Visible = value; }
        }

        /// <summary>
        /// Filter enabled?
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFiltered
        {
            get { return _isFiltered; }
            set
            {
                // No equality check, so assigning the same value still reapplies and raises
                // PersistenceStateChanged.
                _isFiltered = value;
                HandleFilterChanged();
            }
        }

        private void Filter_Click(object sender, EventArgs e)
        {
            // Goes through the IsFiltered setter, which updates icon, tooltip, rows and persisted
            // state.
            IsFiltered = !IsFiltered;
        }

        /// <summary>
        /// Wired to MouseEnter; while the pointer is over the button it shows the press variant of
        /// the current state's icon.
        /// </summary>
        private void Filter_Enter(object sender, EventArgs e)
        {
            IsFilterHovering = true;

            if (IsFiltered)
            {
                _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterActivePress);
            }
            else
            {
                _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterInactivePress);
            }
        }

        /// <summary>
        /// Wired to both Leave and MouseLeave; restores the plain icon for the current state.
        /// </summary>
        private void Filter_Leave(object sender, EventArgs e)
        {
            IsFilterHovering = false;

            if (IsFiltered)
            {
                _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterActive);
            }
            else
            {
                _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterInactive);
            }
        }

        /// <summary>
        /// Left button only. After a press it picks the image by hover: the press variant of the
        /// current state while the pointer is still over the button, otherwise the plain icon.
        /// </summary>
        private void Filter_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (IsFilterHovering)
                {
                    if (IsFiltered)
                    {
                        _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterActivePress);
                    }
                    else
                    {
                        _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterInactivePress);
                    }
                }
                else
                {
                    if (IsFiltered)
                    {
                        _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterActive);
                    }
                    else
                    {
                        _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterInactive);
                    }
                }
            }
        }

        /// <summary>
        /// Shows one neutral pressed icon regardless of filter state until MouseUp replaces it.
        /// </summary>
        private void Filter_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _filterEnabledButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FilterPress);
            }
        }

        /// <summary>
        /// Inherited
        /// </summary>
        protected override TextBox SearchText
        {
            get
            {
                return _searchText;
            }
        }

        /// <summary>
        /// Inherited
        /// </summary>
        internal override IconButton ResetTextButton
        {
            get
            {
                return _resetTextButton;
            }
        }

        /// <summary>
        /// Inherited
        /// </summary>
        protected override void SetSearchString(string text, bool updateTextBox)
        {
            // Base handling runs first; the filter or highlight is then rebuilt from Text and the
            // state change is announced.
            base.SetSearchString(text, updateTextBox);

            ApplyFilterOrHighlight();
            OnPersistenceStateChanged();
        }

        /// <summary>
        /// Matching skips hidden columns, so showing or hiding a column can change which rows
        /// match.
        /// </summary>
        private void GridView_ColumnVisibilityChanged(object sender, ColumnEventArgs e)
        {
            ApplyFilterOrHighlight();
            OnPersistenceStateChanged();
        }

        /// <summary>
        /// Raised when the filter or highlight has been changed.
        /// Cancel the event to prevent the default highlight/filter code from being applied
        /// </summary>
        public event EventHandler<HandledEventArgs> FilterOrHighlightChanged;
        /// <summary>
        /// Raise the FilterOrHighlightChanged event
        /// </summary>
        /// <param name="args"></param>
        void OnFilterOrHighlightChanged(HandledEventArgs args)
        {
            FilterOrHighlightChanged.SafeInvoke(this, args);
        }

        /// <summary>
        /// Exactly one of filter and highlight is active at a time. For example, filtered with text
        /// "ab" gives highlight null and a filter matcher. Unfiltered with "ab" gives filter null
        /// and a highlight matcher. Empty text clears both.
        /// </summary>
        void ApplyFilterOrHighlight()
        {
            if (_viewModel == null)
                return;

            // Text is read before the event so the matcher uses the string present when applying
            // began.
            var message = Text;

            var args = new HandledEventArgs();
            OnFilterOrHighlightChanged(args);
            // A subscriber that sets Handled takes over completely; neither ApplyFilter nor
            // ApplyHighlight is called.
            if (args.Handled)
                return;

            if (IsFiltered)
            {
                _viewModel.ApplyHighlight(null);

                if (string.IsNullOrEmpty(message))
                {
                    _viewModel.ApplyFilter(null);
                }
                else
                {
                    // Only reached with non-empty text, so PropertyMatcher never receives a null
                    // or empty search string.
                    _viewModel.ApplyFilter(new PropertyMatcher(_viewModel, _gridView, message, _matchedProperty));
                }
            }
            else
            {
                _viewModel.ApplyFilter(null);

                if (string.IsNullOrEmpty(message))
                {
                    _viewModel.ApplyHighlight(null);
                }
                else
                {
                    _viewModel.ApplyHighlight(new PropertyMatcher(_viewModel, _gridView, message, _matchedProperty));
                }
            }
        }

        /// <summary>
        /// Row matcher that tests whether the search text occurs in a row's values,
        /// case-insensitively, as a substring.
        /// </summary>
        private class PropertyMatcher : Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridRowMatcher
        {
            readonly string[] _matchedProperty;
            readonly GridView _gridView;
            readonly Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel.IObjectPropertyAccessor _propertyAccessor;
            readonly string _textToMatch;

            public PropertyMatcher(Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridViewModel viewModel, GridView gridView, string textToMatch, params string[] matchedProperty)
            {
                _matchedProperty = matchedProperty;
                // Lowered once here; each candidate string is lowered per test, so "Ab" matches a
                // value "xaBc". ToLower uses the current culture.
                _textToMatch = textToMatch.ToLower(); // performance, cache it
                _propertyAccessor = viewModel.PropertyAccessor;
                _gridView = gridView;
            }

            /// <summary>
            /// Tries the row itself, then its linked items depth first through recursive Matches,
            /// stopping at the first hit. A row therefore matches when any linked descendant does.
            /// </summary>
            public bool Matches(Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridRowItem rowItem)
            {
                bool match;

                if (_gridView != null)
                {
                    match = MatchesFormattedValues(rowItem, _gridView.Columns);
                }
                else
                {
                    match = MatchesUnformattedValues(rowItem);
                }

                // If not a match, try matching linked items
                if (!match && rowItem.LinkedItems != null)
                {
                    foreach (Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridRowItem child in rowItem.LinkedItems)
                    {
                        match = Matches(child);
                        if (match)
                            break;
                    }
                }

                return match;
            }

            /// <summary>
            /// Used without a grid; reads each named property from the wrapped object and compares
            /// its ToString text. Null values and empty strings are skipped.
            /// </summary>
            private bool MatchesUnformattedValues(Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridRowItem rowItem)
            {
                bool match = false;
                var wrappedObject = rowItem.WrappedObject;
                foreach (string prop in _matchedProperty)
                {
                    var val = _propertyAccessor.GetValue(wrappedObject, prop);

                    if (val != null)
                    {
                        string str = val.ToString();
                        if (!string.IsNullOrEmpty(str) && str.ToLower().Contains(_textToMatch))
                        {
                            // lowercase to make search case-insensitive
                            match = true;
                            break;
                        }
                    }
                }

                return match;
            }

            /// <summary>
            /// Walks columns in order, including nested grouped columns, and compares the text as
            /// displayed rather than the raw value.
            /// </summary>
            private bool MatchesFormattedValues(Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridRowItem rowItem, IEnumerable<GridViewColumn> columns)
            {
                bool match = false;
                object wrappedObject = rowItem.WrappedObject;
                foreach (var column in columns)
                {
                    // Don't search if column is hidden
                    if (!column.Visible && !(column.ParentColumn is GridViewGroupedColumn))
                        continue;

                    // Searches the group's children first; when none match, the grouped column's
                    // own Name is still checked below.
                    if (column is GridViewGroupedColumn)
                    {
                        match = MatchesFormattedValues(rowItem, (column as GridViewGroupedColumn).Columns);
                        if (match)
                            break;
                    }

                    // Only columns whose Name is in the matched list are searched, so with a grid
                    // set, a listed property without a column is never searched.
                    var isInMatchProperties = Array.IndexOf(_matchedProperty, column.Name) >= 0;
                    if (isInMatchProperties)
                    {
                        object val = _propertyAccessor.GetValue(wrappedObject, column.Name);

                        if (val != null)
                        {
                            // Formatter output wins, then price formatting for price columns, then
                            // ToString. A value that is still null leaves nothing to match.
                            if (column.Formatter != null)
                            {
                                // Formatter may return IIconAndText...
                                val = column.Formatter.FormatValue(val, wrappedObject);

                                if (val != null)
                                {
                                    // Always convert to string format so we can match on it
                                    val = val.ToString();
                                }
                            }
                            else if (column is GridViewPriceColumn
                                     && val is IPrice)
                            {
                                // Take special care of price columns. As they don't have a formatter so that the grid might render price parts differently
                                val = Formatting.FormatPrice((IPrice) val, null, false, false);
                            }
                            else
                            {
                                //Get a string from the value anyway
                                val = val.ToString();
                            }
                        }

                        // Anything that is not a string at this point counts as no match for this
                        // column.
                        string str = val as string;
                        if (str != null && str.ToLower().Contains(_textToMatch))
                        {
                            // lowercase to make search case-insensitive
                            match = true;
                            break;
                        }
                    }
                }

                return match;
            }

            /// <summary>
            /// Exact, case-sensitive comparison of the name against each matched property; true on
            /// the first equal name.
            /// </summary>
            public bool IsMatchingBasedOnProperty(string propertyName)
            {
                var matches = false;

                foreach (string prop in _matchedProperty)
                {
                    if (propertyName == prop)
                    {
                        matches = true;
                        break;
                    }
                }

                return matches;
            }
        }

        /// <summary>
        /// Apply state to this control
        /// </summary>
        /// <param name="state"></param>
        public void SetState(FilterAndHighlightControlState state)
        {
        }

        /// <summary>
        /// Get the control's state
        /// </summary>
        /// <returns></returns>
        public FilterAndHighlightControlState GetState()
        {
            // The persisted state holds only the search text and filter flag; model, grid and
            // property list are not included.
            return new FilterAndHighlightControlState(Text, IsFiltered);
        }

        /// <summary>
        /// Raised when the state of this control has changed
        /// </summary>
        public event EventHandler<EventArgs> PersistenceStateChanged;
        /// <summary>
        /// Raise the PersistenceStateChanged event
        /// </summary>
        private void OnPersistenceStateChanged()
        {
            PersistenceStateChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Draws the panel's border. The designer sets _searchText to BorderStyle.None, so the
        /// panel paints a themed text box frame around it, or a sunken 3D border when visual styles
        /// are unavailable.
        /// </summary>
        private void BorderPaint(object sender, PaintEventArgs e)
        {
            var container = sender as Control;

            // Only a Control provides the ClientRectangle to draw in; any other sender is ignored.
            if (container == null)
                return;

            if (TextBoxRenderer.IsSupported)
            {
                TextBoxRenderer.DrawTextBox(e.Graphics, container.ClientRectangle, System.Windows.Forms.VisualStyles.TextBoxState.Normal);
            }
            else
            {
                ControlPaint.DrawBorder3D(e.Graphics, container.ClientRectangle, Border3DStyle.Sunken);
            }
        }
    }
}
