namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Browser command identifiers (IWebBrowser2.ExecWB). The numeric values are passed through
    /// COM unchanged, so they must stay exactly as they are.
    /// </summary>
    public enum OLECMDID
    {
        OLECMDID_OPTICAL_ZOOM = 63
    }
}
