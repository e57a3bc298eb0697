using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Records exceptions the price alerter catches; the caller decides what the user sees.
    /// </summary>
    public static class ExceptionHandling
    {
        public static void HandleException(Exception exception)
        {
            ClientStation.Log.Error("PriceAlerter - " + exception.Message, exception);
        }
    }
}
