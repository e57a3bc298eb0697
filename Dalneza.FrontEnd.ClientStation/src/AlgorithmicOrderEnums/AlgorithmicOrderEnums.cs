/*
 * Holds the typed enums and the character or string codes for algorithmic order settings: dark
 * posting, auctions, execution style, volume reference and urgency. The enums give callers typed
 * values, and AlgorithmicOrderConstants holds the codes that go with them. Some enum values match
 * the digit of a code. For example, VolumeReference.Primary is 1 and TargetVolumeReferencePrimary
 * is '1'. Likewise, urgency Lowest to Highest are 1 to 5, and the urgency characters are '1' to
 * '5'. Nothing here converts between the two forms, so callers must pair them.
 */
namespace Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums
{
    /// <summary>
    /// Members take implicit values from 0 in order, so None is 0 and Working is 5. Adding a new
    /// member at the end leaves the existing values unchanged.
    /// </summary>
    public enum DarkPostingStrategy
    {
        None,
        IWould,
        Passive,

        // Further members the callers use.
        Normal,
        ParticipateWithHoldback,
        Working,
    }

    public static class AlgorithmicOrderConstants
    {
        public const char UNUSED_VALUE = 'X';

        // PredatorVolumeReference
        public const char TargetVolumeReferencePrimary = '1'; // Only Primary
        public const char TargetVolumeReferencePrimaryAndAlternate = '2'; // Primary and Alternate

        // IncludeAuctionPrimary
        public const char AuctionAMOpen = '1';
        /// <summary>
        /// No code is defined for '2'. This follows AlgorithmicOrderStrategyExcludedAuction, which
        /// also skips the value 2.
        /// </summary>
        public const char AuctionPMOpen = '3';
        public const char AuctionPMClose = '4';

        // IncludeAuction
        public const string IncludeAuctionNone = "NONE";
        public const string IncludeAuctionOpen = "OPEN";
        public const string IncludeAuctionClose = "CLOSE";
        public const string IncludeAuctionBoth = "BOTH";
        public const string IncludeAuctionAll = "ALL";

        // IncludeAuctionShort
        public const string IncludeAuctionNoneShort = "N";
        /// <summary>
        /// Single-letter forms of the auction names above. There is no short form for BOTH.
        /// </summary>
        public const string IncludeAuctionOpenShort = "O";
        public const string IncludeAuctionCloseShort = "C";
        public const string IncludeAuctionAllShort = "A";

        // AlgoExecutionStyleValue
        public const string ExecutionStyleNormal = "NORMAL";
        public const string ExecutionStyleOpportunistic = "OPPORTUNISTIC";
        public const string ExecutionStyleStrict = "STRICT";
        public const string ExecutionStylePassive = "PASSIVE";
        public const string ExecutionStyleAggressive = "AGGRESSIVE";
        public const string ExecutionStyleSuperAggressive = "SUPER-AGGRESSIVE";

        // AlgoExecutionStyleValueShort
        public const string ExecutionStylePassiveShort = "0";
        /// <summary>
        /// The short forms are three digits, while there are six long style names, so the two sets
        /// do not map one to one.
        /// </summary>
        public const string ExecutionStyleModerateShort = "1";
        public const string ExecutionStyleAggressiveShort = "2";

        // PredatorUrgency
        public const char UrgencyLowest = '1';
        public const char UrgencyLow = '2';
        public const char UrgencyNeutral = '3';
        public const char UrgencyHigh = '4';
        public const char UrgencyHighest = '5';

        // UseDarkBlockPosting
        public const char UseDarkBlockPosting = 'W';

        // DarkBlockPostStrategy
        public const char DarkPostingPassive = 'P';

        // PredatorDarkPostingStrategy
        public const char DarkPostingIWould = 'W';

        // PredatorDarkPostingStrategy
        public const char DarkPostingNoCross = 'A';
        public const char DarkPostingOkToCross = 'B';

		// PredatorTimeinForce
		public const char TimeInForce = '0';
    }

    /// <summary>
    /// The first three values equal the IncludeAuctionPrimary codes '1', '3' and '4' read as
    /// numbers. Since 2 has no member, casting 2 gives an unnamed value.
    /// </summary>
    public enum AlgorithmicOrderStrategyExcludedAuction
    {
        AMOpen = 1,
        PMOpen = 3,
        PMClose = 4,

        // Further members the callers use.
        Close = 5,
        CloseBeforeOpen = 6,
        Open = 7,
    }

    /// <summary>
    /// Primary (1) and PrimaryAndAlternate (2) equal the digits of the TargetVolumeReference codes.
    /// </summary>
    public enum VolumeReference
    {
        None = 0,
        Primary = 1,
        PrimaryAndAlternate = 2,

        // Further members the callers use.
        Adv60 = 3,
        PercentOfVolume = 4,
        PrimaryAndAlternateCurrency = 5,
        PrimaryCurrency = 6,
        Ticker = 7,
        TickerUnit = 8,
    }

    /// <summary>
    /// Members from AboveNormal (6) onward do not follow the 1 to 5 scale. So a test such as value
    /// &gt; Neutral (3) is also true for Passive (12).
    /// </summary>
    public enum AlgorithmicOrderStrategyUrgency
    {
        None = 0,
        Lowest = 1,
        Low = 2,
        Neutral = 3,
        High = 4,
        Highest = 5,

        // Further members the callers use.
        AboveNormal = 6,
        Active = 7,
        Aggressive = 8,
        BelowNormal = 9,
        Defensive = 10,
        Normal = 11,
        Passive = 12,
        Uncoached = 13,
    }
}
