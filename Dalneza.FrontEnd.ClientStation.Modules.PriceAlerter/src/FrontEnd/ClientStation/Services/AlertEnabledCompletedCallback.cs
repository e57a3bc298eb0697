/*
 * Delegate that reports the outcome of enabling or disabling an alert: an integer result, details,
 * a cancelled flag and any error.
 */
namespace Dalneza.FrontEnd.ClientStation.Services
{
    using System;

    public delegate void AlertEnabledCompletedCallback(int result,
                                                       EnabledCompletedArgs enabledArgs,
                                                       bool cancelled,
                                                       Exception error);
}
