/*
 * Hosts the SSO login page in an embedded browser, posts the authentication request and closes
 * with OK once a loaded page carries a token. OnLoad checks the browser version, puts the
 * environment in the caption and starts navigation. Each navigation arms a 1 s timer that shows a
 * loading overlay and a 60 s timer that gives up. OnDocumentCompleted parses the page with Sso,
 * and navigation errors and timeouts all go through FallbackLoginDialog, which may end the dialog
 * with Yes so the caller can restart it or open settings. The explicit interface members are what
 * the page script calls back into, through the LoginScriptObject that receives this form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Authentication;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Scripts;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// LoginWeb dialog.
    /// </summary>
	public sealed class LoginWeb : WebBrowserBaseForm, ILoginForm, ILoginScriptObject, IChangePasswordScriptObject, IWebBrowserScriptObject, ICredentialsStoreScriptObject
	{
        #region Constants
        /// <summary>
        /// Raw header string passed to Navigate together with the POST body built by Sso; the
        /// trailing CRLF ends the header line.
        /// </summary>
        private const string HttpContentType = "Content-Type: application/x-www-form-urlencoded\r\n";
        /// <summary>
        /// Returned to page script by ILoginScriptObject.Environment; any target other than the
        /// simulation server reports this value.
        /// </summary>
        private const string ScriptReturnLiveEnvironment = "live";
        private const string ScriptReturnSimEnvironment = "sim";
        /// <summary>
        /// Hosted browser major versions below this never get the login page: OnLoad stops before
        /// navigating and ShowTryAgainPanel hides the reload button.
        /// </summary>
        private const int MinimumInternetExplorerVersion = 11;
        #endregion
        #region Fields
        /// <summary>
        /// Caption captured once after InitializeComponent so UpdateMitsEnvironmentUI can rebuild
        /// the title without piling up environment suffixes.
        /// </summary>
        private readonly string _title;
        private readonly Sso _sso;
        /// <summary>
        /// Filled by UpdateTroubleshootLink and opened by the troubleshoot link click.
        /// </summary>
        private string _linkUrl;
        /// <summary>
        /// Script function registered by the page; cleared on every navigation and on dispose so a
        /// later page is never called through an old page's function.
        /// </summary>
        private object _capsLockChangedJSCallback;
        /// <summary>
        /// Last caps lock state reported, so the page callback fires only when the state changes.
        /// </summary>
        private bool _oldCapsLockState;
        /// <summary>
        /// Form size taken in OnLoad before any page-driven resize; ResetSize restores it when the
        /// error panel is shown.
        /// </summary>
        private Size _originalSize;
        private IContainer components;
        private System.Windows.Forms.Timer timerRequestLoginPage;
        private Panel panelContent;
        private System.Windows.Forms.Timer timerLoading;
        private Panel panelChangeConnectionSettings;
        private LinkLabel linkSettings;
        private Panel panelLoading;
        private Label labelLoading;
        private PictureBox pictureBoxLoading;
        private Panel panelTryAgain;
        private Button btnReload;
        private Label lblErrorText;
        private PictureBox pictureBoxError;
        private Label lblButtonGuideText;
        private Label labelHeader;
        private Panel panelMessage;
        private ImageControl pictureBoxLogo;
        private GroupBox groupBoxSeparator;
        private LinkLabel linkTroubleshoot;
        #endregion

        #region Construction and Destruction
        /// <summary>
        /// Initializes a new instance of the LoginWeb class.
        /// </summary>
        public LoginWeb()
            : this(ClientStation.Shell, ClientStation.Log)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LoginWeb class.
        /// </summary>
        /// <param name="shell">The shell.</param>
        /// <param name="log">The log.</param>
        public LoginWeb(IShell shell, ILog log) : base(shell, log)
        {
            // Must run first: it creates the controls and timers, and applies the resource caption
            // that _title reads below.
            InitializeComponent();

            WebBrowser.ScriptErrorsSuppressed = true;
            WebBrowser.AllowWebBrowserDrop = false;
            WebBrowser.IsWebBrowserContextMenuEnabled = false;
            // Page script reaches the form's explicit interface members through this object.
            WebBrowser.ObjectForScripting = new LoginScriptObject(this);
            WebBrowser.ScrollBarsEnabled = false;
            // Checking on focus reports a caps lock change made while another window had focus.
            WebBrowser.GotFocus += WebBrowser_GotFocus;

            _sso = new Sso(shell.Settings);
            _title = Text;
            // Seeds the stored state so the first key press does not fire the callback unless caps
            // lock really changed.
            _oldCapsLockState = Control.IsKeyLocked(Keys.CapsLock);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the System.Windows.Forms.Form and
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Drops the page function before disposal so nothing calls into the script during
            // teardown.
            _capsLockChangedJSCallback = null;

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the authentication token.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string AuthenticationToken { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has been federated.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFederated { get; private set; }

        /// <summary>
        /// Gets or sets the user's login id.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string UserLoginId { get; set; }

        /// <summary>
        /// Lets the credential store script read and write the same value as UserLoginId.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        string ICredentialsStoreScriptObject.UserName
        {
            get => UserLoginId;
            set => UserLoginId = value;
        }

        /// <summary>
        /// Gets or sets the user's password.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user's password should be stored locally.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool StorePassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user is permitted to have the password stored locally.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllowStorePassword { get; set; }

        /// <summary>
        /// Gets or sets the target environment.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string TargetEnvironment { get; set; }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Settings Settings { get; set; }

        /// <summary>
        /// Meaningful when DialogResult is Yes: it tells the caller whether to restart the login
        /// dialog or show the settings dialog.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LoginDialogResult LoginDialogResult { get; private set; }
        #endregion

        #region Event Overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Captured after base.OnLoad so it reflects the laid-out form before the page resizes
            // it.
            _originalSize = Size;

            if (!DesignMode)
            {
                Icon = ClientStation.Resources.GetApplicationIcon();

                //set the animation onto the login working picture box
                pictureBoxLoading.Image = ClientStation.Resources.GetNotificationAnimation(NotificationAnimation.LoginWorking);

                Image image = ClientStation.Resources.GetImage(ImageType.AboutBoxLogo);
                if (image != null)
                {
                    pictureBoxLogo.Image = image;
                }

                // An old browser gets the error panel with reload hidden, and no navigation is
                // attempted.
                if (WebBrowser.Version.Major < MinimumInternetExplorerVersion)
                {
                    ShowTryAgainPanel(SystemIcons.Hand, string.Format(ClientStation.Strings.LoginFatalBrowserTooOld2, WebBrowser.Version.Major, MinimumInternetExplorerVersion), true);
                    return;
                }

                // Settings must be assigned by the caller before the form loads; its Host picks
                // the starting environment.
                TargetEnvironment = Settings.Host;
                UpdateMitsEnvironmentUI();
                NavigateToLoginPage();
            }
        }

        protected override void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            // Errors for the blank page are ignored without cancelling.
            if (e.Url == AboutBlank)
            {
                // Ignore errors for AboutBlank
                return;
            }

            // Cancelling suppresses the browser's own error page; the dialog shows its own panel
            // instead.
            e.Cancel = true;

            Cursor.Current = Cursors.Default;

            switch (e.StatusCode)
            {
                // A 200 status reported here returns with no logging or fallback.
                case 0x000000C8/*HTTP_STATUS_OK (200)*/ :
                    return;
            }

            Log.ErrorFormat("Authentication - Failed to navigate to a SSO login page {0}. Error={1} {2}", e.Url, e.StatusCode, e.StatusCodeText);
            FallbackLoginDialog(SystemIcons.Error, string.Format(ClientStation.Strings.LoginErrorNavigation2, e.StatusCode, e.StatusCodeText));
        }

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            // Sso reads the loaded document to decide validity, state, service type and whether a
            // token is present.
            SsoResponse response = Sso.GetResponse(WebBrowser.Document);
            IsFederated = response.IsFederated;

            if (response.IsValid)
            {
                Log.DebugFormat("Authentication - Valid SSO response received from {0}. State={1}, ServiceType={2}, IsFederated={3}", e.Url, response.State, response.ServiceType, response.IsFederated);

                // When the login service page itself is shown, the overlays and the settings panel
                // are hidden so the page fills the form; the token check below can also apply to
                // the same response.
                if (response.ServiceType == SsoResponseServiceType.Ls)
                {
                    HideSpinner();
                    HideChangeConnectionSettingsPanel();
                }

                // A non-empty token ends the dialog with OK through OnAuthenticationTokenReceived.
                if (!string.IsNullOrEmpty(response.AuthenticationToken))
                {
                    HideSpinner();
                    OnAuthenticationTokenReceived(response.AuthenticationToken);
                }
            }
            else
            {
                // The browser session is ended only for Error and Undefined states; other invalid
                // states keep it.
                if (response.State == SsoResponseState.Error || 
                    response.State == SsoResponseState.Undefined)
                {
                    WebBrowserEx.EndSession();
                }

                Log.ErrorFormat("Authentication - Invalid SSO response received from {0}. State={1}, ServiceType={2}, IsFederated={3}", e.Url, response.State, response.ServiceType, response.IsFederated);
                // replaceContent is false, so an error panel that is already visible keeps its
                // message.
                ShowTryAgainPanel(SystemIcons.Warning, string.Format(ClientStation.Strings.LoginWarningInvalidResponce), false);
            }

            base.OnDocumentCompleted(e);
        }

        protected override void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            // Timers start only when not already running, so redirects within one login sequence
            // do not restart the 60 s timeout; they are stopped by HideSpinner and
            // ShowTryAgainPanel.
            if (!timerLoading.Enabled)
            {
                timerLoading.Start();
            }

            if (!timerRequestLoginPage.Enabled)
            {
                timerRequestLoginPage.Start();
            }

            // A function from the page being left must not be called after navigation.
            _capsLockChangedJSCallback = null;
            base.OnNavigating(e);
        }

        protected override void OnWebBrowserPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnWebBrowserPreviewKeyDown(e);
            // Every key press in the browser rechecks caps lock so the page is told when it
            // toggles.
            CheckCapsLockState();

            // F1 with no modifiers opens context help keyed by this type's name.
            if (e.KeyCode == Keys.F1 &&
                e.Modifiers == Keys.None &&
                Shell != null)
            {
                Type type = GetType();
                Shell.LaunchContextHelp("display=Dalneza.FrontEnd.ClientStation." + type.Name);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Posts the Sso-built form data to the authentication service URL; any exception is logged
        /// and reported as false rather than thrown.
        /// </summary>
        private bool TryNavigate()
        {
            try
            {
                Log.InfoFormat("Authentication - navigating to SSO login page {0}", _sso.AuthenticationServiceUrl);
                Navigate(_sso.AuthenticationServiceUrl, string.Empty, _sso.CreateAuthenticationPostData(), HttpContentType);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Authentication - failed to navigate to SSO login page {0}", _sso.AuthenticationServiceUrl);
                Log.Error($"{nameof(LoginWeb)}.{nameof(TryNavigate)}()", ex);
                return false;
            }

            return true;
        }

        private void NavigateToLoginPage()
        {
            // A navigation that throws is handled like any other failure, through the fallback
            // path.
            if (!TryNavigate())
            {
                FallbackLoginDialog(SystemIcons.Error, string.Format(ClientStation.Strings.LoginFailed));
            }
        }

        /// <summary>
        /// Toggles the environment: the simulation server (case-insensitive match) becomes live,
        /// and any other value becomes the simulation server. The new host, the switched flag and
        /// the reset credentials are then saved through Settings.SetAllSettings.
        /// </summary>
        private void ChangeMitsEnvironment()
        {
            TargetEnvironment = string.Compare(TargetEnvironment, Settings.Constants.SimulationServer, StringComparison.OrdinalIgnoreCase) == 0 ? Settings.Constants.LiveServer : Settings.Constants.SimulationServer;
            Settings.Host = TargetEnvironment;
            Settings.MitsEnvironmentHasBeenSwitched = true;

            UserLoginId = Settings.UserLoginId;
            Password = Settings.Password;
            StorePassword = Settings.StorePassword;

            // The stored password is carried over only when the user chose to store it.
            if (!StorePassword)
            {
                Password = string.Empty;
            }

            Settings.SetAllSettings(); 	// save settings
        }

        private void InvokeCapsLockChangedJSCallback(bool capsLockState)
        {
            // Local copy so the call uses one reference even if the field is cleared meanwhile.
            object handler = _capsLockChangedJSCallback;
            // ReSharper disable once UseNullPropagation
            if (handler != null)
            {
                // An empty member name with InvokeMethod calls the object's default member, which
                // for a script function object runs the function itself, passing the new state.
                handler.GetType().InvokeMember(string.Empty, BindingFlags.InvokeMethod, null, handler, new object[] {capsLockState});
            }
        }

        private void CheckCapsLockState()
        {
            // The field is updated only after the callback runs, and only on a change.
            bool newCapsLockState = Control.IsKeyLocked(Keys.CapsLock);
            if (newCapsLockState != _oldCapsLockState)
            {
                InvokeCapsLockChangedJSCallback(newCapsLockState);
                _oldCapsLockState = newCapsLockState;
            }
        }

        private void OnAuthenticationTokenReceived(string authenticationToken)
        {
            // Callers check for a token first; an empty value here throws.
            if (string.IsNullOrEmpty(authenticationToken))
            {
                throw new ArgumentException("authenticationToken");
            }

            AuthenticationToken = authenticationToken;

            // Setting DialogResult ends a modal ShowDialog with OK, and callers then read
            // AuthenticationToken.
            DialogResult = DialogResult.OK;
            Hide();
        }

        private void EnsureContentIsVisible()
        {
            // Ensure the content is visible, e.g. the TryAgainPanel is not clipped by the height or width of the window
            Size currentSize = ClientRectangle.Size;
            // The size the page document needs, taken from the base form.
            Size requiredSize = GetDocumentSize();

            // With no document size, the form keeps its size.
            if (requiredSize.IsEmpty)
            {
                return;
            }

            // When changing a connection settings visible, the document must also grow
            if (panelChangeConnectionSettings.Visible)
            {
                // The settings panel sits outside the document area, so its height is added to
                // what is needed.
                requiredSize.Height += panelChangeConnectionSettings.Height;
            }

            // Example: client area 400x300, document 500x280, panel visible at 30 high gives
            // 500x310 and a delta of 100x10. A negative delta shrinks the form. The delta is
            // applied to the outer Size so the borders stay as they are.
            Size delta = requiredSize - currentSize;

            if (!delta.IsEmpty)
            {
                Size += delta;

                // Make the form visible within the WorkingArea
                Location = UIHelper.GetCenterScreen(this, Size.Width, Size.Height);
            }
        }

        private void ResetSize()
        {
            Size = _originalSize;
        }

        /// <summary>
        /// The first failure with a configured fallback URL sets the force flag and ends the dialog
        /// with Yes and RestartLoginDialog. When the flag is already set or no fallback URL exists,
        /// the error panel is shown instead.
        /// </summary>
        private void FallbackLoginDialog(Icon icon, string errorText)
        {
            if (!Settings.ForceFallbackAuthenticationServiceUrl && !string.IsNullOrEmpty(Settings.FallbackAuthenticationServiceUrl))
            {
                Settings.ForceFallbackAuthenticationServiceUrl = true;
                LoginDialogResult = LoginDialogResult.RestartLoginDialog;
                DialogResult = DialogResult.Yes;
                return;
            }

            ShowTryAgainPanel(icon, errorText, true);
        }

        private void UpdateMitsEnvironmentUI()
        {
            // Rebuilt from the saved caption, so repeated calls show one environment suffix.
            Text = string.Format("{0} - {1}", _title, StringHelper.GetMitsEnvironmentCaption(TargetEnvironment));
        }

        private void HideSpinner()
        {
            // Hides every overlay so the browser content shows, and stops both timers because
            // loading has succeeded.
            panelContent.Visible = false;
            panelTryAgain.Visible = false;
            panelLoading.Visible = false;
            timerLoading.Stop();
            timerRequestLoginPage.Stop();
        }

        private void HideChangeConnectionSettingsPanel()
        {
            // Resizes only when the panel was actually visible, since hiding it changes the space
            // needed.
            if (panelChangeConnectionSettings.Visible)
            {
                panelChangeConnectionSettings.Visible = false;
                EnsureContentIsVisible();
            }
        }

        private void ShowSpinner()
        {
            // Shows the loading overlay. Stopping timerLoading makes it fire once per sequence,
            // while the 60 s timeout keeps running.
            panelContent.Visible = true;
            panelTryAgain.Visible = false;
            panelLoading.Visible = true;
            panelChangeConnectionSettings.Visible = true;
            ShowTroubleshootLink(false);
            timerLoading.Stop();
        }

        private void ShowTroubleshootLink(bool visible)
        {
            linkTroubleshoot.Visible = visible;
        }

        private void UpdateTroubleshootLink()
        {
            var info = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.TroubleshootLogin);

            string linkText = ContactPointHelper.LinkText(info);
            _linkUrl = ContactPointHelper.LinkUrl(info);

            // The link is shown only when both its text and its URL are available.
            if (string.IsNullOrEmpty(linkText) || string.IsNullOrEmpty(_linkUrl))
            {
                ShowTroubleshootLink(false);
                return;
            }

            ShowTroubleshootLink(true);
            linkTroubleshoot.Text = linkText;
            _linkUrl = ContactPointHelper.LinkUrl(info);
        }

        private void ShowTryAgainPanel(Icon icon, string errorText, bool replaceContent)
        {
            // With replaceContent false, an error panel that is already visible keeps its first
            // message.
            if (!replaceContent)
            {
                if (panelTryAgain.Visible)
                {
                    return;
                }
            }

            // Navigation is stopped and the original size restored before the panel is laid out.
            StopNavigate();
            ResetSize();

            panelContent.Visible = true;
            panelTryAgain.Visible = true;
            panelLoading.Visible = false;
            panelChangeConnectionSettings.Visible = true;

            UpdateTroubleshootLink();

            pictureBoxError.Image = icon.ToBitmap();
            pictureBoxError.SizeMode = PictureBoxSizeMode.StretchImage;
            lblErrorText.Text = errorText;

            // An old browser cannot load the page, so no retry is offered.
            if (WebBrowser.Version.Major < MinimumInternetExplorerVersion)
            {
                // The installed browser is too old to show the login page, so don't try again
                btnReload.Visible = false;
                lblButtonGuideText.Visible = false;
            }
            else
            {
                lblButtonGuideText.Text = ClientStation.Strings.LoginTryAgain;
                btnReload.Visible = true;
                btnReload.Focus();
            }

            // Both timers are stopped so neither the spinner nor the timeout fires over the error
            // panel.
            timerLoading.Stop();
            timerRequestLoginPage.Stop();
        }

        private void ResetPanels()
        {
            // Returns to a blank state before a retry; the spinner appears only after timerLoading
            // fires.
            panelContent.Visible = false;
            panelTryAgain.Visible = false;
            panelLoading.Visible = false;
            panelChangeConnectionSettings.Visible = true;
            ShowTroubleshootLink(false);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Fires 60 s after the first navigation of a sequence if neither HideSpinner nor the error
        /// panel stopped it.
        /// </summary>
        private void timerRequestLoginPage_Tick(object sender, EventArgs e)
        {
            StopNavigate();

            timerRequestLoginPage.Stop();

            Log.ErrorFormat("Authentication - Page load timeout navigating to the SSO login page. Timeout={0}", timerRequestLoginPage.Interval);

            // A timeout goes through the same fallback path as navigation errors.
            FallbackLoginDialog(SystemIcons.Warning, string.Format(ClientStation.Strings.LoginWarningTimeout));
        }

        private void timerLoading_Tick(object sender, EventArgs e)
        {
            // Guards against a tick arriving after the timer was stopped.
            if (timerLoading.Enabled)
            {
                ShowSpinner();
            }
        }
        
        private void linkSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Yes with ShowSettingsDialog tells the caller to open settings.
            LoginDialogResult = LoginDialogResult.ShowSettingsDialog;
            DialogResult = DialogResult.Yes;
        }

        private void linkTroubleshoot_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens _linkUrl through the shell, so the system's default handler for the URL
            // handles it.
            Process p = new Process
            {
                StartInfo =
                {
                    UseShellExecute = true,
                    FileName = _linkUrl
                }
            };
            p.Start();
        }

        private void WebBrowser_GotFocus(object sender, EventArgs e)
        {
            CheckCapsLockState();
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            ResetPanels();
            // Clearing the force flag lets the next failure switch to the fallback URL again.
            Settings.ForceFallbackAuthenticationServiceUrl = false;
            NavigateToLoginPage();
        }

        void IWebBrowserScriptObject.SetSize(int width, int height, bool centerToParent)
        {
            // Don't allow changing size if you are trying to print an error message
            if (panelTryAgain.Visible)
            {
                return;
            }

            SetSize(width, height);

            if (centerToParent)
            {
                Location = UIHelper.GetCenterScreen(this, Size.Width, Size.Height);
            }
        }

        /// <summary>
        /// Gets caps lock state
        /// </summary>
        bool IChangePasswordScriptObject.IsCapsLockOn
        {
            get { return Control.IsKeyLocked(Keys.CapsLock); }
        }

        /// <summary>
        /// attaches a caps lock changed handler
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        bool IChangePasswordScriptObject.AttachCapsLockChangedJSCallback(object handler)
        {
            // Stores the page function for CheckCapsLockState; it is always accepted.
            _capsLockChangedJSCallback = handler;
            return true;
        }

        bool ILoginScriptObject.SwitchEnvironment()
        {
            // Saves the toggled environment, then ends the dialog so the caller restarts login
            // against the new host.
            ChangeMitsEnvironment();
            LoginDialogResult = LoginDialogResult.RestartLoginDialog;
            DialogResult = DialogResult.Yes;
            return true;
        }

        bool ILoginScriptObject.ShowSettingsDialog()
        {
            LoginDialogResult = LoginDialogResult.ShowSettingsDialog;
            DialogResult = DialogResult.Yes;
            return true;
        }

        /// <summary>
        /// Gets the environment
        /// </summary>
        string ILoginScriptObject.Environment
        {
            // Uses ==, an exact case-sensitive match, so any other value reports live.
            get { return TargetEnvironment == Settings.Constants.SimulationServer ? ScriptReturnSimEnvironment : ScriptReturnLiveEnvironment; }
        }

        bool ILoginScriptObject.HideChangeConnectionSettingsPanel()
        {
            HideChangeConnectionSettingsPanel();
            return true;
        }

        bool ICredentialsStoreScriptObject.PersistPassword()
        {
            // Returns true with no further action.
            return true;
        }

        /// <summary>
        /// Timer intervals set here: 60000 ms for the page-load timeout and 1000 ms before the
        /// spinner. The layout and text come from resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginWeb));
            this.timerRequestLoginPage = new System.Windows.Forms.Timer(this.components);
            this.panelContent = new System.Windows.Forms.Panel();
            this.panelLoading = new System.Windows.Forms.Panel();
            this.labelLoading = new System.Windows.Forms.Label();
            this.pictureBoxLoading = new System.Windows.Forms.PictureBox();
            this.panelTryAgain = new System.Windows.Forms.Panel();
            this.pictureBoxLogo = new Dalneza.FrontEnd.ClientStation.Controls.ImageControl();
            this.panelMessage = new System.Windows.Forms.Panel();
            this.lblErrorText = new System.Windows.Forms.Label();
            this.lblButtonGuideText = new System.Windows.Forms.Label();
            this.pictureBoxError = new System.Windows.Forms.PictureBox();
            this.btnReload = new System.Windows.Forms.Button();
            this.groupBoxSeparator = new System.Windows.Forms.GroupBox();
            this.labelHeader = new System.Windows.Forms.Label();
            this.timerLoading = new System.Windows.Forms.Timer(this.components);
            this.panelChangeConnectionSettings = new System.Windows.Forms.Panel();
            this.linkSettings = new System.Windows.Forms.LinkLabel();
            this.linkTroubleshoot = new System.Windows.Forms.LinkLabel();
            this.panelContent.SuspendLayout();
            this.panelLoading.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoading)).BeginInit();
            this.panelTryAgain.SuspendLayout();
            this.panelMessage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxError)).BeginInit();
            this.panelChangeConnectionSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerRequestLoginPage
            // 
            this.timerRequestLoginPage.Interval = 60000;
            this.timerRequestLoginPage.Tick += new System.EventHandler(this.timerRequestLoginPage_Tick);
            // 
            // panelContent
            // 
            this.panelContent.BackColor = System.Drawing.SystemColors.Window;
            this.panelContent.Controls.Add(this.panelLoading);
            this.panelContent.Controls.Add(this.panelTryAgain);
            resources.ApplyResources(this.panelContent, "panelContent");
            this.panelContent.Name = "panelContent";
            // 
            // panelLoading
            // 
            resources.ApplyResources(this.panelLoading, "panelLoading");
            this.panelLoading.Controls.Add(this.labelLoading);
            this.panelLoading.Controls.Add(this.pictureBoxLoading);
            this.panelLoading.Name = "panelLoading";
            // 
            // labelLoading
            // 
            resources.ApplyResources(this.labelLoading, "labelLoading");
            this.labelLoading.Name = "labelLoading";
            // 
            // pictureBoxLoading
            // 
            resources.ApplyResources(this.pictureBoxLoading, "pictureBoxLoading");
            this.pictureBoxLoading.Name = "pictureBoxLoading";
            this.pictureBoxLoading.TabStop = false;
            // 
            // panelTryAgain
            // 
            this.panelTryAgain.Controls.Add(this.pictureBoxLogo);
            this.panelTryAgain.Controls.Add(this.panelMessage);
            this.panelTryAgain.Controls.Add(this.groupBoxSeparator);
            this.panelTryAgain.Controls.Add(this.labelHeader);
            resources.ApplyResources(this.panelTryAgain, "panelTryAgain");
            this.panelTryAgain.Name = "panelTryAgain";
            // 
            // pictureBoxLogo
            // 
            resources.ApplyResources(this.pictureBoxLogo, "pictureBoxLogo");
            this.pictureBoxLogo.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
            this.pictureBoxLogo.ImageAlignment = System.Drawing.ContentAlignment.MiddleRight;
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.TabStop = false;
            // 
            // panelMessage
            // 
            resources.ApplyResources(this.panelMessage, "panelMessage");
            this.panelMessage.BackColor = System.Drawing.SystemColors.Window;
            this.panelMessage.Controls.Add(this.lblErrorText);
            this.panelMessage.Controls.Add(this.lblButtonGuideText);
            this.panelMessage.Controls.Add(this.pictureBoxError);
            this.panelMessage.Controls.Add(this.btnReload);
            this.panelMessage.Name = "panelMessage";
            // 
            // lblErrorText
            // 
            resources.ApplyResources(this.lblErrorText, "lblErrorText");
            this.lblErrorText.Name = "lblErrorText";
            // 
            // lblButtonGuideText
            // 
            resources.ApplyResources(this.lblButtonGuideText, "lblButtonGuideText");
            this.lblButtonGuideText.Name = "lblButtonGuideText";
            // 
            // pictureBoxError
            // 
            resources.ApplyResources(this.pictureBoxError, "pictureBoxError");
            this.pictureBoxError.Name = "pictureBoxError";
            this.pictureBoxError.TabStop = false;
            // 
            // btnReload
            // 
            resources.ApplyResources(this.btnReload, "btnReload");
            this.btnReload.Name = "btnReload";
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // groupBoxSeparator
            // 
            resources.ApplyResources(this.groupBoxSeparator, "groupBoxSeparator");
            this.groupBoxSeparator.Name = "groupBoxSeparator";
            this.groupBoxSeparator.TabStop = false;
            // 
            // labelHeader
            // 
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.Name = "labelHeader";
            // 
            // timerLoading
            // 
            this.timerLoading.Interval = 1000;
            this.timerLoading.Tick += new System.EventHandler(this.timerLoading_Tick);
            // 
            // panelChangeConnectionSettings
            // 
            this.panelChangeConnectionSettings.Controls.Add(this.linkSettings);
            this.panelChangeConnectionSettings.Controls.Add(this.linkTroubleshoot);
            resources.ApplyResources(this.panelChangeConnectionSettings, "panelChangeConnectionSettings");
            this.panelChangeConnectionSettings.Name = "panelChangeConnectionSettings";
            // 
            // linkSettings
            // 
            resources.ApplyResources(this.linkSettings, "linkSettings");
            this.linkSettings.Name = "linkSettings";
            this.linkSettings.TabStop = true;
            this.linkSettings.UseCompatibleTextRendering = true;
            this.linkSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSettings_LinkClicked);
            // 
            // linkTroubleshoot
            // 
            resources.ApplyResources(this.linkTroubleshoot, "linkTroubleshoot");
            this.linkTroubleshoot.Name = "linkTroubleshoot";
            this.linkTroubleshoot.TabStop = true;
            this.linkTroubleshoot.UseCompatibleTextRendering = true;
            this.linkTroubleshoot.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkTroubleshoot_LinkClicked);
            // 
            // LoginWeb
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelContent);
            this.Controls.Add(this.panelChangeConnectionSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LoginWeb";
            this.ShowIcon = true;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Controls.SetChildIndex(this.panelChangeConnectionSettings, 0);
            this.Controls.SetChildIndex(this.panelContent, 0);
            this.panelContent.ResumeLayout(false);
            this.panelLoading.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoading)).EndInit();
            this.panelTryAgain.ResumeLayout(false);
            this.panelMessage.ResumeLayout(false);
            this.panelMessage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxError)).EndInit();
            this.panelChangeConnectionSettings.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        DialogResult ILoginForm.ShowDialog()
        {
            // Shows the form modally and returns the DialogResult set by the handlers above.
            return ShowDialog();
        }

        void IWebBrowserScriptObject.Hide()
        {
            Hide();
        }

        void IWebBrowserScriptObject.Show()
        {
            // base.Show shows the form modelessly through the inherited Show.
            base.Show();
        }

        void IWebBrowserScriptObject.Close()
        {
            // Lets page script close the form.
            Close();
        }
	}
}
