/*
 * Outcome of checking a parameter rule; None is 0, so it is the default value.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public enum AlgorithmicOrderRuleResult
    {
        None = 0,
        Match,
        MatchWithDefault,
        NoMatch
    }
}
