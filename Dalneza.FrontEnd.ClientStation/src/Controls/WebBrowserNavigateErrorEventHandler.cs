/*
 * Signature of handlers for the web browser's navigate-error event.
 */
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);
}
