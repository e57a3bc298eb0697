/*
 * Holds a yes/no order parameter as a bool and emits it as the char 'Y' or 'N'. An enabled
 * parameter sends TypedValue, a disabled one falls back to the text default for the active
 * parameters, and SetValueToDefaultConstValue reloads TypedValue from the parameter's constant.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class BoolParameterConfiguration : AlgorithmicOrderParameterConfigurationBase, IAlgorithmicOrderParameterConfiguration<bool>
    {
        public BoolParameterConfiguration(AlgorithmicOrderParameterInfo parameter,
        AlgorithmicOrderMetaParameterInfo metaParameter,
        AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo,
        IList<IAlgorithmicOrderParameterRule> rules,
        Dictionary<string, string> metaValues)
            : base(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues)
        {
        }

        public bool TypedValue { get; set; }
        public override object Value => TypedValue;

        public override object GetFormattedOrderValue(IList<int> activeParams)
        {
            if (Enabled)
                return TypedValue ? 'Y' : 'N';

            // When disabled, a default of "Y" gives 'Y', any other non-null default gives 'N',
            // and null stays null.
            var defaultValue = GetDefaultValue(activeParams);
            return defaultValue == null ? null : (object)(defaultValue == "Y" ? 'Y' : 'N');
        }

        public override void SetValueToDefaultConstValue()
        {
            // Only the exact, case-sensitive text "Y" gives true; "y", any other text, a null
            // constant or a missing OrderParameterInfo all give false, so TypedValue is always
            // overwritten here.
            var boolValue = OrderParameterInfo?.ConstValue == "Y";

            TypedValue = boolValue;

        }
    }
}
