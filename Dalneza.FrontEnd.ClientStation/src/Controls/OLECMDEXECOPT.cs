/*
 * Options for IWebBrowser2.ExecWB, numbered as the COM command-execution options.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT = 0,
        OLECMDEXECOPT_PROMPTUSER = 1,
        OLECMDEXECOPT_DONTPROMPTUSER = 2,
        OLECMDEXECOPT_SHOWHELP = 3
    }
}
