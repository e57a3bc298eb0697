namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Estimated order status when routed to external venue.
    /// </summary>
    /// <remarks>
    /// <para>
    /// These constants are duplications of the constants used when the
    /// XT Mutli Provider order router routes orders externally. This is
    /// not pretty - obviously - but right now I don't see better way to make the PP use
    /// the same enum and values without risking breaking changes in MRA and
    /// other systems which undoubtedly depend on the old values in
    /// IpoStatus fields.
    /// </para>
    /// <para>
    /// Externalized order statuses can be in non-linear order. I.e. an order can be supposed to be routed externally,
    /// reported to be accepted by the external venue, and then client decides to alter the order.
    /// Before the order is forwarded to the external venue the status is set to 'wait to change external if order goes external',
    /// then after a reply from the external venue it is set to 'change external order now'.
    /// Some other changes to the status can occur in the case when client decides to change the order one more time.
    /// Besides, if state of external order is synchronized machine can select correct external order commands depending of
    /// estimated order status.
    /// </para>
    /// </remarks>
    [System.Serializable]
    public enum ExternalOrderStatus : int
    {
        /// <summary>
        /// Represent the status "find it out". This flag indicates that an order can not be classified yet and should be passed through the state machine.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosFindOut")]
        FindOut = -1,                               // IpoExternalStatus

        /// <summary>
        /// Represent the status "keep internal". This flag indicates that an order should be kept inside FOServer and not be routed outside.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosInternalOrder")]
        InternalOrder = 0,                          // IpoExternalStatus

        /// <summary>
        /// Represent the status "wait to external place". This flag indicates that an order should be placed externally. An order should be routed to the external venue.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtMustBePlaced")]
        ExtMustBePlaced = 1,                        // IpoExternalStatus

        /// <summary>
        /// Represent the status "place external pending".
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtPlacePending")]
        ExtPlacePending = 2,                        // IpoExternalStatus

        /// <summary>
        /// Represent the status "done external working". This flag indicates that an order that have been successfully placed on the external venue.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtWorking")]
        ExtWorking = 3,                             // IpoExternalStatus
        /// <summary>
        /// Represent the status "wait to external change". This flag indicates that an order should be changed externally. This flag is set when a change is received by the FOServer.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtWorkingMustBeChanged")]
        ExtWorkingMustBeChanged = 4,                // IpoExternalStatus

        /// <summary>
        /// Represent the status "external change pending". This flag indicates that an order has been sent to the external venue for change but want be confirmed.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtWorkingChangePending")]
        ExtWorkingChangePending = 5,                // IpoExternalStatus

        /// <summary>
        /// Represent the status "wait to external cancel". This flag indicates that an order has been received for canceling but have yet to be sent to external venue.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtWorkingMustBeCanceled")]
        ExtWorkingMustBeCanceled = 6,               // IpoExternalStatus

        /// <summary>
        /// Represent the status "external cancel pending". This flag indicates that an order have been sent to external venue but want be confirmed.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtWorkingCancelPending")]
        ExtWorkingCancelPending = 7,                // IpoExternalStatus

        /// <summary>
        /// Represent the status "wait to external place next session". This flag indicates that an order has to be sent externally but only after previously incomplete external venue will be ready to work.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtMustBePlacedNextSession")]
        ExtMustBePlacedNextSession = 8,             // IpoExternalStatus

        /// <summary>
        /// Represent the status "external filled change pending". This flag indicates that an order being active on the external venue have had changes.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtFilledChangePending")]
        ExtFilledChangePending = 9,                 // IpoExternalStatus

        /// <summary>
        /// The values copy external status codes used by other systems, so never renumber a member
        /// or reuse a value.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtMustBeRouted")]
        ExtMustBeRouted = 10,                       // IpoExternalStatus

        /// <summary>
        /// Stored status fields keep these numbers, so keep each value fixed.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtDoneForDayPending")]
        ExtDoneForDayPending = 11,                  // IpoExternalStatus

        /// <summary>
        /// Represent the status "external change is delayed until the next event". This flag indicates that an order should be changed externally but service user has to acknowledge this.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtWorkingMustBeChangedDelayed")]
        ExtWorkingMustBeChangedDelayed = 12,        // IpoExternalStatus

        /// <summary>
        /// Fixed external status code. This is a cancel that the order did not request.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtUnsolicitedCancelPending")]
        ExtUnsolicitedCancelPending = 13,           // IpoExternalStatus

        /// <summary>
        /// Fixed external status code for a placement rejected by the venue.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtPlaceRejected")]
        ExtPlaceRejected = 14,                      // IpoExternalStatus

        /// <summary>
        /// Fixed external status code. The order is handled internally instead of externally.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtInternalized")]
        Internalized = 15,                          // IpoExternalStatus
        /// <summary>
        /// Fixed external status code. The value continues the sequence at 16.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosExtWorkingCancelExternalPending")]
        WorkingCancelExternalPending = 16,          // IpoExternalStatus

        /// <summary>
        /// The highest value, 17. A new status should follow it and not fill a gap.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName(@"DalnezaEosManualActionRequired")]
        ManualActionRequired = 17,                  // IpoExternalStatus

        // Names the open orders list uses for the states above
        Unknown = FindOut,
        None = InternalOrder,
        WaitingForPriceToMove = InternalOrder,
        LockedFromPlacing = ExtMustBePlaced,
        LockedPlacePending = ExtPlacePending,
        PartFilled = ExtWorking,
        Working = ExtWorkingMustBeChanged,
        LockedChanging = ExtWorkingChangePending,
        LockedCancelling = ExtWorkingMustBeCanceled,
        LockedCancelPending = ExtWorkingCancelPending,
        PlacePending = ExtMustBePlacedNextSession,
        Done = ExtFilledChangePending,
        AddingToExchange = ExtMustBeRouted,
        HeldBySessionManager = ExtDoneForDayPending,
        ChangingOnExchange = ExtWorkingMustBeChangedDelayed,
        StaleBuySideCancelled = ExtUnsolicitedCancelPending,
        StalePlacePending = ExtPlaceRejected,
        LockedForEsCheck = Internalized,
        LockedForExchangeResponse = WorkingCancelExternalPending,
        Weird = ManualActionRequired,
    }
}
