/*
 * Holds the price list module's settings and raises NotifyChange when a setter alters them. Export
 * writes the scalar settings to workspace key/value data as bools and ints, then lets
 * FontConfiguration and GridViewState save their own keys. Import reads the settings back, using
 * defaults for absent keys. When no grid view state can be loaded, import rebuilds one from older
 * per-field and column-map keys, using CalculateVisibleColumns to decide which columns are
 * visible. DoResetParameters restores the defaults, including a null grid view state, which export
 * then skips.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.Mits2.Communication.Clients.PriceFeed;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Price list user control settings
    /// </summary>
    public class PriceListModuleProperties : ModulePropertiesCommon, IPriceDisplayModuleSettings
    {
        /// <summary>
        /// The highlight duration persist key.
        /// </summary>
        public const string HighlightDurationPersistKey = "InstrumentHighlightDelay";

        /// <summary>
        /// The highlight fade persist key.
        /// </summary>
        public const string HighlightFadePersistKey = "InstrumentHighlightFade";

        /// <summary>
        /// The price movement indicator.
        /// </summary>
        public const string ShowPriceMovementPersistKey = "ShowPriceMovement";

        /// <summary>
        /// The view mode.
        /// </summary>
        public const string ViewModePersistKey = "ViewMode";

        /// <summary>
        /// Grid Sort Column persist key
        /// </summary>
        public const string GridSortColumnPersistKey = "GridSortColumn";

        /// <summary>
        /// Grid Sort Direction (true = Asc, def = false) persist key
        /// </summary>
        public const string GridSortAscendingPersistKey = "GridSortAscending";

        /// <summary>
        /// Grid Sort Manual (boolean) persist key
        /// </summary>
        public const string GridSortManualPersistKey = "GridSortManual";

        /// <summary>
        /// Default highlight duration
        /// </summary>
        public const ItemHighlightDuration DefaultHighlightDuration = ItemHighlightDuration.Short;

        /// <summary>
        /// Default view mode
        /// </summary>
        public const PriceListViewMode DefaultViewMode = PriceListViewMode.Grid;

        /// <summary>
        /// Default sort column
        /// </summary>
        public const PriceListGridColumn DefaultSortColumn = PriceListGridColumn.Instrument;

        /// <summary>
        /// Default font size.
        /// </summary>
        public const float DefaultFontSize = 9.75f;

        /// <summary>
        /// Holds the highlight duration
        /// </summary>
        private ItemHighlightDuration _highlightDuration = ItemHighlightDuration.Short;

        /// <summary>
        /// Whether the highlight of changed price fields slowly fades out
        /// </summary>
        private bool _highlightFade = true;
        
        /// <summary>
        /// Holds the state of the price movement indicator
        /// </summary>
        private bool _showPriceMovement;

        /// <summary>
        /// Holds the Price list view mode setting.
        /// </summary>
        private PriceListViewMode _viewMode;

        /// <summary>
        /// The view state of the grid view
        /// </summary>
        private GridViewState _gridViewState;

        /// <summary>
        /// The panel opened when the user starts trading setting
        /// </summary>
        public bool AutoOpenedTradePanel { get; set; }

        /// <summary>
        /// Font configuration
        /// </summary>
        private FontConfiguration _fontConfiguration = new FontConfiguration();

        /// <summary>
        /// Notifies on every set, even when the same instance is assigned again, unlike the enum
        /// and bool setters below, which notify only on an actual change. The setter accepts null,
        /// and export then writes no grid view keys.
        /// </summary>
        public GridViewState GridViewState
        {
            get => _gridViewState;
            set
            {
                _gridViewState = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Also notifies on every set. Import assigns the backing field directly, so loading a font
        /// configuration does not pass through this setter.
        /// </summary>
        public FontConfiguration FontConfiguration
        {
            get =>_fontConfiguration;
            set
            {
                _fontConfiguration = value;
                NotifyChange();
            }
        }
        
        /// <summary>
        /// Gets or sets how long the price fields stay highlighted after they have been changed
        /// </summary>
        public ItemHighlightDuration HighlightDuration
        {
            get => _highlightDuration;
            set
            {
                // Comparing first means that assigning the current value raises no change
                // notification; HighlightFade, ShowPriceMovement and ViewMode follow the same
                // rule.
                if (_highlightDuration != value)
                {
                    _highlightDuration = value;
                    NotifyChange();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets whether the highlight will slowly fade out
        /// </summary>
        public bool HighlightFade
        {
            get => _highlightFade;
            set
            {
                if (_highlightFade != value)
                {
                    _highlightFade = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to show the price movement indicator
        /// </summary>
        public bool ShowPriceMovement
        {
            get => _showPriceMovement;
            set
            {
                if (_showPriceMovement != value)
                {
                    _showPriceMovement = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Price List view mode.
        /// </summary>
        public PriceListViewMode ViewMode
        {
            get => _viewMode;
            set
            {
                if (_viewMode != value)
                {
                    _viewMode = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the PriceListModuleProperties class
        /// </summary>
        /// <param name="module">
        /// The module that owns this set of properties
        /// </param>
        public PriceListModuleProperties(ModulePlugIn module) : base(module)
        {
        }

        /// <summary>
        /// A list of visible columns calculated from the user selected settings
        /// </summary>
        /// <param name="visibleFeedFields"></param>
        /// <param name="visibleInfoFields"></param>
        /// <returns>
        /// A list of visible columns calculated from the user selected settings
        /// </returns>
        private List<PriceListGridColumn> CalculateVisibleColumns(List<PriceFeedField> visibleFeedFields, List<PriceListInfoField> visibleInfoFields)
        {
            // Feed fields map one to one onto grid columns. Symbol and Currency have no entry and
            // are filtered out by the loop below. Every other field passed in is read with the
            // indexer, so it needs an entry here or the lookup throws KeyNotFoundException, which
            // lands in import's catch block.
            var feedFieldLookup = new Dictionary<PriceFeedField, PriceListGridColumn>
            {
                { PriceFeedField.Ask, PriceListGridColumn.Ask },
                { PriceFeedField.AskSize, PriceListGridColumn.AskSize },
                { PriceFeedField.AskYield, PriceListGridColumn.AskYield },
                { PriceFeedField.Bid, PriceListGridColumn.Bid },
                { PriceFeedField.BidSize, PriceListGridColumn.BidSize },
                { PriceFeedField.BidYield, PriceListGridColumn.BidYield },
                { PriceFeedField.Delay, PriceListGridColumn.Delay},                
                { PriceFeedField.ExpiryDate, PriceListGridColumn.ExpiryDate },
                { PriceFeedField.High, PriceListGridColumn.High },
                { PriceFeedField.LastClose, PriceListGridColumn.LastClose },
                { PriceFeedField.LastTradedPrice, PriceListGridColumn.LastTraded },
                { PriceFeedField.LastUpdateTime, PriceListGridColumn.LastUpdated },
                { PriceFeedField.Low, PriceListGridColumn.Low },
                { PriceFeedField.NetChange, PriceListGridColumn.NetChange },
                { PriceFeedField.Open, PriceListGridColumn.Open },
                { PriceFeedField.PctChange, PriceListGridColumn.PctChange },
                { PriceFeedField.Volume, PriceListGridColumn.Volume }
            };

            var infoFieldLookup = new Dictionary<PriceListInfoField, PriceListGridColumn>
            {
                { PriceListInfoField.Amount, PriceListGridColumn.Amount },              
                { PriceListInfoField.Country, PriceListGridColumn.Country },
                { PriceListInfoField.Currency, PriceListGridColumn.Currency },                
                { PriceListInfoField.Description, PriceListGridColumn.Description },
                { PriceListInfoField.EnableTrading, PriceListGridColumn.EnableTrading },
                { PriceListInfoField.Exchange, PriceListGridColumn.Exchange },
                { PriceListInfoField.InstrumentGroupName, PriceListGridColumn.InstrumentGroupName },                
                { PriceListInfoField.DateDate, PriceListGridColumn.LastUpdatedDate },
                { PriceListInfoField.LastTradingDate, PriceListGridColumn.LastTradingDate },                              
                { PriceListInfoField.LotSize, PriceListGridColumn.LotSize },
                { PriceListInfoField.MarketName, PriceListGridColumn.ExchangeMarket },
                { PriceListInfoField.NetPositionNotification, PriceListGridColumn.NetPositionNotification },
                { PriceListInfoField.TradeMakerNotification, PriceListGridColumn.TradeMakerNotification },
                { PriceListInfoField.InstrumentType, PriceListGridColumn.TradeType },
                { PriceListInfoField.Spread, PriceListGridColumn.Spread },
                { PriceListInfoField.Symbol, PriceListGridColumn.Symbol }
            };

            // Feed columns come first, in the order of visibleFeedFields, followed by info columns
            // in the order of visibleInfoFields; a duplicate in either input yields a duplicate
            // entry, which only matters to callers that count rather than test membership.
            var visibleColumns = new List<PriceListGridColumn>();
            
            foreach (PriceFeedField field in visibleFeedFields)
            {
                if (field != PriceFeedField.Symbol && field != PriceFeedField.Currency)
                {
                    visibleColumns.Add(feedFieldLookup[field]);
                }
            }

            // Info fields without an entry in the lookup, such as Provider, have no grid column
            // and are skipped.
            foreach (var field in visibleInfoFields)
            {
                if (infoFieldLookup.TryGetValue(field, out var column))
                {
                    visibleColumns.Add(column);
                }
            }
               
            return visibleColumns;
        }

        /// <summary>
        /// Saves the module persist state.
        /// </summary>
        /// <param name="data">
        /// Holds the data to export to the workspace.
        /// </param>
        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
            try
            {
                base.DoExportModuleState(data);
                // Enum values are stored as ints and import casts them back, so renumbering
                // ItemHighlightDuration or PriceListViewMode would change how saved workspaces
                // load.
                data.SetValue(PriceListModuleProperties.HighlightDurationPersistKey, (int) HighlightDuration);
                data.SetValue(HighlightFadePersistKey, _highlightFade);
                data.SetValue(PriceListModuleProperties.ShowPriceMovementPersistKey, _showPriceMovement);
                data.SetValue(PriceListModuleProperties.ViewModePersistKey, (int) _viewMode);                

                // The null-conditional calls matter after DoResetParameters, which leaves the grid
                // view state null, so no grid view keys are written.
                FontConfiguration?.Save(data);
                GridViewState?.Save(data);

                // The width keys here are numbered 1 to 33 inclusive and must be written after the
                // base call at the top of this block for these values to be the ones that remain.
                for (int i = 1; i <= 33; i++)
                {
                    data.SetValue($"GridColumnWidth_{i}", -1); // overrides the base
                }                
            }
            catch (Exception ex)
            {
                // Critical exceptions propagate; every other exception is logged and swallowed, so
                // the caller of export is not told that it failed.
                if (Util.IsCriticalException(ex)) throw;
                ClientStation.Log.Error("PriceList: Error persisting state to the workspace", ex);
            }            
        }

        /// <summary>
        /// Retrieves the module persist state.
        /// </summary>
        /// <param name="data">
        /// Holds the data retrieved from the workspace.
        /// </param>
        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
            try
            {
                base.DoImportModuleState(data);
                // A missing key yields true, matching DoResetParameters, whereas the field starts
                // out false before any import or reset.
                _showPriceMovement = data.GetValue(PriceListModuleProperties.ShowPriceMovementPersistKey, true);
                _highlightFade = data.GetValue(PriceListModuleProperties.HighlightFadePersistKey, true);

                // Negative stored values are clamped to 0, so -2 becomes 0; positive values are
                // cast unchecked, so a number outside PriceListViewMode is kept as it is.
                var viewMode = data.GetValue(PriceListModuleProperties.ViewModePersistKey, 0);
                _viewMode = (PriceListViewMode)((viewMode > 0) ? viewMode : 0);

                // -1 marks an absent key, in which case _highlightDuration keeps the value it
                // already held rather than being reset to Short.
                var acc = data.GetValue(HighlightDurationPersistKey, -1);
                if (acc != -1)
                {
                    _highlightDuration = (ItemHighlightDuration) acc;
                }

                //Load Font Configuration.
                _fontConfiguration = new FontConfiguration();
                // Load runs first; the specific name and size are then overwritten with values
                // read under keys equal to their property names, defaulting to Tahoma and 9.75.
                // The size is read as a double and narrowed to float.
                _fontConfiguration.Load(data);
                _fontConfiguration.SpecificFontName = data.GetValue(nameof(FontConfiguration.SpecificFontName), "Tahoma");
                _fontConfiguration.SpecificFontSize = (float)data.GetValue(nameof(FontConfiguration.SpecificFontSize), 9.75);

                //Load the state of the grid view
                _gridViewState = new GridViewState(); // reset grid to defaults
                // A fresh state is used, so nothing from a previous import survives. When Load
                // returns false, the block below builds the state from older keys. If that finds
                // no visible column, the fresh default instance is kept.
                bool loadedState = GridViewState.Load(data);

                // Needed for backwards compat (pre grid view state)
                if (!loadedState)
                { 
                    // Load the feed fields.

                    var feedFieldCount = data.GetValue("FieldCount", 0);
                    var visibleFeedFields = new List<PriceFeedField>();
                    
                    for (int i = 0; i < feedFieldCount; i++)
                    {
                        // Absent keys read as 0, and numbers that are not members of
                        // PriceFeedField are dropped by Enum.IsDefined before they reach
                        // CalculateVisibleColumns.
                        var feedField = (PriceFeedField) data.GetValue($"PriceFeedField_{i}", 0);
                        if (Enum.IsDefined(typeof(PriceFeedField), feedField))
                        {
                            visibleFeedFields.Add(feedField);
                        }
                    }

                    // Load the info fields.

                    var infoFieldCount = data.GetValue("InfoFieldCount", 0);
                    var visibleInfoFields = new List<PriceListInfoField>();

                    for (int i = 0; i < infoFieldCount; i++)
                    {
                        // Same pattern for info fields: unknown numbers are dropped, and the
                        // survivors are mapped through infoFieldLookup.
                        var infoField = (PriceListInfoField) data.GetValue($"PriceListInfoField_{i}", 0);
                        if (Enum.IsDefined(typeof(PriceListInfoField), infoField))
                        {
                            visibleInfoFields.Add(infoField);
                        }
                    }

                    // Load the visible columns.

                    var visibleColumns = CalculateVisibleColumns(visibleFeedFields, visibleInfoFields);
                    
                    var visibleCols = new List<GridViewColumnDefinition>();
                    // TradeType and Instrument take display indexes 1 and 2, so the mapped columns
                    // are numbered from 3 upward.
                    var displayIndex = 3;
                    var colsHaveBeenMigrated = false;
                    var bidIndex = -1;
                    var askIndex = -1;

                    var tradeTypeColumn = new GridViewColumnDefinition
                    {
                        Name = PriceListGridColumn.TradeType.ToString(),
                        DisplayIndex = 1,
                        Visible = true                        
                    };

                    // TradeType is always listed first and visible, whatever the legacy keys held.
                    visibleCols.Add(tradeTypeColumn);

                    // Instrument is listed hidden but auto-sized, in second place.
                    var instrumentColumnColumn = new GridViewColumnDefinition
                    {
                        Name = PriceListGridColumn.Instrument.ToString(),
                        DisplayIndex = 2,
                        Visible = false,
                        IsAutoSized = true
                    };

                    visibleCols.Add(instrumentColumnColumn);

                    // Reads GridColumnMap_0 through GridColumnMap_32. A slot holding -1, or a
                    // number that is not a PriceListGridColumn, is skipped and consumes no display
                    // index.
                    for (int i = 0; i < 33; i++) // 33 settable columns
                    {
                        var colDef = new GridViewColumnDefinition();
                        var columnID = data.GetValue($"GridColumnMap_{i}", -1);

                        // Enum.IsDefined receives the raw int, which it checks against the
                        // underlying values of PriceListGridColumn.
                        if (columnID > -1 && Enum.IsDefined(typeof(PriceListGridColumn), columnID))
                        {
                            var columnEnum = ((PriceListGridColumn) columnID);

                            if (columnEnum != 0) // Must have a placeholder for index column, but not enabled
                            {

                                colDef.Name = columnEnum.ToString();
                                // Every kept column takes the next display index whether it is
                                // visible or not, so hidden columns keep their relative place. For
                                // example, a map of Bid then Ask gives them 3 and 4.
                                colDef.DisplayIndex = displayIndex++;
                                colDef.IsAutoSized = true;
                                colDef.Visible = visibleColumns.Contains(columnEnum);

                                if (colDef.Visible)
                                {
                                    // Set when at least one mapped column is visible; otherwise
                                    // the block below is skipped and the legacy sort keys are
                                    // never read.
                                    colsHaveBeenMigrated = true;
                                }

                                visibleCols.Add(colDef);

                                // Only a visible Bid or Ask records its index, so a hidden one
                                // leaves its index at -1 and sends Spread to the hidden branch
                                // below.
                                if (columnEnum == PriceListGridColumn.Bid && colDef.Visible)
                                {
                                    bidIndex = colDef.DisplayIndex;
                                }

                                if (columnEnum == PriceListGridColumn.Ask && colDef.Visible)
                                {
                                    askIndex = colDef.DisplayIndex;
                                }
                            }
                        }
                    }

                    if (colsHaveBeenMigrated)
                    {
                        if (bidIndex > -1 && askIndex > -1)
                        {
                            // Spread goes right after the later of Bid and Ask. With Bid at 3 and
                            // Ask at 4 this gives 5: every column already at 5 or above moves up
                            // one, and Spread is added visible at 5.
                            var newSpreadIndex = Math.Max(bidIndex, askIndex) + 1;
                            // The shift covers hidden columns too, so no existing column shares
                            // the index that Spread then takes.
                            foreach (var col in visibleCols)
                            {
                                if (col.DisplayIndex >= newSpreadIndex)
                                {
                                    col.DisplayIndex++;
                                }
                            }

                            var spreadColumn = new GridViewColumnDefinition
                            {
                                Name = PriceListGridColumn.Spread.ToString(),
                                DisplayIndex = newSpreadIndex,
                                Visible = true
                            };

                            visibleCols.Add(spreadColumn);
                        }
                        else
                        {
                            // Unless both Bid and Ask are visible, Spread is appended hidden after
                            // the last mapped column, at the next display index.
                            var spreadColumn = new GridViewColumnDefinition
                            {
                                Name = PriceListGridColumn.Spread.ToString(),
                                DisplayIndex = displayIndex++,
                                Visible = false
                            };

                            visibleCols.Add(spreadColumn);
                        }

                        // When the key is absent, the default 36 is cast unchecked to
                        // PriceListGridColumn.
                        var sortColumn = (PriceListGridColumn) data.GetValue(PriceListModuleProperties.GridSortColumnPersistKey, 
                            36);
                        var sortAsc = data.GetValue(PriceListModuleProperties.GridSortAscendingPersistKey, false);
                        var sortManual = data.GetValue(PriceListModuleProperties.GridSortManualPersistKey, false);

                        // A manual sort passes null as the column name; otherwise the column's
                        // enum name is used. A missing ascending key reads false and gives
                        // Descending.
                        _gridViewState = GridViewState.FromLegacyFields(sortManual ? null : sortColumn.ToString(), 
                            sortAsc ? SortOrder.Ascending : SortOrder.Descending, visibleCols);                        
                    }
                }                
            }
            catch (Exception ex)
            {
                // As in export, critical exceptions rethrow and others are logged. Import stops at
                // the failing step, so fields assigned before it keep their new values and later
                // ones keep their earlier values.
                if (Util.IsCriticalException(ex)) throw;
                ClientStation.Log.Error("PriceList: Error retrieving the grid state from the workspace, using default settings", ex);
            }            
        }

        /// <summary>
        /// Restores default values to every stored parameter.
        /// </summary>
        protected override void DoResetParameters()
        {
            // Base defaults are applied first, then this class's own. AutoOpenedTradePanel is
            // reset here, although this class's export and import do not store it.
            base.DoResetParameters();
        
            // Config.
            _showPriceMovement = true;            
            // A null grid view state means export writes no grid view keys until a state is
            // assigned or imported.
            _gridViewState = null;
            _highlightDuration = ItemHighlightDuration.Short;
            _highlightFade = true;
            _viewMode = PriceListViewMode.Grid;
            // Matches the defaults that import uses for absent font keys: DefaultFontSize, which
            // is 9.75, and Tahoma.
            _fontConfiguration = new FontConfiguration {SpecificFontSize = DefaultFontSize, SpecificFontName = "Tahoma"};
            AutoOpenedTradePanel = false;
        }

        /// <summary>
        /// The info fields the user can choose from
        /// </summary>
        private enum PriceListInfoField : int
        {
            /// <summary>
            /// These values are stored as ints in the PriceListInfoField_i keys, so the implicit
            /// numbering from Amount as 0 to LastTradingDate as 16 must stay. Inserting or
            /// reordering members changes which field a saved number means.
            /// </summary>
            Amount,

            Country,
            Currency,
            Description,
            Exchange,
            InstrumentType,
            LotSize,
            NetPositionNotification,

            Symbol,
            TradeMakerNotification,

            DateDate,
            EnableTrading,
            Provider,
            MarketName,
            InstrumentGroupName,
            Spread,
            LastTradingDate
        }
    }
}
