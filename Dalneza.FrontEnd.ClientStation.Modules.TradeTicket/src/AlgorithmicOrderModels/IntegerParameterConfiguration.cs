/*
 * Holds a whole-number order parameter and emits it as an int, or null when the parameter is
 * disabled and its default for the active parameters does not parse. SetValueToDefaultConstValue
 * loads TypedValue from the parameter's constant, keeping the old value if parsing fails.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class IntegerParameterConfiguration : AlgorithmicOrderParameterConfigurationBase, IAlgorithmicOrderParameterConfiguration<int>
    {
        public IntegerParameterConfiguration(AlgorithmicOrderParameterInfo parameter,
            AlgorithmicOrderMetaParameterInfo metaParameter,
            AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo,
            IList<IAlgorithmicOrderParameterRule> rules,
            Dictionary<string, string> metaValues)
            : base(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues)
        {
        }

        public int TypedValue { get; set; }
        public override object Value => TypedValue;

        public override object GetFormattedOrderValue(IList<int> activeParams)
        {
            if (Enabled)
                return TypedValue;

            // int.TryParse uses the current culture and integer style, so "12" gives 12 while
            // "1.5", "1,000" or a value beyond int range such as "3000000000" give null.
            if (int.TryParse(GetDefaultValue(activeParams), out var defaultValue))
                return defaultValue;

            return null;
        }

        public override void SetValueToDefaultConstValue()
        {
            if (int.TryParse(this.OrderParameterInfo?.ConstValue, out var result))
            {
                TypedValue = result;
            }
        }
    }
}
