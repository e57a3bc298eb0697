/*
 * Shows and edits the user's TradeMaker e-mail settings through ITMCommunication, whose requests
 * answer later through events. The constructor builds the form in code, subscribes to both answer
 * events and requests the current settings. OK checks the address, locks itself and sends the
 * update. A clean answer closes the dialog; an error or cancellation unlocks OK again. Dispose
 * unsubscribes, and both handlers ignore answers that arrive after the form is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.ManagementService;
using Dalneza.FrontEnd.ClientStation.Services;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The user's TradeMaker settings kept by the management service: whether trade ideas are also
    /// sent by e-mail, and to which address. The settings are read when the dialog opens; OK saves
    /// them and closes the dialog once the service has answered.
    /// </summary>
    public class TMSettingsDialog : Form
    {
        private readonly HandleExceptionCallback _exceptionHandler;
        private readonly ITMCommunication _communication;
        private readonly CheckBox _cbEmail = new CheckBox();
        private readonly TextBox _tbEmail = new TextBox();
        private readonly Button _btnOK = new Button();
        private readonly Button _btnCancel = new Button();
        private readonly ErrorProvider _errEmail = new ErrorProvider();

        public TMSettingsDialog(HandleExceptionCallback exceptionHandler, ITMCommunication communication)
        {
            _exceptionHandler = exceptionHandler;
            _communication = communication;

            Text = Strings.CaptionTradeMakerSettings;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 100);
            _cbEmail.Text = Strings.SettingsMailLabel;
            _cbEmail.SetBounds(12, 12, 296, 20);
            // The text box follows the check box, so setting Checked from the loaded settings also
            // enables or disables the address field.
            _cbEmail.CheckedChanged += (sender, e) => _tbEmail.Enabled = _cbEmail.Checked;
            _tbEmail.SetBounds(30, 36, 278, 20);
            _tbEmail.Enabled = false;
            _btnOK.Text = ClientStation.Strings.UserMessageBoxOK;
            _btnOK.SetBounds(152, 68, 75, 23);
            _btnOK.Click += BtnOK_Click;
            _btnCancel.Text = ClientStation.Strings.UserMessageBoxCancel;
            _btnCancel.SetBounds(233, 68, 75, 23);
            _btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { _cbEmail, _tbEmail, _btnOK, _btnCancel });
            AcceptButton = _btnOK;
            CancelButton = _btnCancel;

            // The handlers are attached before the request below is made, so its answer always has
            // a handler to reach.
            _communication.UserSettingsGetCompleted += Communication_UserSettingsGetCompleted;
            _communication.UserSettingsUpdated += Communication_UserSettingsUpdated;
            // The settings arrive asynchronously; OK stays disabled until they are shown.
            _btnOK.Enabled = false;
            _communication.GetUserSettingsTM();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing drops the communication object's references to this form; the
                // IsDisposed checks in the handlers cover answers still under way.
                _communication.UserSettingsGetCompleted -= Communication_UserSettingsGetCompleted;
                _communication.UserSettingsUpdated -= Communication_UserSettingsUpdated;
                _errEmail.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The settings the dialog shows: the address is sent as typed, without surrounding spaces.
        /// </summary>
        private UserSettingsTM GetUserSettings()
        {
            return new UserSettingsTM { TMEmail = _cbEmail.Checked, Email = _tbEmail.Text.Trim() };
        }

        /// <summary>
        /// The address is checked only while e-mail is chosen.
        /// </summary>
        private bool ValidateControls()
        {
            bool valid = !_cbEmail.Checked || IsValidEmail(_tbEmail.Text.Trim());
            _errEmail.SetError(_tbEmail, valid ? string.Empty : Strings.ErrorIncorrectEmail);
            return valid;
        }

        private static bool IsValidEmail(string email)
        {
            try
            {
                return new System.Net.Mail.MailAddress(email).Address == email;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (ValidateControls())
            {
                // Locked until the service answers, so the settings are not sent twice.
                _btnOK.Enabled = false;
                _communication.UpdateUserSettingsTM(GetUserSettings());
            }
        }

        private void Communication_UserSettingsGetCompleted(int result, UserSettingsTM userSettings, bool cancelled, Exception error)
        {
            if (IsDisposed)
            {
                return;
            }
            // On an error the settings can be null. The fields then keep their defaults, and OK is
            // still enabled so the user can save new values.
            if (userSettings != null)
            {
                _tbEmail.Text = userSettings.Email;
                _cbEmail.Checked = userSettings.TMEmail;
            }
            _btnOK.Enabled = true;
            if (error != null)
            {
                _exceptionHandler(new InvalidOperationException(Strings.ErrorGettingUserSettings, error));
            }
        }

        private void Communication_UserSettingsUpdated(int result, UserSettingsTM userSettings, bool cancelled, Exception error)
        {
            if (IsDisposed)
            {
                return;
            }
            // A cancelled update with no error only unlocks OK and reports nothing; an error also
            // goes to the exception handler, wrapped with a message.
            if (error == null && !cancelled)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                _btnOK.Enabled = true;
                if (error != null)
                {
                    _exceptionHandler(new InvalidOperationException(Strings.ErrorUpdatingUserSettings, error));
                }
            }
        }
    }
}
