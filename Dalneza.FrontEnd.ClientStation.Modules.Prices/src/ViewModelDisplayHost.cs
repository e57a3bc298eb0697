/*
 * Hosts one swappable IViewModelDisplay that fills this borderless form, and owns the list of
 * PriceListInstrument rows behind an ObjectViewModel. Adding, removing, grouping and refreshing
 * first change the list or the row wrappers and then notify the view model, which keeps the
 * display in step. Selection is set by marking the row wrappers, with view-model events suppressed
 * while this happens. Selection changes raised by the view model are raised again as
 * SelectionChanged. A nested accessor turns grid column names into instrument values. Writes to
 * Amount and EnableTrading go through it and call back into the host for the amount event and the
 * pre-trade disclaimer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules
{

    public class ViewModelDisplayHost : Form, IViewModelDisplayHost
    {
        /// <summary>
        /// Passed to ItemPropertyChanged in place of a real property name, to mark an instrument's
        /// row for highlighting.
        /// </summary>
        public const string PropertyNameHighlightInstrument = "PropertyNameHighlightInstrument";

        /// <summary>
        /// Chains to the private constructor, so InitializeComponent runs before the view model is
        /// built.
        /// </summary>
        public ViewModelDisplayHost( IPricesModule priceControl ) : this()
        {
            if ( priceControl == null ) { throw new ArgumentNullException( "priceControl" ); }

            _priceControl = priceControl;

            // The view model reads and writes cells through the accessor and uses the same list
            // instance as its data source. Rows are keyed by UniqueId, which is the key
            // RefreshInstrument looks up with FindItemForKey.
            _viewModel = new ObjectViewModel<PriceListInstrument>( new PriceListInstrumentPropertyAccessor( this ) )
                             {
                                 DataSource = _instrumentList,
                                 RowKeyPropertyName = MetadataExtensions.PropertyName( ( PriceListInstrument instrument ) => instrument.UniqueId )
                             };

            // Re-raised to this host's subscribers as SelectionChanged.
            _viewModel.SelectionChanged += ViewModel_SelectionChanged;
        }

        /// <summary>
        /// Shared with the view model as its DataSource. Any change to this list must be followed
        /// by ItemsAdded or ItemsRemoved.
        /// </summary>
        private readonly List<PriceListInstrument> _instrumentList = new List<PriceListInstrument>();
        /// <summary>
        /// Starts as Forex. It is only stored here and exposed through DragDropInstrumentTypes.
        /// </summary>
        private Dalneza.Mits2.Communication.InstrumentTypes _dragDropInstrumentTypes = InstrumentTypes.Forex;

        #region PropertyAccessor

        /// <summary>
        /// Column names are the PriceListGridColumn member names. The one exception is the row-key
        /// property, UniqueId.
        /// </summary>
        private class PriceListInstrumentPropertyAccessor : PropertyDescriptorAccessor<PriceListInstrument>
        {
            private readonly IViewModelDisplayHost _host;

            public PriceListInstrumentPropertyAccessor( IViewModelDisplayHost host )
            {
                _host = host;
            }

            public override object GetValueTyped( PriceListInstrument instrument, string columnName )
            {
                // The key column is answered before Enum.Parse, so reading it never depends on the
                // enum. Any other name that is not a PriceListGridColumn member makes Enum.Parse
                // throw. Listed members with no case below fall through to null.
                if ( instrument == null ) { return null; }

                if ( columnName == MetadataExtensions.PropertyName( ( PriceListInstrument i ) => i.UniqueId ) )
                {
                    return instrument.UniqueId;
                }

                switch ( (PriceListGridColumn)Enum.Parse( typeof( PriceListGridColumn ), columnName ) )
                {
                    case PriceListGridColumn.TradeType: return instrument.ImageIndex;
                    case PriceListGridColumn.Instrument: return instrument.InstrumentDisplayText;
                    // A new InstrumentColumnInfo is built on every read, for grouping by
                    // instrument.
                    case PriceListGridColumn.InstrumentForGrouping: return new InstrumentColumnInfo( instrument.InstrumentData, null, null );
                    case PriceListGridColumn.Symbol: return instrument.SymbolDisplayText;
                    case PriceListGridColumn.Bid: return instrument.InstrumentPrice.Bid;
                    case PriceListGridColumn.Ask: return instrument.InstrumentPrice.Ask;
                    case PriceListGridColumn.Spread: return instrument.Spread;
                    case PriceListGridColumn.Description: return instrument.InstrumentData.Description;
                    case PriceListGridColumn.Amount: return instrument.Amount;
                    case PriceListGridColumn.High: return instrument.InstrumentPrice.High;
                    case PriceListGridColumn.Low: return instrument.InstrumentPrice.Low;
                    case PriceListGridColumn.NetChange: return instrument.NetChange;
                    case PriceListGridColumn.PctChange: return instrument.PctChange;
                    case PriceListGridColumn.AskSize: return instrument.AskSize;
                    case PriceListGridColumn.BidSize: return instrument.BidSize;
                    case PriceListGridColumn.AskYield: return instrument.AskYield;
                    case PriceListGridColumn.BidYield: return instrument.BidYield;
                    case PriceListGridColumn.LastClose: return instrument.LastClose;
                    case PriceListGridColumn.Open: return instrument.Open;
                    case PriceListGridColumn.LotSize: return instrument.InstrumentData.LotSizeText;
                    case PriceListGridColumn.ExpiryDate: return instrument.ExpiryDate;
                    case PriceListGridColumn.LastTradingDate: return instrument.LastTradingDate;
                    case PriceListGridColumn.Volume: return instrument.Volume;
                    case PriceListGridColumn.Delay: return instrument.Delay;
                    // LastUpdatedDate and LastUpdated return the same value; the grid can format
                    // each one differently.
                    case PriceListGridColumn.LastUpdatedDate:
                    case PriceListGridColumn.LastUpdated: return instrument.LastUpdated;
                    case PriceListGridColumn.LastPriceUpdated: return instrument.LastPriceUpdated;
                    case PriceListGridColumn.LastTraded: return instrument.InstrumentPrice.LastPrice;
                    case PriceListGridColumn.Country: return instrument.InstrumentData.Country; //ok, so we have both a country and a currency - hence the "Country Code" and "Country Name" columns
                    case PriceListGridColumn.CountryName: return Formatting.CountryName( instrument.InstrumentData );
                    case PriceListGridColumn.Currency: return instrument.InstrumentData.Currency;
                    // Exchange and ExchangeMarket both return the instrument's Exchange.
                    case PriceListGridColumn.Exchange:
                    case PriceListGridColumn.ExchangeMarket: return instrument.Exchange;
                    case PriceListGridColumn.EnableTrading: return instrument.TradeEnabled;
                    case PriceListGridColumn.Market: return instrument.InstrumentData.InstrumentCategory;
                    case PriceListGridColumn.NetPosition: return instrument.NetPosition;
                    case PriceListGridColumn.InstrumentGroupName: return instrument.InstrumentGroupName;
                    // Only the date part of the forward date is returned; the time of day is
                    // dropped.
                    case PriceListGridColumn.ValueDate: return instrument.ContractParameters.ForwardDate.Date;
                    case PriceListGridColumn.NewsAlert: return instrument.NewsAlerting;
                    case PriceListGridColumn.TradeTypeForSorting: return instrument.TradeTypeSortOrder;
                    case PriceListGridColumn.OpenInterest: return instrument.OpenInterest;
                    case PriceListGridColumn.NoticeDate: return instrument.NoticeDate;
                    case PriceListGridColumn.VolatilityMid: return instrument.InstrumentPrice.VolatilityMid;
                    case PriceListGridColumn.GreekDelta: return instrument.InstrumentPrice.Delta;
                    case PriceListGridColumn.GreekGamma: return instrument.InstrumentPrice.Gamma;
                    case PriceListGridColumn.GreekRho: return instrument.InstrumentPrice.Rho;
                    case PriceListGridColumn.GreekTheta: return instrument.InstrumentPrice.Theta;
                    case PriceListGridColumn.GreekVega: return instrument.InstrumentPrice.Vega;
                    default: return null;
                }
            }

            /// <summary>
            /// Only Amount and EnableTrading are writable. For any other valid column name the
            /// write is silently ignored.
            /// </summary>
            public override void SetValueTyped( PriceListInstrument instrument, string columnName, object value )
            {
                switch ( (PriceListGridColumn)Enum.Parse( typeof( PriceListGridColumn ), columnName ) )
                {
                    case PriceListGridColumn.Amount:
                        double newAmount;
                        // Amount rules: null clears it to 0; a parsed value of 0 or more is
                        // rounded and stored; a negative or unparsable value leaves the current
                        // amount unchanged.
                        if ( value == null )
                        {
                            instrument.Amount = 0.0;
                        }
                        else if ( Parsing.TryParseAmount( value.ToString(), out newAmount ) )
                        {
                            if ( newAmount >= 0d )
                            {
                                instrument.Amount = Rounding.Round( newAmount );
                            }
                        }
                        // Raised after every Amount write attempt, even one that changed nothing.
                        _host.OnCurrentAmountChanged( instrument );
                        break;

                    case PriceListGridColumn.EnableTrading:
                        // When a disclaimer must be shown and is not approved, the method returns
                        // before TradeEnabled changes. Otherwise value must be a boxed bool for
                        // the cast to succeed.
                        if ( instrument.ShowPreTradeDisclaimerBeforeTrade )
                        {
                            OrderApprovalResult result = _host.OnShowPreTradeDisclaimer( instrument );
                            if ( result != OrderApprovalResult.Approved ) return;
                        }
                        instrument.TradeEnabled = (Boolean)value;
                        break;
                }
            }
        }

        #endregion

        #region Constructor etc.

        private readonly Container components = null;
        private IViewModelDisplay _display;

        private readonly ObjectViewModel<PriceListInstrument> _viewModel;

        private readonly IPricesModule _priceControl;

        #region Designed Constructor

        /// <summary>
        /// Reached only through the public constructor's chain.
        /// </summary>
        private ViewModelDisplayHost()
        {
            InitializeComponent();
        }
        #endregion //Designed Constructor

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.ClientSize = new System.Drawing.Size( 292, 266 );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DisplayBase";
            this.ShowInTaskbar = false;
        }
        #endregion //Component Designer generated code

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion //Dispose
        #endregion Constructor etc.

        #region CurrentView

        /// <summary>
        /// Setting a view detaches the current display from the form, clears its Host and disposes
        /// it, so the outgoing display must not be reused. The new value must be non-null and must
        /// be a Control, because it is docked and added as one. Layout stays suspended until the
        /// swap is finished.
        /// </summary>
        public IViewModelDisplay CurrentView
        {
            get { return _display; }
            set
            {
                SuspendLayout();

                if ( _display != null )
                {
                    Controls.Remove( _display as Control );
                    _display.Host = null;
                    _display.Dispose();

                }

                value.Host = this;
                value.PricesModule = _priceControl;
                // Host and PricesModule are assigned before Initialise, so the display can use
                // them while it initialises.
                value.Initialise();
                _display = value;

                var c = _display as Control;
                c.Dock = DockStyle.Fill;
                Controls.Add( c );

                ResumeLayout();
            }
        }

        #endregion CurrentView

        #region ViewModel

        public IGridViewModel ViewModel
        {
            get { return _viewModel; }
        }
        #endregion //ViewModel

        #region GetPriceListInstrumentsInManuallySetOrder

        /// <summary>
        /// Follows the view model's manual sort order, not insertion order. A wrapped object that
        /// is not a PriceListInstrument makes the cast throw.
        /// </summary>
        public ReadOnlyCollection<PriceListInstrument> GetAllInstrumentsManuallyOrdered()
        {
            var result = new List<PriceListInstrument>();

            IList<IGridRowItem> rowItems = _viewModel.GetAllItemsInManualSortOrder();
            foreach ( IGridRowItem rowItem in rowItems )
            {
                result.Add( (PriceListInstrument)rowItem.WrappedObject );
            }

            return new ReadOnlyCollection<PriceListInstrument>( result );
        }

        public ReadOnlyCollection<PriceListInstrument> GetAllInstrumentsNotOrdered()
        {
            // The read-only wrapper is over the live list, not a copy. Later adds and removes show
            // through it, in insertion order.
            return new ReadOnlyCollection<PriceListInstrument>( _instrumentList );
        }
        #endregion //GetPriceListInstrumentsInManuallySetOrder

        #region GetSelectedInstruments

        /// <summary>
        /// Selected rows whose wrapped object is not a PriceListInstrument are skipped here.
        /// GetSelectedInstrumentDatas instead casts directly and would throw on such a row.
        /// </summary>
        public IList<PriceListInstrument> GetSelectedInstruments()
        {
            // can have more than one selected item
            IList<IGridRowItem> rowItems = _viewModel.SelectedRowItems;
            var result = new List<PriceListInstrument>();
            for ( int i = 0; i < rowItems.Count; i++ )
            {
                var instrument = rowItems[ i ].WrappedObject as PriceListInstrument;
                if ( instrument != null )
                {
                    result.Add( instrument );
                }
            }

            return result;
        }
        #endregion //GetSelectedInstruments

        #region GetSelectedInstrumentDatas

        public InstrumentDataList GetSelectedInstrumentDatas()
        {
            // can have more than one selected item
            IList<IGridRowItem> rowItems = _viewModel.SelectedRowItems;
            var result = new InstrumentDataList();
            for ( int i = 0; i < rowItems.Count; i++ )
            {
                result.Add( ( (PriceListInstrument)rowItems[ i ].WrappedObject ).InstrumentData );
            }
            return result;
        }
        #endregion //GetSelectedInstrumentDatas

        #region AddInstrument
        public void AddInstruments( IList<PriceListInstrument> instruments, bool updateSelection )
        {
            // The list is extended before ItemsAdded, so the view model finds the new items in its
            // data source.
            _instrumentList.AddRange( instruments );
            _viewModel.ItemsAdded( instruments ); // causes update of view model display items. (may have issue if the viemodel is updating display items already)

            if ( updateSelection )
            {
                // Replaces the whole selection with the added instruments, not just adds to it.
                SetSelectedInstrument( instruments ); // select the (new) instrument(s)
            }
        }
        #endregion //AddInstrument

        #region RemoveInstrument
        public void RemoveInstruments( IList<PriceListInstrument> instruments, bool clearUserGroupingIfEmpty, bool updateSelectedIndex )
        {
            // The copy lets the loop run even when the caller passes a view of _instrumentList,
            // such as GetAllInstrumentsNotOrdered, which the removals would otherwise change
            // mid-enumeration.
            var toRemove = new List<PriceListInstrument>( instruments );
            // Ends up holding the highest display index among the removed rows. Each instrument
            // must still have a row in the view model, because the row found is dereferenced
            // without a check.
            int oldIndex = -1;
            foreach (PriceListInstrument priceListInstrument in toRemove)
            {
                IGridRowItem removing =_viewModel.FindRowItemForModelItem(priceListInstrument);
                if ( removing.DisplayListIndex > oldIndex )
                {
                    oldIndex = removing.DisplayListIndex;
                }
                _instrumentList.Remove( priceListInstrument );
            }

            if (toRemove.Count > 0)
            {

                // Display-list counts are taken on both sides of ItemsRemoved, because the number
                // of display rows that disappear can differ from the number of instruments
                // removed.
                int oldCount = _viewModel.DisplayList.Count;

                _viewModel.ItemsRemoved(toRemove);
                int newCount = _viewModel.DisplayList.Count;

                if ( updateSelectedIndex )
                {
                    //Update selected index
                    int displayItemsRemoved = oldCount - newCount;
                    // Aims at the row just below the last removed one. Example: rows at display
                    // indexes 3 and 5 are removed and the count drops from 10 to 8; then 5 + 1 - 2
                    // = 4, which is old row 6 after the shift.
                    int newSelectionIndex = oldIndex + 1 - displayItemsRemoved;
                    if (newSelectionIndex >= _viewModel.DisplayList.Count)
                    {
                        newSelectionIndex = _viewModel.DisplayList.Count - 1; //move to last item
                    }
                    // With an empty display list the first clamp gives -1 and this one gives 0.
                    // The loop below then does not run, so nothing is selected.
                    if (newSelectionIndex < 0)
                    {
                        newSelectionIndex = 0; //move to the top
                    }
                    // Walks downward past entries that are not instrument rows and selects the
                    // first instrument found. If there is none, or no view is set, nothing is
                    // selected.
                    while ( CurrentView != null && newSelectionIndex < _viewModel.DisplayList.Count )
                    {
                        var item = _viewModel.DisplayList[newSelectionIndex] as IGridRowItem;
                        if (item != null)
                        {
                            var obj = item.WrappedObject as PriceListInstrument;
                            if ( obj != null )
                            {
                                CurrentView.SelectAndFocusInstruments( new List<PriceListInstrument> { obj }, true );
                                break;
                            }
                            else
                            { newSelectionIndex++; }
                        }
                        else
                        { newSelectionIndex++; }
                    }
                }

                // Runs only when at least one instrument was removed.
                if ( clearUserGroupingIfEmpty )
                {
                    ClearUserGroupingIfEmpty();
                }
            }
        }
        #endregion //RemoveInstrument

        #region ClearUserGroupingIfEmpty

        private void ClearUserGroupingIfEmpty()
        {
            // Acts only when no user group names remain. It then removes the first grouping level
            // on the user-group property and reapplies the rest.
            if ( _viewModel.GetAllUserGroupNames().Count == 0 )
            {
                GridGroupDescriptions groupings = _viewModel.GroupDescriptions;
                if ( groupings != null )
                {
                    for ( int i = 0; i < groupings.Count; i++ )
                    {
                        if ( groupings[ i ].PropertyName == _viewModel.UserGroupPropertyName )
                        {
                            groupings.RemoveAt( i );
                            _viewModel.ApplyGroups( groupings );
                            break;
                        }
                    }
                }
            }
        }

        #endregion //ClearUserGroupingIfEmpty

        #region AddInstrumentToUserGroup

        /// <summary>
        /// If the user-group level is missing, it is inserted as the first grouping level, creating
        /// the descriptions when there are none. An existing level is left where it is.
        /// </summary>
        public void AddInstrumentsToUserGroup( IList<PriceListInstrument> instruments, string groupName )
        {
            // first move the instrument to the designated group
            _viewModel.AddItemsToUserGroup( instruments, groupName );

            // then add grouping by User- if not already there
            if ( _viewModel.GroupDescriptions == null
                || !_viewModel.GroupDescriptions.IsGroupingByPropertyName( _viewModel.UserGroupPropertyName ) )
            {
                GridGroupDescriptions groupings = _viewModel.GroupDescriptions ?? new GridGroupDescriptions();

                // insert User- at front of the list so that it is first group level
                groupings.Insert( 0, new GridGroupDescription { PropertyName = _viewModel.UserGroupPropertyName, SortOrder = SortOrder.Ascending } );

                _viewModel.ApplyGroups( groupings );
            }
        }
        #endregion //AddInstrumentToUserGroup

        #region RemoveInstrumentFromUserGroup

        public void RemoveInstrumentsFromUserGroup( IList<PriceListInstrument> instruments )
        {
            // first move the instrument to the designated group
            _viewModel.AddItemsToUserGroup( instruments, null );

            ClearUserGroupingIfEmpty();
        }
        #endregion //RemoveInstrumentFromUserGroup

        #region RefreshInstrument

        /// <summary>
        /// Each call goes through the single-argument overload with no columns, so every instrument
        /// gets a whole-row refresh.
        /// </summary>
        public void RefreshAllInstruments()
        {
            foreach ( PriceListInstrument instrument in _instrumentList )
            {
                RefreshInstrument( instrument );
            }
        }

        public void RefreshInstrument( PriceListInstrument instrument )
        {
            RefreshInstrument( instrument, null );
        }

        public void RefreshInstrument( PriceListInstrument instrument, IList<PriceListGridColumn> updatedColumns )
        {
            RefreshInstrument( instrument, updatedColumns, false );
        }

        public void RefreshInstrument( PriceListInstrument instrument, IList<PriceListGridColumn> updatedColumns, bool forceGeneralUpdate )
        {
            // The instrument must be non-null. One no longer in the view model only logs a
            // warning; no notification is raised.
            if ( _viewModel.FindItemForKey( instrument.UniqueId ) == null )
            {
                ClientStation.Log.WarnFormat( "PriceList ViewModelDisplayHost RefreshInstrument called for instrument no longer in list: {0} (key {1}",
                                              instrument.SymbolDisplayText, instrument.UniqueId );
                return;
            }

            if ( forceGeneralUpdate )
            {
                _viewModel.ItemPropertyChanged( instrument, null );
            }
            else if ( updatedColumns != null && updatedColumns.Count > 0 &&
                updatedColumns.Count < 8 )
            {
                var properties = new List<string>();
                foreach ( PriceListGridColumn column in updatedColumns )
                {
                    properties.Add( column.ToString() );
                }

                _viewModel.ItemPropertiesChanged( instrument, properties );
            }
            else
            {
                _viewModel.ItemPropertyChanged( instrument, null ); // if we don't know the name, we should say "refresh anything"
            }

            // The highlight is sent only when at least one updated column is visible in the
            // current view, and it is sent even when forceGeneralUpdate was set.
            if ( updatedColumns != null && updatedColumns.Count > 0 &&
                CurrentView != null &&
                CurrentView.VisibleColumns.Intersect( updatedColumns ).Any() )
            {
                _viewModel.ItemPropertyChanged( instrument, PropertyNameHighlightInstrument );
            }
        }

        #endregion //RefreshInstrument

        #region GetCurrentInstrument
        public PriceListInstrument GetCurrentInstrument()
        {
            // Returns null when no view has been set.
            if ( _display == null )
            {
                return null;
            }

            return _display.CurrentInstrument;
        }

        #endregion //GetCurrentInstrument

        #region SetSelectedInstrument

        public void SetSelectedInstrument( PriceListInstrument instrument )
        {
            // A null instrument becomes an empty list, which clears the selection.
            if ( instrument == null )
            {
                SetSelectedInstrument( new PriceListInstrument[ 0 ] );
                return;
            }

            SetSelectedInstrument( new[] { instrument } );
        }

        public void SetSelectedInstrument( IList<PriceListInstrument> instruments )
        {
            try
            {
                // Events are suppressed while the IsSelected flags change one by one, and the
                // finally block turns them back on even if something throws.
                _viewModel.StateHelper.SuppressRaisedEvents( true );
                // first deselect anything else
                var instrumentList = new List<PriceListInstrument>( instruments );
                foreach ( IGridRowItem rowItem in _viewModel.SelectedRowItems )
                {
                    // Rows not in the request are deselected. Requested instruments with no row in
                    // the view model are skipped below.
                    if ( !instrumentList.Contains( (PriceListInstrument)rowItem.WrappedObject ) )
                    {
                        rowItem.IsSelected = false;
                    }
                }

                // now select the requested PriceListInstruments (merely marking the IGridRowItem wrapper as selected)
                foreach ( PriceListInstrument instrument in instruments )
                {
                    IGridRowItem rowItem = _viewModel.FindRowItemForModelItem( instrument );
                    if ( rowItem != null )
                    {
                        rowItem.IsSelected = true;
                    }
                }
            }
            finally
            {
                _viewModel.StateHelper.SuppressRaisedEvents( false );
            }
        }

        public void SetSelectedInstrument( IList<PriceListInstrument> instruments, PriceListInstrument currentInstrument )
        {
            // Selects exactly as the list-only overload does.
            SetSelectedInstrument( instruments );
        }
        #endregion //SetSelectedInstrument

        #region OnShowPreTradeDisclaimer

        public OrderApprovalResult OnShowPreTradeDisclaimer( PriceListInstrument instrument )
        {
            PreTradeDisclaimerList list = instrument?.ValidationResult( MarketSide.Default )?.PreTradeDisclaimers;
            // Returns Approved when there is no instrument, when the instrument's flag does not
            // require a disclaimer, or when validation for MarketSide.Default has no disclaimers.
            // Otherwise the disclaimers are shown through the shell, and Cancel set in the args
            // means they were not accepted.
            if ( instrument == null || !instrument.ShowPreTradeDisclaimerBeforeTrade || list == null || list.Count == 0 )
                return OrderApprovalResult.Approved;

            var args = new ShowPreTradeDisclaimerEventArgs( list );
            TradeUIHelper.ShowPreTradeDisclaimers( ClientStation.Shell, args );

            return args.Cancel ? OrderApprovalResult.PreTradeDisclaimerNotAccepted : OrderApprovalResult.Approved;
        }

        #endregion //OnShowPreTradeDisclaimer

        #region CurrentAmountChanged

        public event EventHandler<InstrumentChangedEventArgs> CurrentAmountChanged;

        public void OnCurrentAmountChanged( PriceListInstrument instrument )
        {
            // Called by the accessor after every Amount write attempt.
            CurrentAmountChanged.SafeInvoke( this, new InstrumentChangedEventArgs( instrument ) );
        }
        #endregion //CurrentAmountChanged

        #region CurrentMaxSlippageSetupChanged

        /// <summary>
        /// Event handler to be raised when the Max Slippage Setup is changed on an IPriceControl
        /// </summary>
        public event EventHandler<InstrumentChangedEventArgs> CurrentMaxSlippageSetupChanged;

        public void OnCurrentMaxSlippageSetupChanged( PriceListInstrument instrument )
        {
            // Gives the changed instrument to subscribers of CurrentMaxSlippageSetupChanged.
            CurrentMaxSlippageSetupChanged.SafeInvoke( this, new InstrumentChangedEventArgs( instrument ) );
        }
        #endregion //CurrentMaxSlippageSetupChanged

        #region CurrentInstrumentChanged
        public event EventHandler CurrentInstrumentChanged;

        public void OnCurrentInstrumentChanged()
        {
            CurrentInstrumentChanged.SafeInvoke( this, EventArgs.Empty );
        }

        #endregion //CurrentInstrumentChanged

        #region SelectionChanged
        public event EventHandler SelectionChanged;

        private void OnSelectionChanged()
        {
            SelectionChanged.SafeInvoke( this, EventArgs.Empty );
        }
        #endregion //SelectionChanged

        #region DragDropInstrumentTypes

        public InstrumentTypes DragDropInstrumentTypes
        {
            get { return _dragDropInstrumentTypes; }
            set { _dragDropInstrumentTypes = value; }
        }
        #endregion //DragDropInstrumentTypes

        #region Event Handlers

        private void ViewModel_SelectionChanged( object sender, EventArgs e )
        {
            // Passes view-model selection changes on to this host's SelectionChanged subscribers.
            OnSelectionChanged();
        }
        #endregion //Event Handlers

        #region Persistence

        public event EventHandler PersistenceStateChanged;

        public void OnPersistenceStateChanged()
        {
            // Raised only when a caller invokes this method; nothing in this class calls it.
            PersistenceStateChanged.SafeInvoke( this, EventArgs.Empty );
        }
        #endregion //Persistence
    }
}
