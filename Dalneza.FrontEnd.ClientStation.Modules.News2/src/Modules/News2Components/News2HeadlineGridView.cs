/*
 * Displays a live list of news headlines in a grid, grouped by display-time-zone day and normally
 * sorted newest first. Callers first call Initialize, which supplies provider icons, display
 * names, the loading image and the read-state service. They then drive the grid through
 * ShowLoading, ShowErrorMessage and ShowNews, which all change the single _headlinesList that
 * serves as the view model's data source. Grid events come back out as ShowNewsStory,
 * SelectedNewsChanged and MoreHistoryNeeded. Read-state changes from the service repaint the grid,
 * so that CellStyling can dim read rows and colour hot ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using static Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using static Dalneza.FrontEnd.ClientStation.Controls.Grid.View.GroupSelector;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.Modules.Components.Events;
using Dalneza.FrontEnd.ClientStation.Services;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
    /// <summary>
    /// User control wrapping a GridView whose rows are News2HeadlineModelItem objects. Several
    /// behaviours check IsSortedByDateDescending: scrolling to the top, keeping the row colours,
    /// and requesting more history.
    /// </summary>
    public class News2HeadlineGridView : GridViewUserControl
    {
        /// <summary>
        /// Read state for the generate context menu checkbox items
        /// </summary>
        public enum ReadState
        {
            None,       // no item currently selected => no checkboxes ticked
            Unread,     // selected item has not been read => Unread checkbox is ticked
            Read        // selected item has been read => Read checkbox is ticked
        }

        /// <summary>
        /// Maps grid property names to headline values by parsing the name as a
        /// News2HeadlineGridColumn member. A name that is not a member makes Enum.Parse throw, so
        /// the default branch only serves enum members not listed in the switch.
        /// </summary>
        private class News2HeadlineModelItemAccessor : PropertyDescriptorAccessor<News2HeadlineModelItem>
        {
            public override object GetValueTyped(News2HeadlineModelItem headline, string propertyName)
            {
                switch ((News2HeadlineGridColumn)Enum.Parse(typeof(News2HeadlineGridColumn), propertyName))
                {
                    case News2HeadlineGridColumn.Id:
                        return headline.Id;
                    case News2HeadlineGridColumn.DisplayOrder:
                        return headline.DisplayOrder;
                    case News2HeadlineGridColumn.DateTime:
                        return headline.DateTime;

                    case News2HeadlineGridColumn.DateDay:
                        // DateDay is derived, not stored: the timestamp is converted to the
                        // display time zone and then truncated to midnight. Two headlines at 23:30
                        // and 00:10 local time therefore fall into different day groups, even if
                        // they share a UTC date.
                        return Formatting.ConvertToDisplayTimeZone(headline.DateTime).Date;

                    case News2HeadlineGridColumn.HeadlineText:
                        return headline.HeadlineText;
                    case News2HeadlineGridColumn.Provider:
                        return headline.Provider;

                    default:
                        return base.GetValueTyped(headline, propertyName);
                }
            }
        }

        /// <summary>
        /// Turns a provider string into its icon. The Default image is returned when the value is
        /// not a string, when no ImageList has been set, or when the list has no image under that
        /// key.
        /// </summary>
        private class ProviderIconFormatter : IGridItemPropertyFormatter
        {
            public ImageList ImageList { private get; set; }

            public Image Default { private get; set; }

            public object FormatValue(object propertyValue, object modelObject)
            {
                string provider = propertyValue as string;
                if (provider != null && ImageList != null && ImageList.Images.ContainsKey(provider))
                    return ImageList.Images[provider];
                else
                    return Default;
            }
        }

        /// <summary>
        /// Turns a provider string into its display name, returning null when the value is not a
        /// string, no dictionary has been set, or the key is absent.
        /// </summary>
        private class ProviderNameFormatter : IGridItemPropertyFormatter
        {
            public Dictionary<string, string> ProviderDisplayNames { set { _providerDisplayNames = value; } }

            private Dictionary<string, string> _providerDisplayNames;

            public object FormatValue(object propertyValue, object modelObject)
            {
                string provider = propertyValue as string;
                if (provider != null && _providerDisplayNames != null)
                {
                    string displayName;
                    // On a miss TryGetValue leaves displayName as null, so an unknown provider
                    // gets no text rather than its raw code.
                    _providerDisplayNames.TryGetValue(provider, out displayName);

                    return displayName;
                }

                return null;
            }
        }

        /// <summary>
        /// Triggered when the user chooses to see the news story in a popup. 
        /// Handle this even to implement a change panel news component
        /// </summary>
        public event EventHandler<News2EventArgs> ShowNewsStory;

        /// <summary>
        /// Raises ShowNewsStory through SafeInvoke; the key handler and double-click handler pass
        /// the current selection, which may be null.
        /// </summary>
        protected virtual void OnShowNewsStory(News2EventArgs newsEventArgs)
        {
            ShowNewsStory.SafeInvoke(this, newsEventArgs);
        }

        /// <summary>
        /// Triggered when the read state information has been updated
        /// </summary>
        private void OnItemsReadUpdated(object sender, EventArgs e)
        {
            // Repainting makes GridView_CellStyling run again, so rows dim or undim as soon as the
            // service reports a change.
            GridView.Invalidate();
        }

        public event EventHandler<News2EventArgs> SelectedNewsChanged;

        /// <summary>
        /// Raised only from GridView_SelectionChanged, and only when a different headline becomes
        /// selected.
        /// </summary>
        protected virtual void OnSelectedNewsChanged(News2EventArgs newsEventArgs)
        {
            SelectedNewsChanged.SafeInvoke(this, newsEventArgs);
        }

        /// <summary>
        /// Triggered when the user has scrolled to near the end of the current page and more history is needed
        /// </summary>
        public event EventHandler<EventArgs> MoreHistoryNeeded;

        /// <summary>
        /// Raised from GridView_Scroll when the view nears the bottom of a newest-first list.
        /// </summary>
        protected virtual void OnMoreHistoryNeeded()
        {
            MoreHistoryNeeded.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fore colour for hot headlines, applied only while HighlightHotNews is true.
        /// </summary>
        private Color _hotColor = Color.Red;
        private bool _highlightHotNews;
        /// <summary>
        /// The single list instance that backs the view model; it is changed in place and the view
        /// model is told through ItemsAdded and ItemsRemoved, or by setting DataSource again.
        /// </summary>
        private List<News2HeadlineModelItem> _headlinesList;
        private ObjectViewModel<News2HeadlineModelItem> _viewModel;
        private GridViewColumn _dateTimeColumn;
        private GridViewColumn _dateGroupColumn;
        private ProviderIconFormatter _providerIconFormatter;
        private ProviderNameFormatter _providerNameFormatter;
        /// <summary>
        /// Last headline reported through SelectedNewsChanged, compared by reference to suppress
        /// repeat events.
        /// </summary>
        private News2HeadlineModelItem _previousSelectedRow = null;
        private IReadNewsService _readNewsService;
        /// <summary>
        /// Row count at which history was last requested; it stops repeated MoreHistoryNeeded
        /// events until the count changes, and ShowNews resets it to 0.
        /// </summary>
        private int _historyLoadedFrom;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label loadingLabel;
        private AnimatedPictureBox loadingPictureBox;

        public News2HeadlineGridView()
        {
            // Creates the loading label and picture box before the grid is wired, because the
            // layout handler positions them.
            InitializeComponent();

            _headlinesList = new List<News2HeadlineModelItem>();

            _viewModel = new ObjectViewModel<News2HeadlineModelItem>();
            _viewModel.PropertyAccessor = new News2HeadlineModelItemAccessor();
            // Rows are keyed by DisplayOrder, which ShowNews relies on when it looks up a row with
            // FindItemForKey.
            _viewModel.RowKeyPropertyName = News2HeadlineGridColumn.DisplayOrder.ToString();
            _viewModel.DataSource = _headlinesList;
            GridView.ViewModel = _viewModel;

            // Creates the formatters as well as the columns, so Initialize must be called after
            // construction to give those formatters their data.
            CreateColumns();

            // Starts newest first; the history, scroll-to-top and colour-swap logic only act while
            // this DateTime descending sort is in place.
            _viewModel.ApplySorts(new GridSortDescriptions
            {
                new GridSortDescription(News2HeadlineGridColumn.DateTime.ToString(), SortOrder.Descending)
            });

            // Single selection matches SelectedNewsHeadline, which only ever reads the first
            // selected object.
            GridView.ScrollMode = GridViewScrollMode.Immediate;
            GridView.SelectionMode = GridViewSelectionMode.Single;
            GridView.CellDoubleClick += GridView_CellDoubleClick;
            GridView.KeyDown += GridView_KeyDown;
            GridView.SelectionChanged += GridView_SelectionChanged;
            GridView.PersistenceStateChanged += GridView_PersistenceStateChanged;

            // For drag'n'drop support
            GridView.RowDragged += GridView_RowDragged;
            GridView.ClipboardDataConstructed += GridView_ClipboardDataConstructed;
            GridView.Scroll += GridView_Scroll;

            GridView.AllowDrop = true;
            GridView.DragEnterGrid += GridView_DragEnter;
            GridView.DragDropGrid += GridView_DragDrop;

            GridView.CellStyling += GridView_CellStyling;

            GridView.Layout += GridView_Layout;

            GridView.ViewModelChanged += GridView_ViewModelChanged;
        }

        /// <summary>
        /// Either argument may be null. Without a loader the formatters keep no images or names,
        /// and the picture box keeps no image, so ShowLoading falls back to the text message.
        /// Without a service, rows are never dimmed, but setting SelectedItemReadState or calling
        /// MarkItemAsRead or MarkItemAsUnread still calls the service.
        /// </summary>
        public void Initialize(INewsResourcesLoader providerDataLoader, IReadNewsService readNewsService)
        {
            if (providerDataLoader != null)
            {
                _providerIconFormatter.ImageList = providerDataLoader.HeadlineIconImageList;
                _providerIconFormatter.Default = providerDataLoader.DefaultSmallNewsImage;

                _providerNameFormatter.ProviderDisplayNames = providerDataLoader.ProviderDisplayNames;

                loadingPictureBox.Image = providerDataLoader.LoadingImage;
            }

            _readNewsService = readNewsService;

            if (_readNewsService != null)
            {
                // The subscription holds a reference to this control until Dispose removes it.
                _readNewsService.ItemsReadUpdated += OnItemsReadUpdated;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // We need to unsubscribe.
            if (disposing && _readNewsService != null)
            {
                _readNewsService.ItemsReadUpdated -= OnItemsReadUpdated;
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void CreateColumns()
        {
            // Day column holding the DateDay value; it is the column the date-time column groups
            // by.
            _dateGroupColumn = GridViewConfigHelper.CreateColumn(Strings.DateColumn, News2HeadlineGridColumn.DateDay, ColumnSetting.AlwaysVisible, new DateFormatter(DateTimeFormatFlags.None));
            _dateGroupColumn.SortMode = GridViewColumnSortMode.NotSortable;
            GridView.Columns.Add(_dateGroupColumn);

            // The visible date-time column. Its formatter is given the view model and the DateDay
            // property name, so it can format each time with its day group in view.
            _dateTimeColumn = GridViewConfigHelper.CreateColumn(Strings.DateColumn, News2HeadlineGridColumn.DateTime, ColumnSetting.AllowMoveSizeHide, new DynamicDateFormatter(_viewModel, News2HeadlineGridColumn.DateDay.ToString()));
            _dateTimeColumn.SortMode = GridViewColumnSortMode.NotSortable;
            _dateTimeColumn.PropertyConfig = new PropertyConfig
            {
                // Value comparer sorts on display order to ensure items with the same date are sorted correctly
                SortValueComparer = delegate (object propertyValue1, object modelObject1, object propertyValue2, object modelObject2)
                {
                    News2HeadlineModelItem headline1 = modelObject1 as News2HeadlineModelItem;
                    News2HeadlineModelItem headline2 = modelObject2 as News2HeadlineModelItem;
                    if (headline1 != null && headline2 != null)
                    {
                        return headline1.DisplayOrder - headline2.DisplayOrder;
                    }
                    else if (headline1 != null)
                    {
                        return 1;
                    }
                    else if (headline2 != null)
                    {
                        return -1;
                    }

                    return 0;
                }
            };
            GridView.Columns.Add(_dateTimeColumn);

            _providerIconFormatter = new ProviderIconFormatter();
            _providerNameFormatter = new ProviderNameFormatter();

            // One column uses both formatters: the icon formatter supplies the image and the name
            // formatter the text.
            GridViewColumn providerColumn = GridViewConfigHelper.CreateImageColumn(News2HeadlineGridColumn.Provider, ColumnSetting.AllowMoveSizeHide, _providerIconFormatter, _providerNameFormatter);
            providerColumn.DisplayTextForColumnSelector = Strings.ProviderColumn;
            providerColumn.CellStyle.ImageAlignment = DataGridViewContentAlignment.MiddleCenter;
            providerColumn.MinimumWidth = 26; // column width calculated as ( 24 pixels of icon size + 1 pixel of border color + 1 pixel of background color)
            GridView.Columns.Add(providerColumn);

            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadlineColumn, News2HeadlineGridColumn.HeadlineText, ColumnSetting.AllowMoveSizeHide));

            // Links the date-time column to its day column before the auto grouper maps the same
            // pair below.
            _dateTimeColumn.AssociatedGroupingColumn = _dateGroupColumn;

            // Set the autogroup mapping, after the columns are crated (all columns must be added before autogrouping is configured)
            GridViewAutoGrouper grouper = new GridViewAutoGrouper(GridView);
            grouper.AddAutoGroup(_dateTimeColumn, _dateGroupColumn);
        }

        /// <summary>
        /// Points the filter control at this grid's view model and builds both matching and
        /// highlighting from one list of property names, so a filtered match and its highlight
        /// always cover the same columns.
        /// </summary>
        public override void SetupFilterHighlightControl(FilterAndHighlightControl filterHighlightControl)
        {
            filterHighlightControl.ViewModel = GridView.ViewModel;
            filterHighlightControl.GridView = GridView;

            // Its easier if we use the columns to provide the filtering and highlighting properties rather than hardcoding the properties.

            List<string> properties = new List<string>();
            foreach (GridViewColumn column in GridView.Columns)
            {
                // Only GridViewTextBoxColumn instances contribute their DataPropertyName; columns
                // of other types are left out of filtering and highlighting.
                if (column is GridViewTextBoxColumn)
                    properties.Add(column.DataPropertyName);
            }
            filterHighlightControl.MatchedProperty = properties.ToArray();

            // Create and attach highlighter to grid
            CellTextHighlighter textHighlighter = new CellTextHighlighter(GridView, filterHighlightControl, properties.ToArray());
            textHighlighter.HighlightMode = HighlightMode.CaseInsensitive;
        }

        /// <summary>
        /// Empties the grid, then shows the loading state in one of two ways: with an image, it
        /// shows the animated picture and an optional label; without one, it shows the message, or
        /// Strings.LoadingNews when the message is null, as the empty-grid text.
        /// </summary>
        public void ShowLoading(string message)
        {
            _headlinesList.Clear();
            // Setting DataSource again, even to the same list, tells the view model that the
            // contents were replaced, which also raises ViewModelChanged.
            _viewModel.DataSource = _headlinesList;

            if (loadingPictureBox.Image != null)
            {
                loadingPictureBox.Visible = true;
                // The empty-grid text is cleared so it does not draw under the picture box.
                GridView.EmptyGridDefaultMessage = null;

                if (message != null)
                {
                    loadingLabel.Text = message;
                    loadingLabel.Visible = true;
                }
                else
                {
                    loadingLabel.Visible = false;
                }

                LayoutLoadingControls();
            }
            else
            {
                loadingPictureBox.Visible = false;
                loadingLabel.Visible = false;

                if (message != null)
                {
                    GridView.EmptyGridDefaultMessage = message;
                }
                else
                {
                    GridView.EmptyGridDefaultMessage = Strings.LoadingNews;
                }
            }
        }

        /// <summary>
        /// Replaces any rows and loading indicator with the given message as the empty-grid text; a
        /// null message leaves the grid blank.
        /// </summary>
        public void ShowErrorMessage(string message)
        {
            _headlinesList.Clear();
            _viewModel.DataSource = _headlinesList;

            loadingPictureBox.Visible = false;
            loadingLabel.Visible = false;

            GridView.EmptyGridDefaultMessage = message;
        }

        /// <summary>
        /// Supply the headline list to display
        /// </summary>
        /// <param name="isNewPage">true if appending to an existing page, false for a brand new page</param>
        public void ShowNews(List<News2HeadlineModelItem> headlines, bool isNewPage, int maxHeadlinesToShowInGrid)
        {
            // The headlines list is reversed in place, so the caller's list is changed and keeps
            // the new order after the call.
            loadingPictureBox.Visible = false;
            loadingLabel.Visible = false;

            headlines.Reverse();    // We send the most recent first so the most recent story will be position zero in any new or updated headline count.

            // The batch goes onto the end of the shared list, after all rows already held.
            _headlinesList.AddRange(headlines);

            // Trim the start of the list if needed to hold the buffered data down to the specified maximum
            if (_headlinesList.Count > maxHeadlinesToShowInGrid)
            {
                List<News2HeadlineModelItem> headlinesToRemove = new List<News2HeadlineModelItem>();
                while (_headlinesList.Count > maxHeadlinesToShowInGrid)
                {
                    headlinesToRemove.Add(_headlinesList[0]);
                    _headlinesList.RemoveAt(0);
                }

                _viewModel.ItemsRemoved(headlinesToRemove);
            }

            _viewModel.ItemsAdded(headlines);

            // Example: with a newest-first sort, 3 new rows push every existing row down by 3.
            // Swapping the normal and alternating back colours keeps each older row in the colour
            // it already had.
            if (headlines.Count % 2 == 1 &&    // Grid alternates background color. For an odd number of updates we need to switch background color to keep it consistant.
                IsSortedByDateDescending)
            {
                Color oldDefault = GridView.DefaultCellStyle.BackColor;
                GridView.DefaultCellStyle.BackColor = GridView.AlternatingRowsDefaultCellStyle.BackColor;
                GridView.AlternatingRowsDefaultCellStyle.BackColor = oldDefault;
            }

            try
            {
                // Only scroll to the top if the list is sorted most recent first, and the news component does not already have focus.
                // First condition is to ensure that we don't move the scrollbar unexpectedly.
                // Second condition is to stop the news from jumping everytime some news arrives
                // Third condition is to guard against a possible exception when another component has the news focus (grid).
                // Fourth condition is if there are any news headline
                // Fifth condition is if sorting is descending
                if (!isNewPage && !GridView.Focused && GridView.ViewModel.DisplayList.Count > 0 && headlines.Count > 0 && IsSortedByDateDescending)
                {
                    GridView.FirstDisplayedScrollingRowIndex = 0;
                }
            }
            catch (Exception e)
            {
                ClientStation.Log.Debug("News2: Error while scrolling in ShowNews", e);
            }

            try
            {
                // Try and keep focus on the first headline only if:
                // - No item was focused before (like a new page or an empty news panel)
                if (GridView.ViewModel.SelectedRowItems.Count == 0 && headlines.Count > 0)
                {
                    News2HeadlineModelItem newFocusItem = headlines[0];
                    IGridItem gridItem = GridView.ViewModel.FindItemForKey(newFocusItem.DisplayOrder);
                    GridView.SetFocusAt(new GridView.CellLocationKey { ItemKey = gridItem.ItemKey });
                }
            }
            catch (Exception e)
            {
                // Failures here are logged at debug level, so a failed focus attempt never stops
                // the rest of ShowNews from running.
                ClientStation.Log.Debug("News2: Error while focussing on latest item in ShowNews", e);
            }

            GridView.EmptyGridDefaultMessage = null;
            // Resetting to 0 lets the next scroll near the bottom request history again, even if
            // the row count matches an earlier request.
            _historyLoadedFrom = 0;
        }

        /// <summary>
        ///  A grid export view to be used by the news search function.
        /// </summary>
        public ExportView GetGridExportView()
        {
            // Get the standard HTML export view
            ExportView exportView = GridView.GetExportViewForHTML();

            // Hide the provider column
            exportView.SetColumnVisibility(News2HeadlineGridColumn.Provider.ToString(), false);

            return exportView;
        }

        public override void ShowColumnAndGroupSelector(string settingsTabPage)
        {
            // The using block disposes the form once the modal dialog closes, so the handler below
            // only runs while the dialog is open.
            using (ColumnGroupSelectorForm selectorForm = GridView.GetColumnAndGroupSelector())
            {
                selectorForm.DefaultButtonClicked += SelectorForm_DefaultButtonClicked;
                selectorForm.ShowDialog();
            }
        }

        /// <summary>
        /// Restores defaults for whichever tab is showing. The Columns tab shows only Provider,
        /// HeadlineText and DateTime. The Grouping tab groups by the day column with a newest-first
        /// sort.
        /// </summary>
        private void SelectorForm_DefaultButtonClicked(object sender, EventArgs e)
        {
            ColumnGroupSelectorForm selectorForm = sender as ColumnGroupSelectorForm;
            if (selectorForm != null)
            {
                if (selectorForm.CurrentTab == ColumnGroupSelectorForm.VisibleTab.ColumnTab)
                {
                    List<string> defaultColumns = new List<string>
                    {
                        News2HeadlineGridColumn.Provider.ToString(),
                        News2HeadlineGridColumn.HeadlineText.ToString(),
                        News2HeadlineGridColumn.DateTime.ToString()
                    };

                    foreach (ColumnState columnState in selectorForm.ColumnSelector.Columns)
                    {
                        // Each column not in the three-name list is passed false, including any
                        // column the user had turned on.
                        columnState.SetVisible(defaultColumns.Contains(columnState.ColumnName));
                    }
                }
                else if (selectorForm.CurrentTab == ColumnGroupSelectorForm.VisibleTab.GroupingTab)
                {
                    ColumnDefinition groupColumn = selectorForm.GroupSelector.AllColumns.FindByName(_dateGroupColumn.Name);
                    // Existing groups are cleared first. If the day column cannot be found,
                    // grouping stays empty and the current sort is left unchanged.
                    selectorForm.GroupSelector.GroupedColumns.Clear();

                    if (groupColumn != null)
                    {
                        selectorForm.GroupSelector.GroupedColumns.Add(groupColumn);

                        // "Order by" choice defaults to time descending
                        GridView.ViewModel.ApplySorts(new GridSortDescriptions
                        {
                            new GridSortDescription { PropertyName = _dateTimeColumn.DataPropertyName, SortOrder = SortOrder.Descending }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Called after a locale change so that date widths and locale-dependent text are
        /// recalculated.
        /// </summary>
        public void LocaleChanged()
        {
            // Ensure column is resized correctly when locale is changed after initialization
            GridViewColumn dateColumn = GridView.Columns[News2HeadlineGridColumn.DateTime.ToString()];

            if (dateColumn != null && dateColumn.IsAutoSized)
            {
                GridView.ResizeColumn(dateColumn);
            }

            // Ensure grid view is redrawn to pick up correct locale for any direct display properties in the view model as the show of this form may have not raised the change events yet for minimized forms
            GridView.Invalidate();
        }

        /// <summary>
        /// The state of the grid. This includes column and grouping settings. Used for persisting grid state
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GridViewState GridViewState
        {
            get
            {
                // Column and grouping settings round-trip through the grid;
                // GridView_PersistenceStateChanged tells listeners when they should be saved
                // again.
                return GridView.GetState();
            }
            set
            {
                GridView.SetState(value);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HighlightHotNews
        {
            get { return _highlightHotNews; }
            set
            {
                // The flag only takes effect in GridView_CellStyling, so the grid is repainted to
                // apply it at once.
                _highlightHotNews = value;
                GridView.Invalidate();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public News2HeadlineModelItem SelectedNewsHeadline
        {
            // Returns the first selected model object as a headline, or null when nothing is
            // selected or the object is of another type.
            get
            {
                List<object> selectedObjects = GridView.ViewModel.SelectedModelObjects;

                if (selectedObjects == null || selectedObjects.Count == 0)
                    return null;

                News2HeadlineModelItem headline = selectedObjects[0] as News2HeadlineModelItem;

                return (headline == null) ? null : headline;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InstrumentDataList SelectedNewsHeadlineInstruments
        {
            // Parses the selected headline's Assets string each time it is read; with no selection
            // it returns an empty list rather than null.
            get
            {
                News2HeadlineModelItem selectedHeadlineModelItem = SelectedNewsHeadline;

                if (selectedHeadlineModelItem == null)
                    return new InstrumentDataList();

                InstrumentDataList instruments = News2Utils.AssetStringToInstrumentData(selectedHeadlineModelItem.Assets);

                return instruments;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ReadState SelectedItemReadState
        {
            get
            {
                News2HeadlineModelItem selectedHeadlineModelItem = SelectedNewsHeadline;

                if (selectedHeadlineModelItem == null)
                    return ReadState.None;

                // Reading or setting the read state uses _readNewsService without a null check, so
                // Initialize must have supplied a service first.
                if (!_readNewsService.IsItemRead(selectedHeadlineModelItem.Id))
                    return ReadState.Unread;

                return ReadState.Read;
            }

            // Ignores None and does nothing when no headline is selected; Unread and Read are
            // forwarded to the matching mark method.
            set
            {
                News2HeadlineModelItem selectedHeadlineModelItem = SelectedNewsHeadline;

                if (selectedHeadlineModelItem == null || value == ReadState.None)
                    return;

                if (value == ReadState.Read)
                {
                    MarkItemAsRead(selectedHeadlineModelItem);
                }
                else
                {
                    MarkItemAsUnread(selectedHeadlineModelItem);
                }
            }
        }

        /// <summary>
        /// The grid is not repainted here directly: the service's ItemsReadUpdated event reaches
        /// OnItemsReadUpdated, which invalidates the grid.
        /// </summary>
        public void MarkItemAsRead(News2HeadlineModelItem newsItem)
        {
            _readNewsService.MarkItemAsRead(newsItem);
        }

        public void MarkItemAsUnread(News2HeadlineModelItem newsItem)
        {
            _readNewsService.MarkItemAsUnread(newsItem);
        }



        /// <summary>
        /// Keeps the loading picture and label placed correctly whenever the grid is laid out
        /// again, for example after a resize.
        /// </summary>
        private void GridView_Layout(object sender, LayoutEventArgs e)
        {
            LayoutLoadingControls();
        }

        /// <summary>
        /// Drag-and-drop events on the inner grid are passed on to this control's own handlers, so
        /// subscribers to the user control receive them.
        /// </summary>
        private void GridView_DragDrop(object sender, DragEventArgs e)
        {
            this.OnDragDrop(e);
        }

        private void GridView_DragEnter(object sender, DragEventArgs e)
        {
            this.OnDragEnter(e);
        }

        private void GridView_SelectionChanged(object sender, EventArgs e)
        {
            // The reference check suppresses repeat events for the same headline. Clearing the
            // selection leaves _previousSelectedRow unchanged, so selecting that same headline
            // again raises nothing.
            if (SelectedNewsHeadline != null && !ReferenceEquals(_previousSelectedRow, SelectedNewsHeadline))
            {
                _previousSelectedRow = SelectedNewsHeadline;
                OnSelectedNewsChanged(new News2EventArgs(SelectedNewsHeadline));
            }
        }

        private void GridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Space open the story for the current selection and are marked handled, so
            // the grid does not also process them.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                OnShowNewsStory(new News2EventArgs(SelectedNewsHeadline));
                e.Handled = true;
            }
        }

        private void GridView_CellDoubleClick(object sender, CellEventArgs e)
        {
            // Ignore column double clicks, only respond to cell double click
            if (e.RowIndex >= 0)
            {
                OnShowNewsStory(new News2EventArgs(SelectedNewsHeadline));
            }
        }

        /// <summary>
        /// Styles only unselected headline rows, leaving selected rows in the grid's selection
        /// colours.
        /// </summary>
        private void GridView_CellStyling(object sender, CellStylingEventArgs e)
        {
            IGridRowItem gridRowItem = e.GridItem as IGridRowItem;
            if (gridRowItem != null && !gridRowItem.IsSelected)
            {
                News2HeadlineModelItem headline = gridRowItem.WrappedObject as News2HeadlineModelItem;
                if (headline != null)
                {
                    if (_highlightHotNews && headline.IsHot)
                    {
                        e.CellStyle.ForeColor = _hotColor;
                    }

                    // Dim read items
                    if (_readNewsService != null && _readNewsService.IsItemRead(headline.Id))
                    {
                        e.CellStyle.ForeColor = ColorHelper.GetDimmedColor(e.CellStyle.ForeColor);
                    }
                }
            }
        }

        private void GridView_PersistenceStateChanged(object sender, EventArgs e)
        {
            // Column/Grouping state changed
            OnPersistenceStateChanged(EventArgs.Empty);
        }

        private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
        {
            // The dragged data is built by GetSelectedItemsForClipboard.
            e.DragData = GridView.GetSelectedItemsForClipboard();
        }

        private void GridView_ClipboardDataConstructed(object sender, ClipboardDataConstructedArgs e)
        {
            // Puts the selected headline on the clipboard, and adds an array of instrument persist
            // data only when its Assets string yields at least one instrument.
            e.ClipboardData.SetData(SelectedNewsHeadline);
            if (!string.IsNullOrEmpty(SelectedNewsHeadline.Assets))
            {
                List<InstrumentPersistData> persistData = new List<InstrumentPersistData>();
                foreach (InstrumentData instrument in SelectedNewsHeadlineInstruments)
                {
                    persistData.Add(instrument.GetPersistData());
                }
                if (persistData.Count > 0)
                {
                    e.ClipboardData.SetData(persistData.ToArray());
                }
            }
        }

        /// <summary>
        /// True only when a sort on the DateTime property exists and is descending; no sorts, or a
        /// sort on another property, gives false.
        /// </summary>
        private bool IsSortedByDateDescending
        {
            get
            {
                GridSortDescriptions sorts = GridView.ViewModel.SortDescriptions;
                if (sorts != null)
                {
                    GridSortDescription timeSort = sorts.GetSortDescriptionForProperty(News2HeadlineGridColumn.DateTime.ToString());
                    return timeSort != null && timeSort.SortOrder == SortOrder.Descending;
                }
                return false;
            }
        }

        private void GridView_Scroll(object sender, ScrollEventArgs e)
        {
            // When the user has the scroll bar positioned near the bottom, and we view model grows then it implies
            // we have scrolled through the entire initial sent headlines. We need to load more history.
            int totalLoadedHeadlines = GridView.ViewModel.DisplayList.Count;
            // Example: 100 rows, first shown row 80 and 18 rows shown gives a bottom of 98. Since
            // 98 > 95 and the last request was not at 100, the count is recorded and more history
            // is requested once. Further scrolls request nothing until the row count changes or
            // ShowNews resets the marker.
            int visibleBottomItem = GridView.FirstDisplayedScrollingRowIndex + GridView.DisplayedRowCount;
            if (visibleBottomItem > totalLoadedHeadlines - 5 && _historyLoadedFrom != totalLoadedHeadlines)
            {
                // but only do this when sorted most recent first
                bool isSortedMostRecentFirst = IsSortedByDateDescending;
                if (isSortedMostRecentFirst)
                {
                    _historyLoadedFrom = totalLoadedHeadlines;
                    OnMoreHistoryNeeded();
                }
            }
        }

        private void GridView_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            // Resize date column
            if (e.ChangeType == ViewModelChangeType.SourceDataChanged || e.ChangeType == ViewModelChangeType.NewViewModel)
            {
                if (_dateTimeColumn != null && _dateTimeColumn.IsAutoSized)
                    GridView.ResizeColumn(_dateTimeColumn);
            }
        }

        /// <summary>
        /// Places the picture a third of the way down the area under the header and the label just
        /// below it. Example: header row height 20 gives a top edge of 22; a client height of 322
        /// gives a pane of 300. A picture 60 high then sits at 22 + 80 = 102, the label starts at
        /// 166 and is 154 high.
        /// </summary>
        private void LayoutLoadingControls()
        {
            // Get the bounds of the display area below the header
            int topEdge = GridView.ColumnHeadersDefaultCellStyle.RowHeight + 2; // also add the two borders
            int paneHeight = GridView.ClientSize.Height - topEdge;

            // Set the ideal picture vertical top & bottom edge
            int pictureTop = topEdge + ((paneHeight - loadingPictureBox.Height) / 3);
            // A picture taller than the pane would give a negative offset, so its top is held at
            // the top edge.
            if (pictureTop < topEdge)
                pictureTop = topEdge;
            int paneBottom = GridView.ClientSize.Height - 2;
            int pictureMaxHeight = paneBottom - pictureTop;

            // Position the horizontally pitcure box centered
            int pictureLeft = (GridView.ClientSize.Width - loadingPictureBox.Width) / 2;
            loadingPictureBox.Location = new Point(pictureLeft, pictureTop);

            // Constrain the height of the picture box to fit in the display area
            if (loadingPictureBox.Image != null)
            {
                // The image's own height is used before the pane limit below is applied, so a
                // short pane can crop the picture.
                loadingPictureBox.Height = loadingPictureBox.Image.Height;
            }
            if (pictureMaxHeight < loadingPictureBox.Height)
                loadingPictureBox.Height = pictureMaxHeight;

            // Position the label under the picture
            pictureTop = pictureTop + loadingPictureBox.Height + 4;
            loadingLabel.Height = GridView.ClientSize.Height - pictureTop - 2;
            loadingLabel.Width = GridView.ClientSize.Width - 4;
            // The label is two pixels narrower on each side, which centres it at x = 2.
            pictureLeft = (GridView.ClientSize.Width - loadingLabel.Width) / 2;
            loadingLabel.Location = new Point(pictureLeft, pictureTop);
        }

        /// <summary>
        /// Designer setup: layout comes from the resources, and both children are moved to index 0
        /// of the control collection so they sit in front of the grid, with the picture box in
        /// front of the label.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(News2HeadlineGridView));
            this.loadingLabel = new System.Windows.Forms.Label();
            this.loadingPictureBox = new AnimatedPictureBox();
            this.SuspendLayout();
            // 
            // loadingLabel
            // 
            this.loadingLabel.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.loadingLabel, "loadingLabel");
            this.loadingLabel.Name = "loadingLabel";
            // 
            // loadingPictureBox
            // 
            this.loadingPictureBox.Image = null;
            resources.ApplyResources(this.loadingPictureBox, "loadingPictureBox");
            this.loadingPictureBox.Name = "loadingPictureBox";
            // 
            // News2HeadlineGridView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loadingPictureBox);
            this.Controls.Add(this.loadingLabel);
            this.Name = "News2HeadlineGridView";
            this.Controls.SetChildIndex(this.loadingLabel, 0);
            this.Controls.SetChildIndex(this.loadingPictureBox, 0);
            this.ResumeLayout(false);
        }
    }
}
