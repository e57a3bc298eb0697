using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation {
	/// <summary>
	/// Base class displays HTML text from NotificationMessage or RecapOfOrdersAndPositionsMessage
	/// </summary>
	public partial class HtmlMessageBaseForm : Form {
		#region fields
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		/// <summary>
		/// Address of the blank page loaded into the browser
		/// </summary>
		protected const string AboutBlank = "about:blank";
		private readonly IShell _shell;
		private readonly IConnectionControl _connection;
		private readonly List<NotificationMessage> _displayedMessages = new List<NotificationMessage>();
		private readonly DocHostUIHandler _uihandler = new DocHostUIHandler();
		private bool _allowChanges = true;
		private bool _allowClose = true;
		private bool _confirmOnClose = true;
		#endregion fields

		#region public properties
		/// <summary>
		/// Gets the indication whether changes to be displayed are allowed at this moment.
		/// Set to true by the inheritor on occurrance of relevant condition(s).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AllowChanges {
			get { return _allowChanges; }
			protected set { _allowChanges = value; }
		}

		/// <summary>
		/// Gets or sets whether the form can be closed now.
		/// Many scenarios can cause AllowClose set false, including the need to
		/// delay closing until the user has read notification text.  In this case, calling
		/// <see cref="DisableCloseWithTimeout"/> will enable closing again after a short delay.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AllowClose {
			get { return _allowClose; }
			protected set {
				_allowClose = value;
				// Focus is moved off the close button before it is disabled, since a disabled
				// control cannot keep focus.
				if (!_allowClose && buttonClose.Focused)
					webBrowser.Focus();
				buttonClose.Enabled = _allowClose;
				// The close button takes focus again only when the shell has the trading keyboard
				// on.
				if (_allowClose && _shell != null && _shell.TradingKeyboardEnabled)
					buttonClose.Focus();
			}
		}

		/// <summary>
		/// Controls whether Confirm is called when the form is closing
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ConfirmOnClose {
			get { return _confirmOnClose; }
			protected set { _confirmOnClose = value; }
		}

		/// <summary>
		/// Gets a list of message formatted and displayed in the HTML browser
		/// </summary>
		[Browsable(false)]
		protected List<NotificationMessage> DisplayedMessages {
			get { return _displayedMessages; }
		}

		/// <summary>
		///		Gets and sets the HtmlDocument associated with the webBrowser control.
		///		When value set it displays in the title bar.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected HtmlDocument Document {
			get { return _document; }
			set {
				_document = value;
				if (_document != null)
				    _document.Title = this.Text;
			}
		}

		/// <summary>
		///		Gets whether the form recently received new messages that haven't been displayed.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasChanges { get; protected set; }

		/// <summary>
		///		Gets or sets whether the form should be hidden on close instead of destroyed. 
		///		Some scenarios can cause HideOnClose to be ignored, including when the form is already closed.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HideOnClose { get; protected set; }

		/// <summary>
		///		Read-only accessor for list of messages displayed in the HTML Browser
		/// </summary>
		[Browsable(false)]
		public ReadOnlyCollection<NotificationMessage> Messages {
			// The wrapper is a live view over the list, so later adds show through it.
			get { return new ReadOnlyCollection<NotificationMessage>(DisplayedMessages); }
		}

		/// <summary>
		///		Gets whether NotificationMessages have been received and displayed in the form.
		///		Some scenarios can cause HasChanges to be ignored, including when the form is already closed.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool MessagesDisplayed { get; protected set; }

		/// <summary>
		///		Contains a copy of a new display message when the form is in a state 
		///		such that displaying the message will fail e.g.  not fully loaded.
		///		After all variables affecting the HTML are known, DisplayMessages is called to refresh the new HTML.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NewHtml { get; protected set; }
		#endregion 

		#region properties
		/// <summary>
		/// Returns true if delay auto-enabling close after receipt of new messages is desired
		/// </summary>
		protected bool DelayEnableCloseOnChanges { get; set; }

		/// <summary>
		///		Reference to MdiParent when shown true
		/// </summary>
		protected IShell Shell {
			get { return _shell; }
		}

		/// <summary>
		/// Reference to IConnectionControl to allow this form to send messages over CAS client connection.
		/// </summary>
		protected IConnectionControl Connection {
			get { return _connection; }
		}
		#endregion properties

		#region public methods
		/// <summary>
		/// Close the form
		/// </summary>
		public void CloseForm() {
			// All three flags are forced so OnClosing neither cancels, asks for confirmation, nor
			// hides.
			AllowClose = true;
			HideOnClose = false;
			ConfirmOnClose = false;
			Close();
		}

		/// <summary>
		///		Adds a new message to be displayed in the HTML Browser.  
		///		Returns false if AllowChanges is false, true otherwise.
		/// </summary>
		/// <param name="message">NotificationMessage to be displayed.</param>
		/// <returns>true if message will be displayed (added to list),false otherwise.</returns>
		public virtual bool AddMessage(NotificationMessage message) {
			if (!AllowChanges) {
				return false;
			}
			// Duplicates are skipped by the list's equality test; new messages are inserted at the
			// front so the newest shows first.
			if (!DisplayedMessages.Contains(message)) {
				DisplayedMessages.Insert(0, message);
				HasChanges = true;
			}
			return true;
		}

		/// <summary>
		///		Adds new messages to be displayed in the HTML Browser.  
		///		Returns false if AllowChanges is false, true otherwise.
		/// </summary>
		/// <param name="messages">NotificationMessages to be displayed</param>
		/// <returns>true if message will be displayed (added to list),false otherwise.</returns>
		public virtual bool AddMessages(ICollection<NotificationMessage> messages) {
			if (!AllowChanges) {
				return false;
			}
			// Every message is added or skipped; there is no partial refusal once AllowChanges is
			// true.
			foreach (var message in messages) {
				if (!DisplayedMessages.Contains(message)) {
					DisplayedMessages.Insert(0, message);
					HasChanges = true;
				}
			}
			return true;
		}

		/// <summary>
		///		Display new messages.  This should include all new messages that haven't been displayed previously.
		/// </summary>
		public virtual void DisplayMessages() {
			var text = BuildHtmlText();
			ShowHtml(text);
		}

		/// <summary>
		///		Remove all messages from the HTML Browser.
		/// </summary>
		public void Clear() {
			if (Document != null) {
				// Replaces the current document rather than appending, leaving an empty body.
				Document.OpenNew(true);
				Document.Write("<html><body/></html>");
			}
		}

		/// <summary>
		///	Centers the form on its parent.
		/// </summary>
		public void Center() {
			CenterToParent();
		}
		#endregion public methods

		#region protected methods
		/// <summary>
		///		Allows inheriting class to prompt user for confirmation
		///		before closing form and clearing DisplayedMessages
		/// </summary>
		/// <returns>true if message will be displayed (added to list),false otherwise.</returns>
		protected virtual bool Confirm() {
			return true;
		}

		/// <summary>
		///	Called when the document is ready
		/// </summary>
		protected virtual void OnDocumentReady() {
			if (NewHtml != null) {
				ShowHtml(NewHtml);
			}
		}

		/// <summary>
		///	Builds the HTML text used to display the message
		/// </summary>
		protected virtual string BuildHtmlText() {
			var xmlDoc = BuildXmlDocument();
			var text = XslTransformHelper.Transform(xmlDoc, null, "Notification.xsl", "Common.css");
			return text;
		}

		/// <summary>
		///	Builds the Xml document using the messages that have been sent.
		/// </summary>
		protected virtual XmlDocument BuildXmlDocument() {
			var xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<messages/>");
			foreach (var message in DisplayedMessages) {
				var messageElem = xmlDoc.CreateElement("message");
				if (xmlDoc.DocumentElement != null)
					xmlDoc.DocumentElement.AppendChild(messageElem);
				messageElem.SetAttribute("AccountId", message.AccountId);
				messageElem.SetAttribute("ClientId", message.ClientId.ToString(CultureInfo.InvariantCulture));
				messageElem.SetAttribute("MessageId", message.MessageId.ToString(CultureInfo.InvariantCulture));
				// The date part is shown only for messages not received today; the time alone is
				// shown otherwise.
				messageElem.SetAttribute("ReceivedTime",
				                         (DateTime.Now.Date == message.ReceivedTime.Date ? "" : message.ReceivedTime.ToLongDateString() + " ") +
				                         message.ReceivedTime.ToLongTimeString());
				// the text is formatted in FX style by default with crlf delimeters 
				var streamLines = message.Text.Replace("\r", "").Split('\n');
				// now what do we know about how to format? First line is headline (has the date and time); last line a signature; others normal. Let's go.
				bool isFirstLine = true;
				// Empty lines are skipped but keep their index, so the signature test can look at
				// the blank line before the last.
				for (int i = 0; i < streamLines.Length; i++) {
					if (streamLines[i].Length != 0) {
						XmlElement lineElem;
						// Line 0 is the headline only if it is not empty; an empty first line
						// leaves no headline at all.
						if (i == 0) {
							lineElem = xmlDoc.CreateElement("headline");
							var headline = FormatLineElementInnerText(streamLines[i]);
							// The raw line is compared, not the formatted one, so a derived
							// formatter does not stop the heading swap.
							if (streamLines[i].Equals("Dealer Broadcast")) {
								headline = Strings.DealerBroadcastHeading;
							}
							// MinValue means no message time, so no time prefix is added.
							if (message.MessageTime != DateTime.MinValue) {
								headline = Formatting.FormatDateTimeSmart(message.MessageTime) + " " + headline;
							}
							lineElem.InnerText = headline;
						} else if (i > 0 && i == streamLines.Length - 1 && streamLines[i - 1].Length == 0 && !message.IsMarginCall) {
							lineElem = xmlDoc.CreateElement("signature");
							lineElem.InnerText = streamLines[i];
						}
						else {
							// Only the first body line may become a timeline, and only when it
							// contains "GMT".
							if (isFirstLine && streamLines[i].Contains("GMT")) {
								lineElem = xmlDoc.CreateElement("timeline");
								lineElem.InnerText = FormatLineElementInnerText(streamLines[i]);
							}
							else {
								lineElem = xmlDoc.CreateElement("line");
								lineElem.InnerText = FormatLineElementInnerText(streamLines[i]);	
							}
							isFirstLine = false;
						}
						messageElem.AppendChild(lineElem);
					}
				}
			}
			return xmlDoc;
		}

		/// <summary>
		/// Method that allows derived class to reformat original lines when keeppages and coreformat are both false.
		/// Supports reformatting of original lines for ReuterLine2 alternate format, which uses tabs.
		/// </summary>
		/// <param name="originalLine">Original line</param>
		/// <returns>Original or reformatted line</returns>
		protected virtual string FormatLineElementInnerText(string originalLine) {
			return originalLine;
		}

		/// <summary>
		/// Show the specified HTML in the webBrowser
		/// </summary>
		protected virtual bool ShowHtml(string html) {
			// Before the browser document exists the HTML is kept in NewHtml and shown by
			// OnDocumentReady once the document completes.
			if (Document == null) {
				NewHtml = html;
				return false;
			}
			Document.OpenNew(true);
			Document.Write(html);
			NewHtml = null;
			MessagesDisplayed = true;
			// HasChanges is cleared only when the HTML is actually written, so pending HTML still
			// counts as changes.
			HasChanges = false;
			return true;
		}

		/// <summary>
		///		Forces AllowClose to false, presumably to make the user wait
		///		long enough to read text in window.
		///		Sets timer Enabled to true.
		///		When timer is expired, AllowClose is set true again.
		/// </summary>
		protected void DisableCloseWithTimeout() {
			AllowClose = false;
			// Stopping before starting restarts the full 1500 ms interval when called again while
			// it is running.
			timerDelayEnableClose.Stop();
			timerDelayEnableClose.Start();
		}
		#endregion protected methods

		#region Event handlers
		/// <summary>
		/// Browser displays about:blank.
		/// When the document is ready, DocumentCompleted will fire.
		/// </summary>
		/// <param name="e">EventArgs passed</param>
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if (!DesignMode) {
				// Navigation is asynchronous, so the document may still be null here; display
				// waits for DocumentCompleted.
				webBrowser.Navigate(AboutBlank);
				if (webBrowser.Document != null) {
					_uihandler.HandleDocument(webBrowser.Document.DomDocument);
				}
			}
		}

		/// <summary>
		///		If AllowClose is false, don't allow form to close.
		///		If ConfirmOnClose is true, do Confirm action.
		///		If HidOnClose is true, do NOT allow form to close.  Instead hide it.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);

			// A modal dialog ended with Abort closes even when AllowClose is false or HideOnClose
			// is set.
			if (Modal && DialogResult == DialogResult.Abort) {
				// don't prevent closing -- this is a modal dialog and we know we want to close
				e.Cancel = false;
				return;
			}
			if (!AllowClose) {
				e.Cancel = true;
				return;
			}
			// New messages are refused while the close runs, so the list cleared below is not
			// refilled mid-close; OnClosed or DelayedAllowChanges turns this back on.
			AllowChanges = false;
			if (ConfirmOnClose) {
				// The list and browser are cleared only when Confirm agrees; a refusal keeps the
				// messages but does not cancel the close.
				if (Confirm()) {
					DisplayedMessages.Clear();
					Clear();
				}
			}
			if (HideOnClose) {
				// Hiding cancels the close, so the form instance and its messages survive for
				// reuse.
				e.Cancel = true;
				// Focus is moved off the close button before hiding so it is not left on a control
				// of an invisible form.
				webBrowser.Focus();
				this.Visible = false;
			}
			// AllowClose is always true here because false returned earlier; changes are
			// re-enabled only after this closing pass has finished, so messages arriving during
			// the hide are refused.
			if (AllowClose && HideOnClose) {
				this.BeginInvoke(new MethodInvoker(DelayedAllowChanges));
			}
		}

		private void DelayedAllowChanges() {
			AllowChanges = true;
		}

		/// <summary>
		/// If the form was closed on a different thread from the browser's thread,
		/// stealing the focus from the browser and activates the Owner.
		/// This returns focus to the browser window.
		/// </summary>
		/// <param name="e">EventArgs passed</param>
		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			// Owner is activated only if this form held focus, so focus is not pulled from other
			// windows.
			if (ContainsFocus && Owner != null) {
				Owner.Activate();
			}
			AllowChanges = true;
		}

		///<summary>
		///	Sets the <see cref="Document"/> and calls OnDocumentReady if not null
		///</summary>
		private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
			// Every completed navigation replaces the stored document and replays any pending
			// HTML.
			Document = webBrowser.Document;
			if (Document != null) {
				OnDocumentReady();
			}
		}

		/// <summary>
		///	Calls webBrowser.ShowPrintDialog
		/// </summary>
		private void buttonPrint_Click(object sender, EventArgs e) {
			webBrowser.ShowPrintDialog();
		}

		/// <summary>
		///	Calls Close
		/// </summary>
		private void buttonClose_Click(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		///	Sets AllowClose to true
		/// </summary>
		private void timerDelayEnableClose_Tick(object sender, EventArgs e) {
			// The timer is one-shot in effect: it stops on the first tick.
			timerDelayEnableClose.Stop();
			AllowClose = true;
		}
		#endregion event handlers

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;
		/// <summary>
		///		Required designer variable.
		/// </summary>
		protected Button buttonClose;
		/// <summary>
		///		Required designer variable.
		/// </summary>
		protected Button buttonPrint;
		/// <summary>
		/// HTML used to display the messages
		/// </summary>
		protected WebBrowser webBrowser;
		/// <summary>
		/// Parent panel for the WebBrowser
		/// </summary>
		protected Panel pnlBrowser;
		private Timer timerDelayEnableClose;
		private HtmlDocument _document;

		///<summary>
		/// This method is required for Windows Forms designer support.  Do not change
		/// the contents of this method with the code editor.
		///</summary>
		void InitializeComponent() {
			components = new Container();
			var resources = new ComponentResourceManager(typeof(HtmlMessageBaseForm));
			buttonClose = new Button();
			buttonPrint = new Button();
			webBrowser = new WebBrowser();
			pnlBrowser = new Panel();
			timerDelayEnableClose = new Timer(components);
			pnlBrowser.SuspendLayout();
			SuspendLayout();
			// 
			// buttonClose
			// 
			resources.ApplyResources(buttonClose, "buttonClose");
			buttonClose.DialogResult = DialogResult.OK;
			buttonClose.Name = "buttonClose";
			buttonClose.Click += buttonClose_Click;
			// 
			// buttonPrint
			// 
			resources.ApplyResources(buttonPrint, "buttonPrint");
			buttonPrint.Name = "buttonPrint";
			buttonPrint.Click += buttonPrint_Click;
			// 
			// webBrowser
			// 
			webBrowser.AllowWebBrowserDrop = false;
			resources.ApplyResources(webBrowser, "webBrowser");
			webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			webBrowser.Name = "webBrowser";
			webBrowser.DocumentCompleted += webBrowser_DocumentCompleted;
			// 
			// pnlBrowser
			// 
			resources.ApplyResources(pnlBrowser, "pnlBrowser");
			pnlBrowser.Controls.Add(webBrowser);
			pnlBrowser.Name = "pnlBrowser";
			// 
			// timerDelayEnableClose
			// 
			timerDelayEnableClose.Interval = 1500;
			timerDelayEnableClose.Tick += timerDelayEnableClose_Tick;
			// 
			// HtmlMessageBaseForm
			// 
			AcceptButton = buttonClose;
			resources.ApplyResources(this, "$this");
			CancelButton = buttonClose;
			Controls.Add(pnlBrowser);
			Controls.Add(buttonPrint);
			Controls.Add(buttonClose);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "HtmlMessageBaseForm";
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			pnlBrowser.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
	}
}
