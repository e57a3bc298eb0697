/*
 * Disclaimer kinds numbered 0 to 4. GeneralDisclaimer and PreTradeSubmission are aliases of
 * PreTrade (2), and RuleEngineMessages equals Other (3).
 */
namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants for disclaimer types.
    /// </summary>
    public enum DisclaimerTypes
    {
        Unknown = 0,
        Login = 1,
        PreTrade = 2,
        Other = 3,
        Simple = 4,
        Undefined = Unknown,
        GeneralDisclaimer = PreTrade,
        PreTradeSubmission = PreTrade,
        RuleEngineMessages = Other
    }
}
