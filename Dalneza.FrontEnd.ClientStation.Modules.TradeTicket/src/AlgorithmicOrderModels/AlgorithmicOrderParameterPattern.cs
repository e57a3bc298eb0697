/*
 * Models one alternative within a rule as a list of conditions. Each condition says whether a
 * parameter must be present (Usage true) or absent (Usage false) among the specified ids. Validate
 * and GetDefaultValue both require every condition to hold before reporting anything. For example,
 * with conditions {5 required, 7 absent with default "X"}, the specified list [5] gives
 * MatchWithDefault, and [5,7] gives NoMatch.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
	public class AlgorithmicOrderParameterPattern : IAlgorithmicOrderParameterPattern
	{
		private AlgorithmicOrderParameterPatternInfo _pattern;

		private IList<AlgorithmicOrderParameterConditionInfo> _conditions;

		/// <summary>
		/// Ids are gathered once in the constructor, and a parameter that appears in several
		/// conditions is stored once.
		/// </summary>
		private HashSet<int> _parameterIds = new HashSet<int>();

		public AlgorithmicOrderParameterPattern(AlgorithmicOrderParameterPatternInfo pattern, IList<AlgorithmicOrderParameterConditionInfo> conditions)
		{
			this._pattern = pattern;
			this._conditions = conditions;
			if (this._conditions != null)
			{
				foreach (AlgorithmicOrderParameterConditionInfo algorithmicOrderParameterConditionInfo in this._conditions)
				{
					this._parameterIds.Add(algorithmicOrderParameterConditionInfo.ParameterId);
				}
			}
		}

		public HashSet<int> Parameters => this._parameterIds;

		public int RuleId => this._pattern.RuleId;

		public AlgorithmicOrderRuleResult Validate(IList<int> specifiedParameterIds)
		{
			bool flag = false;
			if (this._conditions != null)
			{
				foreach (AlgorithmicOrderParameterConditionInfo algorithmicOrderParameterConditionInfo in this._conditions)
				{
					// The condition fails when presence differs from Usage, and one failing
					// condition ends the check immediately.
					if (specifiedParameterIds.Contains(algorithmicOrderParameterConditionInfo.ParameterId) != algorithmicOrderParameterConditionInfo.Usage)
					{
						return AlgorithmicOrderRuleResult.NoMatch;
					}
					if (algorithmicOrderParameterConditionInfo.DefaultValue != null)
					{
						flag = true;
					}
				}
			}
			// A null or empty condition list reaches this point with flag false, so it counts as a
			// plain Match.
			if (!flag)
			{
				return AlgorithmicOrderRuleResult.Match;
			}
			return AlgorithmicOrderRuleResult.MatchWithDefault;
		}

		/// <summary>
		/// Returns the default belonging to paramId only if the whole pattern matches. If several
		/// conditions name paramId, the last one wins. A mismatch found after the default was
		/// recorded still returns null, because every condition is checked.
		/// </summary>
		public string GetDefaultValue(IList<int> specifiedParameterIds, int paramId)
		{
			if (this._conditions != null)
			{
				string result = null;
				foreach (AlgorithmicOrderParameterConditionInfo algorithmicOrderParameterConditionInfo in this._conditions)
				{
					if (specifiedParameterIds.Contains(algorithmicOrderParameterConditionInfo.ParameterId) != algorithmicOrderParameterConditionInfo.Usage)
					{
						return null;
					}
					if (algorithmicOrderParameterConditionInfo.ParameterId == paramId)
					{
						result = algorithmicOrderParameterConditionInfo.DefaultValue;
					}
				}
				return result;
			}
			return null;
		}
	}
}
