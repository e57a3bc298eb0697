/*
 * A modal dialog that loads a user's price-alert notification settings (popup, mail or both, plus
 * an email address) from IPriceAlerterCommunication, lets the user edit them and saves them back.
 * Loading and saving are asynchronous: the constructor and the OK button only start a request, and
 * the completion events re-enable the controls, fill them in or close the dialog. While a request
 * is pending, SetControlsState(false) disables the tab page and both buttons. _oldUserSettings
 * holds the last loaded settings and is the baseline for both the email-verification hint and the
 * address sent back when mail is off. A connection change disables the dialog and, when the
 * service comes back online, reloads the settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.PriceAlerter.SharedCommon;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Opened as a dialog: a successful save sets DialogResult.OK, and Cancel returns
    /// DialogResult.Cancel through its designer setting.
    /// </summary>
    public sealed class PriceAlerterSettings: Form
    {
        /// <summary>
        /// Owns the two ErrorProviders and the ToolTip created in InitializeComponent, and is
        /// disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private readonly ModulePlugIn _modulePlugin;
        private System.Windows.Forms.TabControl _tabControlPASetting;
        private System.Windows.Forms.TabPage _tabUserSettings;
        private System.Windows.Forms.Label _separator;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button _btnOK;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.CheckBox _cbPopup;
        private System.Windows.Forms.TextBox _tbEmail;
        private System.Windows.Forms.CheckBox _cbEmail;
        private System.Windows.Forms.ErrorProvider errEmail;
        private readonly IPriceAlerterCommunication _priceAlerterCommunication;
        private System.Windows.Forms.ErrorProvider errNotificationType;
        private System.Windows.Forms.Label lblSelectColumnsToDisplay;
        private System.Windows.Forms.Panel panelTabs;
        private System.Windows.Forms.Label lblEmailVerification;
        /// <summary>
        /// Read once in the constructor from the partner info and used only to show or hide the
        /// mail checkbox, the address box and the verification label.
        /// </summary>
        private bool _emailEnabled;
        //To correctly work of email verification logic 
        private UserSettings _oldUserSettings;
        private System.Windows.Forms.ToolTip toolTipEmailVerification;

        public PriceAlerterSettings(ModulePlugIn modulePlugin, IPriceAlerterCommunication priceAlerterCommunication)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so it replaces the icon alignment that the designer
            // loaded from resources.
            errEmail.SetIconAlignment(_tbEmail, ErrorIconAlignment.MiddleLeft);
            errEmail.SetIconPadding(_tbEmail, 3);

            Localize();
            // Editing stays disabled until the first load finishes; UserSettingsGetCompleted turns
            // the controls back on.
            SetControlsState(false);
            _modulePlugin = modulePlugin;
            // _modulePlugin must be assigned before this line, which reads the shell connection
            // through it.
            _emailEnabled = _modulePlugin.Shell.Connection.PartnerInfo.EmailNotificationsEnabled;
            _cbEmail.Visible = _emailEnabled;
            _tbEmail.Visible = _emailEnabled;
            lblEmailVerification.Visible = _emailEnabled;

            _priceAlerterCommunication = priceAlerterCommunication;
            // The handlers are attached before DownloadUserSettings starts the request, so the
            // completion cannot be missed; Dispose detaches all three.
            _priceAlerterCommunication.UserSettingsGetCompleted += _priceAlerterCommunication_UserSettingsGetCompleted;
            _priceAlerterCommunication.ConnectionStatusChanged += _priceAlerterCommunication_ConnectionStatusChanged;
            _priceAlerterCommunication.UserSettingsUpdated += _priceAlerterCommunication_UserSettingsUpdated;

            DownloadUserSettings();
        }

        private void Localize()
        {
            _cbPopup.Text = Strings.SettingsPopupLabel;
            _cbEmail.Text = Strings.SettingsMailLabel;
        }

        /// <summary>
        /// Serves as the busy state: the whole tab control and both buttons change together.
        /// </summary>
        private void SetControlsState(bool isEnabled)
        {
            _tabControlPASetting.Enabled = isEnabled;
            _btnCancel.Enabled = isEnabled;
            _btnOK.Enabled = isEnabled;
        }

        /// <summary>
        /// Only starts the request, and the result arrives in UserSettingsGetCompleted. If the call
        /// throws here, the error is shown and the controls stay disabled.
        /// </summary>
        private void DownloadUserSettings()
        {
            try
            {
                _priceAlerterCommunication.GetUserSettings();
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                UIMessageUtils.Error(_modulePlugin, UIMessageUtils.DisplayMethod.Dialog, 
                    //error geting user preferences for the Price Alerter module
                    Strings.ErrorGettingUserSettings, ex);
            }
        }

        /// <summary>
        /// At least one delivery channel must be chosen before saving.
        /// </summary>
        private bool IsCorrectNotificationState()
        {
            return _cbEmail.Checked || _cbPopup.Checked;
        }

        /// <summary>
        /// Maps the two checkboxes to NotificationType flags, e.g. both checked gives Popup | Mail
        /// with the address from the text box. With mail unchecked, the text box is ignored once
        /// settings have been loaded.
        /// </summary>
        private UserSettings GetUserSettings()
        {
            var userSettings = new UserSettings();
            NotificationType notificationType;
            string notificationEmail;
            if (_cbPopup.Checked && _cbEmail.Checked)
            {
                notificationType = NotificationType.Popup | NotificationType.Mail;
                notificationEmail = _tbEmail.Text;
            }
            else if (_cbEmail.Checked)
            {
                notificationType = NotificationType.Mail;
                notificationEmail = _tbEmail.Text;
            }
            else if (_cbPopup.Checked)
            {
                notificationType = NotificationType.Popup;
                // Popup-only and None send back the stored address, when one was loaded, rather than
                // the box text, so unchecking mail does not overwrite the address the service already
                // holds or its verification state.
                notificationEmail = _oldUserSettings != null ? _oldUserSettings.Email : _tbEmail.Text;
            }
            else
            {
                notificationType = NotificationType.None;
                notificationEmail = _oldUserSettings != null ? _oldUserSettings.Email : _tbEmail.Text;
            }

            userSettings.NotificationType = notificationType;
            userSettings.Email = notificationEmail;
            return userSettings;
        }

        /// <summary>
        /// Both checks always run, so both error icons are updated in one pass; if both fail, focus
        /// ends on the mail checkbox because that Focus call comes last. Passing an empty string
        /// clears an error icon.
        /// </summary>
        private bool ValidateControls()
        {
            var result = true;

            // The address is checked only when the box is enabled, which follows the mail
            // checkbox, so a popup-only setup never fails on an empty or bad address.
            if (_tbEmail.Enabled && !EmailSyntaxValidator.IsValidEmail(_tbEmail.Text.Trim()))
            {
                result = false;
                //Invalid email
                errEmail.SetError(_tbEmail, Strings.ErrorIncorrectEmail);
                _tbEmail.Focus();
            }
            else
            {
                errEmail.SetError(_tbEmail, string.Empty);
            }

            if (IsCorrectNotificationState())
            {
                errNotificationType.SetError(_btnOK,"");
            }
            else
            {
                result = false;
                //To inform the user on how the will receive information about the price change of instruments
                errNotificationType.SetError(_btnOK, Strings.ErrorNotificationTypeIncorrect);
                _cbEmail.Focus();
            }

            return result;
        }

        /// <summary>
        /// Runs when a load finishes. The controls are re-enabled even if no settings came back, so
        /// the user can still enter values.
        /// </summary>
        private void _priceAlerterCommunication_UserSettingsGetCompleted(int result, UserSettings userSettings, bool cancelled, Exception error)
        {
            try
            {
                SetControlsState(true);
                if (userSettings != null)
                {
                    _tbEmail.Text = userSettings.Email;

                    bool popup = (userSettings.NotificationType & NotificationType.Popup) == NotificationType.Popup;
                    _cbPopup.Checked = popup;
                    bool mail = (userSettings.NotificationType & NotificationType.Mail) == NotificationType.Mail;
                    _cbEmail.Checked = mail;
                    // The hint shows only when mail is on and the service reports the stored
                    // address as not valid.
                    lblEmailVerification.Visible = mail && !userSettings.IsEmailValid;
                    // Stored as the baseline that GetUserSettings and _cbEmail_CheckedChanged
                    // compare against.
                    _oldUserSettings = userSettings;
                }

                // When the settings are null, the designer defaults apply: popup checked, mail
                // unchecked, so the box is disabled.
                _tbEmail.Enabled = _cbEmail.Checked;

                // The error is reported after any returned values have been applied.
                if (error != null)
                {
                    ExceptionHandling.HandleException(error);
                    UIMessageUtils.Error(_modulePlugin, UIMessageUtils.DisplayMethod.Dialog,
                        //An unexpected error occurred while reading the user settings.
                        Strings.ErrorGettingUserSettings, error);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
                UIMessageUtils.Error(_modulePlugin, UIMessageUtils.DisplayMethod.Dialog,
                    //An unexpected error occurred while reading the user settings.
                    Strings.ErrorGettingUserSettings, ex); 
            }           
        }

        /// <summary>
        /// This event may be raised off the UI thread; BeginInvoke queues the work on the form's
        /// thread without blocking the caller. serviceMethodName is not used.
        /// </summary>
        private void _priceAlerterCommunication_ConnectionStatusChanged(ConnectionStatus connectionStatus, string serviceMethodName)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<ConnectionStatus>(ConnectionStatusChangedUIActions), new object[] { connectionStatus });
            }
            else
            {
                ConnectionStatusChangedUIActions(connectionStatus);
            }
        }

        /// <summary>
        /// Going online disables everything and reloads, and the load completion re-enables the
        /// controls. Any other status leaves only Cancel enabled so the user can still leave.
        /// </summary>
        private void ConnectionStatusChangedUIActions(ConnectionStatus connectionStatus)
        {
            SetControlsState(false);

            switch (connectionStatus)
            {
                case ConnectionStatus.Online:
                    DownloadUserSettings();
                    break;
                default:
                    _btnCancel.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// On success nothing closes here; the dialog closes in UserSettingsUpdated. If the call
        /// throws synchronously, the controls are re-enabled for a retry.
        /// </summary>
        private void _btnOK_Click(object sender, EventArgs e)
        {
            if (ValidateControls())
            {
                try
                {
                    SetControlsState(false);
                    var userSettings = GetUserSettings();
                    _priceAlerterCommunication.UpdateUserSettings(userSettings);
                }
                catch (Exception ex)
                {
                    SetControlsState(true);
                    ExceptionHandling.HandleException(ex);
                    UIMessageUtils.Error(_modulePlugin, UIMessageUtils.DisplayMethod.Dialog,
                        //An unexpected error occurred while saving the user settings
                        Strings.ErrorUpdatingUserSettings, ex); 
                }
            }    
        }

        /// <summary>
        /// A cancelled call counts as a failure, like an error: the controls are re-enabled and the
        /// dialog stays open.
        /// </summary>
        private void _priceAlerterCommunication_UserSettingsUpdated(int result, UserSettings userSettings, bool cancelled, Exception error)
        {
            if (error == null && !cancelled)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                SetControlsState(true);
                ExceptionHandling.HandleException(error);
                UIMessageUtils.Error(_modulePlugin, UIMessageUtils.DisplayMethod.Dialog,
                    //An unexpected error occurred while saving the user settings
                    Strings.ErrorUpdatingUserSettings, error);
            }
        }

        /// <summary>
        /// Ctrl+A selects all of the address text.
        /// </summary>
        private void _tbEmail_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                if (sender is TextBox)
                    ((TextBox)sender).SelectAll();
            }
        }

        /// <summary>
        /// Errors are re-checked only when a notification-type error is already shown, so ticking
        /// boxes does not raise new error icons early.
        /// </summary>
        private void _cbEmail_CheckedChanged(object sender, EventArgs e)
        {
            _tbEmail.Enabled = _cbEmail.Checked;

            if (!string.IsNullOrEmpty(errNotificationType.GetError(_btnOK)))
            {
                ValidateControls();
            }

            // The hint shows when mail is checked and the address is not known to be confirmed:
            // nothing was loaded, the box is empty, the text differs from the stored address, or
            // it matches a stored address marked not valid. For example, if the stored address is
            // valid and unchanged, the hint is hidden; after editing the text it shows the next
            // time this checkbox changes. Typing alone does not update it.
            var isEmailSet = _cbEmail.Checked && (_oldUserSettings == null ||
                string.IsNullOrEmpty(_tbEmail.Text) || (_oldUserSettings.Email != _tbEmail.Text) ||
                (_oldUserSettings.Email == _tbEmail.Text && !_oldUserSettings.IsEmailValid));

            lblEmailVerification.Visible = isEmailSet;
        }

        /// <summary>
        /// Same rule as the mail checkbox: re-check only while a notification-type error is
        /// displayed.
        /// </summary>
        private void _cbPopup_CheckedChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(errNotificationType.GetError(_btnOK)))
            {
                ValidateControls();
            }
        }

        /// <summary>
        /// Re-checks only when an error is already visible and never sets e.Cancel, so focus can
        /// always leave the box.
        /// </summary>
        private void _tbEmail_Validating(object sender, CancelEventArgs e)
        {
            var emailError = errEmail.GetError(_tbEmail);
            var notificationTypeError = errNotificationType.GetError(_btnOK);

            if ((!string.IsNullOrEmpty(emailError)) || (!string.IsNullOrEmpty(notificationTypeError)))
            {
                ValidateControls();
            }
        }

        /// <summary>
        /// While an email error is shown, every keystroke re-checks the address, so the icon clears
        /// as soon as the text becomes valid.
        /// </summary>
        private void _tbEmail_TextChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(errEmail.GetError(_tbEmail)))
            {
                ValidateControls();
            }
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so the form receives key presses from its
        /// child controls too; Escape closes the dialog.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Detaches the three service handlers attached in the constructor, so later service events
        /// no longer reach this disposed form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_priceAlerterCommunication != null)
                {
                    _priceAlerterCommunication.ConnectionStatusChanged -= _priceAlerterCommunication_ConnectionStatusChanged;
                    _priceAlerterCommunication.UserSettingsUpdated -= _priceAlerterCommunication_UserSettingsUpdated;
                    _priceAlerterCommunication.UserSettingsGetCompleted -= _priceAlerterCommunication_UserSettingsGetCompleted;
                }
                
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Sizes, positions and texts come from the form's resources; the popup
        /// checkbox starts checked; OK is the AcceptButton and Cancel is the CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PriceAlerterSettings));
            this._tabControlPASetting = new System.Windows.Forms.TabControl();
            this._tabUserSettings = new System.Windows.Forms.TabPage();
            this._tbEmail = new System.Windows.Forms.TextBox();
            this.lblEmailVerification = new System.Windows.Forms.Label();
            this._cbPopup = new System.Windows.Forms.CheckBox();
            this._cbEmail = new System.Windows.Forms.CheckBox();
            this.lblSelectColumnsToDisplay = new System.Windows.Forms.Label();
            this._separator = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this._btnOK = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            this.errEmail = new System.Windows.Forms.ErrorProvider(this.components);
            this.errNotificationType = new System.Windows.Forms.ErrorProvider(this.components);
            this.panelTabs = new System.Windows.Forms.Panel();
            this.toolTipEmailVerification = new System.Windows.Forms.ToolTip(this.components);
            this._tabControlPASetting.SuspendLayout();
            this._tabUserSettings.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errEmail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errNotificationType)).BeginInit();
            this.panelTabs.SuspendLayout();
            this.SuspendLayout();
            //
            // _tabControlPASetting
            //
            this._tabControlPASetting.Controls.Add(this._tabUserSettings);
            resources.ApplyResources(this._tabControlPASetting, "_tabControlPASetting");
            this._tabControlPASetting.Name = "_tabControlPASetting";
            this._tabControlPASetting.SelectedIndex = 0;
            this._tabControlPASetting.TabStop = false;
            //
            // _tabUserSettings
            //
            this._tabUserSettings.BackColor = System.Drawing.Color.Transparent;
            this._tabUserSettings.Controls.Add(this._tbEmail);
            this._tabUserSettings.Controls.Add(this.lblEmailVerification);
            this._tabUserSettings.Controls.Add(this._cbPopup);
            this._tabUserSettings.Controls.Add(this._cbEmail);
            resources.ApplyResources(this._tabUserSettings, "_tabUserSettings");
            this._tabUserSettings.Name = "_tabUserSettings";
            this._tabUserSettings.UseVisualStyleBackColor = true;
            //
            // _tbEmail
            //
            resources.ApplyResources(this._tbEmail, "_tbEmail");
            this._tbEmail.HideSelection = false;
            this.errEmail.SetIconAlignment(this._tbEmail, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_tbEmail.IconAlignment"))));
            this._tbEmail.Name = "_tbEmail";
            this._tbEmail.TextChanged += new System.EventHandler(this._tbEmail_TextChanged);
            this._tbEmail.KeyDown += new System.Windows.Forms.KeyEventHandler(this._tbEmail_KeyDown);
            this._tbEmail.Validating += new System.ComponentModel.CancelEventHandler(this._tbEmail_Validating);
            //
            // lblEmailVerification
            //
            resources.ApplyResources(this.lblEmailVerification, "lblEmailVerification");
            this.lblEmailVerification.ForeColor = System.Drawing.Color.Blue;
            this.lblEmailVerification.Name = "lblEmailVerification";
            this.toolTipEmailVerification.SetToolTip(this.lblEmailVerification, resources.GetString("lblEmailVerification.ToolTip"));
            //
            // _cbPopup
            //
            this._cbPopup.Checked = true;
            this._cbPopup.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this._cbPopup, "_cbPopup");
            this._cbPopup.Name = "_cbPopup";
            this._cbPopup.UseVisualStyleBackColor = true;
            this._cbPopup.CheckedChanged += new System.EventHandler(this._cbPopup_CheckedChanged);
            //
            // _cbEmail
            //
            resources.ApplyResources(this._cbEmail, "_cbEmail");
            this._cbEmail.Name = "_cbEmail";
            this._cbEmail.UseVisualStyleBackColor = true;
            this._cbEmail.CheckedChanged += new System.EventHandler(this._cbEmail_CheckedChanged);
            //
            // lblSelectColumnsToDisplay
            //
            resources.ApplyResources(this.lblSelectColumnsToDisplay, "lblSelectColumnsToDisplay");
            this.lblSelectColumnsToDisplay.Name = "lblSelectColumnsToDisplay";
            //
            // _separator
            //
            resources.ApplyResources(this._separator, "_separator");
            this._separator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._separator.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._separator.Name = "_separator";
            //
            // panel1
            //
            this.panel1.Controls.Add(this._btnOK);
            this.panel1.Controls.Add(this._btnCancel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            //
            // _btnOK
            //
            resources.ApplyResources(this._btnOK, "_btnOK");
            this._btnOK.Name = "_btnOK";
            this._btnOK.UseVisualStyleBackColor = true;
            this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
            //
            // _btnCancel
            //
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            //
            // errEmail
            //
            this.errEmail.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errEmail.ContainerControl = this;
            //
            // errNotificationType
            //
            this.errNotificationType.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errNotificationType.ContainerControl = this;
            resources.ApplyResources(this.errNotificationType, "errNotificationType");
            //
            // panelTabs
            //
            resources.ApplyResources(this.panelTabs, "panelTabs");
            this.panelTabs.Controls.Add(this._tabControlPASetting);
            this.panelTabs.Name = "panelTabs";
            //
            // toolTipEmailVerification
            // 
            this.toolTipEmailVerification.ShowAlways = true;
            //
            // PriceAlerterSettings
            //
            this.AcceptButton = this._btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._btnCancel;
            this.Controls.Add(this.panelTabs);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PriceAlerterSettings";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this._tabControlPASetting.ResumeLayout(false);
            this._tabUserSettings.ResumeLayout(false);
            this._tabUserSettings.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errEmail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errNotificationType)).EndInit();
            this.panelTabs.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
