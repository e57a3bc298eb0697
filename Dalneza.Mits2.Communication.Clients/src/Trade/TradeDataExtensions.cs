/*
 * Converts trade records to and from field-tagged FeedData values, finds which fields changed
 * between two records, and decides whether two requests refer to the same instrument subscription.
 * GetFieldData and SetFieldData are mirror switches over TradeFeedField. GetUpdatedFields walks
 * the shared UpdatableFields list and reads each field through GetFieldData. UpdateTradeDataFields
 * feeds each incoming value into SetFieldData. The IsSame* methods compare account, instrument
 * type and symbol first, then only the contract terms that matter for that instrument type.
 * GetContractParameters builds the contract terms that IsSameInstrumentSubscription checks a
 * record against.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Extension methods on TradeData, MultiLegOrderTradeData and MarketDepthData; the class is not
    /// declared public, so the methods are visible only inside this assembly.
    /// </summary>
    static class TradeDataExtensions
    {
        /// <summary>
        /// The 33 fields checked for changes by GetUpdatedFields, in the order they are emitted.
        /// Fields not listed here (for example Account, Instrument, Amount, OrderId) are never
        /// reported as updated. TradeDataFlags and TradeDataAttributes both read the same property,
        /// so when one changes both are emitted.
        /// </summary>
        internal static readonly TradeFeedField[] UpdatableFields = new TradeFeedField[]
        {
            TradeFeedField.TradeState,
            TradeFeedField.AllowAmountInPriceCurrency,
            TradeFeedField.Strike,
            TradeFeedField.ExpiryDate,
            TradeFeedField.ValueDate, 
            TradeFeedField.SpotDate, 
            TradeFeedField.TradeDataFlags,
            TradeFeedField.TradeDataAttributes,
            TradeFeedField.MarketPriceToContractPrice,
            TradeFeedField.PriceCurrency,
            TradeFeedField.DealerBid,
            TradeFeedField.DealerAsk,
            TradeFeedField.SpotBid,
            TradeFeedField.SpotAsk,
            TradeFeedField.SwapBid,
            TradeFeedField.SwapAsk,
            TradeFeedField.Price,
            TradeFeedField.ErrorCode,
            TradeFeedField.ServerTime,
            TradeFeedField.Timeout,
            TradeFeedField.PlaceMarketPrice,
            TradeFeedField.UpFrontCost,
            TradeFeedField.CommissionIfFilled,
            TradeFeedField.DirectAccessOrder,
            TradeFeedField.PriceLevel2,
            TradeFeedField.InstrumentSpecificFlags,
            TradeFeedField.ExpirationCut,
            TradeFeedField.TradableFlags,
            TradeFeedField.PriceTypeBid,
            TradeFeedField.PriceTypeAsk,
            TradeFeedField.MaxOrderAmount,
            TradeFeedField.DisplayExchangeId,
            TradeFeedField.BoxedPrice
        };

        /// <summary>
        /// Returns field and value wrapped together; enum properties are widened to int or narrowed
        /// to byte to match the width SetFieldData reads back.
        /// </summary>
        public static FeedData GetFieldData(this TradeData tradeData, TradeFeedField field)
        {
            // Starts from a FeedData that carries only the field. It is returned unchanged when
            // tradeData is null or the field has no case below, so callers never receive null.
            FeedData res = new FeedData(field);
            if (tradeData == null) { return res; }

            // Cases are written one per field so that adding a new TradeFeedField needs a matching
            // case here and in SetFieldData; otherwise the round trip silently yields the empty
            // value.
            switch (field)
            {
                case TradeFeedField.Account: res = new FeedData(field, tradeData.Account); break;
                case TradeFeedField.TradeState: res = new FeedData(field, (int)tradeData.TradeState); break;
                case TradeFeedField.InstrumentType: res = new FeedData(field, (int)tradeData.InstrumentType); break;
                case TradeFeedField.Instrument: res = new FeedData(field, tradeData.Instrument); break;
                case TradeFeedField.Amount: res = new FeedData(field, tradeData.Amount); break;
                case TradeFeedField.AmountInPriceCurrency: res = new FeedData(field, tradeData.AmountInPriceCurrency); break;
                case TradeFeedField.AllowAmountInPriceCurrency: res = new FeedData(field, tradeData.AllowAmountInPriceCurrency); break;
                // (byte)(int) keeps only the low 8 bits of the enum in the default unchecked
                // context, e.g. an underlying value of 300 would come out as 44; SetFieldData
                // reads it back with Convert.ToByte.
                case TradeFeedField.PutCall: res = new FeedData(field, (byte)(int)tradeData.PutCall); break;
                case TradeFeedField.Strike: res = new FeedData(field, tradeData.Strike); break;
                case TradeFeedField.ExpiryDate: res = new FeedData(field, tradeData.ExpiryDate); break;
                case TradeFeedField.ValueDate: res = new FeedData(field, tradeData.ValueDate); break;
                case TradeFeedField.SpotDate: res = new FeedData(field, tradeData.SpotDate); break;
                // Both field ids fall through to the same TradeDataAttributes value, so the two
                // are interchangeable on read.
                case TradeFeedField.TradeDataFlags:
                case TradeFeedField.TradeDataAttributes: res = new FeedData(field, (int)tradeData.TradeDataAttributes); break;
                case TradeFeedField.MarketPriceToContractPrice: res = new FeedData(field, tradeData.MarketPriceToContractPrice); break;
                case TradeFeedField.PriceCurrency: res = new FeedData(field, tradeData.PriceCurrency); break;
                case TradeFeedField.DealerBid: res = new FeedData(field, tradeData.DealerBid); break;
                case TradeFeedField.DealerAsk: res = new FeedData(field, tradeData.DealerAsk); break;
                case TradeFeedField.SpotBid: res = new FeedData(field, tradeData.SpotBid); break;
                case TradeFeedField.SpotAsk: res = new FeedData(field, tradeData.SpotAsk); break;
                case TradeFeedField.SwapBid: res = new FeedData(field, tradeData.SwapBid); break;
                case TradeFeedField.SwapAsk: res = new FeedData(field, tradeData.SwapAsk); break;
                case TradeFeedField.OrderId: res = new FeedData(field, tradeData.OrderId); break;
                case TradeFeedField.BuySell: res = new FeedData(field, (byte)(int)tradeData.BuySell); break;
                case TradeFeedField.Price: res = new FeedData(field, tradeData.Price); break;
                case TradeFeedField.PlaceOrderType: res = new FeedData(field, (byte)(int)tradeData.PlaceOrderType); break;
                case TradeFeedField.PlaceOrderDuration: res = new FeedData(field, (byte)(int)tradeData.PlaceOrderDuration); break;
                case TradeFeedField.PlaceOrderRelation: res = new FeedData(field, (byte)(int)tradeData.PlaceOrderRelation); break;
                case TradeFeedField.OtherOrderId: res = new FeedData(field, tradeData.OtherOrderId); break;
                case TradeFeedField.OrderNote: res = new FeedData(field, tradeData.OrderNote); break;
                // The ushort cast keeps the low 16 bits before widening back to int, matching the
                // ToUInt16 used when setting; e.g. an underlying 70000 becomes 4464.
                case TradeFeedField.ErrorCode: res = new FeedData(field, (int)(ushort)(int)tradeData.ErrorCode); break;
                case TradeFeedField.ServerTime: res = new FeedData(field, tradeData.ServerTime); break;
                case TradeFeedField.Timeout: res = new FeedData(field, tradeData.Timeout); break;
                case TradeFeedField.PlaceMarketPrice: res = new FeedData(field, tradeData.PlaceMarketPrice); break;
                case TradeFeedField.PlaceCFDatMarketPrice: res = new FeedData(field, tradeData.PlaceCFDatMarketPrice); break;
                case TradeFeedField.UpFrontCost: res = new FeedData(field, tradeData.UpFrontCost); break;
                case TradeFeedField.CommissionIfFilled: res = new FeedData(field, tradeData.CommissionIfFilled); break;
                case TradeFeedField.OtherPositionId: res = new FeedData(field, tradeData.OtherPositionId); break;
                case TradeFeedField.SecondOtherOrderId: res = new FeedData(field, tradeData.SecondOtherOrderId); break;
                case TradeFeedField.DirectAccessOrder: res = new FeedData(field, tradeData.DirectAccessOrder); break;
                case TradeFeedField.PriceLevel2: res = new FeedData(field, tradeData.PriceLevel2); break;
                case TradeFeedField.RecommendationId: res = new FeedData(field, tradeData.RecommendationId); break;
                case TradeFeedField.MarketDepthState: res = new FeedData(field, (byte)(int)tradeData.MarketDepthState); break;
                // The field id and the property name differ here: InstrumentSpecificFlags maps to
                // InstrSpecFlags.
                case TradeFeedField.InstrumentSpecificFlags: res = new FeedData(field, tradeData.InstrSpecFlags); break;
                case TradeFeedField.OrderExpiryDateTime: res = new FeedData(field, tradeData.OrderExpiryDateTime); break;
                case TradeFeedField.TrailingStopPriceDiff: res = new FeedData(field, tradeData.TrailingStopPriceDiff); break;
                case TradeFeedField.TrailingStopPriceChangeThreshold: res = new FeedData(field, tradeData.TrailingStopPriceChangeThreshold); break;
                case TradeFeedField.ExpirationCut: res = new FeedData(field, (byte)(int)tradeData.ExpirationCut); break;
                case TradeFeedField.LowerBarrier: res = new FeedData(field, tradeData.LowerBarrier); break;
                case TradeFeedField.UpperBarrier: res = new FeedData(field, tradeData.UpperBarrier); break;
                case TradeFeedField.SecondOtherPositionId: res = new FeedData(field, tradeData.SecondOtherPositionId); break;
                case TradeFeedField.ContractId: res = new FeedData(field, tradeData.ContractId); break;
                case TradeFeedField.PositionBuildUp: res = new FeedData(field, tradeData.PositionBuildUp); break;
                case TradeFeedField.AllocationKeyId: res = new FeedData(field, tradeData.AllocationKeyId); break;
                case TradeFeedField.CashSettled: res = new FeedData(field, tradeData.CashSettled); break;
                case TradeFeedField.OpenCloseType: res = new FeedData(field, (byte)(int)tradeData.OpenCloseType); break;
                case TradeFeedField.TradableFlags: res = new FeedData(field, (byte)(int)tradeData.TradableFlags); break;
                case TradeFeedField.TradeOrigin: res = new FeedData(field, (byte)(int)tradeData.TradeOrigin); break;
                case TradeFeedField.AlgoStrategyId: res = new FeedData(field, tradeData.AlgoStrategyId); break;
                // Price types are sent as int, unlike most other enums here, which are sent as
                // byte.
                case TradeFeedField.PriceTypeBid: res = new FeedData(field, (int)tradeData.PriceTypeBid); break;
                case TradeFeedField.PriceTypeAsk: res = new FeedData(field, (int)tradeData.PriceTypeAsk); break;
                // The exchange id is replaced by -1 for futures strategies and for instruments
                // whose corrected type is CfdOnFutures; every other type sends the stored
                // DisplayExchangeId.
                case TradeFeedField.DisplayExchangeId:
                    // The second test runs the symbol and declared type through
                    // Instrument.CorrectInstrumentType, so the decision follows the corrected type
                    // rather than the raw InstrumentType.
                    int exchId = (tradeData.InstrumentType == InstrumentTypes.FuturesStrategy || Instrument.CorrectInstrumentType(tradeData.Instrument, tradeData.InstrumentType) == InstrumentTypes.CfdOnFutures) ? -1 : tradeData.DisplayExchangeId;
                    res = new FeedData(field, exchId);
                    break;
                case TradeFeedField.BoxedPrice: res = new FeedData(field, tradeData.BoxedPrice); break;
                case TradeFeedField.MaxOrderAmount: res = new FeedData(field, tradeData.MaxOrderAmount); break;
                case TradeFeedField.LinkType: res = new FeedData(field, (byte)(int)tradeData.LinkType); break;
                case TradeFeedField.LinkId: res = new FeedData(field, tradeData.LinkId); break;
            }
            return res;
        }

        /// <summary>
        /// Writes one FeedData value into the matching property and returns true; returns false
        /// without changing anything for a null record, an invalid FeedData or a field with no
        /// case.
        /// </summary>
        public static bool SetFieldData(this TradeData tradeData, FeedData fd)
        {
            if (tradeData == null) { return false; }
            // The validity flag is checked before the switch, so an invalid value never reaches
            // the conversions.
            if (!fd.IsValid) { return false; }
            // Stays true for every handled field; only the default branch clears it, which is what
            // UpdateTradeDataFields counts on.
            bool result = true;
            switch (fd.Field)
            {
                // There is no try/catch here; an exception thrown by any Convert call or cast
                // below propagates to the caller, and fields set earlier in the same batch keep
                // their new values.
                case TradeFeedField.Account: tradeData.Account = Convert.ToString(fd); break;
                case TradeFeedField.TradeState: tradeData.TradeState = (TradeMsgStates)Convert.ToInt32(fd); break;
                case TradeFeedField.InstrumentType: tradeData.InstrumentType = (InstrumentTypes)Convert.ToInt32(fd); break;
                case TradeFeedField.Instrument: tradeData.Instrument = Convert.ToString(fd); break;
                // Numeric fields take fd.Value directly, while enum, id, date, string and bool
                // fields go through the Convert class with the width GetFieldData wrote.
                case TradeFeedField.Amount: tradeData.Amount = fd.Value; break;
                case TradeFeedField.AmountInPriceCurrency: tradeData.AmountInPriceCurrency = Convert.ToBoolean(fd); break;
                case TradeFeedField.AllowAmountInPriceCurrency: tradeData.AllowAmountInPriceCurrency = Convert.ToBoolean(fd); break;
                case TradeFeedField.PutCall: tradeData.PutCall = (PutCallType)Convert.ToByte(fd); break;
                case TradeFeedField.Strike: tradeData.Strike = fd.Value; break;
                case TradeFeedField.ExpiryDate: tradeData.ExpiryDate = Convert.ToDateTime(fd); break;
                case TradeFeedField.ValueDate: tradeData.ValueDate = Convert.ToDateTime(fd); break;
                case TradeFeedField.SpotDate: tradeData.SpotDate = Convert.ToDateTime(fd); break;
                // Either field id writes TradeDataAttributes, mirroring the shared read in
                // GetFieldData.
                case TradeFeedField.TradeDataFlags:
                case TradeFeedField.TradeDataAttributes: tradeData.TradeDataAttributes = (TradeDataAttributes)Convert.ToInt32(fd); break;
                case TradeFeedField.MarketPriceToContractPrice: tradeData.MarketPriceToContractPrice = fd.Value; break;
                case TradeFeedField.PriceCurrency: tradeData.PriceCurrency = Convert.ToString(fd); break;
                case TradeFeedField.DealerBid: tradeData.DealerBid = fd.Value; break;
                case TradeFeedField.DealerAsk: tradeData.DealerAsk = fd.Value; break;
                case TradeFeedField.SpotBid: tradeData.SpotBid = fd.Value; break;
                case TradeFeedField.SpotAsk: tradeData.SpotAsk = fd.Value; break;
                case TradeFeedField.SwapBid: tradeData.SwapBid = fd.Value; break;
                case TradeFeedField.SwapAsk: tradeData.SwapAsk = fd.Value; break;
                case TradeFeedField.OrderId: tradeData.OrderId = Convert.ToInt32(fd); break;
                case TradeFeedField.BuySell: tradeData.BuySell = (BuySellType)Convert.ToByte(fd); break;
                case TradeFeedField.Price: tradeData.Price = fd.Value; break;
                case TradeFeedField.PlaceOrderType: tradeData.PlaceOrderType = (OrderType)Convert.ToByte(fd); break;
                case TradeFeedField.PlaceOrderDuration: tradeData.PlaceOrderDuration = (DurationType)Convert.ToByte(fd); break;
                case TradeFeedField.PlaceOrderRelation: tradeData.PlaceOrderRelation = (OpenOrderRelation)Convert.ToByte(fd); break;
                case TradeFeedField.OtherOrderId: tradeData.OtherOrderId = Convert.ToInt32(fd); break;
                case TradeFeedField.OrderNote: tradeData.OrderNote = Convert.ToString(fd); break;
                // Read back as a 16-bit value, the same width GetFieldData narrows ErrorCode to.
                case TradeFeedField.ErrorCode: tradeData.ErrorCode = (RejectReason)Convert.ToUInt16(fd); break;
                case TradeFeedField.ServerTime: tradeData.ServerTime = Convert.ToDateTime(fd); break;
                case TradeFeedField.Timeout: tradeData.Timeout = Convert.ToInt32(fd); break;
                case TradeFeedField.PlaceMarketPrice: tradeData.PlaceMarketPrice = fd.Value; break;
                case TradeFeedField.PlaceCFDatMarketPrice: tradeData.PlaceCFDatMarketPrice = Convert.ToBoolean(fd); break;
                case TradeFeedField.UpFrontCost: tradeData.UpFrontCost = fd.Value; break;
                case TradeFeedField.CommissionIfFilled: tradeData.CommissionIfFilled = fd.Value; break;
                case TradeFeedField.OtherPositionId: tradeData.OtherPositionId = Convert.ToInt32(fd); break;
                case TradeFeedField.SecondOtherOrderId: tradeData.SecondOtherOrderId = Convert.ToInt32(fd); break;
                case TradeFeedField.DirectAccessOrder: tradeData.DirectAccessOrder = Convert.ToBoolean(fd); break;
                case TradeFeedField.PriceLevel2: tradeData.PriceLevel2 = fd.Value; break;
                case TradeFeedField.RecommendationId: tradeData.RecommendationId = Convert.ToInt32(fd); break;
                case TradeFeedField.MarketDepthState: tradeData.MarketDepthState = (MarketDepthStates)Convert.ToByte(fd); break;
                case TradeFeedField.InstrumentSpecificFlags: tradeData.InstrSpecFlags = Convert.ToByte(fd); break;
                case TradeFeedField.OrderExpiryDateTime: tradeData.OrderExpiryDateTime = Convert.ToDateTime(fd); break;
                case TradeFeedField.TrailingStopPriceDiff: tradeData.TrailingStopPriceDiff = fd.Value; break;
                case TradeFeedField.TrailingStopPriceChangeThreshold: tradeData.TrailingStopPriceChangeThreshold = fd.Value; break;
                case TradeFeedField.ExpirationCut: tradeData.ExpirationCut = (ExpirationCut)Convert.ToByte(fd); break;
                case TradeFeedField.LowerBarrier: tradeData.LowerBarrier = fd.Value; break;
                case TradeFeedField.UpperBarrier: tradeData.UpperBarrier = fd.Value; break;
                case TradeFeedField.SecondOtherPositionId: tradeData.SecondOtherPositionId = Convert.ToInt32(fd); break;
                case TradeFeedField.ContractId: tradeData.ContractId = Convert.ToInt32(fd); break;
                case TradeFeedField.AllocationKeyId: tradeData.AllocationKeyId = Convert.ToInt32(fd); break;
                case TradeFeedField.PositionBuildUp: tradeData.PositionBuildUp = Convert.ToBoolean(fd); break;
                case TradeFeedField.CashSettled: tradeData.CashSettled = Convert.ToBoolean(fd); break;
                case TradeFeedField.OpenCloseType: tradeData.OpenCloseType = (OpenCloseType)Convert.ToByte(fd); break;
                case TradeFeedField.TradableFlags: tradeData.TradableFlags = (TradableFlags)Convert.ToByte(fd); break;
                case TradeFeedField.TradeOrigin: tradeData.TradeOrigin = (TradeOrigin)Convert.ToByte(fd); break;
                case TradeFeedField.AlgoStrategyId: tradeData.AlgoStrategyId = Convert.ToInt32(fd); break;
                // PriceType has no property of its own: one incoming value sets both PriceTypeBid
                // and PriceTypeAsk. GetFieldData has no PriceType case, so this field is only ever
                // written.
                case TradeFeedField.PriceType: tradeData.PriceTypeBid = (PriceType)Convert.ToInt32(fd); tradeData.PriceTypeAsk = (PriceType)Convert.ToInt32(fd); break;
                case TradeFeedField.PriceTypeBid: tradeData.PriceTypeBid = (PriceType)Convert.ToInt32(fd); break;
                case TradeFeedField.PriceTypeAsk: tradeData.PriceTypeAsk = (PriceType)Convert.ToInt32(fd); break;
                // DisplayExchangeId and LinkId are cast from fd.Value rather than converted
                // through the Convert class.
                case TradeFeedField.DisplayExchangeId: tradeData.DisplayExchangeId = (int)fd.Value; break;
                case TradeFeedField.BoxedPrice: tradeData.BoxedPrice = fd.Value; break;
                case TradeFeedField.MaxOrderAmount: tradeData.MaxOrderAmount = fd.Value; break;
                case TradeFeedField.LinkType: tradeData.LinkType = (LinkType)Convert.ToByte(fd); break;
                case TradeFeedField.LinkId: tradeData.LinkId = (int)fd.Value; break;
                // Unknown fields report false instead of throwing, so mixed batches can be applied
                // and only recognised fields are counted.
                default: result = false; break;
            }
            return result;
        }

        /// <summary>
        /// Convenience form that collects the changes into a new list; the count returned by the
        /// overload below equals the list length, so it is dropped.
        /// </summary>
        public static IList<FeedData> GetUpdatedFields(this TradeData tradeData, TradeData newTradeData, bool allUpdatableFields)
        {
            List<FeedData> updatedFields = new List<FeedData>();
            // ignore res - List will increase dynamicaly
            tradeData.GetUpdatedFields(newTradeData, allUpdatableFields, updatedFields);
            return updatedFields;
        }

        /// <summary>
        /// Adds the new record's value for each field in UpdatableFields to updatedFields and
        /// returns how many were added. With allUpdatableFields false a field is skipped when old
        /// and new FeedData compare equal with ==; with true all 33 are added.
        /// </summary>
        public static int GetUpdatedFields(this TradeData tradeData, TradeData newTradeData, bool allUpdatableFields, ICollection<FeedData> updatedFields)
        {
            // The collection is checked first, so a null collection throws even when both records
            // are null.
            if (updatedFields == null) throw new ArgumentNullException("updatedFields");
            // Only the case where both records are null returns early. If just one is null, its
            // GetFieldData calls return field-only values, so each field is compared against an
            // empty value.
            if ((tradeData == null) && (newTradeData == null)) { return 0; }

            int res = 0;
            foreach (var field in UpdatableFields)
            {
                // Values always come from the new record; a null newTradeData adds field-only
                // FeedData entries.
                FeedData newFd = newTradeData.GetFieldData(field);
                // The old record is read only when changes are being filtered, because the &&
                // stops before GetFieldData when allUpdatableFields is true.
                if ((!allUpdatableFields) && (tradeData.GetFieldData(field) == newFd))
                {
                    continue;
                }
                updatedFields.Add(newFd);
                res++;
            }
            return res;
        }

        /// <summary>
        /// Applies each value through SetFieldData and returns how many were accepted; a null
        /// record or null sequence returns 0, and rejected or unknown fields are not counted.
        /// </summary>
        public static int UpdateTradeDataFields(this TradeData tradeData, IEnumerable<FeedData> feedData)
        {
            int count = 0;
            if (feedData != null && tradeData != null)
            {
                foreach (var fd in feedData)
                {
                    // Values are applied in sequence order, so if a field appears twice the later
                    // value wins, and each accepted copy adds to the count.
                    if (tradeData.SetFieldData(fd))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Copies the seven identity and state fields shared with market depth data (account, type,
        /// symbol, server time, error, state, instrument flags) and returns true; only tradeData is
        /// null-checked, so marketDepthData must be non-null.
        /// </summary>
        public static bool UpdateFromMarketDepthData(this TradeData tradeData, MarketDepthData marketDepthData)
        {
            if (tradeData == null) { return false; }
            tradeData.Account = marketDepthData.Account;
            tradeData.InstrumentType = marketDepthData.InstrumentType;
            tradeData.Instrument = marketDepthData.Instrument;
            tradeData.ServerTime = marketDepthData.ServerTime;
            tradeData.ErrorCode = marketDepthData.ErrorCode;
            tradeData.TradeState = marketDepthData.TradeState;
            tradeData.InstrSpecFlags = marketDepthData.InstrSpecFlags;
            return true;
        }

        /// <summary>
        /// Checks whether the record belongs to the given account, symbol, type and contract terms.
        /// The three string and enum comparisons run first and use C# ==, so string matching is
        /// ordinal and case-sensitive; tradeData must be non-null.
        /// </summary>
        public static bool IsSameInstrumentSubscription(this TradeData tradeData, string accountId, string symbol, InstrumentTypes instrumentType, ContractParameters contractParameters, bool allowDateCheck)
        {
            if (tradeData.Account != accountId)
            {
                return false;
            }
            if (tradeData.InstrumentType != instrumentType)
            {
                return false;
            }
            if (tradeData.Instrument != symbol)
            {
                return false;
            }
            // Types not listed in any case, like those in the first group, need no further checks
            // and fall through to true.
            switch (tradeData.InstrumentType)
            {
                case InstrumentTypes.Spot:
                case InstrumentTypes.MultiLeg:
                case InstrumentTypes.Index:
                case InstrumentTypes.CommodityPhysical:
                case InstrumentTypes.Equity:
                case InstrumentTypes.Test:
                    break;
                // A forward needs contract parameters even when date checking is off; with
                // allowDateCheck set, the stored ValueDate must equal the date part of the forward
                // date.
                case InstrumentTypes.Forward:
                    if (contractParameters == null)
                    {
                        return false;
                    }
                    if (allowDateCheck)
                    {
                        if (tradeData.ValueDate != contractParameters.ForwardDate.Date)
                            return false;
                    }
                    break;
                // For option-like types every contract term must match: strike, put/call, both
                // barriers and cash settlement, plus expiry only when allowDateCheck is set.
                // Strike and barriers are compared with exact !=, with no tolerance.
                case InstrumentTypes.Option:
                case InstrumentTypes.Binary:
                case InstrumentTypes.VanillaOption:
                case InstrumentTypes.Warrants:
                case InstrumentTypes.FutureOption:
                case InstrumentTypes.CommodityFutureOption:
                case InstrumentTypes.CfdOption:
                    if (contractParameters == null)
                    {
                        return false;
                    }
                    if (tradeData.Strike != contractParameters.Strike)
                    {
                        return false;
                    }
                    if (tradeData.PutCall != contractParameters.PutCallType)
                    {
                        return false;
                    }
                    if (tradeData.LowerBarrier != contractParameters.LowerBarrier)
                    {
                        return false;
                    }
                    if (tradeData.UpperBarrier != contractParameters.UpperBarrier)
                    {
                        return false;
                    }
                    if (tradeData.CashSettled != contractParameters.CashSettled)
                    {
                        return false;
                    }
                    if (allowDateCheck)
                    {
                        if (tradeData.ExpiryDate != contractParameters.ExpiryDate)
                            return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Compares two requests by account, type, symbol and amount, then contract terms by type.
        /// skipInstrumentCheck drops only the type and symbol tests, and neither argument may be
        /// null.
        /// </summary>
        public static bool IsSameSubscription(this TradeData tradeData1, TradeData tradeData2, bool allowDateCheck, bool skipInstrumentCheck = false)
        {
            if (tradeData1.Account != tradeData2.Account)
            {
                return false;
            }

            if (!skipInstrumentCheck && tradeData1.InstrumentType != tradeData2.InstrumentType)
            {
                return false;
            }
            if (!skipInstrumentCheck && tradeData1.Instrument != tradeData2.Instrument)
            {
                return false;
            }
            // Amount is part of this comparison, unlike IsSameInstrumentSubscription, so two
            // requests for the same contract with different amounts are different subscriptions.
            if (tradeData1.Amount != tradeData2.Amount)
            {
                return false;
            }

            // The contract checks follow tradeData2's type, which can differ from tradeData1's
            // when skipInstrumentCheck is set.
            switch (tradeData2.InstrumentType)
            {
                case InstrumentTypes.Spot:
                case InstrumentTypes.MultiLeg:
                case InstrumentTypes.Index:
                case InstrumentTypes.CommodityPhysical:
                case InstrumentTypes.Equity:
                case InstrumentTypes.Test:
                    break;
                // Forwards differ only by ValueDate, and only when date checks are allowed.
                case InstrumentTypes.Forward:
                    if (allowDateCheck)
                    {
                        if (tradeData1.ValueDate != tradeData2.ValueDate)
                            return false;
                    }
                    break;
                // Same option terms as IsSameInstrumentSubscription except CashSettled, which is
                // not compared here.
                case InstrumentTypes.Option:
                case InstrumentTypes.Binary:
                case InstrumentTypes.VanillaOption:
                case InstrumentTypes.Warrants:
                case InstrumentTypes.FutureOption:
                case InstrumentTypes.CommodityFutureOption:
                case InstrumentTypes.CfdOption:
                    if (tradeData1.Strike != tradeData2.Strike)
                    {
                        return false;
                    }
                    if (tradeData1.PutCall != tradeData2.PutCall)
                    {
                        return false;
                    }
                    if (tradeData1.LowerBarrier != tradeData2.LowerBarrier)
                    {
                        return false;
                    }
                    if (tradeData1.UpperBarrier != tradeData2.UpperBarrier)
                    {
                        return false;
                    }
                    if (allowDateCheck)
                    {
                        if (tradeData1.ExpiryDate != tradeData2.ExpiryDate)
                            return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Multi-leg requests match when the parent records match on account and amount and each
        /// leg matches in order. The parent ignores type, symbol and dates; each leg compares type
        /// and symbol but not dates.
        /// </summary>
        public static bool IsSameSubscription(this MultiLegOrderTradeData tradeData1, MultiLegOrderTradeData tradeData2)
        {
            if (!tradeData1.IsSameSubscription(tradeData2, false, true))
            {
                return false;
            }

            // A null leg list counts as zero legs, so a null list and an empty list are treated as
            // the same.
            int count1 = tradeData1.Legs == null ? 0 : tradeData1.Legs.Count;
            int count2 = tradeData2.Legs == null ? 0 : tradeData2.Legs.Count;
            if (count1 != count2) { return false; }
            // Legs are compared by position, so the same legs in a different order do not match;
            // only Item1 of each leg is compared.
            for (int i = 0; i < count1; i++)
            {
                if (!tradeData1.Legs[i].Item1.IsSameSubscription(tradeData2.Legs[i].Item1, false))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Matches on account, instrument type and symbol only; no contract terms or amount are
        /// compared, and both arguments must be non-null.
        /// </summary>
        public static bool IsSameSubscription(this TradeData tradeData, MarketDepthData marketDepthData)
        {
            if (tradeData.Account != marketDepthData.Account)
            {
                return false;
            }
            if (tradeData.InstrumentType != marketDepthData.InstrumentType)
            {
                return false;
            }
            if (tradeData.Instrument != marketDepthData.Instrument)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for a null record, a null symbol, or a type that is neither Forward nor a
        /// forex option type.
        /// </summary>
        public static ContractParameters GetContractParameters(this TradeData tradeData)
        {
            ContractParameters res = null;
            if (tradeData != null)
            {
                if (tradeData.Instrument != null)
                {
                    // Forwards carry only their date, wrapped from ValueDate; the other fields of
                    // the result are left at their defaults.
                    if (tradeData.InstrumentType == InstrumentTypes.Forward)
                    {
                        res = new ContractParameters() { ForwardDate = new ForwardDate(tradeData.ValueDate) };
                    }
                    else if (Instrument.IsForexOption(tradeData.InstrumentType))
                    {
                        // For types that Instrument.IsForexOption accepts, the eight contract
                        // properties are copied one-to-one from the record, giving
                        // IsSameInstrumentSubscription the strike, put/call, barrier, cash-settled
                        // and expiry values it compares.
                        res = new ContractParameters()
                        {
                            Strike = tradeData.Strike,
                            ExpiryDate = tradeData.ExpiryDate,
                            PutCallType = tradeData.PutCall,
                            ExpirationCut = tradeData.ExpirationCut,
                            LowerBarrier = tradeData.LowerBarrier,
                            UpperBarrier = tradeData.UpperBarrier,
                            CashSettled = tradeData.CashSettled,
                            ContractId = tradeData.ContractId,
                        };
                    }
                }
            }
            // Other instrument types return null. IsSameInstrumentSubscription treats null
            // parameters as no match for forwards and option types.
            return res;
        }

    }
}
