using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Authentication;
using Dalneza.FrontEnd.ClientStation.Scripts;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// The authentication service's change password page. The page reads and stores the
    /// credentials through its script object; once a changed password is stored the dialog ends
    /// with Retry, so the shell logs in with it.
    /// </summary>
    internal sealed class ChangePasswordWebForm : WebBrowserBaseForm, IChangePasswordScriptObject
    {
        private bool _passwordChanged;

        public ChangePasswordWebForm(IShell shell, ILog log) : base(shell, log)
        {
            WebBrowser.ScriptErrorsSuppressed = true;
            WebBrowser.IsWebBrowserContextMenuEnabled = false;
            WebBrowser.ObjectForScripting = new ChangePasswordScriptObject(this);
            Text = ClientStation.Resources.GetString(PartnerStrings.ApplicationName);
        }

        /// <summary>
        /// The settings holding the user's credentials; set before the dialog is shown.
        /// </summary>
        public Settings Settings { get; set; }

        public string UserName
        {
            get { return Settings.UserLoginId; }
            set { Settings.UserLoginId = value; }
        }

        public string Password { get; set; }

        public bool StorePassword
        {
            get { return Settings.StorePassword; }
            set { Settings.StorePassword = value; }
        }

        public bool AllowStorePassword
        {
            get { return Settings.AllowStoredPassword; }
        }

        public bool IsCapsLockOn
        {
            get { return Control.IsKeyLocked(Keys.CapsLock); }
        }

        /// <summary>
        /// Caps lock changes are not reported to this page.
        /// </summary>
        public bool AttachCapsLockChangedJSCallback(object handler)
        {
            return false;
        }

        /// <summary>
        /// Stores the new password when passwords are remembered.
        /// </summary>
        public bool PersistPassword()
        {
            if (Settings.StorePassword)
            {
                Settings.Password = Password;
            }
            Settings.SetAllSettings();
            _passwordChanged = true;
            return true;
        }

        void IWebBrowserScriptObject.SetSize(int width, int height, bool centerToParent)
        {
            SetSize(width, height);
            if (centerToParent)
            {
                CenterToParent();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Icon = ClientStation.Resources.GetApplicationIcon();
            Navigate(new Sso(Settings).ChangePasswordServiceUrl);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_passwordChanged)
            {
                DialogResult = DialogResult.Retry;
            }
            base.OnFormClosing(e);
        }
    }
}
