/*
 * Holds a percentage parameter as a double and turns values into a fraction between 0 and 1 with
 * two decimals whenever it formats them for the order or stores a default. While the parameter is
 * enabled, GetFormattedOrderValue uses TypedValue. Otherwise it parses the default for the active
 * parameters. SetValueToDefaultConstValue parses the constant value instead. Both parse paths use
 * invariant culture and then pass the result through KeepValueWithinRange; Value returns
 * TypedValue as it was set.
 */
using System.Collections.Generic;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class PercentageParameterConfiguration : AlgorithmicOrderParameterConfigurationBase, IAlgorithmicOrderParameterConfiguration<double>
    {
        public PercentageParameterConfiguration(AlgorithmicOrderParameterInfo parameter, AlgorithmicOrderMetaParameterInfo metaParameter, AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo, IList<IAlgorithmicOrderParameterRule> rules, Dictionary<string, string> metaValues)
            : base(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues)
        {
        }

        public double TypedValue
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
                return KeepValueWithinRange(TypedValue);
            }

            // The default text is parsed with invariant culture and thousands separators, so
            // "1,000" reads as 1000 and is then clamped to 1. Text that does not parse gives null.
            double tmp;
            if (double.TryParse(GetDefaultValue(activeParams), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp))
            {
                tmp = KeepValueWithinRange(tmp);
                return tmp;
            }

            return null;
        }

        public override void SetValueToDefaultConstValue()
        {
            double tmp;
            // When there is no parameter info or the constant value does not parse, TypedValue
            // keeps whatever it held before.
            if (double.TryParse(OrderParameterInfo != null ? OrderParameterInfo.ConstValue : null, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmp))
            {
                tmp = KeepValueWithinRange(tmp);
                TypedValue = tmp;
            }
        }

        /// <summary>
        /// Values above 1 and up to 100 are read as whole percentages: 25 becomes 0.25, -3 becomes
        /// 0, 150 becomes 1, and 0.4 stays 0.4. Exactly 1 is not divided, so it stands for 100
        /// percent.
        /// </summary>
        private double KeepValueWithinRange(double value)
        {
            if (value < 0)
            {
                value = 0;
            }
            else if (value > 1 && value <= 100)
            {
                value = value / 100;
            }
            else if (value > 100)
            {
                value = 1;
            }

            //Volume is between 0 and 1 and we want only two diggits after decimal point.
            value = Rounding.RoundToDecimals(value, 2);

            return value;
        }
    }
}
