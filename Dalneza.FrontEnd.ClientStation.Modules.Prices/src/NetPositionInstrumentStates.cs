/*
 * Declares two enums for net position instruments, each numbered from zero in declaration order.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public enum NetPositionInstrumentUpdateState
    {
        Normal,
        JustChanged,
        OldChange
    }

    public enum NetPositionInstrumentState
    {
        New,
        Normal,
        Expired,
        Old,
        ToHide,
        Hidden,
        Updated
    }
}
