/*
 * Prints or previews an export view by rendering it as an HTML page in a WebBrowser parented to
 * the shell's main window. Print and PrintPreview each create a new browser and attach the
 * matching DocumentCompleted handler before setting the document text, so the handler is in place
 * when loading finishes. That handler then shows the print or preview dialog, unsubscribes itself
 * and detaches the browser. Hidden rows are included only when ShowHiddenRows is set.
 */
using System.Windows.Forms;

#pragma warning disable CA1303, CA1725, CA2000  // Loosen up...

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
	{
	public class PrintHelper
		{
		#region Private data members ...

		private WebBrowser? _webBrowser;

		/// <summary>
		/// Styles the exported table: rows avoid breaking across pages, group headers and
		/// alternating rows get grey shading, and alignment classes set text alignment; each rule
		/// applies only to elements that carry its class name.
		/// </summary>
		private static readonly string PrintDefaultCSS =
		" .gridview_table { border-collapse: collapse; width: 100%; } " +
		" .gridview_table tr { page-break-inside: avoid; } " +
		" .gridview_table td, th { font-family: \"Trebuchet MS\", Verdana, Arial, Helvetica, sans-serif;  font-size: 9pt; border: 1px #999 solid; padding: 3px; text-align: left; } " +
		" .gridview_group_header { background-color: #e0e0e0; font-weight: bold; } " +
		" .gridview_alternating_row { background-color: #f0f0f0; } " +
		" .gridview_horizontal_left { text-align: left; } " +
		" .gridview_horizontal_right { text-align: right; } " +
		" .gridview_horizontal_center { text-align: center; } ";

		#endregion Private data members ...

		#region Constructor...

		public PrintHelper()
			{
			}

		#endregion Constructor...

		#region Public properties...

		/// <summary>
		/// Passed to GetHTMLTable on every render, so it must be set before Print or PrintPreview
		/// is called.
		/// </summary>
		public bool ShowHiddenRows { get; set; }

		#endregion Public properties...

		#region Public methods...

		public void Print(IShell shell, string moduleDisplayName, ExportView exportView)
			{
			CreateWebBrowserControl(shell);
			this._webBrowser!.DocumentCompleted += this.PrintWebBrowser_DocumentCompleted_Print;

			this.RenderToPrintWebBrowser(moduleDisplayName, exportView);
			}

		public void PrintPreview(IShell shell, string moduleDisplayName, ExportView exportView)
			{
			CreateWebBrowserControl(shell);
			this._webBrowser!.DocumentCompleted += this.PrintWebBrowser_DocumentCompleted_PrintPreview;

			this.RenderToPrintWebBrowser(moduleDisplayName, exportView);
			}

		#endregion Public methods...

		#region Private methods...

		/// <summary>
		/// Setting DocumentText starts the load whose DocumentCompleted event shows the dialog, so
		/// this call has to come after the handler is attached.
		/// </summary>
		private void RenderToPrintWebBrowser(string moduleDisplayName, ExportView exportView)
			{
			// I was tempted to make the HTML he the same as is placed by HtmlTransaction.GetHtmlString, so that
			// the existing HTML printing from the Find Results screen prints the same as the gridview printing,
			// but I cannot achieve similar results, so going for a separate implementation.

			this._webBrowser!.DocumentText = "<html>\n" +
				"<head>\n" +
				"<title>" + moduleDisplayName + "</title>\n" +
				"<style type=\"text/css\">\n" +
				PrintDefaultCSS + "\n" +
				"</style>\n" +
				"</head><body>\n" +
				exportView.GetHTMLTable(ShowHiddenRows) +
				"</body>\n" +
				"</html>";
			}

		private void PrintWebBrowser_DocumentCompleted_PrintPreview(
			object sender,
			WebBrowserDocumentCompletedEventArgs e)
			{
			// Display Print Preview Dialog...
			this._webBrowser!.ShowPrintPreviewDialog();

			// Unsubscribing keeps a later load of the same browser from opening the preview again.
			this._webBrowser.DocumentCompleted -= this.PrintWebBrowser_DocumentCompleted_PrintPreview;
			this.DetachWebBrowser();
			}

		private void PrintWebBrowser_DocumentCompleted_Print(
			object sender,
			WebBrowserDocumentCompletedEventArgs e)
			{
			// Display Print Dialog...
			this._webBrowser!.ShowPrintDialog();

			// Unsubscribing keeps a later load of the same browser from opening the print dialog
			// again.
			this._webBrowser.DocumentCompleted -= this.PrintWebBrowser_DocumentCompleted_Print;
			this.DetachWebBrowser();
			}

		private void CreateWebBrowserControl(IShell shell)
			{
			this._webBrowser = new WebBrowser();
			this._webBrowser.Parent = shell.MainWindow;
			}

		private void DetachWebBrowser()
			{
			// Takes the browser off the main window and drops the reference, so the next call
			// starts with a new browser.
			this._webBrowser!.Parent = null;
			this._webBrowser = null;
			}
		#endregion Private methods...
		}
	}
