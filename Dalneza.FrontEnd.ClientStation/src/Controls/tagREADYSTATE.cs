/*
 * Document readiness returned by IWebBrowser2.ReadyState, rising from 0 (uninitialized) to 4
 * (complete).
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public enum tagREADYSTATE
    {
        READYSTATE_UNINITIALIZED = 0,
        READYSTATE_LOADING = 1,
        READYSTATE_LOADED = 2,
        READYSTATE_INTERACTIVE = 3,
        READYSTATE_COMPLETE = 4
    }
}
