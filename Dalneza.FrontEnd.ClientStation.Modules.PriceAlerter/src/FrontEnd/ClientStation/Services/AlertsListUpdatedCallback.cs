/*
 * Delegate that delivers an updated array of alert definitions, with a cancelled flag and any
 * error.
 */
namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;

    using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

    public delegate void AlertsListUpdatedCallback(AlertDefinition[] alertDefinitions, bool cancelled, Exception error);
}
