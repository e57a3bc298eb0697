/*
 * Reads the instrument-specific child elements of instrument base data XML on top of the inherited
 * common reader, and freezes any AaopInfo that parsing attached. ReadBaseDataSubElement is the
 * override point for one child element at a time. It maps each known element name onto a property
 * of the InstrumentBaseData being filled, or onto one of its support tables keyed by instrument
 * type and trade sub-type. Scalar values go through XmlConvert, so malformed numbers, booleans or
 * dates throw out of this method. List-valued elements catch FormatException, log it and continue.
 * After a successful base load, LoadBaseData marks every AaopInfo in the collection read-only.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using static Dalneza.Mits2.Communication.Clients.Instruments.InstrumentBuilder;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
    /// <summary>
    /// Common reader of instrument base data.
    /// Extracts common properties to CommonInstrumentBaseDataReader.
    /// Knows how to read extra properties.
    /// </summary>
    internal class InstrumentBaseDataReader : CommonInstrumentBaseDataReader
    {
        /// <summary>
        /// Passes the cache input data straight to the common reader; this class declares no fields
        /// of its own.
        /// </summary>
        public InstrumentBaseDataReader(InstrumentCacheInputData icid) : base(icid) { }

        /// <summary>
        /// Delegates all loading to the common reader and only post-processes the collection
        /// afterwards; the result and errorOccured are handed back exactly as the base produced
        /// them.
        /// </summary>
        public override int LoadBaseData(InstrumentCachePart cachePart, ICollection<InstrumentBaseData> data, out bool errorOccured)
        {
            var result = base.LoadBaseData(cachePart, data, out errorOccured);
            // The read-only step runs only when both checks pass. After a negative result or a
            // reported error, the AaopInfo objects stay writable. The loop walks the whole
            // collection, including any items it already held before this call.
            if ((result >= 0) && !errorOccured)
            {

                // Mark all AaopInfos as readonly
                foreach (var item in data)
                {
                    // Items without an AaopInfo are skipped. In this reader, an AaopInfo is
                    // instantiated only when a yearly expense or bank fee percentage element had
                    // non-empty content.
                    if (item.AaopInfo != null)
                    {
                        // Runs after every element of every item has been read, so the percentage
                        // setters in ReadBaseDataSubElement still see a writable AaopInfo.
                        item.AaopInfo.MakeReadonly();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Handles the child element the reader is positioned on. A recognised name consumes the
        /// element's content and returns true. Any other name returns false without reading,
        /// leaving the reader where it was. Element names and property names differ in places:
        /// MaximumOrderSize fills MaximumOrderAmount, ContractSize fills LotSizeText, and
        /// ForexOptionAllowDecimalPips fills ForexVanillaOptionAllowDecimalPips. The case labels
        /// must therefore match the XML, not the properties.
        /// </summary>
        protected override bool ReadBaseDataSubElement(XmlReader reader, InstrumentBaseData ibd)
        {
            bool result = true;
            // The comparison is ordinal and case-sensitive, so "uic" or "Uic" falls to the default
            // branch.
            switch (reader.Name)
            {
                case "UIC":
                    // XmlConvert.ToInt32 follows XML number rules independent of culture. "42"
                    // parses, while "42.0" or an empty element throws FormatException, and values
                    // outside the Int32 range throw OverflowException. Nothing in this case
                    // catches them.
                    ibd.Uic = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "MitsID":
                    // Any positive value sets the flag: "17" gives true, while "0" or "-1" give
                    // false.
                    ibd.IsInMits = XmlConvert.ToInt32(reader.ReadElementContentAsString()) > 0;
                    break;
                case "Symbol":
                    ibd.Symbol = reader.ReadElementContentAsString();
                    break;
                case "Description":
                    ibd.Description = reader.ReadElementContentAsString();
                    break;
                case "Keywords":
                    // The raw keyword text is handed to the statically imported
                    // InstrumentBuilder.CreateInstrumentKeywords.
                    ibd.Keywords = CreateInstrumentKeywords(reader.ReadElementContentAsString());
                    break;
                case "ExchangeID":
                    ibd.ExchangeId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "SectorID":
                    ibd.SectorId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "Country":
                    ibd.Country = reader.ReadElementContentAsString();
                    break;
                case "Decimals":
                    ibd.Decimals = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "DisplayDecimals":
                    ibd.DisplayDecimals = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "CurrencyCode":
                    ibd.CurrencyCode = reader.ReadElementContentAsString();
                    break;
                case "PriceCurrencyDisplayName":
                    ibd.PriceCurrencyDisplayName = reader.ReadElementContentAsString();
                    break;
                case "LegalTradeTypes":
                    // The integer is cast to InstrumentTypes without a range check, so values that
                    // match no named member are stored as they are.
                    ibd.LegalTradeTypes = (InstrumentTypes)(XmlConvert.ToInt32(reader.ReadElementContentAsString()));

                    break;
                case "TickSize":
                    ibd.TickSize = XmlConvert.ToDouble(reader.ReadElementContentAsString());
                    break;
                case "UnderlyingTickSize":
                    ibd.UnderlyingTickSize = XmlConvert.ToDouble(reader.ReadElementContentAsString());
                    break;
                case "AllowDecimalPips":
                    // XmlConvert.ToBoolean accepts only "true", "false", "1" and "0" after
                    // trimming whitespace. "True" or "yes" throw FormatException.
                    ibd.AllowDecimalPips = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
                    break;
                case "ForexOptionAllowDecimalPips":
                    ibd.ForexVanillaOptionAllowDecimalPips = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
                    break;
                case "FigureSize":
                    ibd.FigureSize = XmlConvert.ToDouble(reader.ReadElementContentAsString());
                    break;
                case "LotSizeType":
                    // The cast to LotSizeType is unchecked, like the other enum casts in this
                    // method.
                    ibd.LotSizeType = (LotSizeType)XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "LotSize":
                    ibd.LotSize = XmlConvert.ToDouble(reader.ReadElementContentAsString());
                    break;
                case "MinimumLotSize":
                    ibd.MinimumLotSize = XmlConvert.ToDouble(reader.ReadElementContentAsString());
                    break;
                case "MinimumOrderValue":
                    ibd.MinimumOrderValue = XmlConvert.ToDouble(reader.ReadElementContentAsString());
                    break;
                case "MaximumOrderSize":
                    ibd.MaximumOrderAmount = XmlConvert.ToDouble(reader.ReadElementContentAsString());
                    break;
                case "ExpiryDate":
                    // With XmlDateTimeSerializationMode.Utc the stored value has DateTimeKind.Utc.
                    // A value with an offset is converted to UTC, and one without a zone is taken
                    // as UTC already.
                    ibd.ExpiryDate = XmlConvert.ToDateTime(reader.ReadElementContentAsString(), XmlDateTimeSerializationMode.Utc);
                    break;
                case "ContractSize":
                    // The ContractSize element is kept as text in LotSizeText, not parsed as a
                    // number.
                    ibd.LotSizeText = reader.ReadElementContentAsString();
                    break;
                case "SpecialFuturesFormat":
                    ibd.SpecialFuturesFormat = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
                    break;
                case "NoticeDate":
                    // Parsed the same way as ExpiryDate, so both dates end up in UTC.
                    ibd.NoticeDate = XmlConvert.ToDateTime(reader.ReadElementContentAsString(), XmlDateTimeSerializationMode.Utc);
                    break;
                case "PitTraded":
                    ibd.PitTraded = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
                    break;
                case "TickSizeSchemeID":
                    ibd.TickSizeSchemeId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "ForexDma_OrderTypes":
                    // Each order-type element is keyed by an instrument type and a trade sub-type.
                    // The Forex prefix maps to Spot and ForexForward to Fx, and the Dma or Rtc
                    // suffix picks the sub-type. Every non-forex element uses Rtc; for example,
                    // CFD_OrderTypes is stored under (CfdOnStock, Rtc).
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Spot, TradeSubTypes.Dma);
                    break;
                case "ForexRtc_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Spot, TradeSubTypes.Rtc);
                    break;
                case "ForexForwardDma_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Fx, TradeSubTypes.Dma);
                    break;
                case "ForexForwardRtc_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Fx, TradeSubTypes.Rtc);
                    break;
                case "Stocks_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Stock, TradeSubTypes.Rtc);
                    break;
                case "CFD_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.CfdOnStock, TradeSubTypes.Rtc);
                    break;
                case "Futures_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Futures, TradeSubTypes.Rtc);
                    break;
                case "MutualFunds_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.MutualFund, TradeSubTypes.Rtc);
                    break;
                case "Bonds_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.Bond, TradeSubTypes.Rtc);
                    break;
                case "CFDCommodities_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.CommodityCfd, TradeSubTypes.Rtc);
                    break;
                case "FuturesOptions_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.FuturesOption, TradeSubTypes.Rtc);
                    break;
                case "StockOptions_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.StockOption, TradeSubTypes.Rtc);
                    break;
                case "StockIndexOptions_OrderTypes":
                    ibd.OrderTypeSupport.SetOrderTypes(reader.ReadElementContentAsString(), InstrumentTypes.StockIndexOption, TradeSubTypes.Rtc);
                    break;

                // DurationTypes
                case "ForexDma_DurationTypes":
                    // Duration types use the same keying as order types. For example,
                    // ForexForwardDma_DurationTypes is stored under (Fx, Dma).
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Spot, TradeSubTypes.Dma);
                    break;
                case "ForexRtc_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Spot, TradeSubTypes.Rtc);
                    break;
                case "ForexForwardDma_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Fx, TradeSubTypes.Dma);
                    break;
                case "ForexForwardRtc_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Fx, TradeSubTypes.Rtc);
                    break;
                case "Stocks_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Stock, TradeSubTypes.Rtc);
                    break;
                case "CFD_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.CfdOnStock, TradeSubTypes.Rtc);
                    break;
                case "IndexCFDRtc_DurationTypes":
                    // This case and CFDCommoditiesRtc_DurationTypes use sub-type Cfd, not Rtc. As
                    // a result, CFDCommodities_DurationTypes and CFDCommoditiesRtc_DurationTypes
                    // target CommodityCfd with two different sub-types.
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.CfdIndex, TradeSubTypes.Cfd);
                    break;
                case "Futures_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Futures, TradeSubTypes.Rtc);
                    break;
                case "MutualFunds_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.MutualFund, TradeSubTypes.Rtc);
                    break;
                case "Bonds_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Bond, TradeSubTypes.Rtc);
                    break;
                case "CFDCommodities_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.CommodityCfd, TradeSubTypes.Rtc);
                    break;
                case "CFDCommoditiesRtc_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.CommodityCfd, TradeSubTypes.Cfd);
                    break;
                case "FuturesOptions_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.FuturesOption, TradeSubTypes.Rtc);
                    break;
                case "StockOptions_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.StockOption, TradeSubTypes.Rtc);
                    break;
                case "StockIndexOptions_DurationTypes":
                    ibd.DurationTypeSupport.SetDurationTypes(reader.ReadElementContentAsString(), InstrumentTypes.StockIndexOption, TradeSubTypes.Rtc);
                    break;

                // ORDER RELATION TYPES
                case "ForexSpot_OrderRelationTypes":
                    // Order relation types are keyed by instrument type alone, with no trade
                    // sub-type; forex is stored under Spot only.
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Spot);
                    break;
                case "Stocks_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Stock);
                    break;
                case "CFD_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.CfdOnStock);
                    break;
                case "Futures_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Futures);
                    break;
                case "MutualFunds_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.MutualFund);
                    break;
                case "Bonds_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.Bond);
                    break;
                case "CFDCommodities_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.CommodityCfd);
                    break;
                case "FuturesOptions_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.FuturesOption);
                    break;
                case "StockOptions_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.StockOption);
                    break;
                case "StockIndexOptions_OrderRelationTypes":
                    ibd.OrderRelationTypesSupport.SetOrderRelationTypes(reader.ReadElementContentAsString(), InstrumentTypes.StockIndexOption);
                    break;

                case "ForexOptionStrategyTypes":
                    // Unlike the other cases, this one reads with ReadElementString, which accepts
                    // only a text-only element. The integer is cast to ForexOptionStrategyTypes
                    // without a range check.
                    ibd.ForexOptionStrategyTypes = (ForexOptionStrategyTypes)XmlConvert.ToInt32(reader.ReadElementString());
                    break;
                case "MinimumCommissionOrderValue":
                    ibd.MinimumCommissionOrderValue = XmlConvert.ToDouble(reader.ReadElementContentAsString());
                    break;
                case "TradingUnitsPlural":
                    ibd.TradingUnitsPlural = reader.ReadElementContentAsString();
                    break;
                case "BaseInstrumentUIC":
                    // Stored as a plain integer reference to another instrument; nothing here
                    // resolves it.
                    ibd.BaseInstrumentUic = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "ContinuousUIC":
                    ibd.ContinuousUic = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "InstrumentSubType":
                    // The enum is qualified with Communication.Enums to pick the
                    // InstrumentSubTypes from that namespace.
                    ibd.InstrumentSubType = (Communication.Enums.InstrumentSubTypes)XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "CFD_ShortTradeDisabled":
                    ibd.CfdShortTradeDisabled = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
                    break;
                case "ISINCode":
                    ibd.IsinCode = reader.ReadElementContentAsString();
                    break;
                case "HasResearchData":
                    ibd.HasResearchData = XmlConvert.ToBoolean(reader.ReadElementContentAsString());
                    break;
                case "OptionRootsIdsExtra":
                    try
                    {
                        // On success, the comma list becomes a new List<int> that replaces any
                        // earlier value. If conversion raises FormatException, the error is logged
                        // and the property keeps what it held before. The element content has
                        // already been read at that point, so the reader still moves past it and
                        // parsing continues.
                        ibd.OptionRootIds = new List<int>(CollectionStringConverter<int>.ConvertFromCommaString(reader.ReadElementContentAsString(), Convert.ToInt32));
                    }
                    catch (FormatException ex)
                    {
                        Log.Error("Error reading option root ids from XIC file", ex);
                    }
                    break;
                case "FuturesStrategyUics":
                    try
                    {
                        // Same pattern as the option root ids: a new list on success, or a log
                        // entry and an unchanged property on malformed input.
                        ibd.FuturesStrategyUics = new List<int>(CollectionStringConverter<int>.ConvertFromCommaString(reader.ReadElementContentAsString(), Convert.ToInt32));
                    }
                    catch (FormatException ex)
                    {
                        Log.Error("Error reading Futures Strategy UICs from XIC file", ex);
                    }
                    break;
                case "StrategyDefinitionId":
                    // Unlike the id lists nearby, this single integer is not wrapped in a try
                    // block, so a malformed value throws out of the method.
                    ibd.StrategyDefinitionId = XmlConvert.ToInt32(reader.ReadElementContentAsString());
                    break;
                case "UnderlyingLegUics":
                    try
                    {
                        // The underlying leg uics, types, numbers, quantities and buy/sell lists
                        // are stored as separate lists. Nothing here relates their entries to one
                        // another or compares their lengths.
                        ibd.UnderlyingLegUics = new List<int>(CollectionStringConverter<int>.ConvertFromCommaString(reader.ReadElementContentAsString(), Convert.ToInt32));
                    }
                    catch (FormatException ex)
                    {
                        Log.Error("Error reading the underlying leg UICs from XIC file", ex);
                    }
                    break;
                case "UnderlyingLegInstrumentTypes":
                    try
                    {
                        // Instrument types are kept as raw integers here, not cast to
                        // InstrumentTypes.
                        ibd.UnderlyingLegTypes = new List<int>(CollectionStringConverter<int>.ConvertFromCommaString(reader.ReadElementContentAsString(), Convert.ToInt32));
                    }
                    catch (FormatException ex)
                    {
                        Log.Error("Error reading the underlying leg InstrumentTypes from XIC file", ex);
                    }
                    break;
                case "UnderlyingLegNumbers":
                    try
                    {
                        // Same conversion and error handling as the other integer lists.
                        ibd.UnderlyingLegNumbers = new List<int>(CollectionStringConverter<int>.ConvertFromCommaString(reader.ReadElementContentAsString(), Convert.ToInt32));
                    }
                    catch (FormatException ex)
                    {
                        Log.Error("Error reading the underlying leg index numbers from XIC file", ex);
                    }
                    break;
                case "UnderlyingLegQuantities":
                    try
                    {
                        // Quantities are parsed as integers, so a fractional quantity such as
                        // "1.5" fails the conversion and leaves the property unchanged.
                        ibd.UnderlyingLegQuantities = new List<int>(CollectionStringConverter<int>.ConvertFromCommaString(reader.ReadElementContentAsString(), Convert.ToInt32));
                    }
                    catch (FormatException ex)
                    {
                        Log.Error("Error reading the underlying leg quantities from XIC file", ex);
                    }
                    break;
                case "UnderlyingLegBuySells":
                    try
                    {
                        // Split is on commas only, with no trimming and no removal of empty
                        // entries. "Buy,Sell" gives ["Buy","Sell"], "Buy, Sell" gives ["Buy","
                        // Sell"], and an empty element gives one empty string.
                        ibd.UnderlyingLegBuySells = new List<string>(reader.ReadElementContentAsString().Split(new[] { ',' }));
                    }
                    catch (FormatException ex)
                    {
                        Log.Error("Error reading the underlying leg Buy/Sell directions from XIC file", ex);
                    }
                    break;
                case "YearlyExpensePercent":
                    {
                        var content = reader.ReadElementContentAsString();
                        // The break leaves the whole switch with result still true. The element
                        // counts as handled, and no AaopInfo is created for an empty value.
                        if (string.IsNullOrEmpty(content))
                            break;
                        // Setting can raise FormatException, so we just wait with initiating AaopInfo until now
                        var value = XmlConvert.ToDouble(content) / 100.0;
                        // The percentage is scaled to a fraction before this call; for example,
                        // "2.5" becomes 0.025.
                        ibd.InstantiateAaopInfo();
                        ibd.AaopInfo.SetYearlyExpensePercent(value);
                    }
                    break;

                // Handled the same way as the yearly expense: empty content is skipped, and a
                // non-empty value is parsed before the AaopInfo is instantiated.
                case "DalnezaBankFeePercent":
                    {
                        var content = reader.ReadElementContentAsString();
                        if (string.IsNullOrEmpty(content))
                            break;
                        // Setting can raise FormatException, so we just wait with initiating AaopInfo until now
                        var value = XmlConvert.ToDouble(content) / 100.0;
                        ibd.InstantiateAaopInfo();
                        // The fee is scaled the same way, so "0.5" is stored as a trailing
                        // commission of 0.005.
                        ibd.AaopInfo.SetTrailingCommission(value);
                    }
                    break;
                    
                default:
                    // Unknown element names end up here; their content is left unread.
                    result = false;
                    break;
            }
            // True for every recognised element, including empty percentage elements and list
            // elements whose conversion failed and was logged.
            return result;
        }
    }
}
