/*
 * Declares a list type that adds no members to SingleInstrumentSubscriptionList and only gives it
 * its own name.
 */
using System.Diagnostics.CodeAnalysis;

using Dalneza.FrontEnd.ClientStation.Modules.Common;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class AlertDetailsList : SingleInstrumentSubscriptionList
    {
    }
}
