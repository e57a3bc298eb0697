/*
 * Shows notification messages as HTML and records confirmation of them over a connection. The base
 * form calls the overrides here: BuildHtmlText turns the base class's XML into HTML with an XSL
 * stylesheet, FormatLineElementInnerText reworks each text line, and Confirm marks messages as
 * seen.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    internal class NotificationMessageForm : HtmlMessageBaseForm
    {
        private IContainer components;

        /// <summary>
        /// Passes nulls, so the connection check below lets this succeed only inside devenv.
        /// </summary>
        protected NotificationMessageForm()
            : this(null, null)
        {
            //  Required by designer.
        }

        public NotificationMessageForm(IShell shell, IConnectionControl connection)
            : base(shell, connection)
        {
            // A null connection is tolerated only when hosted by devenv, the designer process.
            if (Process.GetCurrentProcess().ProcessName != "devenv" && connection == null)
                throw new ArgumentNullException("connection");

            //  Initialize components.
            InitializeComponent();

            //  Setup closing behavior.
            DelayEnableCloseOnChanges = true;
        }

        #region IDisposable interface support

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned by InitializeComponent, so it may stay null here.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }


        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Skips loading the application icon while the form is in the designer.
            if (!DesignMode)
                Icon = ClientStation.Resources.GetApplicationIcon();
        }

        protected override string BuildHtmlText()
        {
            //  Get messages xml data.
            XmlDocument document = BuildXmlDocument();

            //  Transform to HTML.
            return XslTransformHelper.Transform(document, null, "Notification.xsl", "Common.css");
        }

        /// <summary>
        /// Returns true only if every seen call succeeds. A non-critical failure is logged, leaves
        /// HasChanges untouched and returns false, while critical exceptions propagate.
        /// </summary>
        protected override bool Confirm()
        {
            bool confirmed = false;

            try
            {
                //  Set as seen only those messages for which confirmation is required.
                foreach (NotificationMessage message in DisplayedMessages)
                    if (message.IsConfirmationRequired && Connection != null)
                        Connection.NotificationMessageSeen(message);

                // Reached only after all seen calls finished without throwing.
                HasChanges = true;

                confirmed = true;
            }
            catch (Exception x)
            {
                if (Util.IsCriticalException(x))
                    throw;

                ClientStation.Log.Error("NotificaitonMessageForm.Confirm - message acknowledge failed.", x);
            }

            return confirmed;
        }

        protected override string FormatLineElementInnerText(string originalLine)
        {
            // Runs base formatting, then link conversion, then tag escaping, with "a" and its
            // "target" and "href" attributes as the lists, so the links just created also pass
            // through escaping.
            return HttpHelper.EscapeDisabledTags(HttpHelper.ConvertTextToLinks(base.FormatLineElementInnerText(originalLine)), new string[] { "a" }, new string[] { "target", "href" }, true);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NotificationMessageForm));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            Name = "NotificationMessageForm";
            ResumeLayout(false);
        }

    }
}
