/*
 * Gives the module's code typed, read-only access to its localized text. Each static property
 * passes its own name as a key to GetStringInternal, which asks a single lazily created Strings
 * instance to look it up through the ResourceStrings base, built for typeof(Strings). The class is
 * internal and sealed, so only this assembly reads these strings. TileFieldItem.ToString, for one,
 * draws its display names from here. The warning disabled here is the compiler's
 * missing-XML-comment warning, which would otherwise fire for every public property below.
 */
#pragma warning disable 1591

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal sealed class Strings : ResourceStrings
    {
        #region Singleton Pattern

        /// <summary>
        /// Null until the first read of Instance; nothing here resets it, so one instance serves
        /// every lookup afterwards.
        /// </summary>
        private static Strings s_instance = null;
        /// <summary>
        /// A private object, so no outside code can take this lock and stall string lookups.
        /// </summary>
        private static readonly object s_syncObject = new object();

        /// <summary>
        /// Private, so GetStringInternal is the only route to the instance.
        /// </summary>
        private static Strings Instance
        {
            get
            {
                // The lock is taken on every read, not just the first, so two threads racing on
                // the first lookup still create only one instance; the cost is one lock per string
                // read.
                lock (s_syncObject)
                {
                    // Checked inside the lock, so a thread that waited sees the instance the first
                    // thread created instead of building a second one.
                    if (s_instance == null)
                    {
                        s_instance = new Strings();
                    }

                    // Returning inside the lock releases it as control leaves the block.
                    return s_instance;
                }
            }
        } // Instance

        // Private constructor to hide implicit public one.
        private Strings()
            : base(typeof(Strings))
        {
        }

        #endregion


        /// <summary>
        /// Every property funnels through here with null as the first argument and its key as the
        /// second. Whatever the base returns goes straight back to the caller; nothing is cached at
        /// this level, so each property read repeats the lookup.
        /// </summary>
        private static string GetStringInternal(string name)
        {
            return Strings.Instance.GetStringBase(null, name);
        }

        /// <summary>
        /// Each key literal matches its property name exactly, but the compiler does not check the
        /// literal against the resource entries, so a rename must change the property, the literal
        /// and the resource together.
        /// </summary>
        public static string ForexSpotAllocatedPosition3 { get { return GetStringInternal("ForexSpotAllocatedPosition3"); } }
        public static string ForexAllocatedPosition4 { get { return GetStringInternal("ForexAllocatedPosition4"); } }
        public static string ForexOptionLongPosition7 { get { return GetStringInternal("ForexOptionLongPosition7"); } }
        public static string ForexOptionShortPosition7 { get { return GetStringInternal("ForexOptionShortPosition7"); } }
        public static string ForexOptionLongPosition9 { get { return GetStringInternal("ForexOptionLongPosition9"); } }
        public static string ForexOptionShortPosition9 { get { return GetStringInternal("ForexOptionShortPosition9"); } }
        public static string ForexOptionAllocatedPosition7 { get { return GetStringInternal("ForexOptionAllocatedPosition7"); } }
        public static string ForexOptionAllocatedPosition9 { get { return GetStringInternal("ForexOptionAllocatedPosition9"); } }
        public static string ForexOptionLongNoStrikePosition7 { get { return GetStringInternal("ForexOptionLongNoStrikePosition7"); } }
        public static string ForexOptionShortNoStrikePosition7 { get { return GetStringInternal("ForexOptionShortNoStrikePosition7"); } }
        public static string ForexOptionNoStrikeAllocatedPosition7 { get { return GetStringInternal("ForexOptionNoStrikeAllocatedPosition7"); } }
        /// <summary>
        /// Put and call labels, followed by barrier texts and trade action names; like the rest,
        /// they are looked up again on every read.
        /// </summary>
        public static string ForexOptionPut { get { return GetStringInternal("ForexOptionPut"); } }
        public static string ForexOptionCall { get { return GetStringInternal("ForexOptionCall"); } }
        public static string ForexOptionNotTradable1 { get { return GetStringInternal("ForexOptionNotTradable1"); } }
        public static string ForexOptionSingleBarrier { get { return GetStringInternal("ForexOptionSingleBarrier"); } }
        public static string ForexOptionDoubleBarrier { get { return GetStringInternal("ForexOptionDoubleBarrier"); } }
        public static string ForexOptionLowerBarrierLabel { get { return GetStringInternal("ForexOptionLowerBarrierLabel"); } }
        public static string ForexOptionUpperBarrierLabel { get { return GetStringInternal("ForexOptionUpperBarrierLabel"); } }
        public static string ForexOptionBarrierLabel { get { return GetStringInternal("ForexOptionBarrierLabel"); } }
        public static string ForexOptionInvalidType { get { return GetStringInternal("ForexOptionInvalidType"); } }
        public static string ForexOptionOpenDeltaHedgeDialog { get { return GetStringInternal("ForexOptionOpenDeltaHedgeDialog"); } }
        public static string ForexOptionRiskManagement { get { return GetStringInternal("ForexOptionRiskManagement"); } }
        public static string ForexTradeSpot { get { return GetStringInternal("ForexTradeSpot"); } }
        public static string ForexTradeForward { get { return GetStringInternal("ForexTradeForward"); } }
        public static string ForexTradeOption { get { return GetStringInternal("ForexTradeOption"); } }
        public static string ForexTradeBinaryOption { get { return GetStringInternal("ForexTradeBinaryOption"); } }
        public static string ForexTradeKnockInOption { get { return GetStringInternal("ForexTradeKnockInOption"); } }
        public static string ForexTradeKnockOutOption { get { return GetStringInternal("ForexTradeKnockOutOption"); } }
        public static string ForexTradeNoTouchOption { get { return GetStringInternal("ForexTradeNoTouchOption"); } }
        public static string ForexTradeOneTouchOption { get { return GetStringInternal("ForexTradeOneTouchOption"); } }

        /// <summary>
        /// Stands alone between the trade names and the close-position summaries; its key, like
        /// every other here, is the property name.
        /// </summary>
        public static string GreekShowFactor { get { return GetStringInternal("GreekShowFactor"); } }

        /// <summary>
        /// Summary texts for closing and changing positions; the trailing numbers are part of the
        /// key names and must appear exactly as written in the resource entries.
        /// </summary>
        public static string ForexClosePositionSummary5 { get { return GetStringInternal("ForexClosePositionSummary5"); } }
        public static string ForexClosePositionSummary4 { get { return GetStringInternal("ForexClosePositionSummary4"); } }
        public static string ForexClosePositionSummary3 { get { return GetStringInternal("ForexClosePositionSummary3"); } }
        public static string ForexCloseNetPositionSummaryWithForwardAndOrders6 { get { return GetStringInternal("ForexCloseNetPositionSummaryWithForwardAndOrders6"); } }
        public static string ForexCloseNetPositionSummaryWithForward5 { get { return GetStringInternal("ForexCloseNetPositionSummaryWithForward5"); } }
        public static string ForexCloseNetPositionSummaryWithExcercise5 { get { return GetStringInternal("ForexCloseNetPositionSummaryWithExcercise5"); } }
        public static string ForexCloseNetPositionSummary4 { get { return GetStringInternal("ForexCloseNetPositionSummary4"); } }
        public static string ForexCloseAllocSummaryFirstPart1 { get { return GetStringInternal("ForexCloseAllocSummaryFirstPart1"); } }
        public static string ForexCloseAllocSummarySecondPart4 { get { return GetStringInternal("ForexCloseAllocSummarySecondPart4"); } }
        public static string ForexCloseAllocDetailedSummary7 { get { return GetStringInternal("ForexCloseAllocDetailedSummary7"); } }
        public static string ForexChangePositionSummary { get { return GetStringInternal("ForexChangePositionSummary"); } }
        /// <summary>
        /// Value-date, premium-date and delay summary texts; the spot and forward variants are
        /// separate keys, so each must exist in the resources on its own.
        /// </summary>
        public static string SummaryValueDateAndCost2 { get { return GetStringInternal("SummaryValueDateAndCost2"); } }
        public static string SummaryValueDate1 { get { return GetStringInternal("SummaryValueDate1"); } }
        public static string SummaryPremiumDate1 { get { return GetStringInternal("SummaryPremiumDate1"); } }
        public static string SummaryPremiumDateAndCost2 { get { return GetStringInternal("SummaryPremiumDateAndCost2"); } }
        public static string SummaryDelayMessage { get { return GetStringInternal("SummaryDelayMessage"); } }
        public static string SummaryValueDateAndCostForward2 { get { return GetStringInternal("SummaryValueDateAndCostForward2"); } }
        public static string SummaryValueDateForward1 { get { return GetStringInternal("SummaryValueDateForward1"); } }

        /// <summary>
        /// A delta hedge summary, a warning and an error text keyed the same way as the summaries
        /// above.
        /// </summary>
        public static string ForexDeltaHedgePositionSummary6 { get { return GetStringInternal("ForexDeltaHedgePositionSummary6"); } }
        public static string TradeMakerPositionCloseWarning { get { return GetStringInternal("TradeMakerPositionCloseWarning"); } }
        public static string RelatedOrdersError { get { return GetStringInternal("RelatedOrdersError"); } }

        public static string TradeMakerViewStrategy { get { return GetStringInternal("TradeMakerViewStrategy"); } }

        // fx option board
        public static string NetPositionLabel { get { return GetStringInternal("NetPositionLabel"); } }
        /// <summary>
        /// Labels for the option board fields; they are separate keys from the field names below,
        /// so changing one text leaves the other unchanged.
        /// </summary>
        public static string OpenInterestLabel { get { return GetStringInternal("OpenInterestLabel"); } }
        public static string DeltaLabel { get { return GetStringInternal("DeltaLabel"); } }
        public static string MidVolatilityLabel { get { return GetStringInternal("MidVolatilityLabel"); } }
        public static string ReturnIfBuyLabel { get { return GetStringInternal("ReturnIfBuyLabel"); } }

        /// <summary>
        /// TileFieldItem.ToString returns five of these for their matching TileField values, and
        /// falls back to the enum name for any other field.
        /// </summary>
        public static string NetPositionFieldName { get { return GetStringInternal("NetPositionFieldName"); } }
        public static string OpenInterestFieldName { get { return GetStringInternal("OpenInterestFieldName"); } }
        public static string DeltaFieldName { get { return GetStringInternal("DeltaFieldName"); } }
        public static string MidVolatilityFieldName { get { return GetStringInternal("MidVolatilityFieldName"); } }
        public static string AllFieldsName { get { return GetStringInternal("AllFieldsName"); } }
        public static string ReturnIfBuyFieldName { get { return GetStringInternal("ReturnIfBuyFieldName"); } }

        

        /// <summary>
        /// Premium and price labels for the board, one key per strategy and side, plus the
        /// price-axis texts for strike and barrier.
        /// </summary>
        public static string ForexOptionBoardCallPremiumLabel { get { return GetStringInternal("ForexOptionBoardCallPremiumLabel"); } }
        public static string ForexOptionBoardPutPremiumLabel { get { return GetStringInternal("ForexOptionBoardPutPremiumLabel"); } }
        public static string ForexOptionBoardCallPriceLabel { get { return GetStringInternal("ForexOptionBoardCallPriceLabel"); } }
        public static string ForexOptionBoardPutPriceLabel { get { return GetStringInternal("ForexOptionBoardPutPriceLabel"); } }
        public static string ForexOptionBoardOneTouchPremiumLabel { get { return GetStringInternal("ForexOptionBoardOneTouchPremiumLabel"); } }
        public static string ForexOptionBoardNoTouchPremiumLabel { get { return GetStringInternal("ForexOptionBoardNoTouchPremiumLabel"); } }
        public static string ForexOptionBoardOneTouchPriceLabel { get { return GetStringInternal("ForexOptionBoardOneTouchPriceLabel"); } }
        public static string ForexOptionBoardNoTouchPriceLabel { get { return GetStringInternal("ForexOptionBoardNoTouchPriceLabel"); } }
        public static string ForexOptionBoardPriceAxisStrikeText { get { return GetStringInternal("ForexOptionBoardPriceAxisStrikeText"); } }
        public static string ForexOptionBoardPriceAxisBarrierText { get { return GetStringInternal("ForexOptionBoardPriceAxisBarrierText"); } }

        /// <summary>
        /// Context menu captions, read each time they are requested like the rest of the table.
        /// </summary>
        public static string ContextMenuShowPremiums { get { return GetStringInternal("ContextMenuShowPremiums"); } }
        public static string ContextMenuShowPriceMovement { get { return GetStringInternal("ContextMenuShowPriceMovement"); } }
        public static string ContextMenuShowPrices { get { return GetStringInternal("ContextMenuShowPrices"); } }
        public static string ContextMenuVisibleFields { get { return GetStringInternal("ContextMenuVisibleFields"); } }

        /// <summary>
        /// Validation messages; the trailing numbers are part of the key names as written.
        /// </summary>
        public static string ValidationErrorValueIsInvalid { get { return GetStringInternal("ValidationErrorValueIsInvalid"); } }
        public static string ValidationErrorValueMustBeLessThan1 { get { return GetStringInternal("ValidationErrorValueMustBeLessThan1"); } }
        public static string ValidationErrorValueMustBeXOrGreater1 { get { return GetStringInternal("ValidationErrorValueMustBeXOrGreater1"); } }

		/// <summary>
		/// Error texts for the options board feed and user interface, fetched on demand like all
		/// the others.
		/// </summary>
		public static string ErrorWithForexOptionsBoardFeed { get { return GetStringInternal("ErrorWithForexOptionsBoardFeed"); } }
		public static string ErrorWithForexOptionsBoardUI { get { return GetStringInternal("ErrorWithForexOptionsBoardUI"); } }

        /// <summary>
        /// Its key is the literal shown, so a resource entry with that exact name must exist for
        /// the text to be found.
        /// </summary>
        public static string ErrorStrategyAndInstrumentNotCompatible { get { return GetStringInternal("ErrorStrategyAndInstrumentNotCompatible"); } }

        /// <summary>
        /// Keyed like the rest; the trailing number is part of the name.
        /// </summary>
        public static string WarningMaxNumberOfInstances2 { get { return GetStringInternal("WarningMaxNumberOfInstances2"); } }

        public static string DisplayNameCombine2 { get { return GetStringInternal("DisplayNameCombine2"); } }
        public static string ValidationErrorAmountNotRoundedToContractSize1 { get { return GetStringInternal("ValidationErrorAmountNotRoundedToContractSize1"); } }

        /// <summary>
        /// Last entry; a new string is added as another property of this same form, with its name
        /// repeated as the key literal.
        /// </summary>
        public static string CannotSelectForexOptionsStrategy { get { return GetStringInternal("CannotSelectForexOptionsStrategy"); } }
    } // Strings

} // Dalneza.FrontEnd.ClientStation.Modules
