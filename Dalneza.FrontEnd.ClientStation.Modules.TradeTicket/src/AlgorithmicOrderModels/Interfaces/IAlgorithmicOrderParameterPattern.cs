/*
 * A rule over a set of parameter ids, identified by a numeric RuleId. It rates which ids were
 * specified and returns a default string for a given parameter id.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces
{
    public interface IAlgorithmicOrderParameterPattern
    {
        HashSet<int> Parameters { get; }

        int RuleId { get; }

        AlgorithmicOrderRuleResult Validate(IList<int> specifiedParameterIds);

        String GetDefaultValue(IList<int> specifiedParameterIds, int paramId);
    }
}
