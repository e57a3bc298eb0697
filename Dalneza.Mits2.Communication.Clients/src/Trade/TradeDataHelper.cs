/*
 * Classifies trade feed fields by where they fall in the TradeFeedField ranges to decide which may
 * be subscribed for locally or on the server, and scans lists of FeedData updates for particular
 * fields or states. MapFieldData rewrites incoming updates per instrument type using the ordered
 * rule table s_tradeFeedFieldMap. It first normalizes the instrument type with
 * CompensateShareIndicesFromServer. Matching rows then emit a renamed, not-available or
 * absolute-valued update typed by GetTypeCode. Replace rows stop the scan and drop the original
 * update. The two Compensate methods are inverses for the combined StockIndices|Shares value and
 * leave every other value unchanged.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    internal static class TradeDataHelper
    {
#pragma warning disable CA1805
        /// <summary>
        /// Holds every flag, so a row typed with it matches whatever instrument type is passed to
        /// MapFieldData.
        /// </summary>
        const InstrumentTypes AllInstruments = InstrumentTypes.AllInstruments;  // = 0xFFFF_FFFF

        const InstrumentTypes ForexSpot = InstrumentTypes.ForexSpot; // 1
        const InstrumentTypes ForexForward = InstrumentTypes.ForexForward; // 2
        /// <summary>
        /// Groups the six forex option flags; it is used as a group in the table and also
        /// complemented in the OptionStyle row, so that row matches every type except these
        /// options.
        /// </summary>
        const InstrumentTypes ForexOptions = InstrumentTypes.ForexBarrierOption
                                             | InstrumentTypes.ForexDigitalOption
                                             | InstrumentTypes.ForexEuropeanOption
                                             | InstrumentTypes.ForexVanillaOption
                                             | InstrumentTypes.ForexOtcOption
                                             | InstrumentTypes.ForexStyleMarketOption;
        const InstrumentTypes ForexAll = ForexSpot | ForexForward | ForexOptions;

        const InstrumentTypes Cfds = InstrumentTypes.Cfd; // 0x0000_0000_0000_0080
        /// <summary>
        /// Refers to CfdsOnFutures, declared just below; order of declaration does not matter for
        /// C# constants.
        /// </summary>
        const InstrumentTypes CfdsAll = Cfds | CfdsOnFutures; // 0x0000_0000_0000_1080

        const InstrumentTypes CfdsOnFutures = InstrumentTypes.CfdOnFutures; // 0x0000_0000_0000_1000

        const InstrumentTypes Shares = InstrumentTypes.Stock; // 0x0000_0000_0000_0020

        const InstrumentTypes Futures = InstrumentTypes.Futures; // 0x0000_0000_0000_0008

        const InstrumentTypes MutualFunds = InstrumentTypes.MutualFund; // 0x0000_0000_0000_0200

        const InstrumentTypes StockIndices = InstrumentTypes.StockIndex; // 0x0000_0000_0000_0400

        /// <summary>
        ///     Is the specified <paramref name="field"/> valid trading data?
        /// </summary>
        public static bool IsTradeDataField(TradeFeedField field)
        {
            // all values that are greater than the trade data base, and less than the base of the local fields,
            // plus the internal events.
            return field > TradeFeedField.TradeDataBase
                   && (field < TradeFeedField.TradeDataBaseLocal
                       || field == TradeFeedField.TradeDataBaseInternalCancel
                       || field == TradeFeedField.TradeDataBaseInternalReject
                       || field == TradeFeedField.TradeDataBaseInternalProcess
                       || field == TradeFeedField.MsgStateUpdate);
        }

        /// <summary>
        /// A field counts as updatable only if it passes IsTradeDataField and also appears in
        /// TradeDataExtensions.UpdatableFields, which is searched linearly on every call.
        /// </summary>
        private static bool IsUpdatableTradeDataField(TradeFeedField field)
        {
            // fields that are actual properties of a Trade instance.
            if (!IsTradeDataField(field))
                return false;  // not even trade data

            // TradeDataExtensions UpdatableFields array
            return Array.Exists(TradeDataExtensions.UpdatableFields, f => f == field);
        }

        /// <summary>
        ///     Is the specified <paramref name="field"/> valid for subscribing for?
        /// </summary>
        public static bool IsFieldValidForSubscription(TradeFeedField field)
        {
            // The following fields define the list of allowed user subscription fields:
            // 1) market data fields, which lie below the "trade data base" 0x0000_8000.
            // 2) trading data fields that can be updated.
            // 3) local fields, which exist from the "local base" 0x0000_8200 and higher.

            return (field < TradeFeedField.TradeDataBase)  // all valid values in the Market Data and Derived Data
                   || IsUpdatableTradeDataField(field)
                   || !(field < TradeFeedField.TradeDataBaseLocal);
        }

        /// <summary>
        ///     Is the specified <paramref name="field"/> valid to subscribe for on the server?
        /// </summary>
        public static bool IsFieldValidForServerSubscription(TradeFeedField field)
        {
            // TradeDataBase itself fails both tests, since one is a strict less-than and the other
            // a strict greater-than, so it is never valid for the server.
            return field < TradeFeedField.TradeDataBase  // default fields
                   || IsIncrementalUpdateTradeDataField(field);
        }

        /// <summary>
        /// Same shape as IsTradeDataField but bounded above by TradeDataBaseCombined, so combined
        /// fields are left out while the internal cancel, reject and process events and
        /// MsgStateUpdate are kept.
        /// </summary>
        private static bool IsIncrementalUpdateTradeDataField(TradeFeedField field)
        {
            return field > TradeFeedField.TradeDataBase
                   && (field < TradeFeedField.TradeDataBaseCombined  // non-combined fields
                       || field == TradeFeedField.TradeDataBaseInternalCancel
                       || field == TradeFeedField.TradeDataBaseInternalReject
                       || field == TradeFeedField.TradeDataBaseInternalProcess
                       || field == TradeFeedField.MsgStateUpdate);
        }

        /// <summary>
        /// A null sequence is treated as empty and gives 0; entries are counted once each,
        /// duplicates included.
        /// </summary>
        public static int GetTradeDataFieldCount(IEnumerable<FeedData> updates)
        {
            var count = 0;
            foreach (var update in updates ?? Array.Empty<FeedData>())
            {
                if (IsTradeDataField(update.Field))
                    ++count;
            }
            return count;
        }

        /// <summary>
        /// True whenever a matching entry exists, even if that entry holds no valid value.
        /// </summary>
        public static bool ContainsField(IEnumerable<FeedData> updates, TradeFeedField field)
        {
            return GetField(updates, field).HasValue;
        }

        /// <summary>
        /// Returns the first entry with the field, so later duplicates are ignored; FeedData is a
        /// value type here, which is why the result is nullable and null means not found.
        /// </summary>
        public static FeedData? GetField(IEnumerable<FeedData> updates, TradeFeedField field)
        {
            foreach (var update in updates ?? Array.Empty<FeedData>())
            {
                if (update.Field == field)
                    return update;
            }
            return null;
        }

        /// <summary>
        /// Stops at the first DealerBid or DealerAsk entry that is valid; entries for those fields
        /// that are not valid are skipped, and a null or empty sequence gives false.
        /// </summary>
        public static bool ContainsValidDealerBidOrAsk(IEnumerable<FeedData> updates)
        {
            var containsValidBidAsk = false;
            foreach (var update in updates ?? Array.Empty<FeedData>())
            {
                if ((update.Field == TradeFeedField.DealerBid
                     || update.Field == TradeFeedField.DealerAsk)
                    && update.IsValid)
                {
                    containsValidBidAsk = true;
                    break;
                }
            }
            return containsValidBidAsk;
        }

        /// <summary>
        /// Uses the first valid TradeFeedState entry and ignores the rest; with none, defaultValue
        /// is returned unchanged.
        /// </summary>
        public static TradeMsgStates GetTradeMsgState(IEnumerable<FeedData> updates, TradeMsgStates defaultValue)
        {
            foreach (var update in updates ?? Array.Empty<FeedData>())
            {
                if (update.Field == TradeFeedField.TradeFeedState && update.IsValid)
                    return (TradeMsgStates)Convert.ToByte(update.Value);
            }
            return defaultValue;
        }

        /// <summary>
        /// Appends to collection without clearing it and returns only the number added by this
        /// call; input order is kept, and null updates or null allowedFields add nothing and return
        /// 0.
        /// </summary>
        public static int FilterFields(IEnumerable<FeedData> updates, IEnumerable<TradeFeedField> allowedFields, ICollection<FeedData> collection)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            int count = 0;
            foreach (var update in updates ?? Array.Empty<FeedData>())
            {
                // allowedFields is enumerated again for every update, so it should be a collection
                // that can be enumerated more than once.
                foreach (var field in allowedFields ?? Array.Empty<TradeFeedField>())
                {
                    if (update.Field != field) continue;

                    collection.Add(update);
                    ++count;
                    // The break ensures an update is added at most once even if its field appears
                    // several times in allowedFields.
                    break;
                }
            }
            return count;
        }

        /// <summary>
        /// Gives the TypeCode used when MapFieldData builds a valued FeedData for an output field.
        /// </summary>
        public static TypeCode GetTypeCode(TradeFeedField field)
        {
            switch (field)
            {
                case TradeFeedField.Pair:
                case TradeFeedField.Counterparty:
                case TradeFeedField.UserName:
                case TradeFeedField.ComboID:
                    return TypeCode.String;

                case TradeFeedField.MsgState:
                case TradeFeedField.MsgStateComp:
                case TradeFeedField.BuySell:
                case TradeFeedField.BuySellComp:
                case TradeFeedField.Deliverable:
                case TradeFeedField.RfqRole:
                case TradeFeedField.RfqType:
                case TradeFeedField.ComboWidth:
                case TradeFeedField.YellowKey:
                case TradeFeedField.RfqState:
                case TradeFeedField.OptionStyle:
                case TradeFeedField.ExecutionType:
                case TradeFeedField.OrderType:
                case TradeFeedField.TimeInForce:
                case TradeFeedField.TradeDataBaseInternalCancel:
                case TradeFeedField.TradeDataBaseInternalReject:
                case TradeFeedField.TradeDataBaseInternalProcess:
                    return TypeCode.Byte;

                case TradeFeedField.DecimalPlaces:
                case TradeFeedField.MaturityDays:
                case TradeFeedField.MsgStateUpdate:
                case TradeFeedField.TradeId:
                case TradeFeedField.TradeIdComp:
                case TradeFeedField.PriceEqtyOpt:
                case TradeFeedField.PriceEqtyOptComp:
                case TradeFeedField.AllInPrice:
                case TradeFeedField.Deemed:
                case TradeFeedField.TradeOccurred:
                case TradeFeedField.CurrencyFilledAmount:
                case TradeFeedField.BaseFilledAmount:
                case TradeFeedField.BaseFilledAmountComp:
                case TradeFeedField.OrderId:
                case TradeFeedField.ParentOrderId:
                case TradeFeedField.MaturityDaysIn:
                    return TypeCode.Int32;

                case TradeFeedField.Date:
                case TradeFeedField.LastTradeTime:
                case TradeFeedField.DealDate:
                case TradeFeedField.BtsDate:
                case TradeFeedField.ExpiryDate:
                case TradeFeedField.IdleSince:
                case TradeFeedField.DealDateComp:
                case TradeFeedField.ValueDateIn:
                    return TypeCode.DateTime;

                case TradeFeedField.IsMarginTrade:
                case TradeFeedField.IsTriangulation:
                case TradeFeedField.OptionWarning:
                case TradeFeedField.IsRfq:
                case TradeFeedField.IsPartialFill:
                case TradeFeedField.IsAllocated:
                    return TypeCode.Boolean;

                case TradeFeedField.TradeReferenceId:
                    return TypeCode.Int16;

                // Known double fields.
                case TradeFeedField.VampMid:
                case TradeFeedField.VampMpx:
                case TradeFeedField.DealerBid:
                case TradeFeedField.DealerAsk:
                case TradeFeedField.DealerVampMid:
                case TradeFeedField.DealerVampMpx:
                case TradeFeedField.DealerTradePnL:
                case TradeFeedField.ValueDate:
                    return TypeCode.Double;

                // Unknown...
                default:
                    // Any field not listed above, including ones added to the enum later, is
                    // treated as Double, the same as the explicit double group.
                    return TypeCode.Double;
            }
        }

        #region MapFieldData, CompensateShareIndicesFromServer and CompensateShareIndicesToServer
        /// <summary>
        /// Rows are scanned in order for each update, and the first matching Replace row ends the
        /// scan, so rows for the same field must keep their order and instrument masks. For
        /// example, DealerBid on StockIndices hits the NA row first, while DealerBid on Shares
        /// skips it because the masks share no flag and reaches the Abs row. Rows whose output is
        /// None emit nothing but still drop the original.
        /// </summary>
        private static readonly FieldInfo[] s_tradeFeedFieldMap = unchecked(new[]
            {
                new FieldInfo(TradeFeedField.Volume, MapValue.NA, ForexAll | MutualFunds)

                // 1) Fields that are dropped for all instruments.
                , new FieldInfo(TradeFeedField.TradeDataBase, TradeFeedField.None, AllInstruments)
                , new FieldInfo(TradeFeedField.MsgState, TradeFeedField.None, AllInstruments)
                , new FieldInfo(TradeFeedField.OptionWarning, TradeFeedField.None, AllInstruments)

                // 2) Dates, N/A on some instruments and mapped on others.
                , new FieldInfo(TradeFeedField.ValueDate, MapValue.NA, ForexSpot | ForexForward | Shares | CfdsAll | MutualFunds | StockIndices)
                , new FieldInfo(TradeFeedField.ValueDate, TradeFeedField.ValueDateIn, Futures)
                , new FieldInfo(TradeFeedField.DealDate, MapValue.NA, ForexSpot | ForexForward | Shares | Cfds | MutualFunds | StockIndices)
                , new FieldInfo(TradeFeedField.ExpiryDate, TradeFeedField.TimeToExpiry, CfdsAll | MutualFunds | Shares | Futures)

                // 3) N/A on some instruments and mapped on others.
                , new FieldInfo(TradeFeedField.MaturityDays, MapValue.NA, StockIndices | MutualFunds | Shares | Futures)
                , new FieldInfo(TradeFeedField.MaturityDays, TradeFeedField.MaturityDaysIn, ForexAll | CfdsAll)

                // 4) Dealer bid and ask, N/A on indices and absolute values elsewhere.
                , new FieldInfo(TradeFeedField.DealerBid, MapValue.NA, StockIndices)
                , new FieldInfo(TradeFeedField.DealerAsk, MapValue.NA, StockIndices)
                , new FieldInfo(TradeFeedField.DealerBid, MapValue.Abs, ForexAll | CfdsAll | Shares | Futures | MutualFunds)
                , new FieldInfo(TradeFeedField.DealerAsk, MapValue.Abs, ForexAll | CfdsAll | Shares | Futures | MutualFunds)

                // 5) Mapped on CFDs only.
                , new FieldInfo(TradeFeedField.FinancingBid, MapValue.NA, StockIndices | MutualFunds | Shares | Futures)
                , new FieldInfo(TradeFeedField.FinancingBid, TradeFeedField.FinancingBidIn, CfdsAll)
                , new FieldInfo(TradeFeedField.FinancingAsk, MapValue.NA, StockIndices | MutualFunds | Shares | Futures)
                , new FieldInfo(TradeFeedField.FinancingAsk, TradeFeedField.FinancingAskIn, CfdsAll)

                // 6) Dealer VAMP fields.
                , new FieldInfo(TradeFeedField.DealerVampMpx, MapValue.NA, StockIndices | Futures | ForexSpot)
                , new FieldInfo(TradeFeedField.DealerVampMpx, TradeFeedField.VampMpx, CfdsAll | MutualFunds | Shares)
                , new FieldInfo(TradeFeedField.DealerVampMid, MapValue.NA, StockIndices | Futures | ForexSpot)
                , new FieldInfo(TradeFeedField.DealerVampMid, TradeFeedField.VampMid, CfdsAll | MutualFunds | Shares)

                // 7) N/A on forex forwards, forex options and indices.
                , new FieldInfo(TradeFeedField.Dividend, MapValue.NA, ForexOptions | ForexForward | StockIndices)
                , new FieldInfo(TradeFeedField.DividendYield, MapValue.NA, ForexOptions | ForexForward | StockIndices)

                // 8) N/A on all but CFDs.
                , new FieldInfo(TradeFeedField.MarginRate, MapValue.NA, ForexAll | StockIndices | MutualFunds | Shares | Futures)

                // 9) N/A on all instruments.
                , new FieldInfo(TradeFeedField.DealerTradePnL, MapValue.NA, AllInstruments)

                // 10) Triangulated VAMP, copied to both VAMP fields on forex and futures.
                , new FieldInfo(TradeFeedField.TriangulatedVamp, MapValue.NA, CfdsAll | StockIndices | MutualFunds | Shares)
                , new FieldInfo(TradeFeedField.TriangulatedVamp, TradeFeedField.VampMid, MapField.Copy, ForexAll | Futures)
                , new FieldInfo(TradeFeedField.TriangulatedVamp, TradeFeedField.VampMpx, MapField.Copy, ForexAll | Futures)

                // 11) N/A on all but CFDs.
                , new FieldInfo(TradeFeedField.IsMarginTrade, MapValue.NA, ForexAll | StockIndices | MutualFunds | Shares | Futures)

                // 12) Not mapped back.
                , new FieldInfo(TradeFeedField.MsgStateComp, TradeFeedField.None, AllInstruments)

                // N/A on all but forex options.
                , new FieldInfo(TradeFeedField.OptionStyle, MapValue.NA, ~(ForexOptions))
            });

        /// <summary>
        /// One table row: the input field, the output field, whether the original update is
        /// replaced or kept, how the value is transformed, and the instrument mask it applies to.
        /// </summary>
        private class FieldInfo
        {
            // Signature 1
            public FieldInfo(TradeFeedField field, TradeFeedField mappedField, InstrumentTypes instrumentTypes)
                : this(field, mappedField, MapField.Replace, MapValue.None, instrumentTypes)
            {
            }

            // Signature 1, with map field
            public FieldInfo(TradeFeedField field, TradeFeedField mappedField, MapField mapField, InstrumentTypes instrumentTypes)
                : this(field, mappedField, mapField, MapValue.None, instrumentTypes)
            {
            }

            // Signature 2
            public FieldInfo(TradeFeedField field, MapValue mapValue, InstrumentTypes instrumentTypes)
                : this(field, field, MapField.Replace, mapValue, instrumentTypes)
            {
            }

            // Signature 3
            public FieldInfo(TradeFeedField field, TradeFeedField mappedField, MapField mapField, MapValue mapValue, InstrumentTypes instrumentTypes)
            {
                Types = instrumentTypes;
                InField = field;
                OutField = mappedField;
                MapField = mapField;
                MapValue = mapValue;
            }

            /// <summary>
            /// Flag mask; the row applies when it shares at least one flag with the normalized
            /// instrument type.
            /// </summary>
            public InstrumentTypes Types { get; private set; }
            public TradeFeedField InField { get; private set; }
            public TradeFeedField OutField { get; private set; }
            public MapField MapField { get; private set; }
            public MapValue MapValue { get; private set; }
        }

        /// <summary>
        /// Replace ends the scan and drops the original update; Copy emits its output and keeps
        /// scanning, and the original is appended at the end unless a later Replace row matches.
        /// </summary>
        private enum MapField { Replace, Copy }
        /// <summary>
        /// None passes the value through, Abs takes its absolute value, and NA emits the output
        /// field with no value, whatever the input was.
        /// </summary>
        private enum MapValue { None, Abs, NA }
        #endregion

        public static IList<FeedData> MapFieldData(InstrumentTypes instrumentType, IEnumerable<FeedData> updates)
        {
            // The server's combined StockIndices|Shares value is reduced to StockIndices, so rows
            // meant only for shares cannot also match an index.
            instrumentType = CompensateShareIndicesFromServer(instrumentType);

            var mappedUpdates = new List<FeedData>();
            foreach (var update in updates)
            {
                // Remains true only when no Replace row matched, meaning the original update must
                // still be appended after any copies.
                var mapChanged = true;
                foreach (var fieldInfo in s_tradeFeedFieldMap)
                {
                    if (update.Field != fieldInfo.InField) continue;

                    // A bitwise intersection test, so a type carrying several flags matches any
                    // row that shares just one of them.
                    if ((instrumentType & fieldInfo.Types) == 0) continue;

                    if (fieldInfo.OutField != TradeFeedField.None)  // Skip if known unnecessary mapped field.
                    {
                        FeedData mappedUpdate;
                        if (fieldInfo.MapValue == MapValue.NA)
                        {
                            // Built from the field alone, so the output is marked not available
                            // even when the incoming value was valid.
                            mappedUpdate = new FeedData(fieldInfo.OutField);
                        }
                        else
                        {
                            // The type is taken from the output field, not the input;
                            // TriangulatedVamp copied to VampMid, for example, is typed Double.
                            var typeCode = TradeDataHelper.GetTypeCode(fieldInfo.OutField);

                            double value;
                            if (!update.IsValid)
                            {
                                // An invalid input stays invalid under the new field, and the
                                // value transform is not applied.
                                mappedUpdate = new FeedData(fieldInfo.OutField);
                            }
                            else
                            {
                                switch (fieldInfo.MapValue)
                                {
                                    case MapValue.Abs:
                                        // For example, a DealerBid of -1.25 on a share becomes
                                        // 1.25 under the same field.
                                        value = Math.Abs(update.Value);
                                        break;

                                    default:
                                        value = update.Value;
                                        break;
                                }

                                mappedUpdate = new FeedData(fieldInfo.OutField, value, typeCode);
                            }
                        }

                        mappedUpdates.Add(mappedUpdate);
                    }

                    // TriangulatedVamp on forex spot matches two Copy rows, producing VampMid and
                    // VampMpx, then no Replace row, so the original TriangulatedVamp is kept as
                    // well.
                    if (fieldInfo.MapField == MapField.Replace)
                    {
                        mapChanged = false;
                        break;
                    }
                }

                if (mapChanged)
                    mappedUpdates.Add(update);
            }
            // For each input update, its mapped entries come first, followed by the original when
            // it is kept.
            return mappedUpdates;
        }

        public static InstrumentTypes CompensateShareIndicesFromServer(InstrumentTypes instrumentType)
        {
            // Only the exact combined value is changed; StockIndices combined with any other flag
            // passes through as it is.
            return instrumentType == (StockIndices | Shares) ? StockIndices : instrumentType;
        }

        public static InstrumentTypes CompensateShareIndicesToServer(InstrumentTypes instrumentType)
        {
            // Reverses CompensateShareIndicesFromServer, so a plain StockIndices value is sent to
            // the server in its combined form.
            return instrumentType == StockIndices ? (StockIndices | Shares) : instrumentType;
        }
#pragma warning restore CA1805
    }
}
