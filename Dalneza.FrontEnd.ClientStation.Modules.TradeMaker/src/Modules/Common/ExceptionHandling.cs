using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Records exceptions the TradeMaker module catches; the caller decides what the user sees.
    /// </summary>
    public static class ExceptionHandling
    {
        public static void HandleException(Exception exception)
        {
            ClientStation.Log.Error("TradeMaker - " + exception.Message, exception);
        }
    }
}
