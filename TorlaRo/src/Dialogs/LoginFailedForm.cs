/*
 * Shows the login failure text in a fixed dialog with a single Cancel button, which Escape also
 * triggers. The shell ends the dialog by setting CloseDialogResult, which writes the form's
 * DialogResult directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// Tells the user that the login failed while the connection is tried again. Cancel stops the
    /// attempts; the shell closes the form with CloseDialogResult when the login makes progress.
    /// </summary>
    internal class LoginFailedForm : Form
    {
        private Label lblText;
        private Button btnCancel;

        public LoginFailedForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The result the dialog ends with when the shell closes it.
        /// </summary>
        public DialogResult CloseDialogResult
        {
            get { return DialogResult; }
            // On a modal form, setting any value other than None closes it with that result.
            set { DialogResult = value; }
        }

        /// <summary>
        /// The title, icon and message are set on Load rather than in the constructor.
        /// </summary>
        private void LoginFailedForm_Load(object sender, EventArgs e)
        {
            Text = ClientStation.Resources.GetString(PartnerStrings.ApplicationName);
            Icon = ClientStation.Resources.GetApplicationIcon();
            lblText.Text = ClientStation.Strings.LoginFailed;
        }

        private void InitializeComponent()
        {
            this.lblText = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(12, 12);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(300, 48);
            this.lblText.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(237, 68);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            // 
            // LoginFailedForm
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 103);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginFailedForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.LoginFailedForm_Load);
            this.ResumeLayout(false);
        }
    }
}
