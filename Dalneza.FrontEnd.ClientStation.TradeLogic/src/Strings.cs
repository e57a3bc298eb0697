namespace Dalneza.FrontEnd.ClientStation
{
        using System;
        using System.Globalization;
        using System.Diagnostics.CodeAnalysis;

        /// <summary>
        /// Strongly-typed, culture-specific string resources
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1724", Justification = "Strings is imperfect but established terminology.")]
        internal sealed class Strings : ResourceStrings
        {
                /// <summary>
                /// Guards the lazy creation of s_instance. Every read of Instance takes this lock,
                /// so the instance is built at most once even when several threads ask for a string
                /// at the same time.
                /// </summary>
                private static readonly object s_syncObject = new object();

                /// <summary>
                /// Stays null until Instance is first read. After that it is never reassigned, so
                /// every lookup for the life of the process goes through this one object.
                /// </summary>
                private static Strings s_instance;

                /// <summary>
                /// Initializes a new instance of the Strings class
                /// </summary>
                private Strings() : 
                        base(typeof(Strings))
                {
                }

                /// <summary>
                /// Gets the cached singleton instance
                /// </summary>
                private static Strings Instance
                {
                        // The lock is taken on every read, not only the first. The null check and
                        // the assignment must stay together inside it. Checking outside the lock
                        // without more care could let two threads each build an instance.
                        get
                        {
                                // s_syncObject is private and static, so no outside code can take
                                // this lock and stall or deadlock lookups.
                                lock (s_syncObject)
                                {
                                        // The instance is created on first use, not when the class
                                        // loads. Resources are only touched once some text is
                                        // actually requested.
                                        if ((s_instance == null))
                                        {
                                                // The private constructor passes typeof(Strings) to
                                                // the base. Keys used below are resolved against
                                                // that type, so renaming or moving the class changes
                                                // where lookups are resolved.
                                                s_instance  = new Strings();
                                        }

                                        // Returned while still inside the lock. Callers only ever
                                        // get the fully constructed instance.
                                        return s_instance;
                                }
                        }
                }

                /// <summary>
                /// Gets a string using the current UI Culture
                /// </summary>
                private static string GetStringInternal(
                        string name
                        )
                {
                        // A null culture is passed on every lookup, so no caller can pick a
                        // culture here. The summary above says the current UI culture is used,
                        // which makes the result follow the calling thread's UI culture at the
                        // moment of the call, not the culture in force when the instance was
                        // built.
                        return Instance.GetStringBase((CultureInfo)null, name);
                }

                /// <summary>
                /// Gets the LongPosition3String -> "Long position of {2} {0} {1}"
                /// </summary>
                public static string LongPosition3
                {
                        get
                        {
                                // Each key string must match a resource name exactly. The compiler
                                // does not check it, so a typo here only shows up when the text is
                                // looked up. In this text {2} comes first and {0} and {1} follow,
                                // so callers must pass arguments in index order, not reading
                                // order.
                                return GetStringInternal("LongPosition3");
                        }
                }

                /// <summary>
                /// Gets the ShortPosition3String -> "Short position of {2} {0} {1}"
                /// </summary>
                public static string ShortPosition3
                {
                        get
                        {
                                // Same argument layout as LongPosition3. Keep the indices of the
                                // two texts aligned so one call site can format either.
                                return GetStringInternal("ShortPosition3");
                        }
                }
                /// <summary>
                /// Gets the LongPosition2String -> "{0} {1}\nLong"
                /// </summary>
                public static string LongPosition2
                {
                        get
                        {
                                // The text contains a line break, so it is meant for a multi-line
                                // label or tooltip.
                                return GetStringInternal("LongPosition2");
                        }
                }

                /// <summary>
                /// Gets the ShortPosition2String -> "{0} {1}\nShort"
                /// </summary>
                public static string ShortPosition2
                {
                        get
                        {
                                // Pairs with LongPosition2. Only the last line differs, so both
                                // take the same two arguments.
                                return GetStringInternal("ShortPosition2");
                        }
                }

                /// <summary>
                /// Gets the NetOrders2String -> "Net {0} order(s) for {2}\n{1}"
                /// </summary>
                public static string NetOrders2
                {
                        get
                        {
                                // {2} appears before {1}, so index and position differ. Formatting
                                // needs at least three arguments even though the name ends in 2.
                                return GetStringInternal("NetOrders2");
                        }
                }

                /// <summary>
                /// Gets the NetOrdersBuyToOpenSellToClose2String -> "Buy to open {0} order(s) for {2}\nSell to close {1} order(s) for {2}"
                /// </summary>
                public static string NetOrdersBuyToOpenSellToClose2
                {
                        get
                        {
                                // {2} is used twice, once per line. Both lines therefore always
                                // name the same value.
                                return GetStringInternal("NetOrdersBuyToOpenSellToClose2");
                        }
                }

                /// <summary>
                /// Gets the NetOrdersSellToOpenBuyToClose2String -> "Sell to open {0} order(s) for {2}\nBuy to close {1} order(s) for {2}"
                /// </summary>
                public static string NetOrdersSellToOpenBuyToClose2
                {
                        get
                        {
                                // Mirror of the buy-to-open text, with the same argument layout.
                                // Keep both in step when a translation changes.
                                return GetStringInternal("NetOrdersSellToOpenBuyToClose2");
                        }
                }

                /// <summary>
                /// Gets the EditClosePositionSummary5String -> "{3}\n{4} {5} close position of {0} {1} lot(s) at {2}.\nOwner: {6}"
                /// </summary>
                public static string EditClosePositionSummary5
                {
                        get
                        {
                                // Uses indices {0} to {6}, which is seven arguments although the
                                // name ends in 5. Passing fewer than seven makes string.Format
                                // throw a FormatException.
                                return GetStringInternal("EditClosePositionSummary5");
                        }
                }

                /// <summary>
                /// Gets the EditPositionSummary5String -> "{2}\n{3} {4} position at {1} traded at {0}.\nOwner: {5}"
                /// </summary>
                public static string EditPositionSummary5
                {
                        get
                        {
                                // Uses indices {0} to {5}, which is six arguments. {2} is printed
                                // first, so the index order is not the display order.
                                return GetStringInternal("EditPositionSummary5");
                        }
                }

                /// <summary>
                /// Gets the EditOrdersSummary4String -> "{1} orders for {2}\n{3}"
                /// </summary>
                public static string EditOrdersSummary4
                {
                        get
                        {
                                // {0} is never used in this text, yet {1} to {3} are. Callers must
                                // still supply a value at index 0 for the later indices to line
                                // up.
                                return GetStringInternal("EditOrdersSummary4");
                        }
                }

                /// <summary>
                /// Gets the EditOrdersSummary5String -> "{1}\n{2} {3} order for {4} at {0}"
                /// </summary>
                public static string EditOrdersSummary5
                {
                        get
                        {
                                // Uses indices {0} to {4}. {0}, the price, is printed last.
                                return GetStringInternal("EditOrdersSummary5");
                        }
                }

                /// <summary>
                /// Gets the EditOrdersSummary6String -> "{1}\n{2} {3} order for {5} {4} at {0}"
                /// </summary>
                public static string EditOrdersSummary6
                {
                        get
                        {
                                // Uses indices {0} to {5}. {5} is printed before {4}, so
                                // translations may reorder placeholders freely as long as every
                                // index keeps its meaning.
                                return GetStringInternal("EditOrdersSummary6");
                        }
                }

                /// <summary>
                /// Gets the ErrorUnsupportedInstrument1String -> "Instrument type {0} is not supported."
                /// </summary>
                public static string ErrorUnsupportedInstrument1
                {
                        get
                        {
                                // Takes one argument, the instrument type.
                                return GetStringInternal("ErrorUnsupportedInstrument1");
                        }
                }

                /// <summary>
                /// Gets the ErrorInstrumentNotTradable1String -> "{0} is not tradable"
                /// </summary>
                public static string ErrorInstrumentNotTradable1
                {
                        get
                        {
                                return GetStringInternal("ErrorInstrumentNotTradable1");
                        }
                }

                /// <summary>
                /// Gets the ErrorInstrumentExpired1String -> "The instrument has expired on {0}."
                /// </summary>
                public static string ErrorInstrumentExpired1
                {
                        get
                        {
                                // {0} is a date. How it reads depends on how the caller formats it
                                // before or during string.Format.
                                return GetStringInternal("ErrorInstrumentExpired1");
                        }
                }

                /// <summary>
                /// Gets the ErrorValueIsInvalidString -> "{0} is invalid."
                /// </summary>
                public static string ErrorValueIsInvalid
                {
                        get
                        {
                                // The name has no count suffix, yet the text still needs one
                                // argument at {0}.
                                return GetStringInternal("ErrorValueIsInvalid");
                        }
                }

                /// <summary>
                /// Gets the ErrorValueMustBePositiveString -> "{0} must be positive or zero."
                /// </summary>
                public static string ErrorValueMustBePositive
                {
                        get
                        {
                                // The text says positive or zero, so zero passes the rule it
                                // describes.
                                return GetStringInternal("ErrorValueMustBePositive");
                        }
                }

                /// <summary>
                /// Gets the ErrorValueMustBeLessThan1String -> "{0} must be less than {1}."
                /// </summary>
                public static string ErrorValueMustBeLessThan1
                {
                        get
                        {
                                // Takes two arguments: the field name and the bound.
                                return GetStringInternal("ErrorValueMustBeLessThan1");
                        }
                }

                /// <summary>
                /// Gets the ErrorMaxGuaranteedStopOrdersSize2String -> "Maximum number of guaranteed stop orders on {0} is {1}."
                /// </summary>
                public static string ErrorMaxGuaranteedStopOrdersSize2
                {
                        get
                        {
                                // Takes two arguments: the instrument and the maximum count.
                                return GetStringInternal("ErrorMaxGuaranteedStopOrdersSize2");
                        }
                }

                /// <summary>
                /// Gets the ErrorUnsupportedOrderType1String -> "Order Type {0} is not supported."
                /// </summary>
                public static string ErrorUnsupportedOrderType1
                {
                        get
                        {
                                return GetStringInternal("ErrorUnsupportedOrderType1");
                        }
                }

                /// <summary>
                /// Gets the ErrorUnsupportedOrderDuration1String -> "Order Duration {0} is not supported."
                /// </summary>
                public static string ErrorUnsupportedOrderDuration1
                {
                        get
                        {
                                return GetStringInternal("ErrorUnsupportedOrderDuration1");
                        }
                }

                /// <summary>
                /// Gets the ErrorUnsupportedAmountValueFormat1String -> "Only integer values up to {0} are supported for amount."
                /// </summary>
                public static string ErrorUnsupportedAmountValueFormat1
                {
                        get
                        {
                                // {0} is the largest amount accepted. Only whole numbers are
                                // allowed.
                                return GetStringInternal("ErrorUnsupportedAmountValueFormat1");
                        }
                }

                /// <summary>
                /// Gets the ErrorStopLimitPriceOnWrongSideOfStopPriceString -> "Stop limit price on wrong side of stop price."
                /// </summary>
                public static string ErrorStopLimitPriceOnWrongSideOfStopPrice
                {
                        get
                        {
                                return GetStringInternal("ErrorStopLimitPriceOnWrongSideOfStopPrice");
                        }
                }

                /// <summary>
                /// Gets the ErrorPositionHasRelatedOrders1String -> "Dependent on primary order {0}"
                /// </summary>
                public static string ErrorPositionHasRelatedOrders1
                {
                        get
                        {
                                // Takes one argument, the primary order.
                                return GetStringInternal("ErrorPositionHasRelatedOrders1");
                        }
                }

                /// <summary>
                /// Gets the ErrorPositionHasRelatedOrders2String -> "Related to primary order {0}.\r\nCancel {1} first."
                /// </summary>
                public static string ErrorPositionHasRelatedOrders2
                {
                        get
                        {
                                // Contains a carriage return and a line feed, and takes two
                                // arguments, {0} and {1}.
                                return GetStringInternal("ErrorPositionHasRelatedOrders2");
                        }
                }

                /// <summary>
                /// Gets the ErrorPrimaryOrderNotActiveString -> "Primary order must be active or placed."
                /// </summary>
                public static string ErrorPrimaryOrderNotActive
                {
                        get
                        {
                                return GetStringInternal("ErrorPrimaryOrderNotActive");
                        }
                }

                /// <summary>
                /// Gets the ErrorOrderSelectionIllegalString -> "Selection contains both related and unrelated orders."
                /// </summary>
                public static string ErrorOrderSelectionIllegal
                {
                        get
                        {
                                return GetStringInternal("ErrorOrderSelectionIllegal");
                        }
                }

                /// <summary>
                /// Gets the ErrorBuySellValuesForOcoOrdersDifferString -> "Buy/Sell selections for OCO orders do not match."
                /// </summary>
                public static string ErrorBuySellValuesForOcoOrdersDiffer
                {
                        get
                        {
                                // Plain text with no placeholders. It is safe to show without
                                // calling string.Format.
                                return GetStringInternal("ErrorBuySellValuesForOcoOrdersDiffer");
                        }
                }

                /// <summary>
                /// Gets the ErrorBuySellForTakeProfitCannotBeSameAsPrimaryOrderString -> "Buy/Sell selection for take profit order cannot be same as primary order."
                /// </summary>
                public static string ErrorBuySellForTakeProfitCannotBeSameAsPrimaryOrder
                {
                        get
                        {
                                return GetStringInternal("ErrorBuySellForTakeProfitCannotBeSameAsPrimaryOrder");
                        }
                }

                /// <summary>
                /// Gets the ErrorOrderTypeForTakeProfitCanOnlyBeLimitString -> "Order type for take profit order can only be Limit."
                /// </summary>
                public static string ErrorOrderTypeForTakeProfitCanOnlyBeLimit
                {
                        get
                        {
                                return GetStringInternal("ErrorOrderTypeForTakeProfitCanOnlyBeLimit");
                        }
                }

                /// <summary>
                /// Gets the ErrorCannotEditAlgorithmicOrderString -> "Cannot edit algorithmic order."
                /// </summary>
                public static string ErrorCannotEditAlgorithmicOrder
                {
                        get
                        {
                                return GetStringInternal("ErrorCannotEditAlgorithmicOrder");
                        }
                }

                /// <summary>
                /// Gets the ErrorTakeProfitOrderPriceMustBeLowerThanEntryPriceString -> "Primary Buy Order: Take profit price must be lower than entry price for Sell order."
                /// </summary>
                public static string ErrorTakeProfitOrderPriceMustBeLowerThanEntryPrice
                {
                        get
                        {
                                // The buy and sell wording is fixed in the text. Callers choose
                                // between this and the "Higher" variant by the side of the primary
                                // order.
                                return GetStringInternal("ErrorTakeProfitOrderPriceMustBeLowerThanEntryPrice");
                        }
                }

                /// <summary>
                /// Gets the ErrorTakeProfitOrderPriceMustBeHigherThanEntryPriceString -> "Primary Sell Order: Take profit price must be higher than entry price for Buy order."
                /// </summary>
                public static string ErrorTakeProfitOrderPriceMustBeHigherThanEntryPrice
                {
                        get
                        {
                                // Counterpart of the "Lower" text above, for a primary sell order.
                                return GetStringInternal("ErrorTakeProfitOrderPriceMustBeHigherThanEntryPrice");
                        }
                }

                /// <summary>
                /// Gets the ErrorBuySellForStopLossOrderCannotBeSameAsPrimaryOrderString -> "Buy/Sell selection for stop loss order cannot be same as primary order."
                /// </summary>
                public static string ErrorBuySellForStopLossOrderCannotBeSameAsPrimaryOrder
                {
                        get
                        {
                                return GetStringInternal("ErrorBuySellForStopLossOrderCannotBeSameAsPrimaryOrder");
                        }
                }

                /// <summary>
                /// Gets the ErrorStopLossOrderPriceMustBeLowerThanEntryPriceString -> "Primary Buy Order: Stop loss price must be lower than entry price for Sell order."
                /// </summary>
                public static string ErrorStopLossOrderPriceMustBeLowerThanEntryPrice
                {
                        get
                        {
                                // Same split by primary side as the take-profit pair.
                                return GetStringInternal("ErrorStopLossOrderPriceMustBeLowerThanEntryPrice");
                        }
                }

                /// <summary>
                /// Gets the ErrorStopLossOrderPriceMustBeHigherThanEntryPriceString -> "Primary Sell Order: Stop loss price must be higher than entry price for Buy order."
                /// </summary>
                public static string ErrorStopLossOrderPriceMustBeHigherThanEntryPrice
                {
                        get
                        {
                                // Counterpart for a primary sell order.
                                return GetStringInternal("ErrorStopLossOrderPriceMustBeHigherThanEntryPrice");
                        }
                }

                /// <summary>
                /// Gets the MessageDealerReqouteString -> "Reqouting with your pricing level"
                /// </summary>
                public static string MessageDealerReqoute
                {
                        get
                        {
                                return GetStringInternal("MessageDealerReqoute");
                        }
                }

                /// <summary>
                /// Gets the MessageQuoteCanceledString -> "Quote canceled by requestor"
                /// </summary>
                public static string MessageQuoteCanceled
                {
                        get
                        {
                                return GetStringInternal("MessageQuoteCanceled");
                        }
                }

                /// <summary>
                /// Gets the MessageQuoteTimeoutString -> "Calculating quote timed out"
                /// </summary>
                public static string MessageQuoteTimeout
                {
                        get
                        {
                                return GetStringInternal("MessageQuoteTimeout");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicPlaceTakeProfitOrderString -> "the {0} "
                /// </summary>
                public static string OrderLogicPlaceTakeProfitOrder
                {
                        get
                        {
                                // Ends with a trailing space and is meant to be joined with more
                                // text. Trimming it in a translation runs the joined words
                                // together.
                                return GetStringInternal("OrderLogicPlaceTakeProfitOrder");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicPlaceStopLossOrderString -> "the {0} "
                /// </summary>
                public static string OrderLogicPlaceStopLossOrder
                {
                        get
                        {
                                // Same fragment text as OrderLogicPlaceTakeProfitOrder, but a
                                // separate key, so each can be translated on its own.
                                return GetStringInternal("OrderLogicPlaceStopLossOrder");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicNoTakeProfitOrderString -> "no take profit"
                /// </summary>
                public static string OrderLogicNoTakeProfitOrder
                {
                        get
                        {
                                // A fragment for composed sentences, so it has no capital letter
                                // and no full stop.
                                return GetStringInternal("OrderLogicNoTakeProfitOrder");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicNoStopLossOrderString -> "no stop loss"
                /// </summary>
                public static string OrderLogicNoStopLossOrder
                {
                        get
                        {
                                return GetStringInternal("OrderLogicNoStopLossOrder");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicEditTakeProfitOrder1String -> "change the take profit of your order to {0}"
                /// </summary>
                public static string OrderLogicEditTakeProfitOrder1
                {
                        get
                        {
                                // A lower-case fragment with one argument, the new price.
                                return GetStringInternal("OrderLogicEditTakeProfitOrder1");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicEditStopLossOrder1String -> "change the stop loss of your order to {0}"
                /// </summary>
                public static string OrderLogicEditStopLossOrder1
                {
                        get
                        {
                                return GetStringInternal("OrderLogicEditStopLossOrder1");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicEditOcoLimitOrder1String -> "change the price of your limit order to {0}"
                /// </summary>
                public static string OrderLogicEditOcoLimitOrder1
                {
                        get
                        {
                                return GetStringInternal("OrderLogicEditOcoLimitOrder1");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicEditOcoStopOrder1String -> "change the price of your stop order to {0}"
                /// </summary>
                public static string OrderLogicEditOcoStopOrder1
                {
                        get
                        {
                                return GetStringInternal("OrderLogicEditOcoStopOrder1");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicPlaceOcoOrderString -> "the {0} "
                /// </summary>
                public static string OrderLogicPlaceOcoOrder
                {
                        get
                        {
                                // Ends with a trailing space, like the other "the {0} " fragments.
                                return GetStringInternal("OrderLogicPlaceOcoOrder");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicNoOcoOrderString -> "no one cancels other"
                /// </summary>
                public static string OrderLogicNoOcoOrder
                {
                        get
                        {
                                return GetStringInternal("OrderLogicNoOcoOrder");
                        }
                }

                /// <summary>
                /// Gets the OrdersRemainingSummary2String -> "\n\n<html>Your order will automatically expire in <b>{0}.{1}</b> minutes.</html>"
                /// </summary>
                public static string OrdersRemainingSummary2
                {
                        get
                        {
                                // Starts with two line feeds and wraps its content in html tags,
                                // so the target control must render that markup. {0} and {1} are
                                // joined by a dot to read as one number. For example, 4 and 30
                                // print as 4.30.
                                return GetStringInternal("OrdersRemainingSummary2");
                        }
                }

                /// <summary>
                /// Gets the OrderLogicDelayTextSummaryString -> "<html><b>The order is not live yet - it will go <u>live in</u> "
                /// </summary>
                public static string OrderLogicDelayTextSummary
                {
                        get
                        {
                                // Opens html, bold and underline tags but does not close them. The
                                // caller must append text that closes all three, or the rest of
                                // the control's text is rendered inside them.
                                return GetStringInternal("OrderLogicDelayTextSummary");
                        }
                }

                /// <summary>
                /// Gets the OrderIdZeroNotValidString -> "OrderId zero is not valid."
                /// </summary>
                public static string OrderIdZeroNotValid
                {
                        get
                        {
                                // Plain text with no placeholders.
                                return GetStringInternal("OrderIdZeroNotValid");
                        }
                }

                /// <summary>
                /// Gets the OrderIdNotFound1String -> "Order {0} not found."
                /// </summary>
                public static string OrderIdNotFound1
                {
                        get
                        {
                                return GetStringInternal("OrderIdNotFound1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorCantValidateString -> "Validation error: Can't validate the value."
                /// </summary>
                public static string ValidationErrorCantValidate
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorCantValidate");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidAccountString -> "Validation error: Invalid AccountId {0} specified. Please select a valid account."
                /// </summary>
                public static string ValidationErrorInvalidAccount
                {
                        get
                        {
                                // Has one placeholder, {0}, although the name carries no count
                                // suffix.
                                return GetStringInternal("ValidationErrorInvalidAccount");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningAccountCurrencyIsNotOptimal4String -> "The currency {0} of the account {1} is not optimal, AccountCurrencyOptimality for Automated and Contingent orders is called {2}, for Interactive Orders {3}."
                /// </summary>
                public static string ValidationWarningAccountCurrencyIsNotOptimal4
                {
                        get
                        {
                                // Takes four arguments, {0} to {3}.
                                return GetStringInternal("ValidationWarningAccountCurrencyIsNotOptimal4");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningAccountValidForInstrument1String -> "Account is valid for instrument{0}"
                /// </summary>
                public static string ValidationWarningAccountValidForInstrument1
                {
                        get
                        {
                                // There is no space before {0}. Any spacing must come from the
                                // argument itself.
                                return GetStringInternal("ValidationWarningAccountValidForInstrument1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorMissingAllocationKeyString -> "Validation error: Order is missing an AllocationTypeId. Please select the instrument type and/or the uic."
                /// </summary>
                public static string ValidationErrorMissingAllocationKey
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorMissingAllocationKey");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningAllocationKeyUnitMismatchString -> "Please change the {0} unit and {1} instrument type to match the amount {2}."
                /// </summary>
                public static string ValidationWarningAllocationKeyUnitMismatch
                {
                        get
                        {
                                // Takes three arguments with no count suffix. It differs from the
                                // "1" variant below only in the extra instrument-type argument.
                                return GetStringInternal("ValidationWarningAllocationKeyUnitMismatch");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningAllocationKeyUnitMismatch1String -> "Please change the {0} unit and instrument type to match the amount {1}."
                /// </summary>
                public static string ValidationWarningAllocationKeyUnitMismatch1
                {
                        get
                        {
                                // Takes two arguments, {0} and {1}, though the name ends in 1.
                                return GetStringInternal("ValidationWarningAllocationKeyUnitMismatch1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorAmountMustBeGreaterThanAllocationKeyUnitsString -> "Validation error: Order value is below the minimum trading amount of {0} {1}. "
                /// </summary>
                public static string ValidationErrorAmountMustBeGreaterThanAllocationKeyUnits
                {
                        get
                        {
                                // Ends with a trailing space, so more text can follow.
                                return GetStringInternal("ValidationErrorAmountMustBeGreaterThanAllocationKeyUnits");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidInstrumentString -> "Validation error: Invalid instrument {0}."
                /// </summary>
                public static string ValidationErrorInvalidInstrument
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorInvalidInstrument");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorValueMustBeXOrGreater1String -> "Validation error: {0} must be at least {1}"
                /// </summary>
                public static string ValidationErrorValueMustBeXOrGreater1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorValueMustBeXOrGreater1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderPriceMustBeXOrGreater1String -> "Validation error: {0}. "
                /// </summary>
                public static string ValidationErrorOrderPriceMustBeXOrGreater1
                {
                        get
                        {
                                // The whole message comes from {0}. The caller builds the detail,
                                // and this adds only the prefix and a trailing space.
                                return GetStringInternal("ValidationErrorOrderPriceMustBeXOrGreater1");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoTradingIsDisabledString -> "Trading is disabled."
                /// </summary>
                public static string ValidationInfoTradingIsDisabled
                {
                        get
                        {
                                return GetStringInternal("ValidationInfoTradingIsDisabled");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoPricePendingString -> "No price available."
                /// </summary>
                public static string ValidationInfoPricePending
                {
                        get
                        {
                                // Pending, indicative and unreliable prices all read the same
                                // here, but each has its own key so translations can differ.
                                return GetStringInternal("ValidationInfoPricePending");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoPriceIndicativeString -> "No price available."
                /// </summary>
                public static string ValidationInfoPriceIndicative
                {
                        get
                        {
                                return GetStringInternal("ValidationInfoPriceIndicative");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoPriceIndicativeUseOrdersString -> "\r\nPlease submit order."
                /// </summary>
                public static string ValidationInfoPriceIndicativeUseOrders
                {
                        get
                        {
                                // Starts with a carriage return and a line feed and is meant to be
                                // appended to ValidationInfoPriceIndicative.
                                return GetStringInternal("ValidationInfoPriceIndicativeUseOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoPriceUnreliableString -> "No price available."
                /// </summary>
                public static string ValidationInfoPriceUnreliable
                {
                        get
                        {
                                return GetStringInternal("ValidationInfoPriceUnreliable");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoPriceUnreliableUseOrdersString -> " Please submit order."
                /// </summary>
                public static string ValidationInfoPriceUnreliableUseOrders
                {
                        get
                        {
                                // Starts with a space instead of a line break. When appended to
                                // ValidationInfoPriceUnreliable, the text therefore stays on one
                                // line.
                                return GetStringInternal("ValidationInfoPriceUnreliableUseOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidBuySellString -> "Validation error: Please select whether you want to buy or sell."
                /// </summary>
                public static string ValidationErrorInvalidBuySell
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorInvalidBuySell");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidOpenCloseString -> ""
                /// </summary>
                public static string ValidationErrorInvalidOpenClose
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorInvalidOpenClose");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorUnsupportedOpenCloseString -> "Opening/closing positions is not supported by the order module"
                /// </summary>
                public static string ValidationErrorUnsupportedOpenClose
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorUnsupportedOpenClose");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidOrderTypeString -> "Validation error: Please select an order type."
                /// </summary>
                public static string ValidationErrorInvalidOrderType
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorInvalidOrderType");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorUnsupportedOrderTypeString -> "Unsupported order type"
                /// </summary>
                public static string ValidationErrorUnsupportedOrderType
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorUnsupportedOrderType");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorUnsupportedZeroOrderTypeString -> "Unsupported order type: Zero.  Please change the module properties of the ACI of the order module to enable at least one order type."
                /// </summary>
                public static string ValidationErrorUnsupportedZeroOrderType
                {
                        get
                        {
                                // Contains two spaces after the first full stop. Text comparisons
                                // against this string must keep them.
                                return GetStringInternal("ValidationErrorUnsupportedZeroOrderType");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidOrderDurationString -> "Validation error: Please select an order duration."
                /// </summary>
                public static string ValidationErrorInvalidOrderDuration
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorInvalidOrderDuration");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorUnsupportedOrderDurationString -> "Unsupported order duration"
                /// </summary>
                public static string ValidationErrorUnsupportedOrderDuration
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorUnsupportedOrderDuration");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidForwardDateString -> "Validation error: Forward date has to be on or after Spot date."
                /// </summary>
                public static string ValidationErrorInvalidForwardDate
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorInvalidForwardDate");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidForexOptionTypeString -> "Validation error: Forex option type value invalid."
                /// </summary>
                public static string ValidationErrorInvalidForexOptionType
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorInvalidForexOptionType");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderExpiryDateTooSoonString -> "Validation error: Order Expiry DateTime is not a future time."
                /// </summary>
                public static string ValidationErrorOrderExpiryDateTooSoon
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOrderExpiryDateTooSoon");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoDefaultValueWillBeUsedString -> " Platform defaults will be used for any rejected fields in the order."
                /// </summary>
                public static string ValidationInfoDefaultValueWillBeUsed
                {
                        get
                        {
                                // Starts with a space and is meant to be appended to another
                                // message.
                                return GetStringInternal("ValidationInfoDefaultValueWillBeUsed");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorPriceForcesZeroTrailingDistanceString -> "Validation error: Price forces a zero trailing stop distance."
                /// </summary>
                public static string ValidationErrorPriceForcesZeroTrailingDistance
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorPriceForcesZeroTrailingDistance");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorPriceMustBeAboveMarket1String -> "Validation error: {0}. "
                /// </summary>
                public static string ValidationErrorPriceMustBeAboveMarket1
                {
                        get
                        {
                                // The whole detail comes from {0}, and the text ends with a
                                // trailing space.
                                return GetStringInternal("ValidationErrorPriceMustBeAboveMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorPriceMustBeBelowMarket1String -> "Validation error: {0}. "
                /// </summary>
                public static string ValidationErrorPriceMustBeBelowMarket1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorPriceMustBeBelowMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorStopLimitPriceMustBeAboveStopPrice1String -> "Validation error: Stop Limit Price must be above Price (Entry). {0}. "
                /// </summary>
                public static string ValidationErrorStopLimitPriceMustBeAboveStopPrice1
                {
                        get
                        {
                                // The message ends with {0} and a trailing space, so more text can
                                // be joined after it.
                                return GetStringInternal("ValidationErrorStopLimitPriceMustBeAboveStopPrice1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorStopLimitPriceMustBeBelowStopPrice1String -> "Validation error: Stop Limit Price must be below Price (Entry). {0}. "
                /// </summary>
                public static string ValidationErrorStopLimitPriceMustBeBelowStopPrice1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorStopLimitPriceMustBeBelowStopPrice1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningMarketClosedString -> "(the market is not open, a market order will be queued and executed when it next opens)"
                /// </summary>
                public static string ValidationWarningMarketClosed
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningMarketClosed");
                        }
                }

                /// <summary>
                /// Gets the ValidationInformationDelayedPriceString -> "Note: The price displayed might be delayed and does not reflect realtime market conditions."
                /// </summary>
                public static string ValidationInformationDelayedPrice
                {
                        get
                        {
                                return GetStringInternal("ValidationInformationDelayedPrice");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningLargeOrderString -> "Please note that your order is larger than the displayed market size indicates. You may get a worse price for that reason."
                /// </summary>
                public static string ValidationWarningLargeOrder
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningLargeOrder");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningLargeIocOrderString -> "Please note that there is not enough volume at the current market price to complete your order."
                /// </summary>
                public static string ValidationWarningLargeIocOrder
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningLargeIocOrder");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningLargeIocOrderUseOrdersString -> "\r\nPlease submit instead."
                /// </summary>
                public static string ValidationWarningLargeIocOrderUseOrders
                {
                        get
                        {
                                // Starts with a carriage return and a line feed and is meant to be
                                // appended to ValidationWarningLargeIocOrder.
                                return GetStringInternal("ValidationWarningLargeIocOrderUseOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderExpiryIsAfterInstrumentExpiryString -> "Validation error: Order Expiry Date is after instrument expires."
                /// </summary>
                public static string ValidationErrorOrderExpiryIsAfterInstrumentExpiry
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOrderExpiryIsAfterInstrumentExpiry");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningPriceWillBeRoundedToTickSize1String -> "{0}"
                /// </summary>
                public static string ValidationWarningPriceWillBeRoundedToTickSize1
                {
                        get
                        {
                                // The text is only {0}. The caller supplies the whole message,
                                // which leaves the wording for every culture to the code that
                                // formats it.
                                return GetStringInternal("ValidationWarningPriceWillBeRoundedToTickSize1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorPriceMustBeRoundedToTickSize1String -> "Validation error: {0}"
                /// </summary>
                public static string ValidationErrorPriceMustBeRoundedToTickSize1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorPriceMustBeRoundedToTickSize1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorNoMarketAskString -> "Validation error: No market Ask price available, cannot buy."
                /// </summary>
                public static string ValidationErrorNoMarketAsk
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorNoMarketAsk");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorNoMarketBidString -> "Validation error: No market Bid price available, cannot sell."
                /// </summary>
                public static string ValidationErrorNoMarketBid
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorNoMarketBid");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorMustUseDurationTypeForDMA1String -> "Validation error: Orders placed on an instrument with prices of type \"DMA\" must have order duration \"{0}\""
                /// </summary>
                public static string ValidationErrorMustUseDurationTypeForDMA1
                {
                        get
                        {
                                // The escaped quotes become literal quote marks around {0} in the
                                // shown text.
                                return GetStringInternal("ValidationErrorMustUseDurationTypeForDMA1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorMustNotUseDurationTypeForNonDMA1String -> "Validation error: Orders placed on an instrument with prices not of type \"DMA\" must not have order duration \"{0}\""
                /// </summary>
                public static string ValidationErrorMustNotUseDurationTypeForNonDMA1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorMustNotUseDurationTypeForNonDMA1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorMustNotUseDurationTypeForex1String -> "Validation error: Forex orders can not use order duration \"{0}\""
                /// </summary>
                public static string ValidationErrorMustNotUseDurationTypeForex1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorMustNotUseDurationTypeForex1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorMustNotUseDurationType1String -> "Validation error: Orders can not use order duration \"{0}\""
                /// </summary>
                public static string ValidationErrorMustNotUseDurationType1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorMustNotUseDurationType1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningTotalAvailableLiquidityFullyFilledString -> "Please note that there is not enough volume at the current market price to complete your order."
                /// </summary>
                public static string ValidationWarningTotalAvailableLiquidityFullyFilled
                {
                        get
                        {
                                // Same wording as ValidationWarningLargeIocOrder, kept under a
                                // separate key.
                                return GetStringInternal("ValidationWarningTotalAvailableLiquidityFullyFilled");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorNoLiquidityString -> "Validation error: No liquidity available at current market price."
                /// </summary>
                public static string ValidationErrorNoLiquidity
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorNoLiquidity");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorForwardNotOnDMAPricesString -> "Forwards not offered on non-DMA prices."
                /// </summary>
                public static string ValidationErrorForwardNotOnDMAPrices
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorForwardNotOnDMAPrices");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidExpirationCutString -> "Validation error: Invalid Expiration Cut, please provide one of [ NewYork, Tokyo, Tallin, London ] as a valid string."
                /// </summary>
                public static string ValidationErrorInvalidExpirationCut
                {
                        get
                        {
                                // The four cut names are literal text and are not filled from
                                // code.
                                return GetStringInternal("ValidationErrorInvalidExpirationCut");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorValueMustBeBelowSpotPrice1String -> "Validation error: {0}"
                /// </summary>
                public static string ValidationErrorValueMustBeBelowSpotPrice1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorValueMustBeBelowSpotPrice1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorValueMustBeAboveSpotPrice1String -> "Validation error: {0}"
                /// </summary>
                public static string ValidationErrorValueMustBeAboveSpotPrice1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorValueMustBeAboveSpotPrice1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorValueMustBeAboveOrBelowSpotPrice2String -> "Validation error: {0} - {1} "
                /// </summary>
                public static string ValidationErrorValueMustBeAboveOrBelowSpotPrice2
                {
                        get
                        {
                                // Takes two arguments, joined by " - ", and ends with a trailing
                                // space.
                                return GetStringInternal("ValidationErrorValueMustBeAboveOrBelowSpotPrice2");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorLowerBarrierGreaterThanUpperString -> "Validation error: Lower barrier is greater than upper barrier"
                /// </summary>
                public static string ValidationErrorLowerBarrierGreaterThanUpper
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorLowerBarrierGreaterThanUpper");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOcoPairMustBeLimitAndStopString -> "Validation error: Oco orders must be either a Limit/Entry or a Stop/Entry pair"
                /// </summary>
                public static string ValidationErrorOcoPairMustBeLimitAndStop
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOcoPairMustBeLimitAndStop");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorAmountMustBeIdenticalString -> "Validation error: The Amount must be the same for OCO orders."
                /// </summary>
                public static string ValidationErrorAmountMustBeIdentical
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorAmountMustBeIdentical");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceTooFarAboveMarket1String -> "(price is {0}% above the current market price)"
                /// </summary>
                public static string ValidationWarningOrderPriceTooFarAboveMarket1
                {
                        get
                        {
                                // {0} is shown before a percent sign that is part of the text.
                                // Callers pass the figure already scaled. For example, pass 5, not
                                // 0.05, to show "5%".
                                return GetStringInternal("ValidationWarningOrderPriceTooFarAboveMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceTooFarBelowMarket1String -> "(price is {0}% below the current market price)"
                /// </summary>
                public static string ValidationWarningOrderPriceTooFarBelowMarket1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceTooFarBelowMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceTooFarAboveLastMarket1String -> "(price is {0}% above the last traded price)"
                /// </summary>
                public static string ValidationWarningOrderPriceTooFarAboveLastMarket1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceTooFarAboveLastMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceTooFarBelowLastMarket1String -> "(price is {0}% below the last traded price)"
                /// </summary>
                public static string ValidationWarningOrderPriceTooFarBelowLastMarket1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceTooFarBelowLastMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceMustBeAboveMarket1String -> "(LIMIT order would execute immediately)"
                /// </summary>
                public static string ValidationWarningOrderPriceMustBeAboveMarket1
                {
                        get
                        {
                                // The text has no placeholder despite the 1 suffix. Any argument
                                // passed to string.Format is ignored.
                                return GetStringInternal("ValidationWarningOrderPriceMustBeAboveMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceMustBeBelowMarket1String -> "(LIMIT order would execute immediately)"
                /// </summary>
                public static string ValidationWarningOrderPriceMustBeBelowMarket1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceMustBeBelowMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceMustBeAboveLastMarket1String -> "(LIMIT order would execute immediately if the last traded price was replaced with order price)"
                /// </summary>
                public static string ValidationWarningOrderPriceMustBeAboveLastMarket1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceMustBeAboveLastMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceMustBeBelowLastMarket1String -> "(LIMIT order would execute immediately if the last traded price was replaced with order price)"
                /// </summary>
                public static string ValidationWarningOrderPriceMustBeBelowLastMarket1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceMustBeBelowLastMarket1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceTooFarAboveReferencePrice1String -> "(price is {0}% above the reference price)"
                /// </summary>
                public static string ValidationWarningOrderPriceTooFarAboveReferencePrice1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceTooFarAboveReferencePrice1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceTooFarBelowReferencePrice1String -> "(price is {0}% below the reference price)"
                /// </summary>
                public static string ValidationWarningOrderPriceTooFarBelowReferencePrice1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceTooFarBelowReferencePrice1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceMustBeAboveReferencePrice1String -> "(LIMIT order would execute immediately)"
                /// </summary>
                public static string ValidationWarningOrderPriceMustBeAboveReferencePrice1
                {
                        get
                        {
                                // Same wording as the market and last-traded variants, so the
                                // reference being compared against is not visible in the text.
                                return GetStringInternal("ValidationWarningOrderPriceMustBeAboveReferencePrice1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningOrderPriceMustBeBelowReferencePrice1String -> "(LIMIT order would execute immediately)"
                /// </summary>
                public static string ValidationWarningOrderPriceMustBeBelowReferencePrice1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningOrderPriceMustBeBelowReferencePrice1");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoAmountDifferentThanEntryString -> "Note: Amount is different than entry order amount."
                /// </summary>
                public static string ValidationInfoAmountDifferentThanEntry
                {
                        get
                        {
                                return GetStringInternal("ValidationInfoAmountDifferentThanEntry");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoAmountDifferentThanPositionString -> "Note: Amount is different than position amount."
                /// </summary>
                public static string ValidationInfoAmountDifferentThanPosition
                {
                        get
                        {
                                return GetStringInternal("ValidationInfoAmountDifferentThanPosition");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorAmountIsBelowMinimumSizeString -> "Validation error: Amount is below venue's minimum size, reset to platform minimum."
                /// </summary>
                public static string ValidationErrorAmountIsBelowMinimumSize
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorAmountIsBelowMinimumSize");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorAmountIsBelowMinimumSize1String -> "Validation error: Amount is below tradable minimum, reset to platform minimum ({0})."
                /// </summary>
                public static string ValidationErrorAmountIsBelowMinimumSize1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorAmountIsBelowMinimumSize1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorAmountIsBelowMinimumSize2String -> "Validation error: Amount is below {0} tradable minimum, reset to platform minimum ({1})."
                /// </summary>
                public static string ValidationErrorAmountIsBelowMinimumSize2
                {
                        get
                        {
                                // Takes two arguments: the venue or source at {0} and the minimum
                                // at {1}.
                                return GetStringInternal("ValidationErrorAmountIsBelowMinimumSize2");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorAmountIsAnOddLot1String -> "Validation error: Amount is an odd lot ({0}), reset to lot size."
                /// </summary>
                public static string ValidationErrorAmountIsAnOddLot1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorAmountIsAnOddLot1");
                        }
                }

                /// <summary>
                /// Gets the ValidationInfoAmountCrossingSquare1String -> "Note: Order crosses square position, {0} lots only available for closing."
                /// </summary>
                public static string ValidationInfoAmountCrossingSquare1
                {
                        get
                        {
                                // {0} is a lot count.
                                return GetStringInternal("ValidationInfoAmountCrossingSquare1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningAmountIsAnOddLot1String -> "This order is an odd lot ({0})."
                /// </summary>
                public static string ValidationWarningAmountIsAnOddLot1
                {
                        get
                        {
                                return GetStringInternal("ValidationWarningAmountIsAnOddLot1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderValueIsBelowMinimum1String -> "Validation error: Order value is below {0} trading minimum."
                /// </summary>
                public static string ValidationErrorOrderValueIsBelowMinimum1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOrderValueIsBelowMinimum1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderValueIsBelowMinimumCommission1String -> "Validation error: Order value is below {0} trading minimum, or trade value is too small to cover the comission."
                /// </summary>
                public static string ValidationErrorOrderValueIsBelowMinimumCommission1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOrderValueIsBelowMinimumCommission1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorUnsupportedInstrumentForBuildupString -> "Validation error: {0} is not supported by this Order ticket yet."
                /// </summary>
                public static string ValidationErrorUnsupportedInstrumentForBuildup
                {
                        get
                        {
                                // Has one placeholder, {0}, with no count suffix in the name.
                                return GetStringInternal("ValidationErrorUnsupportedInstrumentForBuildup");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidAlgorithmicOrderStrategyString -> "Validation error: Invalid Algorithmic Order Strategy {0}."
                /// </summary>
                public static string ValidationErrorInvalidAlgorithmicOrderStrategy
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorInvalidAlgorithmicOrderStrategy");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorCannotPlaceRelatedOrdersString -> "Validation error: Cannot place related orders for this instrument."
                /// </summary>
                public static string ValidationErrorCannotPlaceRelatedOrders
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorCannotPlaceRelatedOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorCannotPlaceOrderAgainstPositionString -> "Validation error: Cannot place order against a position, since position unwinding is not supported."
                /// </summary>
                public static string ValidationErrorCannotPlaceOrderAgainstPosition
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorCannotPlaceOrderAgainstPosition");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorMarketOrdersMustBeDayOrdersString -> "Validation error: Crypto market orders can only be day orders."
                /// </summary>
                public static string ValidationErrorMarketOrdersMustBeDayOrders
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorMarketOrdersMustBeDayOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningInstrumentNotShortedString -> "Please note \"{0}\" is not supported for shorting link at the moment and it will not be linked"
                /// </summary>
                public static string ValidationWarningInstrumentNotShorted
                {
                        get
                        {
                                // Takes one argument, shown inside literal quote marks.
                                return GetStringInternal("ValidationWarningInstrumentNotShorted");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorAmountNotRoundedToContractSize1String -> "Validation error: Amount is not multiple of contract size ({0}), order will not be placed."
                /// </summary>
                public static string ValidationErrorAmountNotRoundedToContractSize1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorAmountNotRoundedToContractSize1");
                        }
                }

                /// <summary>
                /// Gets the InformationRelatedOrdersBlockedDueToOrderAllocationString -> "Validation error: Related order placement blocked as related order placement is not supported for instrument {0}."
                /// </summary>
                public static string InformationRelatedOrdersBlockedDueToOrderAllocation
                {
                        get
                        {
                                // Worded as a validation error although the key begins with
                                // Information. Callers decide how it is shown.
                                return GetStringInternal("InformationRelatedOrdersBlockedDueToOrderAllocation");
                        }
                }

                /// <summary>
                /// Gets the InformationRelatedOrdersBlockedDueToPositionAllocationString -> "Validation error: Position(s) on instrument {0} are found, but related order placement is not supported for this instrument"
                /// </summary>
                public static string InformationRelatedOrdersBlockedDueToPositionAllocation
                {
                        get
                        {
                                return GetStringInternal("InformationRelatedOrdersBlockedDueToPositionAllocation");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorInvalidBuySellOpenCloseCombinationString -> "Validation error: Invalid combination of {0} and {1}."
                /// </summary>
                public static string ValidationErrorInvalidBuySellOpenCloseCombination
                {
                        get
                        {
                                // Takes two arguments, for the buy/sell value and the open/close
                                // value.
                                return GetStringInternal("ValidationErrorInvalidBuySellOpenCloseCombination");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorIfDoneToOpenNotValidString -> "Validation error: If executed to open orders not valid with position allocation {0}."
                /// </summary>
                public static string ValidationErrorIfDoneToOpenNotValid
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorIfDoneToOpenNotValid");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorBuyToOpenNotValidPositionsString -> "Validation error: BuyToOpen not valid with position allocation {0}."
                /// </summary>
                public static string ValidationErrorBuyToOpenNotValidPositions
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorBuyToOpenNotValidPositions");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorBuyToOpenNotValidOrdersString -> "Validation error: BuyToOpen not valid with order allocation {0}."
                /// </summary>
                public static string ValidationErrorBuyToOpenNotValidOrders
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorBuyToOpenNotValidOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorSellToOpenNotValidPositionsString -> "Validation error: SellToOpen not valid with position allocation {0}."
                /// </summary>
                public static string ValidationErrorSellToOpenNotValidPositions
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorSellToOpenNotValidPositions");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorSellToOpenNotValidOrdersString -> "Validation error: SellToOpen not valid with instrument {0}."
                /// </summary>
                public static string ValidationErrorSellToOpenNotValidOrders
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorSellToOpenNotValidOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorSellToCloseNotValidPositionsString -> "Validation error: SellToClose not valid with position allocation {0}."
                /// </summary>
                public static string ValidationErrorSellToCloseNotValidPositions
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorSellToCloseNotValidPositions");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorSellToCloseNotValidOrdersString -> "Validation error: SellToClose not valid with instrument {0}."
                /// </summary>
                public static string ValidationErrorSellToCloseNotValidOrders
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorSellToCloseNotValidOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorSellToCloseIdSlavePositions1String -> "Validation error: SellToClose not valid with position allocation {0}."
                /// </summary>
                public static string ValidationErrorSellToCloseIdSlavePositions1
                {
                        get
                        {
                                // Same text as ValidationErrorSellToCloseNotValidPositions under a
                                // separate key.
                                return GetStringInternal("ValidationErrorSellToCloseIdSlavePositions1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorSellToCloseIdSlaveOrders1String -> "Validation error: SellToClose not valid with instrument {0}."
                /// </summary>
                public static string ValidationErrorSellToCloseIdSlaveOrders1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorSellToCloseIdSlaveOrders1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorBuyToCloseNotValidPositionsString -> "Validation error: BuyToClose not valid with position allocation {0}."
                /// </summary>
                public static string ValidationErrorBuyToCloseNotValidPositions
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorBuyToCloseNotValidPositions");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorBuyToCloseNotValidOrdersString -> "Validation error: BuyToClose not valid with instrument {0}."
                /// </summary>
                public static string ValidationErrorBuyToCloseNotValidOrders
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorBuyToCloseNotValidOrders");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorBuyToCloseIdSlavePositions1String -> "Validation error: BuyToClose not valid with position allocation {0}."
                /// </summary>
                public static string ValidationErrorBuyToCloseIdSlavePositions1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorBuyToCloseIdSlavePositions1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorBuyToCloseIdSlaveOrders1String -> "Validation error: BuyToClose not valid with instrument {0}."
                /// </summary>
                public static string ValidationErrorBuyToCloseIdSlaveOrders1
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorBuyToCloseIdSlaveOrders1");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorPositionAmountExceedsNetPositionExerciseString -> "Validation error: Position Amount exceeds Net Position Amount. Current Net Position Amount: {0}. Current Exercise Amount: {1}."
                /// </summary>
                public static string ValidationErrorPositionAmountExceedsNetPositionExercise
                {
                        get
                        {
                                // Takes two amounts: net position at {0} and exercise amount at
                                // {1}.
                                return GetStringInternal("ValidationErrorPositionAmountExceedsNetPositionExercise");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOpenOrdersPreventPositionExerciseString -> "Validation error: Open Orders prevent from executing to open. Current executing to open amount: {0} current open order amount with different executing to open settings: {1}."
                /// </summary>
                public static string ValidationErrorOpenOrdersPreventPositionExercise
                {
                        get
                        {
                                // {0} is the executing-to-open amount and {1} is the open order
                                // amount.
                                return GetStringInternal("ValidationErrorOpenOrdersPreventPositionExercise");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOpenOrdersPreventNetExerciseString -> "Validation error: Open Orders prevent from executing to open. Current net executing to open amount: {0} current open order amount with different executing to open settings: {1}."
                /// </summary>
                public static string ValidationErrorOpenOrdersPreventNetExercise
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOpenOrdersPreventNetExercise");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderAmountTooHighExerciseString -> "Validation error: Order amount is higher than position amount cannot be executed to open. Position Amount: {0}. Amount: {1}."
                /// </summary>
                public static string ValidationErrorOrderAmountTooHighExercise
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOrderAmountTooHighExercise");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOptionOutTheMoneyExerciseString -> "Validation error: The last market price indicates that the option is out the money. Options can only be executed to open when they are in the money."
                /// </summary>
                public static string ValidationErrorOptionOutTheMoneyExercise
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOptionOutTheMoneyExercise");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorAmountTooLarge1String -> "Validation error: Amount capped to maximum order size ({0}), order will be resent."
                /// </summary>
                public static string ValidationErrorAmountTooLarge1
                {
                        get
                        {
                                // {0} is the cap that the amount was reduced to.
                                return GetStringInternal("ValidationErrorAmountTooLarge1");
                        }
                }

                /// <summary>
                /// Gets the ValidationWarningAmountHasDecimals2String -> "This instument does not support fractional multiples: Amount capped to nearest integer (from {0} to {1})."
                /// </summary>
                public static string ValidationWarningAmountHasDecimals2
                {
                        get
                        {
                                // {0} is the entered amount and {1} is the whole-number result.
                                // For example, entering 12.6 with rounding down shows "from 12.6
                                // to 12".
                                return GetStringInternal("ValidationWarningAmountHasDecimals2");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderLegsMustHaveUniqueUicString -> "Validation error: Each OrderLeg must have a unique Uic."
                /// </summary>
                public static string ValidationErrorOrderLegsMustHaveUniqueUic
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOrderLegsMustHaveUniqueUic");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderLegsMustHaveValidRatiosString -> "Validation error: Each OrderLeg must have a Ratio greater than zero."
                /// </summary>
                public static string ValidationErrorOrderLegsMustHaveValidRatios
                {
                        get
                        {
                                return GetStringInternal("ValidationErrorOrderLegsMustHaveValidRatios");
                        }
                }

                /// <summary>
                /// Gets the ValidationErrorOrderLegsTooFewString -> "Validation error: There must be at least two OrderLegs."
                /// </summary>
                public static string ValidationErrorOrderLegsTooFew
                {
                        get
                        {
                                // States the lower bound of two legs. It takes no arguments.
                                return GetStringInternal("ValidationErrorOrderLegsTooFew");
                        }
                }
        }
}
