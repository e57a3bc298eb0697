/*
 * Holds a single-character order parameter and emits it as a boxed char, or null when nothing
 * should be sent. The enabled path uses TypedValue, the disabled path parses the default for the
 * active parameters, and SetValueToDefaultConstValue loads the parameter's constant.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class CharParameterConfiguration : AlgorithmicOrderParameterConfigurationBase, IAlgorithmicOrderParameterConfiguration<char>
    {
        public CharParameterConfiguration(AlgorithmicOrderParameterInfo parameter,
            AlgorithmicOrderMetaParameterInfo metaParameter,
            AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo,
            IList<IAlgorithmicOrderParameterRule> rules,
            Dictionary<string, string> metaValues)
            : base(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues)
        {
        }

        public char TypedValue { get; set; }
        public override object Value => TypedValue;

        public override object GetFormattedOrderValue(IList<int> activeParams)
        {
            if (Enabled)
            {
                // An entered 'X' is sent as null rather than as a character.
                return TypedValue == 'X' ? null : (object)TypedValue;
            }

            // char.TryParse succeeds only for text of exactly one character, so a null, empty or
            // longer default such as "AB" gives null.
            if(char.TryParse(GetDefaultValue(activeParams), out var defaultValue))
                return defaultValue;

            return null;
        }

        public override void SetValueToDefaultConstValue()
        {

            // On a failed parse, including a missing OrderParameterInfo, TypedValue keeps its
            // previous value.
            if (char.TryParse(this.OrderParameterInfo?.ConstValue, out var result))
            {
                TypedValue = result;
            }
        }
    }
}
