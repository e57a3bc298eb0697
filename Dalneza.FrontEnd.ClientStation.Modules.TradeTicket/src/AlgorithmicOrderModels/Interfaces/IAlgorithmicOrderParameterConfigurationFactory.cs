/*
 * Builds a parameter configuration from four inputs: the parameter's info, its meta info, its
 * strategy-level meta info and the rules that apply to it. A map of meta values is passed in as
 * well.
 */
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces
{
	public interface IAlgorithmicOrderParameterConfigurationFactory
	{
		IAlgorithmicOrderParameterConfiguration CreateParameterConfig(
			AlgorithmicOrderParameterInfo parameter,
			AlgorithmicOrderMetaParameterInfo metaParameter,
			AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo,
			IList<IAlgorithmicOrderParameterRule> rules,
			Dictionary<string, string> metaValues);
	}
}
