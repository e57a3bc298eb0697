/*
 * Shows a topmost dialog that counts down once a second from CountdownSeconds and rewrites its
 * label on each tick. Load shows the first value and starts the timer. At zero the timer stops and
 * the dialog closes with OK, while the Cancel button, Enter and Escape all close it with Cancel.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// Warns an inactive user of the automatic logout and counts down. Cancel keeps the session;
    /// when the count reaches zero the dialog ends with OK and the shell logs out.
    /// </summary>
    internal class InactivityLogOutWarningForm : Form
    {
        private const int CountdownSeconds = 30;
        private const string TextFormat = "You have been inactive for a while.\nYou will be logged out in {0} seconds.";

        private System.ComponentModel.IContainer components;
        private Label lblText;
        private Button btnCancel;
        private Timer timerCountdown;
        /// <summary>
        /// Starts at 30 and drops by one per tick, so OK comes after 30 ticks of 1000 ms each.
        /// </summary>
        private int _secondsLeft = CountdownSeconds;

        public InactivityLogOutWarningForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InactivityLogOutWarningForm_Load(object sender, EventArgs e)
        {
            Text = ClientStation.Resources.GetString(PartnerStrings.ApplicationName);
            Icon = ClientStation.Resources.GetApplicationIcon();
            ShowSecondsLeft();
            timerCountdown.Start();
        }

        private void timerCountdown_Tick(object sender, EventArgs e)
        {
            _secondsLeft--;
            ShowSecondsLeft();
            // The timer is stopped before the result is set, so no further tick runs while the
            // dialog closes.
            if (_secondsLeft <= 0)
            {
                timerCountdown.Stop();
                DialogResult = DialogResult.OK;
            }
        }

        private void ShowSecondsLeft()
        {
            // {0} takes the seconds left, formatted with the current culture.
            lblText.Text = string.Format(CultureInfo.CurrentCulture, TextFormat, _secondsLeft);
        }

        /// <summary>
        /// Enter and Escape both map to btnCancel; the timer is owned by components, so Dispose
        /// frees it along with the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblText = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.timerCountdown = new System.Windows.Forms.Timer(this.components);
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
            // timerCountdown
            // 
            this.timerCountdown.Interval = 1000;
            this.timerCountdown.Tick += new System.EventHandler(this.timerCountdown_Tick);
            // 
            // InactivityLogOutWarningForm
            // 
            this.AcceptButton = this.btnCancel;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 103);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InactivityLogOutWarningForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.InactivityLogOutWarningForm_Load);
            this.ResumeLayout(false);
        }
    }
}
