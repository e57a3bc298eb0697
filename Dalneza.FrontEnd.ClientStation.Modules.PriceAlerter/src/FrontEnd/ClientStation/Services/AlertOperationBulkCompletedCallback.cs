namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The alert operation bulk completed callback.
    /// </summary>
    /// <param name="result">
    /// The result.
    /// </param>
    /// <param name="alertDefinitionIDs">
    /// The alert definition i ds.
    /// </param>
    /// <param name="cancelled">
    /// The cancelled.
    /// </param>
    /// <param name="error">
    /// The error.
    /// </param>
    public delegate void AlertOperationBulkCompletedCallback(int result, IEnumerable<int> alertDefinitionIDs, bool cancelled, Exception error);
}
