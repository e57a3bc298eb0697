/*
 * Holds a date-time order parameter and emits it as an OLE Automation date, a double whose whole
 * part counts days and whose fraction is the time of day, so noon adds 0.5. TypedValue is
 * converted when the parameter is enabled; otherwise the default for the active parameters is
 * parsed, and an unparsable default gives null.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class DateTimeParameterConfiguration : AlgorithmicOrderParameterConfigurationBase, IAlgorithmicOrderParameterConfiguration<DateTime>
    {
        public DateTimeParameterConfiguration(AlgorithmicOrderParameterInfo parameter,
            AlgorithmicOrderMetaParameterInfo metaParameter,
            AlgorithmicOrderMetaParameterStrategyInfo metaParameterStrategyInfo,
            IList<IAlgorithmicOrderParameterRule> rules,
            Dictionary<string, string> metaValues)
            : base(parameter, metaParameter, metaParameterStrategyInfo, rules, metaValues)
        {
        }

        public DateTime TypedValue { get; set; }
        public override object Value => TypedValue;

        public override object GetFormattedOrderValue(IList<int> activeParams)
        {
            if (Enabled)
                return TypedValue.ToOADate();

            // DateTime.TryParse reads the text with the current culture, so the same default can
            // parse differently, or fail, under different regional settings.
            if(DateTime.TryParse(GetDefaultValue(activeParams), out var dateTime))
                return dateTime.ToOADate();

            return null;
        }

        public override void SetValueToDefaultConstValue()
        {
            // A missing OrderParameterInfo or an unparsable constant leaves TypedValue unchanged.
            if (DateTime.TryParse(this.OrderParameterInfo?.ConstValue, out var result)
                )
            {
                TypedValue = result;
            }
        }
    }
}
