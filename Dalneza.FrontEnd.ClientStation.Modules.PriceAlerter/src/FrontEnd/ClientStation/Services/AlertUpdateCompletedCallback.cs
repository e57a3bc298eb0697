namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;

    using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;

    /// <summary>
    /// The alert update completed callback.
    /// </summary>
    /// <param name="result">
    /// The result.
    /// </param>
    /// <param name="alertDefinition">
    /// The alert definition.
    /// </param>
    /// <param name="cancelled">
    /// The cancelled.
    /// </param>
    /// <param name="error">
    /// The error.
    /// </param>
    public delegate void AlertUpdateCompletedCallback(int result, AlertDefinition alertDefinition, bool cancelled, Exception error);
}
