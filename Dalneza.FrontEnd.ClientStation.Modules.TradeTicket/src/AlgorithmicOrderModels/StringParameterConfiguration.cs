/*
 * Holds a free-text parameter value and supplies it for the order. While the parameter is enabled,
 * GetFormattedOrderValue returns TypedValue unchanged. When it is disabled, it returns the default
 * the base class resolves for the active parameters, or null. SetValueToDefaultConstValue copies
 * the parameter's constant value, or null when there is no parameter info.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class StringParameterConfiguration : AlgorithmicOrderParameterConfigurationBase, IAlgorithmicOrderParameterConfiguration<string>
    {
        public StringParameterConfiguration(AlgorithmicOrderParameterInfo parameter, AlgorithmicOrderMetaParameterInfo metaParameter, AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo, IList<IAlgorithmicOrderParameterRule> rules, Dictionary<string, string> metaValues)
            : base(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues)
        {
        }

        public string TypedValue
        {
            get; set;
        }
        public override object Value
        {
            get
            {
                return TypedValue;
            }
        }
        public override object GetFormattedOrderValue(IList<int> activeParams)
        {
            if (Enabled)
            {
                // No trimming or validation is applied, so an enabled parameter with no text sends
                // null.
                return TypedValue;
            }

            var tmp = GetDefaultValue(activeParams);

            if (tmp != null)
            {
                return tmp;
            }

            return null;
        }

        public override void SetValueToDefaultConstValue()
        {
            string defaultValue = OrderParameterInfo != null ? OrderParameterInfo.ConstValue : null;
            TypedValue = defaultValue;
        }
    }
}
