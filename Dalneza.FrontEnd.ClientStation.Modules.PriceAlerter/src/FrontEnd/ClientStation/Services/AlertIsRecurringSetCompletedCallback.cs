namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;

    /// <summary>
    /// The alert is recurring set completed callback.
    /// </summary>
    /// <param name="result">
    /// The result.
    /// </param>
    /// <param name="isRecurringSetCompletedArgs">
    /// The is recurring set completed args.
    /// </param>
    /// <param name="cancelled">
    /// The cancelled.
    /// </param>
    /// <param name="error">
    /// The error.
    /// </param>
    public delegate void AlertIsRecurringSetCompletedCallback(
        int result,
        IsRecurringSetCompletedArgs isRecurringSetCompletedArgs,
        bool cancelled,
        Exception error);
}
