/*
 * Turns an exercise method value into its localized display text; only Cash and Spot have text.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class ExerciseMethodFormatter : PositionPropertyFormatter<ExerciseMethodType>
    {
        protected override object FormatValue(ExerciseMethodType propertyValue, IPositionModelItem modelItem)
        {
            switch (propertyValue)
            {
                case ExerciseMethodType.Cash:
                    return ClientStation.Strings.ExerciseMethodTypeCash;

                case ExerciseMethodType.Spot:
                    return ClientStation.Strings.ExerciseMethodTypeSpot;

                // Any other value returns null instead of throwing.
                default:
                    return null;
            }
        }
    }
}
