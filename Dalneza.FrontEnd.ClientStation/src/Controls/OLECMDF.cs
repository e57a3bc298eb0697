namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Command status flags returned by IWebBrowser2.QueryStatusWB. The numeric values come
    /// through COM unchanged, so they must stay exactly as they are.
    /// </summary>
    [System.Flags]
    public enum OLECMDF
    {
        OLECMDF_SUPPORTED = 1,
        OLECMDF_ENABLED = 2
    }
}
