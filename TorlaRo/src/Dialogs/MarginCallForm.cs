/*
 * Displays margin-call notifications as HTML in a dialog with a warning icon. BuildHtmlText
 * renders the XML from BuildXmlDocument through Margincall.xsl. Confirm acknowledges the displayed
 * messages that need it, clears the list, and tells the shell to turn off the margin-call alarm.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    internal class MarginCallForm : HtmlMessageBaseForm
    {
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private IContainer components;
        
		[SuppressMessage("Microsoft.Performance", "CA1811")]
		protected MarginCallForm()
            : this(null, null)
		{
		}
        
        public MarginCallForm(IShell shell, IConnectionControl connection)
            : base(shell, connection)
        {
            InitializeComponent();
            // The null check is skipped only inside a process named devenv, where the protected
            // constructor passes nulls. Elsewhere a null connection throws, after
            // InitializeComponent has already run.
            if ((Process.GetCurrentProcess().ProcessName != "devenv") && (connection == null))
            {
                throw new ArgumentNullException("connection");
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Overriden methods
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The warning icon is set only at run time, not in the designer.
            if (!DesignMode)
            {
                Icon = SystemIcons.Warning;
            }
        }

        protected override string BuildHtmlText()
        {
            XmlDocument xmlHeadlineData = BuildXmlDocument();
            // Passing a null argument list gives the stylesheet no parameters.
            string report = XslTransformHelper.Transform(xmlHeadlineData, (XsltArgumentList)null, "Margincall.xsl", "Common.css");
            return report;
        }

        protected override bool Confirm()
        {
            // Stays false if any acknowledgment or notification throws a non-critical exception.
            // If that happens before the Clear, DisplayedMessages keeps all its entries.
            bool result = false;
            try
            {
                foreach (NotificationMessage message in DisplayedMessages)
                {
                    // Messages that need no confirmation, or all messages when Connection is null,
                    // are dropped by the Clear without acknowledgment.
                    if (message.IsConfirmationRequired && Connection != null)
                    {
                        Connection.NotificationMessageSeen(message);
                    }
                }
                DisplayedMessages.Clear();

                if (Shell != null)
                {
                    Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.DeactivateMarginCallAlarm, null));
                }

                result = true;
            }
            catch (Exception ex)
            {
                // Critical exceptions propagate unchanged. Others are logged, and Confirm returns
                // false.
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Error("MarginCallForm.Confirm - MC acknowledge failed.", ex);
            }
            return result;
        }

        #endregion

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MarginCallForm));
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
            // MarginCallForm
            // 
            this.AcceptButton = null;
            resources.ApplyResources(this, "$this");
            this.CancelButton = null;
            this.Name = "MarginCallForm";
            this.ResumeLayout(false);

		}
    }
}
