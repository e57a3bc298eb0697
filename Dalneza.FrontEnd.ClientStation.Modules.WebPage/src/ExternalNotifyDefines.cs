/*
 * Holds shared string names for notification events and their parameters as static readonly
 * fields, so each name is written once for this assembly.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal static class ExternalNotifyEvents
    {
        internal static readonly string RefreshAllocationData = "RefreshAllocationData";
        internal static readonly string ClientClassificationStatusChange = "ClientClassificationStatusChange";
    }

    internal static class ExternalNotifyParameters
    {
        internal static readonly string AppropriatenessTestTaken = "AppropriatenessTestTaken";
        internal static readonly string ClassificationTestTaken = "ClassificationTestTaken";
    }
}
