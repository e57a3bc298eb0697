/*
 * Window that collects trade-confirmation notifications, renders them as HTML and reports them as
 * seen when the user confirms. Each added message is wrapped as a TradeConfirmation, skipped if
 * already present and otherwise put at the front of DisplayedMessages, which sets HasChanges.
 * DisplayMessages then queues a refresh on the UI thread. The refresh builds an XML document, runs
 * it through an XSL transform and shows the result. In each body line, algorithmic-order parameter
 * names are swapped for localized labels. Confirm sends a seen notice per message and notifies the
 * shell. A check box stores whether confirmations are shown and asks before turning them off.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using System.Xml;
using System.Xml.Xsl;
using System.Globalization;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// This is the main HTML message window
    /// </summary>
    internal class TradeConfirmationForm : HtmlMessageBaseForm
    {
        /// <summary>
        /// Extra value keys matched in body lines alongside the enum names; both spellings map to
        /// the same localized volume-reference text.
        /// </summary>
        private const string AlgorithmicOrderReplacementPrimaryAndAlternate = "PrimaryAndAlternate";
        private const string AlgorithmicOrderReplacementPrimaryAndAtternate = "PrimaryAndAtternate";
        private readonly ILog _log;
        /// <summary>
        /// Set from the constructor argument and used only to log the response when display is
        /// switched off; acknowledgments go through the base class's Connection property.
        /// </summary>
        private readonly Dalneza.Mits2.Communication.Clients.IConnection _connection;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox checkBoxDisplay;

        public TradeConfirmationForm(IShell shell, IConnectionControl connection, ILog log)
            : base(shell, connection)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            _log = log;

            // This if governs the null check that follows, so when the current process is named
            // "devenv" a null connection is accepted instead of throwing.
            if(System.Diagnostics.Process.GetCurrentProcess().ProcessName != "devenv")
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            _connection = connection;

            InitializeComponent();

            checkBoxDisplay.Checked = shell.ShellSettings.ShowTradeConfirmations;

            this.HideOnClose = true;
            // ShowHtml reads this flag to start the timed close lock whenever changed content is
            // rendered.
            this.DelayEnableCloseOnChanges = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns false only when changes are locked out; a duplicate still returns true but
        /// leaves HasChanges unchanged. Inserting at index 0 keeps the newest message first.
        /// </summary>
        public override bool AddMessage(Mits2.Communication.Clients.NotificationMessage message)
        {
            if (!this.AllowChanges)
            {
                return false;
            }

            TradeConfirmation tradeConfirmation = new TradeConfirmation(_log, message);

            if (!DisplayedMessages.Contains(tradeConfirmation))
            {
                DisplayedMessages.Insert(0, tradeConfirmation);

                this.HasChanges = true;
            }

            return true;
        }

        /// <summary>
        /// Applies the AddMessage rules to each item; because each one goes to index 0, a batch A,
        /// B, C ends up as C, B, A ahead of older entries. HasChanges is set if any item was new.
        /// </summary>
        public override bool AddMessages(System.Collections.Generic.ICollection<Mits2.Communication.Clients.NotificationMessage> messages)
        {
            if (!this.AllowChanges)
            {
                return false;
            }

            foreach (NotificationMessage message in messages)
            {
                TradeConfirmation tradeConfirmation = new TradeConfirmation(_log, message);

                if (!this.DisplayedMessages.Contains(tradeConfirmation))
                {
                    this.DisplayedMessages.Insert(0, tradeConfirmation);

                    this.HasChanges = true;
                }
            }
            return true;
        }

        public override void DisplayMessages()
        {
            // BeginInvoke posts the refresh to the form's message loop and returns at once, so
            // callers on other threads never touch controls directly; the queued call always
            // forces a rebuild.
            this.BeginInvoke(new MethodInvoker(this.DelayedDisplayMessages));
        }

        private void DelayedDisplayMessages()
        {
            this.DisplayMessages(true);
        }

        private void DisplayMessages(bool forceRefresh)
        {
            // With no pending changes and no forced refresh, nothing is rendered or shown.
            if (this.HasChanges || forceRefresh)
            {
                XmlDocument xmlDoc = this.BuildXmlDocument();

                XsltArgumentList xslArgList = new XsltArgumentList();

                string cssFile = "Common.css";

                // Right-to-left UI cultures pass dir=rtl to the stylesheet and switch to the RTL
                // CSS file; other cultures use Common.css with no dir parameter.
                if(CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    xslArgList.AddParam("dir", "", "rtl");

                    cssFile = "CommonRtl.css";
                }

                string html = XslTransformHelper.Transform(xmlDoc, xslArgList, "Tradeconfirmation.xsl", cssFile);

                //Show the trade confirmation form
                this.Visible = true;
                this.BringToFront();

                // If a modal dialog is active, this window is raised but not activated and the
                // modal form is brought back on top, so input stays with the dialog.
                Form activeForm = Form.ActiveForm;
                if (activeForm == null || !activeForm.Modal)
                {
                    this.Activate();
                }
                else if (activeForm.Modal)
                {
                    activeForm.BringToFront();
                }

                this.ShowHtml(html);
            }
        }

        /// <summary>
        /// Builds a messages root with one message element per displayed entry, in list order
        /// (newest first), with ids written as invariant-culture attributes. Every entry must be a
        /// TradeConfirmation, or the cast throws.
        /// </summary>
        protected override XmlDocument BuildXmlDocument()
        {
            XmlDocument doc = new XmlDocument();

            doc.LoadXml("<messages/>");

            foreach (NotificationMessage notificationMessage in this.DisplayedMessages)
            {
                TradeConfirmation tradeConfirmation = (TradeConfirmation)notificationMessage;
                XmlElement elementMessage = doc.CreateElement("message");
                doc.DocumentElement.AppendChild(elementMessage);
                elementMessage.SetAttribute("AccountId", tradeConfirmation.AccountId);
                elementMessage.SetAttribute("ClientId", tradeConfirmation.ClientId.ToString(CultureInfo.InvariantCulture));
                elementMessage.SetAttribute("MessageId", tradeConfirmation.MessageId.ToString(CultureInfo.InvariantCulture));
                // A message received today shows only the long time; one received yesterday at
                // 14:05 shows the long date, a space, then the long time.
                elementMessage.SetAttribute("ReceivedTime", ((DateTime.Now.Date == tradeConfirmation.ReceivedTime.Date) ? "" : tradeConfirmation.ReceivedTime.ToLongDateString() + " ") + tradeConfirmation.ReceivedTime.ToLongTimeString());
                elementMessage.SetAttribute("OrderId", tradeConfirmation.OrderId.ToString(CultureInfo.InvariantCulture));

                string[] lines;
                // Headline and timeline elements are written only when both Heading and BodyText
                // are non-empty, and lines then come from BodyText; otherwise they come from Text.
                // Carriage returns are removed so that CRLF and LF text both split on the newline.
                if (tradeConfirmation.Heading.Length > 0 && tradeConfirmation.BodyText.Length > 0)
                {
                    XmlElement headline = doc.CreateElement("headline");
                    headline.InnerText = tradeConfirmation.Heading;
                    elementMessage.AppendChild(headline);

                    headline = doc.CreateElement("timeline");
                    headline.InnerText = tradeConfirmation.TimeText;
                    elementMessage.AppendChild(headline);

                    lines = tradeConfirmation.BodyText.Replace("\r", "").Split(new char[] { '\n' });
                }
                else
                {
                    lines = tradeConfirmation.Text.Replace("\r", "").Split(new char[] { '\n' });
                }

                foreach (string line in lines)
                {
                    string newLine = line.Trim();
                    Dictionary<string, string> replace = new Dictionary<string, string>();

                    replace[AlgorithmicOrderMetaParameter.Urgency.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderUrgency; 
                    replace[AlgorithmicOrderMetaParameter.MinVolume.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderMinVolume;
                    replace[AlgorithmicOrderMetaParameter.Price.ToString()] = ClientStation.Strings.XmlLabelOrderPrice; 
                    replace[AlgorithmicOrderMetaParameter.MinQuantity.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderMinQuantity;
                    replace[AlgorithmicOrderMetaParameter.VolumeLimit.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderVolumeLimit;
                    replace[AlgorithmicOrderMetaParameter.VolRef.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderVolumeReference;
                    replace[AlgorithmicOrderMetaParameter.DarkPosting.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderDarkPosting;
                    replace[AlgorithmicOrderMetaParameter.StartTime.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderStartTime;
                    replace[AlgorithmicOrderMetaParameter.EndTime.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderEndTime;
                    replace[AlgorithmicOrderMetaParameter.ExcludedAuctions.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderExcludedAuctions;
                    replace[AlgorithmicOrderMetaParameter.TargetSchedule.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderTargetSchedule;
                    replace[AlgorithmicOrderMetaParameter.DisplayQuantity.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderDisplayQuantity;
                    replace[AlgorithmicOrderMetaParameter.DisplayQuantityDepth.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderDisplayQuantityDepth;
                    replace[AlgorithmicOrderMetaParameter.IWouldPrice.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderIWouldPrice;
                    replace[AlgorithmicOrderMetaParameter.DarkBlockCross.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderDarkBlockCross;
                    replace[AlgorithmicOrderMetaParameter.DarkBlockLimitPrice.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderDarkBlockLimitPrice;
                    replace[AlgorithmicOrderReplacementPrimaryAndAlternate] = ClientStation.Strings.VolumeReferencePrimaryAndAlternate;
                    replace[AlgorithmicOrderReplacementPrimaryAndAtternate] = ClientStation.Strings.VolumeReferencePrimaryAndAlternate;
                    replace[AlgorithmicOrderMetaParameter.NighthawkAllocationRate.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderNighthawkAllocationRate;
                    replace[AlgorithmicOrderMetaParameter.IncludeAuctions.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderIncludeAuctions;
                    replace[AlgorithmicOrderMetaParameter.ExecutionStyle.ToString()] = ClientStation.Strings.XmlAlgorithmicOrderExecutionStyle;

                    // A key is replaced when the trimmed line starts with "key: " (a parameter
                    // label) or ends with ": key" (a value such as PrimaryAndAlternate). Replace
                    // swaps every occurrence of the key in the line. A line that matches no key is
                    // kept trimmed.
                    foreach (string key in replace.Keys)
                    {
                        string checkStart = key + ": ";
                        string checkEnd = ": " + key;

                        if (newLine.StartsWith(checkStart))
                        {
                            newLine = line.Replace(key, replace[key]);
                        }

                        if (newLine.EndsWith(checkEnd))
                        {
                            newLine = newLine.Replace(key, replace[key]);
                        }
                    }

                    // Each line becomes one line element, including empty ones.
                    XmlElement elementLine = doc.CreateElement("line");
                    elementLine.InnerText = newLine;
                    elementMessage.AppendChild(elementLine);
                }
            }

            return doc;
        }

        /// <summary>
        /// HasChanges is read before the base call so the close lock reflects changes pending when
        /// rendering began. The lock starts only if rendering succeeded and
        /// DelayEnableCloseOnChanges is on.
        /// </summary>
        protected override bool ShowHtml(string html)
        {
            bool prevHasChanges = this.HasChanges;

            if (base.ShowHtml(html))
            {
                if (prevHasChanges && this.DelayEnableCloseOnChanges)
                {
                    this.DisableCloseWithTimeout();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports every displayed confirmation as seen, skipping those calls if Connection is
        /// null, then notifies the shell. Returns true only if all of this ran without error. A
        /// non-critical exception is logged and yields false, possibly after some messages were
        /// already reported; critical ones propagate.
        /// </summary>
        protected override bool Confirm()
        {
            bool acknowledged = false;

            try
            {
                foreach (NotificationMessage notificationMessage in this.DisplayedMessages)
                {
                    TradeConfirmation tradeConfirmation = (TradeConfirmation)notificationMessage;

                    if (this.Connection != null)
                    {
                        this.Connection.TradeConfirmationSeen(tradeConfirmation.AccountId, tradeConfirmation.OrderId, tradeConfirmation.MessageId, tradeConfirmation.PublishId);
                    }
                }

                this.HasChanges = true;

                //Notify trading module that the trade tickets have been confirmed.
                if (this.Shell != null)
                {
                    this.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.TradeConfirmationAcknowledged, null));
                }

                acknowledged = true;
            }
            catch(Exception ex)
            {
                if(Util.IsCriticalException(ex))
                {
                    throw;
                }
                _log.Error("TradeConfirmationForm.Confirm - TC acknowledge failed.", ex);
            }

            return acknowledged;
        }

        private void CheckBoxDisplay_CheckedChanged(object sender, System.EventArgs e)
        {
            // Unchecking asks for confirmation; any answer other than Yes re-checks the box, which
            // re-enters this handler with Checked true and skips the prompt. A Yes is logged
            // through the connection as a ChangeSetting response.
            if (!checkBoxDisplay.Checked)
            {
                DialogResult dialogResult = TradeConfirmationWarning.ShowTradeConfirmationWarning(this.Owner);
                if (dialogResult != DialogResult.Yes)
                {
                    checkBoxDisplay.Checked = true;
                }
                else if (dialogResult == DialogResult.Yes)
                {
                    _connection.LogClientMessageResponse(
                        ClientMessageType.ChangeSetting,
                        ClientMessageAction.TimeoutOccurred,
                        0,
                        "");
                }
            }

            // The final state is always stored, so a declined uncheck saves true.
            ClientStation.Shell.ShellSettings.ShowTradeConfirmations = checkBoxDisplay.Checked;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The application icon is loaded only at run time, not in the designer.
            if (!this.DesignMode)
            {
                this.Icon = ClientStation.Resources.GetApplicationIcon();
            }
        }

        private void TradeConfirmationForm_DoubleClick(object sender, EventArgs e)
        {

        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeConfirmationForm));
            this.checkBoxDisplay = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            // 
            // buttonPrint
            // 
            resources.ApplyResources(this.buttonPrint, "buttonPrint");
            // 
            // pnlBrowser
            // 
            resources.ApplyResources(this.pnlBrowser, "pnlBrowser");
            // 
            // checkBoxDisplay
            // 
            resources.ApplyResources(this.checkBoxDisplay, "checkBoxDisplay");
            this.checkBoxDisplay.Name = "checkBoxDisplay";
            this.checkBoxDisplay.CheckedChanged += new System.EventHandler(this.CheckBoxDisplay_CheckedChanged);
            // 
            // TradeConfirmationForm
            // 
            this.AcceptButton = null;
            resources.ApplyResources(this, "$this");
            this.CancelButton = null;
            this.Controls.Add(this.checkBoxDisplay);
            this.Name = "TradeConfirmationForm";
            this.DoubleClick += new System.EventHandler(this.TradeConfirmationForm_DoubleClick);
            this.Controls.SetChildIndex(this.pnlBrowser, 0);
            this.Controls.SetChildIndex(this.buttonClose, 0);
            this.Controls.SetChildIndex(this.buttonPrint, 0);
            this.Controls.SetChildIndex(this.checkBoxDisplay, 0);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
