namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines types of client account.
    /// </summary>
    [System.Serializable]
    public enum AccountType : int
    {
        /// <summary>
        /// Real client account
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Virtual block trading account
        /// </summary>
        BlockTrading = 1,

        /// <summary>
        /// Virtual settlements account
        /// </summary>
        SettlementTrading = 2,

        /// <summary>
        /// Virtual collateral account for funding
        /// </summary>
        Collateral = 3,

        /// <summary>
        /// Virtual account for Amt. for Fdg
        /// </summary>
        Funding = 4,

        /// <summary>
        /// Account for commission or margin
        /// </summary>
        Commission = 5,

        /// <summary>
        /// Account for daily interests or margin
        /// </summary>
        Interest = 6,

        /// <summary>
        /// Real client account for sharing - must be obsolete now
        /// </summary>
        Omnibus = 7,

        /// <summary>
        /// Virtual allocation account
        /// </summary>
        MFAllocation = 8,

        /// <summary>
        /// Main omnibus account
        /// </summary>
        MFTotal = 9,

        /// <summary>
        /// Account for Settlement venue currency conversion.
        /// </summary>
        Settlement = 10,

        /// <summary>
        /// Account for CUSGL connected broker.
        /// </summary>
        ConBroker = 11,

        /// <summary>
        /// Account for CUSGL connected ego SwitchTo allocations.
        /// </summary>
        ConEgo = 12,

        /// <summary>
        /// Checkout execution mode ShadowAccount
        /// </summary>
        Shadow = 13,

        /// <summary>
        /// Account for claims with tender Type = Claims due to data corruption
        /// </summary>
        Cgb = 14,

        /// <summary>
        /// Used for booking Taxes.
        /// </summary>
        Tax = 15,

        /// <summary>
        /// Account for the Leader in Smart Copy.
        /// </summary>
        AutoTradingLeader = 16,

        /// <summary>
        /// Account for the Follower in Smart Copy.
        /// </summary>
        AutoTradingFollower = 17,

        /// <summary>
        /// Account for DvP (DeliveryVsPayment)
        /// </summary>
        DvP = 18,

        /// <summary>
        /// Account for MTM
        /// </summary>
        VariationMargin = 19,
        GeneralPublic = 20,
    }
}
