/*
 * Shows trade blotter items in a grid, with nested types that turn each item into cell values,
 * display text, icons and export text. Items live in a dictionary keyed by Key, and the view model
 * reads from that dictionary's live Values collection. The view model has to be told about every
 * add, change or removal. AddOrUpdateTrades runs in a fixed order: it sorts the incoming list,
 * links partial fills through a PartiallyFilledOrdersMap, merges the items into the dictionary,
 * notifies the view model, and then recomputes which data-dependent columns are shown. The map is
 * shared with the view model's linkage provider and with the instrument type icon formatter, so
 * both see the same parent/child links. The data-dependent column visibility takes effect only
 * after SetGridState has been given a non-null state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// The grid itself is the inherited GridView. Every column's DataPropertyName is a
    /// TradeBlotterGridColumn name, which the accessor below parses back into the enum.
    /// </summary>
    public class TradeBlotterGridView : GridViewUserControl
    {
        /// <summary>
        /// Resolves a cell value by parsing the property name into TradeBlotterGridColumn and
        /// switching on it. A name that is not an enum member makes Enum.Parse throw before the
        /// base accessor is reached. Only enum members without a case here fall through to the base
        /// implementation.
        /// </summary>
        private class TradeBlotterItemAccessor : PropertyDescriptorAccessor<TradeBlotterModelItem>
        {
            /// <summary>
            /// Caches each parsed name so the parse happens once per distinct property name for
            /// this accessor instance, not once per cell read.
            /// </summary>
            private readonly Dictionary<string, TradeBlotterGridColumn> _enumCache = new Dictionary<string, TradeBlotterGridColumn>();
            public override object GetValueTyped(TradeBlotterModelItem tradeBlotterItem, string propertyName)
            {
                TradeBlotterGridColumn columnEnum;
                if (!_enumCache.TryGetValue(propertyName, out columnEnum))
                {
                    // Enum.Parse without the ignoreCase argument is case-sensitive, so the
                    // property name must match the member name exactly.
                    columnEnum = (TradeBlotterGridColumn)Enum.Parse(typeof(TradeBlotterGridColumn), propertyName);
                    _enumCache.Add(propertyName, columnEnum);
                }

                switch (columnEnum)
                {
                    case TradeBlotterGridColumn.Key:
                        return tradeBlotterItem.Key;
                    case TradeBlotterGridColumn.ExpiryDate:
                        return tradeBlotterItem.ExpiryDate;
                    case TradeBlotterGridColumn.StrikePrice:
                        return tradeBlotterItem.StrikePrice;
                    case TradeBlotterGridColumn.Swap:
                        return tradeBlotterItem.Swap;
                    case TradeBlotterGridColumn.Market:
                        // Market and InstrumentCategory return the same value. The two columns
                        // differ only in how they are configured and formatted.
                        return tradeBlotterItem.InstrumentCategory;
                    case TradeBlotterGridColumn.Instrument:
                    case TradeBlotterGridColumn.InstrumentTypeIcon:
                    case TradeBlotterGridColumn.Symbol:
                    case TradeBlotterGridColumn.Description:
                        // All four instrument columns get a fresh InstrumentColumnInfo built from
                        // the same instrument data and trade instrument, so each call allocates a
                        // new object.
                        return new InstrumentColumnInfo(tradeBlotterItem.InstrumentData, tradeBlotterItem.TradeInfo.Instrument, null);
                    case TradeBlotterGridColumn.InstrumentCategory:
                        return tradeBlotterItem.InstrumentCategory;
                    case TradeBlotterGridColumn.BuySell:
                    // Both buy/sell columns read the same property. The formatters on both columns
                    // cast it to BuySellTradeType, so it carries the trade type as well as the
                    // side.
                    case TradeBlotterGridColumn.BuySellType:
                        return tradeBlotterItem.BuySellType;
                    case TradeBlotterGridColumn.ClientId:
                        return tradeBlotterItem.ClientId;
                    case TradeBlotterGridColumn.ClientName:
                        return tradeBlotterItem.ClientName;
                    case TradeBlotterGridColumn.Account:
                        return tradeBlotterItem.Account;
                    case TradeBlotterGridColumn.Amount:
                        return tradeBlotterItem.Amount;
                    case TradeBlotterGridColumn.Price:
                        return tradeBlotterItem.OpenPrice;
                    case TradeBlotterGridColumn.ValueDate:
                        return tradeBlotterItem.ValueDate;
                    case TradeBlotterGridColumn.ExecutionTime:
                        return tradeBlotterItem.ExecutionTime;
                    case TradeBlotterGridColumn.ExecutionDate:
                        // The date is taken after converting to the display time zone, so it can
                        // differ from the stored date. For example, if the display zone is two
                        // hours ahead, an execution at 23:30 stored time becomes 01:30 and is
                        // grouped under the next day.
                        return Formatting.ConvertToDisplayTimeZone(tradeBlotterItem.ExecutionTime).Date;
                    case TradeBlotterGridColumn.UserId:
                        return tradeBlotterItem.UserId;
                    case TradeBlotterGridColumn.Exchange:
                        return tradeBlotterItem.Exchange;
                    case TradeBlotterGridColumn.Sector:
                        // A missing sector yields null instead of throwing, so the cell is blank.
                        return tradeBlotterItem.Sector != null ? tradeBlotterItem.Sector.ShortDescription : null;
                    case TradeBlotterGridColumn.PositionId:
                        return tradeBlotterItem.PositionId;
                    case TradeBlotterGridColumn.OrderId:
                        return tradeBlotterItem.OrderId;
                    case TradeBlotterGridColumn.TotalCost:
                        // A zero total cost becomes null so the cell is blank. NullIsZeroComparer
                        // maps null back to 0 when sorting, and TotalCostFormatter returns null
                        // for null.
                        return tradeBlotterItem.TotalCost == 0 ? (double?)null : tradeBlotterItem.TotalCost;
                    case TradeBlotterGridColumn.LowerBarrier:
                        return tradeBlotterItem.LowerBarrier;
                    case TradeBlotterGridColumn.UpperBarrier:
                        return tradeBlotterItem.UpperBarrier;
                    case TradeBlotterGridColumn.CallPut:
                        return tradeBlotterItem.PutCall;
                    case TradeBlotterGridColumn.OptionType:
                        return tradeBlotterItem.OptionType;
                    case TradeBlotterGridColumn.Country:
                        // InstrumentData is dereferenced without a null check here and in
                        // CountryName below, so both columns assume every item has instrument
                        // data.
                        return tradeBlotterItem.InstrumentData.Country;
                    case TradeBlotterGridColumn.CountryName:
                        return Formatting.CountryName(tradeBlotterItem.InstrumentData);
                    default:
                        return base.GetValueTyped(tradeBlotterItem, propertyName);
                }
            }
        }

        /// <summary>
        /// Base for formatters that need the row's item. A null model object returns the raw value
        /// unchanged. A model object of another type reaches InternalFormatValue as a null item,
        /// because of the "as" cast.
        /// </summary>
        private abstract class TradeBlotterItemFormatter : IGridItemPropertyFormatter
        {
            public object FormatValue(object propertyValue, object modelObject)
            {
                if (modelObject == null)
                {
                    return propertyValue;
                }
                var tradeBlotterItem = modelObject as TradeBlotterModelItem;
                return InternalFormatValue(propertyValue, tradeBlotterItem);
            }

            protected abstract object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem);
        }

        /// <summary>
        /// Used on the BuySellType column, which serves as the grouping column for BuySell. Normal
        /// trades show the past-tense side, Exercise and Assigned show the past-tense trade type,
        /// and any other trade type gives null. Because this formatter does not derive from
        /// TradeBlotterItemFormatter, it runs even when the model object is null.
        /// </summary>
        private class TradeTypeFormatter : IGridItemPropertyFormatter
        {
            public object FormatValue(object propertyValue, object modelObject)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                var buySellTradeType = (BuySellTradeType)propertyValue;
                switch (buySellTradeType.TradeType)
                {
                    case TradeType.Normal:
                        return StringHelper.GetStringPastTense(buySellTradeType.BuySellType);
                    case TradeType.Exercise:
                    case TradeType.Assigned:
                        return StringHelper.GetStringPastTense(buySellTradeType.TradeType);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Turns the PutCallType value into its display string. A null value (no put/call) gives a
        /// blank cell.
        /// </summary>
        private class PutCallTypeFormatter : TradeBlotterItemFormatter
        {
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem openOrder)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                return StringHelper.GetString((PutCallType)propertyValue);
            }
        }

        /// <summary>
        /// Detail text for the BuySell column. Normal trades are delegated to
        /// BuySellDetailFormatter, which can append open/close text. Exercise and Assigned are
        /// delegated to AssignedExercisedDetailFormatter. Unknown trade types give null.
        /// </summary>
        private class TradeTypeDetailFormatter : TradeBlotterItemFormatter
        {
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                var buySellTradeType = (BuySellTradeType)propertyValue;
                switch (buySellTradeType.TradeType)
                {
                    case TradeType.Normal:
                        // A new formatter is created on every call. Both delegate formatters hold
                        // no fields, so nothing carries over between calls.
                        var buySellDetailFormatter = new BuySellDetailFormatter();
                        return buySellDetailFormatter.FormatValue(buySellTradeType.BuySellType, tradeBlotterItem);
                    case TradeType.Exercise:
                    case TradeType.Assigned:
                        var assignedExercisedDetailFormatter = new AssignedExercisedDetailFormatter();
                        return assignedExercisedDetailFormatter.FormatValue(buySellTradeType.TradeType, tradeBlotterItem);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Wraps the icon column's original formatter so that only parent rows of a partial-fill
        /// group show the instrument type icon. Child fill rows and null values get null.
        /// </summary>
        private class InstrumentTypeIconPartialFillsFormatter : TradeBlotterItemFormatter
        {
            /// <summary>
            /// This is the formatter the column had before it was wrapped in CreateColumns. Parent
            /// rows are passed to it unchanged.
            /// </summary>
            private readonly IGridItemPropertyFormatter _originalFormatter;
            private readonly PartiallyFilledOrdersMap _partiallyFilledOrdersMap;

            public InstrumentTypeIconPartialFillsFormatter(IGridItemPropertyFormatter originalFormatter, PartiallyFilledOrdersMap partiallyFilledOrdersMap)
            {
                if (originalFormatter == null)
                {
                    throw new ArgumentNullException("originalFormatter");
                }
                if (partiallyFilledOrdersMap == null)
                {
                    throw new ArgumentNullException("partiallyFilledOrdersMap");
                }
                _originalFormatter = originalFormatter;
                _partiallyFilledOrdersMap = partiallyFilledOrdersMap;
            }

            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                object result = null;
                // The null check comes first, so the map is not consulted for empty cells.
                if (propertyValue != null && IsParentModelItem(tradeBlotterItem))
                {
                    result = _originalFormatter.FormatValue(propertyValue, tradeBlotterItem);
                }
                return result;
            }

            private bool IsParentModelItem(TradeBlotterModelItem item)
            {
                // An item counts as a parent when the map returns no parent for it. This relies on
                // the item's Id having an entry, which BuildUpPartialFillsLinkageCache adds for
                // every item passed through AddOrUpdateTrades.
                return _partiallyFilledOrdersMap[item.Id].GetParentItem(item) == null;
            }
        }

        /// <summary>
        /// Formats total cost as a currency amount and picks the currency by instrument type. The
        /// three option types use the instrument's trade currency, and everything else uses the
        /// instrument's own currency.
        /// </summary>
        private class TotalCostFormatter : TradeBlotterItemFormatter
        {
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                string currency;
                switch (tradeBlotterItem.InstrumentType)
                {
                    case InstrumentTypes.OptionsIndex:
                    case InstrumentTypes.OptionsStock:
                    case InstrumentTypes.OptionsFuture:
                        currency = tradeBlotterItem.InstrumentData.GetTradeCurrency();
                        break;
                    default:
                        currency = tradeBlotterItem.InstrumentData.Currency;
                        break;
                }
                // If the instrument gives an empty or null currency, the item's own Currency is
                // used, so the amount is still labelled.
                if (string.IsNullOrEmpty(currency))
                {
                    currency = tradeBlotterItem.Currency;
                }
                // The accessor returns a boxed double? with a value (nulls were handled above).
                // Boxing a nullable that has a value boxes the underlying double, so this unboxing
                // cast succeeds.
                return Formatting.FormatCurrency((double)propertyValue, currency);
            }
        }

        /// <summary>
        /// Formats a price with the instrument's market format when instrument data is valid.
        /// Otherwise it falls back to the trade's decimal count.
        /// </summary>
        private class PriceFormatter : TradeBlotterItemFormatter
        {
            private readonly bool _showPercentage;
            /// <summary>
            /// Passing false stops the Per100 division. The barrier columns are built this way,
            /// while Swap and the export wrapper use the default true.
            /// </summary>
            public PriceFormatter(bool showPercentage = true)
            {
                _showPercentage = showPercentage;
            }
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                var val = (double)propertyValue;
                var instrumentData = tradeBlotterItem.InstrumentData;
                if (instrumentData != null && instrumentData.IsValid)
                {
                    // When Per100 survives GetFormatFlags, the value is divided before formatting.
                    // For example, 9850 becomes 98.5 and is then formatted with the instrument's
                    // market format.
                    if ((GetFormatFlags(instrumentData) & PriceFormatFlags.Per100) > 0)
                    {
                        val = val / 100;
                    }

                    return Formatting.FormatMarketPrice(val, instrumentData);
                }

                // Without valid instrument data no Per100 scaling happens, and the raw value is
                // shown with TradeInfo.Decimals places.
                return Formatting.FormatPrice(val, tradeBlotterItem.TradeInfo.Decimals);
            }

            protected PriceFormatFlags GetFormatFlags(InstrumentData instrumentData)
            {
                PriceFormatFlags priceFormatFlags;
                priceFormatFlags = Prices.PriceAid.GetFormatFlagsFromInstrumentData(instrumentData);

                // This may have been requested though the control, so make change acccordingly
                if (!_showPercentage)
                {
                    // Clears only the Per100 bit and keeps any other flags from the instrument.
                    priceFormatFlags &= ~PriceFormatFlags.Per100;
                }

                return priceFormatFlags;
            }
        }

        /// <summary>
        /// Used only for the Price column in exports. It unwraps the DoublePriceWrapper held in the
        /// cell and formats the inner double with a default PriceFormatter, so Per100 scaling
        /// applies.
        /// </summary>
        private class DoublePriceWrapperExportFormatter : TradeBlotterItemFormatter
        {
            private readonly PriceFormatter _priceFormatter = new PriceFormatter();

            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                var doublePriceWrapper = (DoublePriceWrapper<TradeBlotterModelItem>)propertyValue;
                return _priceFormatter.FormatValue(doublePriceWrapper.Value, tradeBlotterItem);
            }
        }

        /// <summary>
        /// A single instance of this formatter is kept in _strikePriceFormatter, so that
        /// ProvideInstrumentHandler can hand it an instrument handler after the columns have been
        /// built.
        /// </summary>
        private class StrikePriceFormatter : TradeBlotterItemFormatter
        {
            public IInstrumentHandler InstrumentHandler { get; set; }

            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                // This formatter checks for a null item itself, because the base class passes a
                // null item through when the model object is of another type.
                if (propertyValue == null || tradeBlotterItem == null)
                {
                    return null;
                }

                var val = (double)propertyValue;
                var instrumentData = tradeBlotterItem.InstrumentData;
                // A NaN strike or missing/invalid instrument data gives a blank cell instead of a
                // formatted NaN.
                if (double.IsNaN(val) || instrumentData == null || !instrumentData.IsValid)
                {
                    return null;
                }

                // When the underlying instrument can be resolved, the strike is formatted with the
                // underlying's price format rather than the option's own.
                var underlyingInstrument = UnderlyingInstrument(instrumentData);
                if (underlyingInstrument == null || !underlyingInstrument.IsValid)
                {
                    return Formatting.FormatStrikePrice(val, instrumentData); // Cannot resolve underlying so format strike price the old way
                }

                return Formatting.FormatStrikePrice(val, underlyingInstrument);
            }

            private InstrumentData UnderlyingInstrument(InstrumentData instrumentData)
            {
                // A base Uic of -1, or no handler supplied yet, means no lookup is made, so the
                // strike falls back to the option's own instrument format.
                if (InstrumentHandler == null || instrumentData.BaseInstrumentUic == -1)
                {
                    return null;
                }
                return InstrumentHandler.GetInstrument(instrumentData.BaseInstrumentUic, instrumentData.BaseInstrumentType);
            }
        }

        /// <summary>
        /// Ignores the cell value and picks the flag image by the instrument's country code from
        /// the shared icon list. No item or an empty country gives no image.
        /// </summary>
        private class CountryIconFormatter : IGridItemPropertyFormatter
        {
            public object FormatValue(object propertyValue, object modelObject)
            {
                var tradeBlotterItem = modelObject as TradeBlotterModelItem;
                if (tradeBlotterItem != null && !string.IsNullOrEmpty(tradeBlotterItem.InstrumentData.Country))
                {
                    var index = ClientStation.Resources.GetCountryIconIndex(tradeBlotterItem.InstrumentData.Country);
                    return ClientStation.Resources.Icons.Images[index];
                }
                return null;
            }
        }

        /// <summary>
        /// The tooltip is the country name from the instrument data. It is shown whenever the row
        /// is a trade blotter item, even if the country is empty.
        /// </summary>
        private class CountryColumnTooltipFormatter : IGridItemPropertyFormatter
        {
            public object FormatValue(object propertyValue, object modelObject)
            {
                var tradeBlotterItem = modelObject as TradeBlotterModelItem;
                if (tradeBlotterItem != null)
                {
                    return Formatting.CountryName(tradeBlotterItem.InstrumentData);
                }
                return null;
            }
        }

        /// <summary>
        /// Past-tense buy/sell text. For option instruments, a space and the item's OpenClose text
        /// are appended.
        /// </summary>
        private class BuySellDetailFormatter : TradeBlotterItemFormatter
        {
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                var val = StringHelper.GetStringPastTense((BuySellType)propertyValue);
                // This is a bitwise flag test: any overlap between the instrument type and either
                // option flag counts as an option.
                if ((tradeBlotterItem.TradeInfo.Instrument.Type & (InstrumentTypes.OptionsFx | InstrumentTypes.Option)) != 0)
                {
                    val = val + " " + StringHelper.GetString(tradeBlotterItem.OpenClose);
                }

                return val;
            }
        }

        private class AssignedExercisedDetailFormatter : TradeBlotterItemFormatter
        {
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                return StringHelper.GetStringPastTense((TradeType)propertyValue);
            }
        }

        /// <summary>
        /// Turns the OptionType value into its display string. A null value gives a blank cell.
        /// </summary>
        private class OptionTypeFormatter : TradeBlotterItemFormatter
        {
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem modelItem)
            {
                if (propertyValue == null)
                {
                    return null;
                }

                return StringHelper.GetString((OptionType)propertyValue);
            }
        }

        /// <summary>
        /// Convert.ToString returns an empty string for null, so this formatter never returns null.
        /// This differs from the other formatters in this file.
        /// </summary>
        private class CountryNameFormatter : TradeBlotterItemFormatter
        {
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem modelItem)
            {
                return Convert.ToString(propertyValue);
            }
        }

        /// <summary>
        /// Amounts are shown with two decimals only when the item allows decimals and the value
        /// really has a fractional part. For example, with decimals allowed, 1500.25 is formatted
        /// with the (2, 2) arguments and 1500 with (0, 16).
        /// </summary>
        private class TradeAmountFormatter : TradeBlotterItemFormatter
        {
            protected override object InternalFormatValue(object propertyValue, TradeBlotterModelItem tradeBlotterItem)
            {
                if (propertyValue == null)
                {
                    return null;
                }
                bool isAmountWithDecimal = tradeBlotterItem.AllowAmountDecimals
                                           && Math.Abs((double)propertyValue - Math.Truncate((double)propertyValue)) > double.Epsilon;
                return Formatting.FormatAmount((double)propertyValue, isAmountWithDecimal ? 2 : 0, isAmountWithDecimal ? 2 : 16);
            }
        }

        /// <summary>
        /// Pairs a column with a predicate. The column's dynamic visibility is on when at least one
        /// item satisfies the predicate. Field is the enum name, which is also the key used in
        /// GridView.DynamicFieldVisibility.
        /// </summary>
        private class VisibilitySettings
        {
            private readonly TradeBlotterGridColumn _field;
            private readonly Func<TradeBlotterModelItem, bool> _func;
            public VisibilitySettings(TradeBlotterGridColumn field, Func<TradeBlotterModelItem, bool> func)
            {
                _field = field;
                _func = func;
            }

            public string Field
            {
                get { return _field.ToString(); }
            }

            public Func<TradeBlotterModelItem, bool> Func
            {
                get { return _func; }
            }
        }

        /// <summary>
        /// Columns whose on-screen formatter is copied onto the export view by
        /// CustomiseExportViewForHtml. Country is handled separately there and gets the CountryName
        /// formatter, so the export shows text instead of an icon.
        /// </summary>
        private static readonly TradeBlotterGridColumn[] s_forceFormatColumns =
        {
            TradeBlotterGridColumn.Instrument,
            TradeBlotterGridColumn.BuySell,
            TradeBlotterGridColumn.Symbol,
            TradeBlotterGridColumn.Description,
            TradeBlotterGridColumn.ValueDate,
            TradeBlotterGridColumn.ExecutionDate,
            TradeBlotterGridColumn.ExecutionTime,
            TradeBlotterGridColumn.ExpiryDate,
            TradeBlotterGridColumn.TotalCost,
            TradeBlotterGridColumn.Exchange,
            TradeBlotterGridColumn.Country,
            TradeBlotterGridColumn.Price
        };

        /// <summary>
        /// The view model's DataSource is this dictionary's Values collection, which is a live
        /// view. Entries added or removed here are seen by the view model, but only after the
        /// matching ItemsAdded, ItemsRemoved or ItemPropertyChanged call.
        /// </summary>
        private readonly Dictionary<string, TradeBlotterModelItem> _tradeBlotterItems = new Dictionary<string, TradeBlotterModelItem>();
        /// <summary>
        /// A single map, shared with the view model's linkage provider (set in the constructor) and
        /// the instrument type icon formatter. Clearing it affects all three.
        /// </summary>
        private readonly PartiallyFilledOrdersMap _partiallyFilledOrdersMap = new PartiallyFilledOrdersMap();
        private readonly TradeBlotterGridView.StrikePriceFormatter _strikePriceFormatter = new TradeBlotterGridView.StrikePriceFormatter();

        private GridViewAutoGrouper _autoGrouper;
        /// <summary>
        /// Kept so the column can be resized when grouping changes.
        /// </summary>
        private GridViewColumn _executionTimeColumn;
        private readonly ObjectViewModel<TradeBlotterModelItem> _viewModel;
        private readonly GridViewItemHighlighter _itemHighlighter;
        /// <summary>
        /// Created in CreateColumns and released in Dispose.
        /// </summary>
        private AssociatedColumnsSortHelper _marketIconSortHelper;
        private readonly TradeBlotterGridView.VisibilitySettings[] _columnsSettings;
        private bool _userClickedGroupDefaultButton;
        /// <summary>
        /// Stays false until SetGridState receives a non-null state. Until then
        /// UpdateColumnsVisibility does nothing, so dynamic columns keep the visibility they were
        /// created with.
        /// </summary>
        private bool _isStateSet;

        public TradeBlotterGridView()
        {
            // The view model is built before CreateColumns because the execution time column's
            // DynamicDateFormatter and the market icon sort helper both take it.
            // RowKeyPropertyName "Key" matches the dictionary's key.
            _viewModel = new ObjectViewModel<TradeBlotterModelItem>(new TradeBlotterItemAccessor())
            {
                RowCountMethod = RowCountMethod.IncludeDescendentSiblingGroups,
                DataSource = _tradeBlotterItems.Values,
                RowKeyPropertyName = "Key"
            };

            // Must be assigned before CreateColumns, which passes GridView.ViewModel to
            // AssociatedColumnsSortHelper.
            GridView.ViewModel = _viewModel;

            GridView.AllowUserToDragRows = true;
            GridView.AllowUserToOrderColumns = true;
            GridView.EmptyGridFilteredMessage = Strings.EmptyFiltrationResultMessage;
            GridView.RowDragged += GridView_RowDragged;
            GridView.PersistenceStateChanged += GridView_PersistenceStateChanged;
            GridView.ClipboardDataConstructed += GridView_ClipboardDataConstructed;

            _viewModel.ViewModelChanged += ViewModel_ViewModelChanged;
            // The linkage provider reads the same partial-fill map that AddOrUpdateTrades fills,
            // which lets the view model nest child fills under their parent rows.
            _viewModel.ItemLinkageProvider = new PartiallyFilledOrderLinkageProvider(_partiallyFilledOrdersMap);

            CreateColumns();

            _itemHighlighter = new GridViewItemHighlighter(GridView);

            // Six data-dependent columns. For example, the TotalCost column is shown only while at
            // least one item has a nonzero total cost, and the UserId column only while some item
            // has a UserId.
            _columnsSettings = new[]
            {
                new VisibilitySettings(TradeBlotterGridColumn.UserId, item => item.UserId.HasValue), 
                new VisibilitySettings(TradeBlotterGridColumn.Exchange, item => item.Exchange != null && !string.IsNullOrEmpty(item.Exchange.ExchangeName)), 
                new VisibilitySettings(TradeBlotterGridColumn.Sector, item => item.Sector != null && item.Sector.Id != -1), 
                new VisibilitySettings(TradeBlotterGridColumn.OrderId, item => item.OrderId.HasValue), 
                new VisibilitySettings(TradeBlotterGridColumn.PositionId, item => item.PositionId.HasValue), 
                new VisibilitySettings(TradeBlotterGridColumn.TotalCost, item => item.TotalCost != 0)
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The sort helper is created in CreateColumns. The null check covers disposal
                // before it exists.
                if (_marketIconSortHelper != null)
                {
                    _marketIconSortHelper.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every column and the links between them: the grouped instrument detail column,
        /// associated grouping columns, the auto-grouper and custom formatters or comparers. Some
        /// later members look these columns up by their enum names.
        /// </summary>
        private void CreateColumns()
        {
            var instrumentTypeColumn = GridViewDomainObjectConfig.InstrumentTypeIcon.CreateColumn(TradeBlotterGridColumn.InstrumentTypeIcon);
            GridView.Columns.Add(instrumentTypeColumn);
            // The column is created first so its default formatter can be wrapped. Parent rows
            // still get the original icon formatting.
            instrumentTypeColumn.Formatter = new InstrumentTypeIconPartialFillsFormatter(
                instrumentTypeColumn.Formatter, _partiallyFilledOrdersMap);

            var marketIconColumn = GridViewDomainObjectConfig.Market.CreateColumn(TradeBlotterGridColumn.Market);
            GridView.Columns.Add(marketIconColumn);
            // Links sorting of the market icon column with the instrument type column.
            _marketIconSortHelper = new AssociatedColumnsSortHelper(marketIconColumn, instrumentTypeColumn, GridView.ViewModel, GridView);

            GridView.Columns.Add(GridViewDomainObjectConfig.Instrument.CreateColumn(TradeBlotterGridColumn.Instrument));
            GridView.Columns.Add(GridViewDomainObjectConfig.Symbol.CreateColumn(TradeBlotterGridColumn.Symbol));
            GridView.Columns.Add(GridViewDomainObjectConfig.Description.CreateColumn(TradeBlotterGridColumn.Description));

            // A parent header that holds the option and barrier detail columns added below. It
            // cannot be chosen for grouping.
            var instrumentInfo = new GridViewGroupedColumn
            {
                Name = Strings.InstrumentDetailsColumn,
                HeaderText = Strings.InstrumentDetailsColumn,
                AppearsInGroupSelector = false
            };
            GridView.Columns.Add(instrumentInfo);

            // The option, call/put and strike columns format enum or price values that can be null
            // for non-option trades, so their formatters return null in that case.
            var optionColumn = GridViewConfigHelper.CreateColumn(Strings.OptionColumn, TradeBlotterGridColumn.OptionType, ColumnSetting.None, format: new OptionTypeFormatter());
            var callPutColumn = GridViewConfigHelper.CreateColumn(Strings.CallPutColumn, TradeBlotterGridColumn.CallPut, ColumnSetting.None, format: new PutCallTypeFormatter());
            var strikeColumn = GridViewConfigHelper.CreateColumn(Strings.StrikeColumn, TradeBlotterGridColumn.StrikePrice, format: _strikePriceFormatter);
            var expiryDateColumn = GridViewConfigHelper.CreateColumn(Strings.ExpiryDateColumn, TradeBlotterGridColumn.ExpiryDate, format: new DateFormatter(DateTimeFormatFlags.DateHideCurrentYear));

            var swapColumn = GridViewConfigHelper.CreateColumn(Strings.SwapPriceColumn, TradeBlotterGridColumn.Swap, format: new PriceFormatter());
            var lowerBarrierColumn = GridViewConfigHelper.CreateColumn(Strings.LowerBarrierColumn, TradeBlotterGridColumn.LowerBarrier, format: new PriceFormatter(false));
            var upperBarrierColumn = GridViewConfigHelper.CreateColumn(Strings.UpperBarrierColumn, TradeBlotterGridColumn.UpperBarrier, format: new PriceFormatter(false));

            instrumentInfo.Columns.Add(optionColumn);

            instrumentInfo.Columns.Add(callPutColumn);
            instrumentInfo.Columns.Add(strikeColumn);
            instrumentInfo.Columns.Add(expiryDateColumn);
            instrumentInfo.Columns.Add(swapColumn);
            instrumentInfo.Columns.Add(lowerBarrierColumn);
            instrumentInfo.Columns.Add(upperBarrierColumn);

            instrumentInfo.CompatibleColumns.Add(new GridViewGroupedColumn.CompatibleColumnPair { ColumnOne = strikeColumn, ColumnTwo = swapColumn });

            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ClientIdColumn, TradeBlotterGridColumn.ClientId, ColumnSetting.None));
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ClientNameColumn, TradeBlotterGridColumn.ClientName, ColumnSetting.None));
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.AccountColumn, TradeBlotterGridColumn.Account, ColumnSetting.None));
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.ValueDateColumn, TradeBlotterGridColumn.ValueDate, format: new DateFormatter(DateTimeFormatFlags.DateHideCurrentYear), tooltip: new DateTimeTooltipFormatter(DateTimeFormatType.Short, DateTimeToolTipType.TimeZoneOnly)));

            // Sorts by BuySell, while grouping goes through the BuySellType column linked below.
            // ApplyBuySellColumnSortToGroupIfPresent keeps the two in the same order.
            var buySellCol = GridViewConfigHelper.CreateColumn(Strings.BuySellColumn, TradeBlotterGridColumn.BuySell,
                ColumnSetting.Sortable,
                format: new TradeTypeDetailFormatter());
            buySellCol.SortFormattedValues = true;
            GridView.Columns.Add(buySellCol);

            var buySellTypeCol = GridViewConfigHelper.CreateColumn(Strings.BuySellColumn, TradeBlotterGridColumn.BuySellType,
                ColumnSetting.Visible | ColumnSetting.AvailableInColumnSelector,
                format: new TradeTypeFormatter());
            GridView.Columns.Add(buySellTypeCol);
            // Grouping on the detailed buy/sell column is redirected to the simpler BuySellType
            // column. SetGridState also renames stored BuySell group descriptions to BuySellType.
            buySellCol.AssociatedGroupingColumn = buySellTypeCol;

            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.AmountColumn, TradeBlotterGridColumn.Amount,
                format: new TradeAmountFormatter()));

            var priceColumn = GridViewConfigHelper.CreatePriceColumn(Strings.PriceColumn, TradeBlotterGridColumn.Price);
            // Removes the price column's default tooltip.
            priceColumn.TooltipTextFormatter = null;
            GridView.Columns.Add(priceColumn);

            // The formatter is given the view model and the ExecutionDate property name, so the
            // execution time display can depend on the date as well as the time.
            _executionTimeColumn = GridViewConfigHelper.CreateColumn(Strings.ExecutionTimeColumn, TradeBlotterGridColumn.ExecutionTime,
                format: new DynamicDateFormatter(_viewModel, TradeBlotterGridColumn.ExecutionDate.ToString()),
                tooltip: new DateTimeTooltipFormatter(DateTimeFormatType.Time, DateTimeToolTipType.Full));
            GridView.Columns.Add(_executionTimeColumn);

            // A hidden, non-selectable column holding the display-zone date. It starts in
            // descending order and is the grouping column for execution time.
            var executionDateColumn = new GridViewTextBoxColumn
                    {
                        Name = "ExecutionDate",
                        HeaderText = Strings.ExecutionDateColumn,
                        DataPropertyName = TradeBlotterGridColumn.ExecutionDate.ToString(),
                        Visible = false,
                        Formatter = new DateFormatter(),
                        AppearsInColumnSelector = false,
                        InitialSortOrder = SortOrder.Descending
                    };

            GridView.Columns.Add(executionDateColumn);
            _executionTimeColumn.AssociatedGroupingColumn = executionDateColumn;

            _autoGrouper = new GridViewAutoGrouper(GridView);
            // Ties execution time to the hidden date column, so automatic grouping for execution
            // time uses the date.
            _autoGrouper.AddAutoGroup(_executionTimeColumn, executionDateColumn);

            var userIdColumn = GridViewConfigHelper.CreateColumn(Strings.UserIdColumn, TradeBlotterGridColumn.UserId, ColumnSetting.None);
            GridView.Columns.Add(userIdColumn);
            var totalCostColumn = GridViewConfigHelper.CreateColumn(Strings.TotalCostColumn, TradeBlotterGridColumn.TotalCost, format: new TotalCostFormatter());
            // The accessor returns null for a zero total cost, so this comparer treats null as 0
            // and blank cells sort together with zero values.
            totalCostColumn.PropertyConfig = new PropertyConfig { SortValueComparer = NullIsZeroComparer };
            GridView.Columns.Add(totalCostColumn);

            var countryNameColumn = GridViewConfigHelper.CreateImageColumn(TradeBlotterGridColumn.CountryName,
                ColumnSetting.Visible | ColumnSetting.AvailableInColumnSelector,
                format: new CountryNameFormatter());
            // The column is created with Visible in its settings and then hidden. It stays in the
            // column selector and serves as the country column's grouping column and as the source
            // of the export formatter.
            countryNameColumn.Visible = false;
            countryNameColumn.DisplayTextForColumnSelector = ClientStation.Strings.ColumnHeadingCountry;
            GridView.Columns.Add(countryNameColumn);
            // The visible country column shows a flag with the name as tooltip. Grouping goes
            // through the name column.
            var countryColumn = GridViewConfigHelper.CreateImageColumn(TradeBlotterGridColumn.Country, format: new CountryIconFormatter(), tooltip: new CountryColumnTooltipFormatter());
            countryColumn.AssociatedGroupingColumn = countryNameColumn;
            countryColumn.DisplayTextForColumnSelector = ClientStation.Strings.ColumnHeadingCountry;
            countryColumn.Width = 20;
            countryColumn.CellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            countryColumn.CellStyle.ImageScalingMode = ImageScalingMode.None;
            GridView.Columns.Add(countryColumn);

            var exchangeColumn = GridViewDomainObjectConfig.Exchange.CreateColumn(TradeBlotterGridColumn.Exchange);
            // The exchange column cannot be sorted.
            exchangeColumn.SortMode = GridViewColumnSortMode.NotSortable;
            exchangeColumn.Width = 70;
            GridView.Columns.Add(exchangeColumn);

            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingSector, TradeBlotterGridColumn.Sector, ColumnSetting.None));

            var positionIdColumn = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingPositionId, TradeBlotterGridColumn.PositionId);
            GridView.Columns.Add(positionIdColumn);
            var orderIdColumn = GridViewConfigHelper.CreateColumn(Strings.OrderIdColumn, TradeBlotterGridColumn.OrderId);
            GridView.Columns.Add(orderIdColumn);
        }

        /// <summary>
        /// Both values must be boxed doubles or null, otherwise the cast throws
        /// InvalidCastException. Null counts as 0, so comparing null with 5.0 is 0.CompareTo(5.0),
        /// which gives -1.
        /// </summary>
        private int NullIsZeroComparer(object propertyValue1, object modelObject1, object propertyValue2, object modelObject2)
        {
            var value1 = (double?)propertyValue1 ?? 0;
            var value2 = (double?)propertyValue2 ?? 0;
            return value1.CompareTo(value2);
        }

        /// <summary>
        /// Can be called at any time. Only strike cells formatted afterwards can use the handler to
        /// resolve the underlying.
        /// </summary>
        public void ProvideInstrumentHandler(IInstrumentHandler instrumentHandler)
        {
            _strikePriceFormatter.InstrumentHandler = instrumentHandler;
        }

        /// <summary>
        /// Looks the column up by the enum name. An unknown name is ignored. Besides hiding the
        /// column, it removes it from both selectors so the user cannot bring it back.
        /// </summary>
        public void HideColumn(TradeBlotterGridColumn field)
        {
            var gridViewColumn = GridView.Columns.GetByDataPropertyName(field.ToString());
            if (gridViewColumn != null)
            {
                gridViewColumn.Visible = false;
                gridViewColumn.AppearsInColumnSelector = false;
                gridViewColumn.AppearsInGroupSelector = false;
            }
        }

        public void HighlightItem(TradeBlotterModelItem item)
        {
            // The default key is the item's Key with a "P-" prefix. It is replaced when the item's
            // Id is in the partial-fill map, and every item that went through AddOrUpdateTrades
            // has an entry there.
            var key = string.Format("P-{0}", item.Key);
            if (_partiallyFilledOrdersMap.ContainsKey(item.Id))
            {
                // The key of the item that GetParentItem returns for this item is used, so the
                // highlighter targets that row.
                key = _partiallyFilledOrdersMap[item.Id].GetParentItem(item).Key;
            }

            _itemHighlighter.HighlightItem(key);
        }

        /// <summary>
        /// These properties pass straight through to the item highlighter.
        /// </summary>
        public ItemHighlightDuration HighlightDuration
        {
            get { return _itemHighlighter.HighlightDuration; }
            set { _itemHighlighter.HighlightDuration = value; }
        }

        public bool HighlightFade
        {
            get { return _itemHighlighter.FadeHighlight; }
            set { _itemHighlighter.FadeHighlight = value; }
        }

        public Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.IGridViewModel ViewModel
        {
            get { return _viewModel; }
        }

        /// <summary>
        /// Does everything the HTML export does and also hides the Country column, so only the
        /// formatted country name remains.
        /// </summary>
        public override void CustomiseExportView(ExportView view)
        {
            CustomiseExportViewForHtml(view);

            view.SetColumnVisibility(TradeBlotterGridColumn.Country.ToString(), false);
        }

        public override void CustomiseExportViewForHtml(ExportView view)
        {
            // Each listed column gets its on-screen formatter in the export. Columns missing from
            // the grid are skipped.
            foreach (var forceFormatColumn in s_forceFormatColumns)
            {
                var column = GridView.GetColumnByName(forceFormatColumn.ToString());
                if (column != null)
                {
                    // Country takes the CountryName column's formatter and the country heading, so
                    // the export shows the name as text rather than an image.
                    if (forceFormatColumn == TradeBlotterGridColumn.Country)
                    {
                        var countryNameColumn = GridView.GetColumnByName(TradeBlotterGridColumn.CountryName.ToString());
                        view.GetColumnByName(forceFormatColumn.ToString()).CustomHeaderText = ClientStation.Strings.ColumnHeadingCountry;
                        view.SetColumnFormatter(forceFormatColumn.ToString(), countryNameColumn.Formatter);
                    }
                    else
                    {
                        view.SetColumnFormatter(forceFormatColumn.ToString(), column.Formatter);
                    }
                }
            }

            // These settings come after the loop and replace what it set for ExpiryDate and Price.
            // The icon column is hidden because an image has no export text.
            view.SetColumnVisibility(TradeBlotterGridColumn.InstrumentTypeIcon.ToString(), false);
            view.SetColumnFormatter(TradeBlotterGridColumn.ExpiryDate.ToString(), new DateFormatter(DateTimeFormatFlags.DateHideCurrentYear));
            view.SetColumnFormatter(TradeBlotterGridColumn.Price.ToString(), new DoublePriceWrapperExportFormatter());
        }

        /// <summary>
        /// The values are copied first because Values is a live view that Clear empties. The map is
        /// cleared too, so later adds rebuild partial-fill links from scratch.
        /// </summary>
        public virtual void RemoveAllTrades()
        {
            var itemsRemoved = new List<TradeBlotterModelItem>(_tradeBlotterItems.Values);
            _tradeBlotterItems.Clear();
            _partiallyFilledOrdersMap.Clear();
            _viewModel.ItemsRemoved(itemsRemoved);
        }

        public int DisplayRowTotal
        {
            // Rows folded into a parent are not counted. For example, 10 stored items with a
            // partial fill count of 3 give 7.
            get { return _tradeBlotterItems.Values.Count - _partiallyFilledOrdersMap.PartialFillCount; }
        }

        public int DisplayRowCount
        {
            // Adds up each top-level item's own displayed row count, so the result follows the
            // current grouping and nesting.
            get { return _viewModel.TopLevelItems.Sum(item => item.DisplayRowCount); }
        }

        /// <summary>
        /// The order matters. Linking runs first because it reorders the list, replaces entries and
        /// appends parents; merging then stores that final list; visibility is checked against the
        /// merged set. The caller's list is modified in place.
        /// </summary>
        public virtual void AddOrUpdateTrades(List<TradeBlotterModelItem> tradeList)
        {

            BuildUpPartialFillsLinkageCache(tradeList);
            StandardAddOrUpdateEpilogue(tradeList);
            UpdateColumnsVisibility();
        }

        private void BuildUpPartialFillsLinkageCache(List<TradeBlotterModelItem> tradeList)
        {
            var partiallyFilledOrderParents = new List<TradeBlotterModelItem>();
            // arrange models in such way that parent ModelItem will always precede its children
            tradeList.Sort((x, y) =>
                {
                    if (x.PositionId > y.PositionId)
                    {
                        return 1;
                    }
                    if (x.PositionId < y.PositionId)
                    {
                        return -1;
                    }
                    if (x.ExecutionTime > y.ExecutionTime)
                    {
                        return 1;
                    }
                    if (x.ExecutionTime < y.ExecutionTime)
                    {
                        return -1;
                    }
                    if (x.TotalCost > y.TotalCost)
                    {
                        return 1;
                    }
                    if (x.TotalCost < y.TotalCost)
                    {
                        return -1;
                    }

                    return 0;
                });

            for (var i = 0; i < tradeList.Count; i++)
            {
                var item = tradeList[i];
                PartiallyFilledOrdersInfo partialInfo;
                // The order is already known. ProcessModelItem may return an updated parent, which
                // is queued for update along with the item itself.
                if (_partiallyFilledOrdersMap.TryGetValue(item.Id, out partialInfo))
                {

                    // this order contains partial fills. We need to recalculate totals
                    var updatedParentItem = partialInfo.ProcessModelItem(item);
                    if (updatedParentItem != null)
                    {
                        partiallyFilledOrderParents.Add(updatedParentItem);
                    }

                    // The item stays in its own slot and is also appended, so it appears twice in
                    // the final list. StandardAddOrUpdateEpilogue adds it once and then finds its
                    // key on the second pass.
                    partiallyFilledOrderParents.Add(item);

                }
                else
                {
                    // First sighting of this Id. An entry is registered, and the list slot is
                    // replaced with what GetParentItem returns for the item.
                    partialInfo = new PartiallyFilledOrdersInfo(item);
                    _partiallyFilledOrdersMap.Add(item.Id, partialInfo);
                    tradeList[i] = partialInfo.GetParentItem(item);
                }
            }

            // The queued items are appended after the loop, so the loop never visits them.
            tradeList.AddRange(partiallyFilledOrderParents);
        }

        /// <summary>
        /// Existing keys are overwritten and reported as changed. New keys are stored and reported
        /// as added in one batch. ItemsAdded is called even when nothing was added.
        /// </summary>
        private void StandardAddOrUpdateEpilogue(IEnumerable<TradeBlotterModelItem> tradeList)
        {
            var addedList = new List<TradeBlotterModelItem>();
            var changedList = new List<TradeBlotterModelItem>();

            foreach (var tradeData in tradeList)
            {
                if (_tradeBlotterItems.ContainsKey(tradeData.Key))
                {
                    _tradeBlotterItems[tradeData.Key] = tradeData;
                    changedList.Add(tradeData);
                }
                else
                {
                    _tradeBlotterItems.Add(tradeData.Key, tradeData);
                    addedList.Add(tradeData);
                }
            }

            _viewModel.ItemsAdded(addedList);

            foreach (var item in changedList)
            {
                // An item listed twice in one batch is first added and then seen as changed. This
                // check avoids sending a property change for a row that was just added.
                if (!addedList.Contains(item))
                {
                    _viewModel.ItemPropertyChanged(item, null);
                }
            }
        }

        public List<TradeBlotterModelItem> GetSelectedItems()
        {
            var selectedTradeOrders = new List<TradeBlotterModelItem>();
            // The cast in foreach throws if the view model returns a selected object that is not a
            // TradeBlotterModelItem.
            foreach (TradeBlotterModelItem selectedItem in _viewModel.SelectedModelObjects)
            {
                selectedTradeOrders.Add(selectedItem);
            }

            return selectedTradeOrders;
        }

        public void SelectAll()
        {
            GridView.SelectAll();
        }

        public void CopySelectedItemsToClipboard()
        {
            GridView.CopySelectedItemsToClipboard();
        }

        private void GridView_PersistenceStateChanged(object sender, EventArgs e)
        {
            OnPersistenceStateChanged(e);
        }

        private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
        {
            // A dragged row carries the same selected-item data that is built for the clipboard.
            e.DragData = GridView.GetSelectedItemsForClipboard();
        }

        /// <summary>
        /// Besides the grid's own clipboard data, two arrays are added in selection order:
        /// instrument persist data and contract parameters. Index i of both arrays refers to the
        /// same selected trade.
        /// </summary>
        private void GridView_ClipboardDataConstructed(object sender, ClipboardDataConstructedArgs e)
        {
            SetDataToClipboard(e.ClipboardData);

            var instrumentInfoList = new List<InstrumentPersistData>();
            var contractParameters = new List<ContractParameters>();

            foreach (var selectedItem in GetSelectedItems())
            {
                instrumentInfoList.Add(selectedItem.InstrumentData.GetPersistData());
                contractParameters.Add(selectedItem.ContractParameters);
            }
            e.ClipboardData.SetData(instrumentInfoList.ToArray());
            e.ClipboardData.SetData(contractParameters.ToArray());
        }

        private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            // A change to sorting or grouping can leave the BuySellType group out of step with the
            // BuySell sort.
            if (e.ChangeType == ViewModelChangeType.SortChanged
                || e.ChangeType == ViewModelChangeType.GroupsChanged)
            {
                ApplyBuySellColumnSortToGroupIfPresent();
            }

            // After regrouping, an auto-sized execution time column is resized to fit its new
            // contents.
            if (e.ChangeType == ViewModelChangeType.GroupsChanged && _executionTimeColumn != null && _executionTimeColumn.IsAutoSized)
            {
                GridView.ResizeColumn(_executionTimeColumn);
            }
        }

        /// <summary>
        /// Copies the BuySell sort order onto the BuySellType group and reapplies the groups, but
        /// only when the two orders differ. If ApplyGroups raises GroupsChanged again, the orders
        /// now match, so the second pass makes no change.
        /// </summary>
        private void ApplyBuySellColumnSortToGroupIfPresent()
        {
            if (_viewModel == null || _viewModel.SortDescriptions == null || _viewModel.GroupDescriptions == null)
            {
                return;
            }
            var buySellSortDescription = _viewModel.SortDescriptions.GetSortDescriptionForProperty(TradeBlotterGridColumn.BuySell.ToString());
            var groupDescriptions = _viewModel.GroupDescriptions;
            var buySellTypeGroupDescription = groupDescriptions.GetGroupDescriptionByPropertyName(TradeBlotterGridColumn.BuySellType.ToString());
            if (buySellSortDescription != null
                && buySellTypeGroupDescription != null
                && buySellTypeGroupDescription.SortOrder != buySellSortDescription.SortOrder)
            {
                buySellTypeGroupDescription.SortOrder = buySellSortDescription.SortOrder;
                _viewModel.ApplyGroups(groupDescriptions);
            }
        }

        public GridViewState GetGridState()
        {
            return GridView.GetState();
        }

        public void SetGridState(GridViewState state)
        {
            // A null state is ignored entirely, and _isStateSet stays false.
            if (state != null)
            {   //this code for backwards compatibility can be removed after long enough
                if (state.GroupDescriptions != null)
                {
                    // Stored states may group by BuySell. The group is moved to BuySellType, which
                    // is the column grouping now uses.
                    var buySellGroupDescription = state.GroupDescriptions.GetGroupDescriptionByPropertyName(TradeBlotterGridColumn.BuySell.ToString());
                    if (buySellGroupDescription != null)
                    {
                        buySellGroupDescription.PropertyName = TradeBlotterGridColumn.BuySellType.ToString();
                    }
                }

                // All six dynamic columns are marked visible before the state is applied.
                // UpdateColumnsVisibility then hides the ones no item needs.
                foreach (var setting in _columnsSettings)
                {
                    GridView.DynamicFieldVisibility[setting.Field] = true;
                }

                GridView.SetState(state);

                ApplyBuySellColumnSortToGroupIfPresent();

                // From here on, every AddOrUpdateTrades call recomputes the dynamic column
                // visibility.
                _isStateSet = true;
                UpdateColumnsVisibility();
            }
        }

        public ImageList Icons { internal get; set; }

        /// <summary>
        /// Raised by ShowColumnAndGroupSelector. The handler reports the user's choice through the
        /// args' EditorDialogResult.
        /// </summary>
        public event EventHandler<EditSettingsEventArgs> EditSettingsRequested;

        public override void ShowColumnAndGroupSelector(string settingsTabPage)
        {
            // Snapshot taken before the dialog, so only columns that were dynamic beforehand have
            // their visibility re-evaluated afterwards.
            var previouslyConfigurableColumns = new HashSet<string>(GridView.DynamicFieldVisibility.Keys);
            var gridViewColumnStatelist = new List<IGridViewColumnState>(GridView.Columns.Count);
            foreach (var gridViewColumn in GridView.Columns)
            {
                var gridViewColumnState = new GridViewColumnState(gridViewColumn);
                if (GridView.DynamicFieldVisibility.ContainsKey(gridViewColumn.DataPropertyName))
                {
                    // For dynamic columns, the editor shows the user's own visibility choice
                    // rather than the current data-driven visibility.
                    gridViewColumnState.Visible = GridView.HasUserSetColumnAsVisible(gridViewColumn.DataPropertyName);
                }
                gridViewColumnStatelist.Add(gridViewColumnState);
            }


            // Reset before the dialog and read after an OK result. When set, the sort is reset to
            // Instrument ascending.
            _userClickedGroupDefaultButton = false;
            var eventArgs = new EditSettingsEventArgs(settingsTabPage, gridViewColumnStatelist);
            EditSettingsRequested.SafeInvoke(this, eventArgs);
            if (eventArgs.EditorDialogResult == DialogResult.OK)
            {
                foreach (var property in previouslyConfigurableColumns)
                {
                    GridView.UpdateDynamicColumnVisibility(property);
                }
                if (_userClickedGroupDefaultButton)
                {
                    _viewModel.ApplySorts(new GridSortDescriptions { new GridSortDescription(TradeBlotterGridColumn.Instrument.ToString(), SortOrder.Ascending) });
                }
            }
        }

        /// <summary>
        /// A snapshot of a column for the settings editor. Visible is the only property the editor
        /// can change.
        /// </summary>
        private class GridViewColumnState : IGridViewColumnState
        {
            public GridViewColumnState(GridViewColumn source)
            {
                AppearsInColumnSelector = source.AppearsInColumnSelector;
                Visible = source.Visible;
                AppearsInGroupSelector = source.AppearsInGroupSelector;
                DisplayTextForColumnSelector = source.DisplayTextForColumnSelector;
                Name = source.Name;
                AlwaysCheckedInColumnSelector = source.AlwaysCheckedInColumnSelector;
            }

            public bool Visible { get; set; }

            public bool AppearsInColumnSelector { get; private set; }

            public bool AppearsInGroupSelector { get; private set; }

            public string DisplayTextForColumnSelector { get; private set; }

            public string Name { get; private set; }

            public bool AlwaysCheckedInColumnSelector { get; private set; }
        }

        /// <summary>
        /// Computes every column's flag first and then applies them all. For example, if one item
        /// has OrderId 42, OrderId turns visible; if none has an OrderId, it is hidden. Each
        /// predicate scans all items until the first match.
        /// </summary>
        private void UpdateColumnsVisibility()
        {
            var settingsArray = _columnsSettings;
            if (!_isStateSet) return;
            var visibilityArray = new bool[settingsArray.Length];
            for (int i = 0; i < visibilityArray.Length; i++)
            {
                if (_tradeBlotterItems.Values.Any(settingsArray[i].Func))
                {
                    visibilityArray[i] = true;
                }
            }
            for (int i = 0; i < visibilityArray.Length; i++)
            {
                GridView.SetDynamicColumnVisibility(settingsArray[i].Field, visibilityArray[i]);
            }
        }
    }
}
