namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants for disclaimer types.
    /// </summary>
    public enum DisclaimerTypes
    {
        /// <summary>
        /// Zero is the default for an uninitialised value.
        /// </summary>
        Unknown = 0,
        Login = 1,
        PreTrade = 2,
        Other = 3,
        Simple = 4,
        Undefined = Unknown,
        // The Shell's (013) names: it asks for the pre-trade disclaimers and builds its pre-trade
        // rules from them; the rule engine's messages are the other disclaimers.
        PreTradeSubmission = PreTrade,
        GeneralDisclaimer = PreTrade,
        RuleEngineMessages = Other
    }
}
