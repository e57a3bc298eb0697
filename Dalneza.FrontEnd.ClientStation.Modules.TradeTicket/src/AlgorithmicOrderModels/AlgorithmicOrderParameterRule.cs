/*
 * Treats a rule as an OR over its patterns: the rule matches when any pattern matches. Patterns
 * are tried in list order and the first one to succeed decides the result. The rule's Parameters
 * is the union of every pattern's parameter ids, which were collected when the rule was built.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
	public class AlgorithmicOrderParameterRule : IAlgorithmicOrderParameterRule
	{
		private AlgorithmicOrderParameterRuleInfo _ruleInfo;

		private List<IAlgorithmicOrderParameterPattern> _patterns;

		/// <summary>
		/// Union of the pattern parameter sets, filled once in the constructor; later changes to
		/// the patterns are not reflected.
		/// </summary>
		private HashSet<int> _parameterIds = new HashSet<int>();

		public AlgorithmicOrderParameterRule(AlgorithmicOrderParameterRuleInfo ruleInfo, List<IAlgorithmicOrderParameterPattern> patterns)
		{
			this._ruleInfo = ruleInfo;
			this._patterns = patterns;
			if (this._patterns != null)
			{
				foreach (IAlgorithmicOrderParameterPattern algorithmicOrderParameterPattern in this._patterns)
				{
					foreach (int item in algorithmicOrderParameterPattern.Parameters)
					{
						this._parameterIds.Add(item);
					}
				}
			}
		}

		public string RuleDescription => this._ruleInfo.Description;

		public HashSet<int> Parameters => this._parameterIds;

		/// <summary>
		/// Iterates the pattern list without a null check, so this needs non-null patterns. An
		/// earlier matching pattern hides later ones, and an empty list gives NoMatch.
		/// </summary>
		public AlgorithmicOrderRuleResult Validate(IList<int> specifiedParameterIds)
		{
			foreach (IAlgorithmicOrderParameterPattern algorithmicOrderParameterPattern in this._patterns)
			{
				AlgorithmicOrderRuleResult result = algorithmicOrderParameterPattern.Validate(specifiedParameterIds);
				if (result == AlgorithmicOrderRuleResult.Match || result == AlgorithmicOrderRuleResult.MatchWithDefault)
				{
					return result;
				}
			}
			return AlgorithmicOrderRuleResult.NoMatch;
		}

		/// <summary>
		/// A pattern returns null both when it does not match and when it matches but has no
		/// default for paramId, so the search continues past either case. The first non-null
		/// default, in list order, is returned.
		/// </summary>
		public string GetDefaultValue(IList<int> specifiedParameterIds, int paramId)
		{
			string result = null;
			foreach (IAlgorithmicOrderParameterPattern algorithmicOrderParameterPattern in this._patterns)
			{
				result = algorithmicOrderParameterPattern.GetDefaultValue(specifiedParameterIds, paramId);
				if (result != null)
				{
					break;
				}
			}
			return result;
		}
	}
}
