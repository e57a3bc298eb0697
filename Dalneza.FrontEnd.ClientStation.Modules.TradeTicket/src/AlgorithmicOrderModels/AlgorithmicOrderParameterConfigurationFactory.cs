/*
 * Chooses the concrete parameter configuration class from the meta parameter's DataType string and
 * passes all constructor arguments through unchanged. Several data type names share one class; for
 * example, every integer-like name maps to the integer configuration. A null meta parameter or an
 * unrecognised type name gives null, so callers must expect null.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;


namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
	public class AlgorithmicOrderParameterConfigurationFactory : IAlgorithmicOrderParameterConfigurationFactory
	{
		public IAlgorithmicOrderParameterConfiguration CreateParameterConfig(AlgorithmicOrderParameterInfo parameter, AlgorithmicOrderMetaParameterInfo metaParameter, AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo, IList<IAlgorithmicOrderParameterRule> rules, Dictionary<string, string> metaValues)
		{
			// Checked before the switch because reading DataType would dereference the meta
			// parameter.
			if (metaParameter == null)
			{
				return null;
			}
			// String switch cases are exact, case-sensitive matches, so "int" in lower case falls
			// to the default branch.
			switch (metaParameter.DataType)
			{
			case "INT":
			case "LENGTH":
			case "NUMINGROUP":
			case "SEQNUM":
			case "TAGNUM":
			case "DAYOFMONTH":
				return new IntegerParameterConfiguration(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues);
			case "BOOLEAN":
				return new BoolParameterConfiguration(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues);
			case "FLOAT":
			case "QTY":
			case "PRICE":
			case "PRICEOFFSET":
			case "AMT":
				return new DoubleParameterConfiguration(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues);
			// PERCENTAGE has its own class rather than joining the floating-point group above.
			case "PERCENTAGE":
				return new PercentageParameterConfiguration(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues);
			case "MONTHYEAR":
			case "UTCTIMESTAMP":
			case "UTCTIMEONLY":
			case "UTCDATE":
			case "UTCDATEONLY":
			case "LOCALMKTDATE":
				return new DateTimeParameterConfiguration(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues);
			case "CHAR":
				return new CharParameterConfiguration(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues);
			case "STRING":
			case "COUNTRY":
			case "CURRENCY":
			case "EXCHANGE":
			case "DATA":
				return new StringParameterConfiguration(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues);
			// Both multi-value kinds, string and char, share one configuration class.
			case "MULTIPLESTRINGVALUE":
			case "MULTIPLECHARVALUE":
				return new MultiStringParameterConfiguration(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues);
			// Any type name not listed here yields null instead of throwing.
			default:
				return null;
			}
		}
	}
}
