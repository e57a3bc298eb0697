using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation {
#pragma warning disable 1591
	/// <summary>
	///		Base class displayed message forms
	/// </summary>
	[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use if this class prohibits the protected fields to be private")]
	public partial class HtmlMessageBaseForm : Form {
		/// <summary>
		///		Base class displayed message forms
		/// </summary>
		protected HtmlMessageBaseForm()
			: this(null, null) { }

		/// <summary>
		///		Base class displayed message forms
		/// </summary>
		/// <param name="shell">Current shell</param>
		/// <param name="connection">Interface to send messages over CAS connection</param>
		protected HtmlMessageBaseForm(IShell shell, IConnectionControl connection) {
			if (System.Diagnostics.Process.GetCurrentProcess().ProcessName != "devenv" && shell == null) throw new ArgumentNullException("shell");

			InitializeComponent();

			_shell = shell;
			_connection = connection;
		}

		/// <summary>
		/// Release unmanaged resources
		/// </summary>
		/// <param name="disposing">User requested dispose.  Release referenced objects</param>
		protected override void Dispose(bool disposing) {
			if (disposing && !IsDisposed) {
				if ((_uihandler != null) && (webBrowser != null) && !webBrowser.IsDisposed && webBrowser.Document != null)
					_uihandler.StopHandlingDocument(webBrowser.Document.DomDocument);
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
#pragma warning restore 1591
	}
}
