/*
 * Holds a parameter value made of several strings and turns it into one space-separated order
 * value. TypedValue is the editable list and Value exposes it untyped. GetFormattedOrderValue
 * builds the text only while the parameter is enabled. SetValueToDefaultConstValue resets the list
 * to one entry taken from the parameter's constant value.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class MultiStringParameterConfiguration : AlgorithmicOrderParameterConfigurationBase, IAlgorithmicOrderParameterConfiguration<List<string>>
    {
        public MultiStringParameterConfiguration(AlgorithmicOrderParameterInfo parameter, AlgorithmicOrderMetaParameterInfo metaParameter, AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo, IList<IAlgorithmicOrderParameterRule> rules, Dictionary<string, string> metaValues)
            : base(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues)
        {
        }

        public List<string> TypedValue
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
        /// <summary>
        /// Unlike the string and percentage configurations, a disabled parameter yields null here
        /// instead of falling back to a default value.
        /// </summary>
        public override object GetFormattedOrderValue(IList<int> activeParams)
        {
            if (Enabled)
            {
                if (TypedValue == null || TypedValue.Count < 1)
                {
                    return null;
                }

                // A separator is added only once the result is non-empty, so ["A", "B"] gives "A
                // B" and empty or null leading items add no leading space.
                string returnValue = "";
                foreach (var item in TypedValue)
                {
                    if (returnValue != "")
                    {
                        returnValue += " ";
                    }
                    returnValue += item;
                }
                return returnValue;
            }

            return null;
        }

        public override void SetValueToDefaultConstValue()
        {
            string defaultValue = OrderParameterInfo != null ? OrderParameterInfo.ConstValue : null;
            // The list gets one element even when there is no constant value. A list holding only
            // null has Count 1, so it formats to an empty string rather than null.
            TypedValue = new List<string>() { defaultValue };
        }
    }
}
