/*
 * Signature of handlers for the web browser's NewWindow3 event.
 */
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public delegate void WebBrowserNewWindow3EventHandler(object sender, WebBrowserNewWindow3EventArgs e);
}
