/*
 * Builds the column setups for a market-data grid view. An abstract base exposes one shared config
 * object per column kind through static properties, and these objects are built once by the type's
 * static field initializers. Each config's CreateColumn turns a bound field object into a new
 * GridViewColumn, mostly by passing header text, ColumnSetting flags, one or two formatters and a
 * width to GridViewConfigHelper, then adjusting the returned column. Header text is kept as
 * LocalizedStringFetcher delegates and is read only when a column is created. The parameterised
 * subclasses let several properties share one class while differing in header, TradeFeedField,
 * width or decimal count.
 */
using System;

using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;

using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    /// <summary>
    /// Base type and registry of column configs: callers pick a static property and call
    /// CreateColumn on it. The same instance is returned on every access, so configs hold only
    /// read-only setup data and build a fresh column per call.
    /// </summary>
    public abstract class GridViewDomainObjectConfig
    {
        /// <summary>
        /// Builds a new column bound to the given field object; each call returns a separate
        /// column, so one config can serve several grids.
        /// </summary>
        public abstract GridViewColumn CreateColumn(object field);

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.Volume"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig Volume
        {
            get { return s_volume; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketOpenInterest"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig OpenInterest
        {
            get { return s_openInterest; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.ChangeFromLastPricePercent"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PricePercentChange
        {
            get { return s_pricePercentChange; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketLastClosePrice"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PriceLastClose
        {
            get { return s_priceLastClose; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.ChangeFromLastPrice"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PriceNetChange
        {
            get { return s_priceNetChange; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketOpenPrice"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PriceOpen
        {
            get { return s_priceOpen; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketLastTradedPrice"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PriceLastTraded
        {
            get { return s_priceLastTraded; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketHighPrice"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PriceHigh
        {
            get { return s_priceHigh; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketLowPrice"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PriceLow
        {
            get { return s_priceLow; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketAskPrice"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PriceAsk
        {
            get { return s_priceAsk; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketBidPrice"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig PriceBid
        {
            get { return s_priceBid; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.Exchange"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig Exchange
        {
            get { return s_exchange; }
        }

        /// <summary>
        /// Column configuration for the instrument-type icon column, which is pinned to display
        /// index 1 and hidden from the column and group selectors.
        /// </summary>
        public static GridViewDomainObjectConfig InstrumentTypeIcon
        {
            get { return s_instrumentTypeIcon; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.Sector"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig Sector
        {
            get { return s_sector; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.Clients.InstrumentCategory"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig Market
        {
            get { return s_market; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.Symbol"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig Symbol
        {
            get { return s_symbol; }
        }

        /// <summary>
        /// Column configuration for the instrument description column, hidden by default and sorted
        /// by its formatted text, with the symbol as its second formatter.
        /// </summary>
        public static GridViewDomainObjectConfig Description
        {
            get { return s_description; }
        }

        /// <summary>
        /// Column configuration for the instrument column, which shows the smart display text and
        /// cannot be unchecked in the column selector.
        /// </summary>
        public static GridViewDomainObjectConfig Instrument
        {
            get { return s_instrument; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.LastActivityTime"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig LastUpdated
        {
            get { return s_lastUpdated; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketBidSize"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig BidSize
        {
            get { return s_bidSize; }
        }

        /// <summary>
        /// Column configuration for the <see cref="Dalneza.Mits2.Communication.TradeFeedField.MarketAskSize"/> field.
        /// </summary>
        public static GridViewDomainObjectConfig AskSize
        {
            get { return s_askSize; }
        }

        /// <summary>
        /// Returns the shared notice date config created in s_noticeDate.
        /// </summary>
        public static GridViewDomainObjectConfig NoticeDate
        {
            get { return s_noticeDate; }
        }
        
		/// <summary>
		/// Returns the shared last trading date config created in s_lastTradingDate.
		/// </summary>
		public static GridViewDomainObjectConfig LastTradingDate
        {
            get { return s_lastTradingDate; }
        }
        
        /// <summary>
        /// Returns the shared expiry date config created in s_expiryDate.
        /// </summary>
        public static GridViewDomainObjectConfig ExpiryDate
        {
            get { return s_expiryDate; }
        }

        /// <summary>
        /// Column configuration for bid implied volatility, read from TradeFeedField.MarketBidIV
        /// and shown as a signed percent.
        /// </summary>
        public static GridViewDomainObjectConfig VolatilityBid
        {
            get { return s_volatilityBid; }
        }

        /// <summary>
        /// Column configuration for ask implied volatility, read from TradeFeedField.MarketAskIV
        /// and shown as a signed percent.
        /// </summary>
        public static GridViewDomainObjectConfig VolatilityAsk
        {
            get { return s_volatilityAsk; }
        }

        /// <summary>
        /// Column configuration for mid implied volatility, read from TradeFeedField.MarketMidIV
        /// and shown as a signed percent.
        /// </summary>
        public static GridViewDomainObjectConfig VolatilityMid
        {
            get { return s_volatilityMid; }
        }

        /// <summary>
        /// Column configuration for mid delta from TradeFeedField.MarketMidDelta, formatted with 2
        /// decimals.
        /// </summary>
        public static GridViewDomainObjectConfig DeltaMid
        {
            get { return s_deltaMid; }
        }

        /// <summary>
        /// Column configuration for mid gamma from TradeFeedField.MarketMidGamma, formatted with 4
        /// decimals.
        /// </summary>
        public static GridViewDomainObjectConfig GammaMid
        {
            get { return s_gammaMid; }
        }

        /// <summary>
        /// Column configuration for mid vega from TradeFeedField.MarketMidVega, formatted with 4
        /// decimals.
        /// </summary>
        public static GridViewDomainObjectConfig VegaMid
        {
            get { return s_vegaMid; }
        }

        /// <summary>
        /// Column configuration for mid rho from TradeFeedField.MarketMidRho, formatted with 4
        /// decimals.
        /// </summary>
        public static GridViewDomainObjectConfig RhoMid
        {
            get { return s_rhoMid; }
        }

        /// <summary>
        /// Column configuration for mid theta from TradeFeedField.MarketMidTheta, formatted with 4
        /// decimals.
        /// </summary>
        public static GridViewDomainObjectConfig ThetaMid
        {
            get { return s_thetaMid; }
        }

        /// <summary>
        /// Protected so that only subclasses can create configs; outside code reaches them only
        /// through the static properties.
        /// </summary>
        protected GridViewDomainObjectConfig()
        {
        }

        /// <summary>
        /// The static fields below are all set by the type initializer before any static member is
        /// used, so properties declared above them never return null.
        /// </summary>
        private static readonly GridViewDomainObjectConfig s_volume =
            new GridViewVolumeConfiguration();
        
        private static readonly GridViewDomainObjectConfig s_openInterest =
            new GridViewOpenInterestConfiguration();

        private static readonly GridViewDomainObjectConfig s_pricePercentChange =
            new GridViewPricePercentChangedConfiguration();

        /// <summary>
        /// Uses a width of 90 instead of the default 70 that the net change and open price configs
        /// get by leaving that argument out.
        /// </summary>
        private static readonly GridViewDomainObjectConfig s_priceLastClose =
            new GridViewMarketPriceConfiguration(
                () => ClientStation.Strings.ColumnHeadingLastClose,
                TradeFeedField.MarketLastClosePrice,
                90);

        /// <summary>
        /// The header is passed as a lambda rather than a string, so Strings.ColumnHeadingNetChange
        /// is read each time a column is built, not once at type initialization.
        /// </summary>
        private static readonly GridViewDomainObjectConfig s_priceNetChange =
            new GridViewMarketPriceConfiguration(
                () => ClientStation.Strings.ColumnHeadingNetChange,
                TradeFeedField.ChangeFromLastPrice);

        private static readonly GridViewDomainObjectConfig s_priceOpen =
            new GridViewMarketPriceConfiguration(
                () => ClientStation.Strings.ColumnHeadingOpen,
                TradeFeedField.MarketOpenPrice);

        /// <summary>
        /// Last traded, ask and bid share the price-with-movement config, whose columns show price
        /// movement at width 75.
        /// </summary>
        private static readonly GridViewDomainObjectConfig s_priceLastTraded =
            new GridViewPriceWithMovementConfiguration(
                () => ClientStation.Strings.ColumnHeadingLastTraded);

        /// <summary>
        /// High and low use the config that turns price movement off and uses width 70.
        /// </summary>
        private static readonly GridViewDomainObjectConfig s_priceHigh =
            new GridViewPriceWithoutTooltipConfiguration(
                () => ClientStation.Strings.ColumnHeadingHigh);

        private static readonly GridViewDomainObjectConfig s_priceLow =
            new GridViewPriceWithoutTooltipConfiguration(
                () => ClientStation.Strings.ColumnHeadingLow);

        private static readonly GridViewDomainObjectConfig s_priceAsk =
            new GridViewPriceWithMovementConfiguration(
                () => ClientStation.Strings.ColumnHeadingAsk);

        private static readonly GridViewDomainObjectConfig s_priceBid =
            new GridViewPriceWithMovementConfiguration(
                () => ClientStation.Strings.ColumnHeadingBid);

        private static readonly GridViewDomainObjectConfig s_exchange =
            new GridViewExchangeConfiguration();
        
        private static readonly GridViewDomainObjectConfig s_instrumentTypeIcon =
            new GridViewInstrumentTypeIconConfiguration();
        
        private static readonly GridViewDomainObjectConfig s_sector =
            new GridViewSectorConfiguration();

        private static readonly GridViewDomainObjectConfig s_market =
            new GridViewMarketConfiguration();

        private static readonly GridViewDomainObjectConfig s_symbol =
            new GridViewSymbolConfiguration();

        private static readonly GridViewDomainObjectConfig s_description =
            new GridViewDescriptionConfiguration();

        private static readonly GridViewDomainObjectConfig s_instrument =
            new GridViewInstrumentConfiguration();

        private static readonly GridViewDomainObjectConfig s_lastUpdated =
            new GridViewLastUpdatedConfiguration();

        /// <summary>
        /// Bid and ask size share one class; the TradeFeedField given here is the field whose
        /// validity the size formatter checks.
        /// </summary>
        private static readonly GridViewDomainObjectConfig s_bidSize =
            new GridViewSizeColumnConfiguration(
                () => ClientStation.Strings.ColumnHeadingBidSize,
                TradeFeedField.MarketBidSize);

        private static readonly GridViewDomainObjectConfig s_askSize =
            new GridViewSizeColumnConfiguration(
                () => ClientStation.Strings.ColumnHeadingAskSize,
                TradeFeedField.MarketAskSize);

        private static readonly GridViewDomainObjectConfig s_noticeDate =
            new GridViewNoticeDateConfiguration();

        private static readonly GridViewDomainObjectConfig s_lastTradingDate =
            new GridViewLastTradingDateConfiguration();

        private static readonly GridViewDomainObjectConfig s_expiryDate =
            new GridViewExpiryDateConfiguration();
       
        /// <summary>
        /// All three volatility configs pass 70 explicitly, which equals the constructor's default
        /// width.
        /// </summary>
        private static readonly GridViewDomainObjectConfig s_volatilityBid =
            new GridViewVolatilityPercentChangedConfiguration(
                    () => ClientStation.Strings.ColumnHeadingVolatilityBid,
                    TradeFeedField.MarketBidIV,
                    70);

        private static readonly GridViewDomainObjectConfig s_volatilityAsk =
            new GridViewVolatilityPercentChangedConfiguration(
                () => ClientStation.Strings.ColumnHeadingVolatilityAsk,
                TradeFeedField.MarketAskIV,
                70);

        private static readonly GridViewDomainObjectConfig s_volatilityMid =
            new GridViewVolatilityPercentChangedConfiguration(
                () => ClientStation.Strings.ColumnHeadingVolatilityMid,
                TradeFeedField.MarketMidIV,
                70);

        /// <summary>
        /// Delta is the only greek given 2 decimals; gamma, vega, rho and theta below use 4.
        /// </summary>
        private static readonly GridViewDomainObjectConfig s_deltaMid =
            new GridViewBasicPriceConfiguration(
                () => ClientStation.Strings.ColumnHeadingDelta,
                TradeFeedField.MarketMidDelta, 2);

        private static readonly GridViewDomainObjectConfig s_gammaMid =
            new GridViewBasicPriceConfiguration(
                () => ClientStation.Strings.ColumnHeadingGamma,
                TradeFeedField.MarketMidGamma, 4);

        private static readonly GridViewDomainObjectConfig s_vegaMid =
            new GridViewBasicPriceConfiguration(
                () => ClientStation.Strings.ColumnHeadingVega,
                TradeFeedField.MarketMidVega, 4);

        private static readonly GridViewDomainObjectConfig s_rhoMid =
            new GridViewBasicPriceConfiguration(
                () => ClientStation.Strings.ColumnHeadingRho,
                TradeFeedField.MarketMidRho, 4);

        private static readonly GridViewDomainObjectConfig s_thetaMid =
            new GridViewBasicPriceConfiguration(
                () => ClientStation.Strings.ColumnHeadingTheta,
                TradeFeedField.MarketMidTheta, 4);
    }

    #region Type based column definitions

    /// <summary>
    /// Config for quantity columns such as bid and ask size: right-aligned, descending first sort,
    /// fixed width 70, values shown through AmountFormatter.
    /// </summary>
    internal sealed class GridViewSizeColumnConfiguration :
        GridViewDomainObjectConfig
    {
        /// <summary>
        /// The feed field given to PriceFieldValidDecoratorFormatter; it is separate from the
        /// object field passed to CreateColumn.
        /// </summary>
        private readonly TradeFeedField _field;
        /// <summary>
        /// Called on each CreateColumn so the header follows the localized strings in force at that
        /// moment.
        /// </summary>
        private readonly LocalizedStringFetcher _headerTextFetcher;

        internal GridViewSizeColumnConfiguration(
            LocalizedStringFetcher headerTextFetcher, TradeFeedField field)
        {
            _headerTextFetcher = headerTextFetcher;
            _field = field;
        }

        public override GridViewColumn CreateColumn(object field)
        {
            // The flag set here is the same numeric-column set used by the volume, open interest,
            // market price, percent change, volatility and greek configs.
            return GridViewConfigHelper.CreateColumn(_headerTextFetcher(),
                field,
                ColumnSetting.RightAligned |
                ColumnSetting.HiddenInGroupSelector |
                ColumnSetting.InitialSortDesc |
                ColumnSetting.SortModeProgrammaticNoGlyph |
                ColumnSetting.NoAutoSizing |
                ColumnSetting.RightAlignedHeader, new PriceFieldValidDecoratorFormatter(_field, new AmountFormatter()),
                70);
        }
    }

    /// <summary>
    /// Config for the last activity time column, shown with TimeFormatter and given a date-time
    /// tooltip formatter in the user's local time.
    /// </summary>
    internal sealed class GridViewLastUpdatedConfiguration :
        GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            // The helper is called with no width argument here, and the width is set on the
            // returned column afterwards.
            GridViewColumn column = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingLastUpdated,
                field,
                ColumnSetting.RightAligned |
                ColumnSetting.HiddenInGroupSelector |
                ColumnSetting.InitialSortDesc |
                ColumnSetting.SortModeProgrammaticNoGlyph |
                ColumnSetting.NoAutoSizing |
                ColumnSetting.RightAlignedHeader,new PriceFieldValidDecoratorFormatter(TradeFeedField.LastActivityTime,
                                                                                     new TimeFormatter()), new DateTimeTooltipFormatter(DateTimeFormatType.DateTime, DateTimeToolTipType.UserLocal));
            // Fixed at 80; NoAutoSizing in the flags keeps this width from being changed by auto
            // sizing.
            column.Width = 80;

            return column;
        }
    }

    /// <summary>
    /// Config for the exchange column, with no ColumnSetting flags; the first formatter gives the
    /// short exchange name and the second gives the full name.
    /// </summary>
    internal sealed class GridViewExchangeConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            return GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingExchange,
                field,
                ColumnSetting.None,
                new DelegateFormatter<ExchangeData>(
                    (exchange) =>
                    {
                        // Returns null rather than throwing when a row has no ExchangeData; the
                        // second formatter below does the same.
                        if (exchange != null)
                        {
                            return exchange.ShortExchangeName;
                        }
                        return null;
                    } ),
                new DelegateFormatter<ExchangeData>(
                    (exchange) =>
                    {
                        if (exchange != null)
                        {
                            return exchange.ExchangeName;
                        }
                        return null;
                    }  ));
        }
    }
     
    /// <summary>
    /// Config for a narrow image column that shows an instrument-type icon and, through its second
    /// formatter, a type or category name.
    /// </summary>
    internal sealed class GridViewInstrumentTypeIconConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            // The second formatter picks text by flags: if InstrumentTypes shares any bit with
            // AnyOrAllFuturesAndDerivatives, it shows the instrument category derived from those
            // types, otherwise the name of the types themselves.
            GridViewColumn column = GridViewConfigHelper.CreateImageColumn(
                field,
                ColumnSetting.HiddenInColumnSelector | ColumnSetting.HiddenInGroupSelector,
                new DelegateFormatter<InstrumentColumnInfo>(InstrumentTypeIconFormat),
                new DelegateFormatter<InstrumentColumnInfo>(instrumentColumnInfo =>
                    (instrumentColumnInfo.InstrumentTypes & InstrumentTypes.AnyOrAllFuturesAndDerivatives) > 0
                        ? StringHelper.GetString(InstrumentData.GetInstrumentCategory(instrumentColumnInfo.InstrumentTypes))
                        : StringHelper.GetString(instrumentColumnInfo.InstrumentTypes)));

            // Unlike the price columns, this column shows a sort glyph.
            column.SortMode = GridViewColumnSortMode.ProgrammaticShowGlyph;
            column.Width = 22;
            column.MinimumWidth = 22;
            column.IsAutoSized = false;
            // Width, minimum width and no auto sizing together keep the icon cell at 22, and the
            // display index pins it to position 1.
            column.FixedDisplayIndex = 1;

            return column;
        }

        /// <summary>
        /// Chooses an icon from full instrument data when it is present and valid, otherwise from
        /// the InstrumentTypes flags alone.
        /// </summary>
        private object InstrumentTypeIconFormat(InstrumentColumnInfo instrumentColumnInfo)
        {
            int iconIndex;
            // Both tests are needed: InstrumentData may be null, or present but not yet valid, and
            // either case falls back to the types.
            if (instrumentColumnInfo.InstrumentData != null &&
                instrumentColumnInfo.InstrumentData.IsValid)
            {
                iconIndex = UIHelper.GetInstrumentIconIndex(instrumentColumnInfo.InstrumentData);
            }
            else
            {
                // Maps the types to an icon id and then to an index in the shared resource image
                // list.
                iconIndex = ClientStation.Resources.GetIconIndex(
                    UIHelper.GetInstrumentIconId(instrumentColumnInfo.InstrumentTypes));
            }

            // Returns the image at that index in the shared icon list; the index must lie within
            // that list's range.
            return ClientStation.Resources.Icons.Images[iconIndex];
        }
    }

    /// <summary>
    /// Config for the market column: text is the localized name of the InstrumentCategory, with an
    /// icon supplied by MarketIconFormatter.
    /// </summary>
    internal sealed class GridViewMarketConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            // InstrumentCategory.Indeterminate is shown as an empty string; every other category
            // is turned into text by StringHelper.GetString.
            var column = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingMarket,
                field,
                ColumnSetting.None,
                new DelegateFormatter<InstrumentCategory>(
                    instrumentCategory => instrumentCategory != InstrumentCategory.Indeterminate ?
                        StringHelper.GetString(instrumentCategory) : 
                        string.Empty));
                        
            // Set after creation because the helper call takes no image source.
            column.ImageSource = new MarketIconFormatter();

            return column;
        }

        /// <summary>
        /// Supplies the market category icon for the column's cells.
        /// </summary>
        private class MarketIconFormatter : IGridItemImageSource
        {
            public Image ProvideImage(object propertyValue, object modelObject, GridViewButtonColumn.ButtonCellState buttonCellState = GridViewButtonColumn.ButtonCellState.None)
            {
                // An icon is given only when no model object is passed; when a model object is
                // passed, the method returns null and no image is drawn.
                if (modelObject == null)
                {
                    // Unboxes propertyValue as InstrumentCategory, which throws if the value is
                    // null or of another boxed type.
                    var category = (InstrumentCategory)propertyValue;
                    var iconIndex = ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(category));

                    return ClientStation.Resources.Icons.Images[iconIndex];
                }

                // The button cell state parameter is not used in choosing the result.
                return null;
            }
        }
    }

    /// <summary>
    /// Config for the sector column: the short sector description is the first formatter and the
    /// full description the second.
    /// </summary>
    internal sealed class GridViewSectorConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            // No ColumnSetting flags and no width argument are passed, as in the exchange config.
            return GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingSector,
                field,
                ColumnSetting.None,
                new DelegateFormatter<SectorData>(
                    sector => sector.ShortDescription),
                new DelegateFormatter<SectorData>(
                    sector => sector.Description));
        }
    }

    /// <summary>
    /// Config for the symbol column, hidden by default and sorted on its formatted text instead of
    /// the raw InstrumentColumnInfo.
    /// </summary>
    internal sealed class GridViewSymbolConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            // The first formatter gives the symbol and the second the description; the description
            // config below swaps the two.
            return GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingSymbol,
                field,
                ColumnSetting.NotVisible | ColumnSetting.SortFormattedValues,
                new DelegateFormatter<InstrumentColumnInfo>(instrumentInfo => instrumentInfo.Symbol),
                new DelegateFormatter<InstrumentColumnInfo>(instrumentInfo => instrumentInfo.Description) );
        }
    }

    /// <summary>
    /// Config for the description column, the mirror of the symbol config with the formatters in
    /// the other order.
    /// </summary>
    internal sealed class GridViewDescriptionConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            // Sorting on formatted values makes the column order follow the description text.
            return GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingDescription,
                field,
                ColumnSetting.NotVisible | ColumnSetting.SortFormattedValues,
                new DelegateFormatter<InstrumentColumnInfo>(instrumentInfo => instrumentInfo.Description)  ,
                new DelegateFormatter<InstrumentColumnInfo>(instrumentInfo => instrumentInfo.Symbol));
        }
    }

    /// <summary>
    /// Config for the main instrument column, showing SmartDisplayText first and
    /// SymbolDescriptionText second.
    /// </summary>
    internal sealed class GridViewInstrumentConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            var column = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingInstrument,
                field,
                ColumnSetting.None,
                new DelegateFormatter<InstrumentColumnInfo>(instrumentInfo => instrumentInfo.SmartDisplayText),
                new DelegateFormatter<InstrumentColumnInfo>(instrumentInfo => instrumentInfo.SymbolDescriptionText));

            // Keeps this column checked in the column selector so it stays selected.
            column.AlwaysCheckedInColumnSelector = true;

            return column;
        }
    }

    /// <summary>
    /// Config for live price columns (last traded, ask, bid) built by CreatePriceColumn and set to
    /// show price movement.
    /// </summary>
    internal sealed class GridViewPriceWithMovementConfiguration :
            GridViewDomainObjectConfig
    {
        private readonly LocalizedStringFetcher _headerFetcher;

        internal GridViewPriceWithMovementConfiguration(LocalizedStringFetcher headerFetcher)
        {
            _headerFetcher = headerFetcher;
        }

        public override GridViewColumn CreateColumn(object field)
        {
            // The header delegate runs on every call; CreatePriceColumn gets no TradeFeedField and
            // works only from the bound field object.
            var column = GridViewConfigHelper.CreatePriceColumn(_headerFetcher(), field);

            column.IsAutoSized = false;
            column.Width = 75;
            // Price movement is shown and price delay hidden; the high/low config below turns
            // movement off as well.
            column.ShowPriceMovement = true;
            column.ShowPriceDelay = false;
            column.SortMode = GridViewColumnSortMode.ProgrammaticNoGlyph;
            // Proportional scaling applies to images drawn in these cells; the without-tooltip
            // config does not set it.
            column.CellStyle.ImageScalingMode = ImageScalingMode.Proportional;

            return column;
        }
    }

    /// <summary>
    /// Config for high and low price columns: same base as the movement config but width 70 and no
    /// movement or delay display.
    /// </summary>
    internal sealed class GridViewPriceWithoutTooltipConfiguration :
            GridViewDomainObjectConfig
    {
        private readonly LocalizedStringFetcher _headerFetcher;

        internal GridViewPriceWithoutTooltipConfiguration(LocalizedStringFetcher headerFetcher)
        {
            _headerFetcher = headerFetcher;
        }

        public override GridViewColumn CreateColumn(object field)
        {
            var column = GridViewConfigHelper.CreatePriceColumn(_headerFetcher(), field);

            column.IsAutoSized = false;
            column.Width = 70;
            // Turning movement off here is the main difference from the movement config apart from
            // width and image scaling.
            column.ShowPriceMovement = false;
            column.ShowPriceDelay = false;
            column.SortMode = GridViewColumnSortMode.ProgrammaticNoGlyph;

            return column;
        }
    }

    /// <summary>
    /// Config for price-type columns such as last close, net change and open, formatted by
    /// MarketPriceFormatter for one TradeFeedField.
    /// </summary>
    internal sealed class GridViewMarketPriceConfiguration :
            GridViewDomainObjectConfig
    {
        private readonly LocalizedStringFetcher _stringFetcher;
        private readonly TradeFeedField _field;
        private readonly int _columnWidth;

        /// <summary>
        /// The width defaults to 70; last close passes 90 to get a wider column.
        /// </summary>
        internal GridViewMarketPriceConfiguration(LocalizedStringFetcher stringFetcher,
            TradeFeedField field, int columnWidth = 70)
        {
            _stringFetcher = stringFetcher;
            _field = field;
            _columnWidth = columnWidth;
        }

        public override GridViewColumn CreateColumn(object field)
        {
            // The header is fetched at build time, and the stored field, not the object field
            // parameter, is what MarketPriceFormatter is given.
            return GridViewConfigHelper.CreateColumn(_stringFetcher(),
                field,
                ColumnSetting.RightAligned |
                ColumnSetting.HiddenInGroupSelector |
                ColumnSetting.InitialSortDesc |
                ColumnSetting.SortModeProgrammaticNoGlyph |
                ColumnSetting.NoAutoSizing |
                ColumnSetting.RightAlignedHeader,
                new MarketPriceFormatter(_field),
                _columnWidth);
        }
    }

    /// <summary>
    /// Config for the percent change column, using PercentFormatter wrapped by the validity
    /// decorator for ChangeFromLastPricePercent.
    /// </summary>
    internal sealed class GridViewPricePercentChangedConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            // The decorator is given the feed field and wraps the inner percent formatter for this
            // column.
            var formatter = new PriceFieldValidDecoratorFormatter(
                TradeFeedField.ChangeFromLastPricePercent, new PercentFormatter());

            var column = GridViewConfigHelper.CreateColumn(
                ClientStation.Strings.ColumnHeadingPercentChange,
                field,
                ColumnSetting.RightAligned |
                ColumnSetting.HiddenInGroupSelector |
                ColumnSetting.InitialSortDesc |
                ColumnSetting.SortModeProgrammaticNoGlyph |
                ColumnSetting.NoAutoSizing |
                ColumnSetting.RightAlignedHeader,
                formatter,
                70);

            return column;
        }
    }

    /// <summary>
    /// Config for implied volatility columns; same layout as the percent change column but with
    /// PercentFormatterWithSign and a chosen feed field.
    /// </summary>
    internal sealed class GridViewVolatilityPercentChangedConfiguration : GridViewDomainObjectConfig
    {
        private readonly LocalizedStringFetcher _stringFetcher;
        private readonly TradeFeedField _field;
        private readonly int _columnWidth;

        /// <summary>
        /// The width defaults to 70; every config built in the base class passes 70 explicitly.
        /// </summary>
        internal GridViewVolatilityPercentChangedConfiguration(LocalizedStringFetcher stringFetcher,
            TradeFeedField field, int columnWidth = 70)
        {
            _stringFetcher = stringFetcher;
            _field = field;
            _columnWidth = columnWidth;
        }

        public override GridViewColumn CreateColumn(object field)
        {
            // Each call wraps a new PercentFormatterWithSign in a decorator bound to the stored
            // feed field.
            var column = GridViewConfigHelper.CreateColumn(
                _stringFetcher(),
                field,
                ColumnSetting.RightAligned |
                ColumnSetting.HiddenInGroupSelector |
                ColumnSetting.InitialSortDesc |
                ColumnSetting.SortModeProgrammaticNoGlyph |
                ColumnSetting.NoAutoSizing |
                ColumnSetting.RightAlignedHeader,
                new PriceFieldValidDecoratorFormatter(_field, new PercentFormatterWithSign()),
                _columnWidth);

            return column;
        }
    }

    /// <summary>
    /// Config for the greek columns: a plain number from one feed field, rounded to a set number of
    /// decimals by BasicPriceFormatter.
    /// </summary>
    internal sealed class GridViewBasicPriceConfiguration : GridViewDomainObjectConfig
    {
        private readonly LocalizedStringFetcher _stringFetcher;
        private readonly TradeFeedField _field;
        private readonly int _decimals;
        private readonly int _columnWidth;

        /// <summary>
        /// The decimal count has no default and must be given; the base class uses 2 for delta and
        /// 4 for gamma, vega, rho and theta.
        /// </summary>
        internal GridViewBasicPriceConfiguration(LocalizedStringFetcher stringFetcher,
            TradeFeedField field, int decimals, int columnWidth = 70)
        {
            _stringFetcher = stringFetcher;
            _field = field;
            _decimals = decimals;
            _columnWidth = columnWidth;
        }

        public override GridViewColumn CreateColumn(object field)
        {
            // Same numeric-column flags as the other price configs, with the formatter built from
            // the stored field and decimals.
            var column = GridViewConfigHelper.CreateColumn(
                _stringFetcher(),
                field,
                ColumnSetting.RightAligned |
                ColumnSetting.HiddenInGroupSelector |
                ColumnSetting.InitialSortDesc |
                ColumnSetting.SortModeProgrammaticNoGlyph |
                ColumnSetting.NoAutoSizing |
                ColumnSetting.RightAlignedHeader,
                new BasicPriceFormatter(_field, _decimals),
                _columnWidth);

            return column;
        }
    }

    /// <summary>
    /// Config for the volume column, formatted by AmountFormatter through the validity decorator
    /// for TradeFeedField.Volume, passing 70 to the helper.
    /// </summary>
    internal sealed class GridViewVolumeConfiguration : GridViewDomainObjectConfig
    {

        public override GridViewColumn CreateColumn(object field)
        {
                // Unlike the size config, the feed field is fixed to Volume here rather than given
                // to a constructor.
                return GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingVolume,
                field,
                ColumnSetting.RightAligned |
                ColumnSetting.HiddenInGroupSelector |
                ColumnSetting.InitialSortDesc |
                ColumnSetting.SortModeProgrammaticNoGlyph |
                ColumnSetting.NoAutoSizing |
                ColumnSetting.RightAlignedHeader,
                new PriceFieldValidDecoratorFormatter(TradeFeedField.Volume, new AmountFormatter()),
                70);

        }
    }

    /// <summary>
    /// Config for the open interest column, formatted like volume but for
    /// TradeFeedField.MarketOpenInterest.
    /// </summary>
    internal sealed class GridViewOpenInterestConfiguration : GridViewDomainObjectConfig
    {
        public override GridViewColumn CreateColumn(object field)
        {
            // Passes 80 where volume passes 70, giving this column a wider fixed size.
            return GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingOpenInterest,
                field,
                ColumnSetting.RightAligned |
                ColumnSetting.HiddenInGroupSelector |
                ColumnSetting.InitialSortDesc |
                ColumnSetting.SortModeProgrammaticNoGlyph |
                ColumnSetting.NoAutoSizing |
                ColumnSetting.RightAlignedHeader,
                new PriceFieldValidDecoratorFormatter(TradeFeedField.MarketOpenInterest, new AmountFormatter()),
                80);
        }
    }
    #endregion
}
