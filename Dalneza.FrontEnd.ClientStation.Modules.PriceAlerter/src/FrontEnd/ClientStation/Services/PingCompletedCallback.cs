namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;

    /// <summary>
    /// The ping completed callback.
    /// </summary>
    /// <param name="result">
    /// The result.
    /// </param>
    /// <param name="cancelled">
    /// The cancelled.
    /// </param>
    /// <param name="error">
    /// The error.
    /// </param>
    public delegate void PingCompletedCallback(bool result, bool cancelled, Exception error);
}
