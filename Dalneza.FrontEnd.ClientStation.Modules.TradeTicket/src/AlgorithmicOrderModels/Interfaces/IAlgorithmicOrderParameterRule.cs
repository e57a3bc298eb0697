/*
 * Has the same validation and default-value members as the pattern interface, but carries a
 * readable description instead of a numeric rule id.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces
{
	public interface IAlgorithmicOrderParameterRule
	{
		string RuleDescription { get; }
		HashSet<int> Parameters { get; }
		AlgorithmicOrderRuleResult Validate(IList<int> specifiedParameterIds);
		String GetDefaultValue(IList<int> specifiedParameterIds, int paramId);
	}
}
