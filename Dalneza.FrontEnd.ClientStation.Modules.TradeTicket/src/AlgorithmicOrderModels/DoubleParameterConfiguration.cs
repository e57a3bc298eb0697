/*
 * Holds a floating-point order parameter and emits it as a double, or null when the parameter is
 * disabled and its default for the active parameters does not parse. SetValueToDefaultConstValue
 * loads the parameter's constant using the same parse rules as the default.
 */
using System.Collections.Generic;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class DoubleParameterConfiguration : AlgorithmicOrderParameterConfigurationBase, IAlgorithmicOrderParameterConfiguration<double>
    {
        public DoubleParameterConfiguration(AlgorithmicOrderParameterInfo parameter,
        AlgorithmicOrderMetaParameterInfo metaParameter,
        AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo,
        IList<IAlgorithmicOrderParameterRule> rules,
        Dictionary<string, string> metaValues)
            : base(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues)
        {
        }

        public double TypedValue { get; set; }
        /// <summary>
        /// Value boxes TypedValue so it can be read through the base type without knowing the
        /// parameter's kind.
        /// </summary>
        public override object Value => TypedValue;

        public override object GetFormattedOrderValue(IList<int> activeParams)
        {
            if (Enabled)
                return TypedValue;

            // The default is parsed with the invariant culture, so "1.5" reads the same
            // under any locale. A failed parse gives null.
            if (double.TryParse(GetDefaultValue(activeParams), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var defaultValue))
                return defaultValue;

            return null;
        }

        public override void SetValueToDefaultConstValue()
        {

             // AllowThousands lets "1,234.5" parse as 1234.5; a missing OrderParameterInfo, a null
             // constant or unparsable text leaves TypedValue as it was.
             if (double.TryParse(this.OrderParameterInfo?.ConstValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
             {
                   TypedValue = result;
             }
        }
    }
}
