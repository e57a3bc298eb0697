/*
 * Delegate that hands back fetched alert definitions, together with a cancelled flag and any error
 * raised.
 */
namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;

    using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

    public delegate void AlertDefinitionGetCallback(AlertDefinition[] alertDefinitions,
                                                    bool cancelled,
                                                    Exception error);
}
