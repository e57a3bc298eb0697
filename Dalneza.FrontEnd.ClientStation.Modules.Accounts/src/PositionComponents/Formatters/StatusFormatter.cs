/*
 * Maps each position status to its localized label from Strings, with one case per status.
 * Unlisted values fall to the default, which returns an empty string. ExerciseMethodFormatter's
 * default gives null instead, so the two formatters handle unknown values differently.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    internal class StatusFormatter : PositionPropertyFormatter<PositionStatus>
    {
        protected override object FormatValue(PositionStatus status, IPositionModelItem modelItem)
        {
            switch (status)
            {
                case PositionStatus.Open:
                    return Strings.PositionStatusOpen;
                case PositionStatus.Locked:
                    return Strings.PositionStatusLocked;
                case PositionStatus.PartClosed:
                    return Strings.PositionStatusPartClosed;
                case PositionStatus.Closing:
                    return Strings.PositionStatusClosing;
                case PositionStatus.Closed:
                    return Strings.PositionStatusClosed;
                case PositionStatus.Allocated:
                    return Strings.PositionStatusAllocated;
                case PositionStatus.Redemption:
                    return Strings.PositionStatusRedemption;
                default:
                    return "";
            }
        }
    }
}
