/*
 * Shows a modal dialog that warns the user the required .NET runtime is missing and offers to
 * download and install it, get it through Microsoft Update, skip, or close. The constructor builds
 * a DotNetBuggerLogic from the injected settings, state logic and download helper, and subscribes
 * to its success, failure, progress and Microsoft Update events. OnLoad builds the message from
 * Serious, DaysLeft and whether the user is an administrator. The download click runs Download and
 * then Install on the UI thread, and the installation outcome arrives through the events, which
 * are marshalled back with Invoke when needed. Serious replaces the skip path with close or
 * restart, and OnClosing turns an unset or Serious cancel result into Abort.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.DialogsLogic;
using Dalneza.FrontEnd.ClientStation.ExtensionMethods;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Dalneza.FrontEnd.ClientStation.ShellExtensions;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    internal partial class DotNetBugger : Form
    {
        /// <summary>
        /// Stays Default unless the installation-succeeded handler runs, which sets
        /// DotNetSuccessfullyInstalled.
        /// </summary>
        public enum DotNetBuggerDialogResult
        {
            Default,
            DotNetSuccessfullyInstalled
        }

        #region Fields (7) 

        private readonly IDotNetBuggerStateLogic _dotNetBuggerStateLogic;
        /// <summary>
        /// Counts busy-timer ticks; it only grows and is wrapped into the bar's 0-99 range in
        /// TimerBusyTick.
        /// </summary>
        private int _timerValue;
        private readonly DotNetBuggerLogic _dotNetBuggerLogic;

        #endregion Fields 


        #region Constructors (1) 

        /// <summary>
        /// The logic events are subscribed before InitializeComponent; every handler touches
        /// controls, so no download or install may be started before construction finishes.
        /// </summary>
        public DotNetBugger(IDotNetBuggerStateLogic dotNetBuggerStateLogic, IShellSettings settings, IDownloadHelper downloadhelper)
        {
            _dotNetBuggerStateLogic = dotNetBuggerStateLogic;
            _dotNetBuggerLogic = new DotNetBuggerLogic(settings, _dotNetBuggerStateLogic, downloadhelper);
            _dotNetBuggerLogic.InstallationSucceeded += DotNetInstallationSucceeded;
            _dotNetBuggerLogic.InstallationFailed += DotNetInstallationFailed;
            _dotNetBuggerLogic.ProgressUpdated += OnProgressUpdated;
            _dotNetBuggerLogic.DownloadingFromMicrosoftUpdate += OnDownloadingFromMicrosoftUpdate;

            InitializeComponent();
        }

        #endregion Constructors 

        #region Properties (3) 

        /// <summary>
        /// When true, skip is hidden and close is shown, a Cancel result becomes Abort on closing,
        /// and the Serious text variants are used.
        /// </summary>
        public bool Serious 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Negative values are clamped, so -3 is stored as 0; the value is formatted into the body
        /// text in OnLoad, so it must be set before the dialog is shown.
        /// </summary>
        public int DaysLeft 
        { 
            get
            {
                return _daysLeft;
            }
            set 
            {
                _daysLeft = Math.Max(value, 0);
            } 
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DotNetBuggerDialogResult Result 
        { 
            get; 
            private set; 
        }

        #endregion Properties 

        #region Methods (15) 

        // Protected Methods (4) 

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            Icon = ClientStation.Resources.GetApplicationIcon();

            // The window title is replaced only when the resource string is non-empty; otherwise
            // the designer title stays.
            string applicationName = ClientStation.Resources.GetString("Application_Name");
            if (!string.IsNullOrEmpty(applicationName))
            {
                Text = applicationName;
            }
            _timerBusy.Enabled = false;

            string messageText = Serious ? Strings.DotNetSeriousHeader : Strings.DotNetHeader;

            _btnDownload.ElevationRequired();

            // Without UAC a non-administrator cannot elevate, so only administrators see the
            // download button; with UAC it stays visible.
            if (!_dotNetBuggerLogic.SystemSupportsUserAccountControl())
            {
                _btnDownload.Visible = _dotNetBuggerLogic.IsAdministator();
            }


            // Administrators get the days-left text plus an extra paragraph; other users get only
            // the days-left text.
            if (_dotNetBuggerLogic.IsAdministator())
            {
                messageText += Environment.NewLine + Environment.NewLine;
                messageText += string.Format(Strings.DotNetBodyAdmin1, _daysLeft);
                messageText += Environment.NewLine + Environment.NewLine;
                messageText += Strings.DotNetBodyExtraAdmin;
            }
            else
            {
                messageText += Environment.NewLine + Environment.NewLine;
                messageText += string.Format(Strings.DotNetBodyUser1, _daysLeft);
            }

            _txtMessage.Text = messageText;
            // Clears any selection and puts the caret at the start of the read-only message.
            _txtMessage.Select(0, 0);

            // SetTexts reads the button captions, which InitializeComponent has already loaded
            // from resources.
            SetTexts();
            
            _btnSkip.Visible = !Serious;

            _linkLabelDownload.Text = Strings.DotNetMicrosoftDownloadLink;

            base.OnLoad(e);
        }

        private bool firstTime = true;

        protected override void OnActivated(EventArgs e)
        {
            // Only the first activation checks for support; the flag is cleared before the message
            // box appears, so the reactivation after it closes does not show it again.
            if (firstTime && !_dotNetBuggerLogic.IsDotNet462Supported())
            {
                firstTime = false;

                UserMessageBox.Show (this, Strings.DotNet462NotSupported, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            firstTime = false;
            base.OnActivated(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is refused while the installer runs, whichever button or path requested it.
            if (_dotNetBuggerLogic.IsInstallProcessRunning())
            {
                e.Cancel = true;
            }
            else
            {
                // && binds tighter than ||, so an unset result, or a Cancel when Serious, becomes
                // Abort, which is what the close button gives; a non-Serious skip keeps Cancel.
                if (DialogResult == DialogResult.None || 
                    DialogResult == DialogResult.Cancel && Serious)
                {
                    DialogResult = DialogResult.Abort;
                }
            }
            base.OnClosing(e);
        }

        // Private Methods (11) 

        

        private int _daysLeft;
        private void BtnCancelClick(object sender, EventArgs e)
        {
            _dotNetBuggerLogic.CancelDownload();
        }

        private void BtnCloseClick(object sender, EventArgs e)
        {
             Close();
        }

        /// <summary>
        /// Download runs synchronously on the UI thread, so the controls are switched to download
        /// mode first, and progress repaints through OnProgressUpdated.
        /// </summary>
        private void BtnDownloadClick(object sender, EventArgs e)
        {
            Cursor = Cursors.AppStarting;
            _btnDownload.Visible = false;
            _linkLabelDownload.Visible = false;
            _progressBar.Visible = true;
            _btnSkip.Visible = false;
            _btnCancel.Visible = true;

            _lblAction.Text = Strings.DotNetDownloading;

            try
            {
        
                DotNetDownloadResult result;

                result = _dotNetBuggerLogic.Download();

                switch (result)
                {
                    case DotNetDownloadResult.Success:
                        _progressBusy.Visible = true;
                        _lblAction.Text = Strings.DotNetInstalling;

                        _dotNetBuggerLogic.Install();

                        // The other possible outcomes of the installation are handled
                        // in the events for installation success and installation failure
                        break;

                    case DotNetDownloadResult.Failed:
                    // Any result other than Success lands here; only Failed shows an error, and
                    // every case restores the start texts and buttons.
                    default:
                        if (result == DotNetDownloadResult.Failed)
                        {
                            UserMessageBox.Show (this, Strings.DotNetDownloadFailed, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        SetTexts();

                        // Uses the same rule as OnLoad: the button is offered when UAC is present
                        // or the user is an administrator.
                        _btnDownload.Visible = _dotNetBuggerLogic.SystemSupportsUserAccountControl() || _dotNetBuggerLogic.IsAdministator();
                        _linkLabelDownload.Visible = true;
                        break;
                }        
            }
            finally
            {
                // Runs even if Download or Install throws, so the progress bars and cancel button
                // are always hidden again and skip or close matches Serious.
                _progressBar.Visible = false;
                _progressBusy.Visible = false;
                _btnSkip.Visible = !Serious;
                _btnClose.Visible = Serious;
                _btnCancel.Visible = false;
            }

            Cursor = Cursors.Default;
        }

        private void BtnSkipClick(object sender, EventArgs e)
        {
             Close();
        }

        private void LinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            _dotNetBuggerLogic.InstallFromMicrosoftUpdate();

            Cursor = Cursors.Default;
        }

        private void TimerBusyTick(object sender, EventArgs e)
        {
            _timerValue++;                       // Update elapsed time.
            // For example, after 250 ticks the bar shows 50.
            _progressBusy.Value = _timerValue % 100;
        }

        private void DotNetInstallationSucceeded(object sender, EventArgs e)
        {
            // The logic may raise this from another thread; it is re-invoked on the UI thread with
            // the same arguments, and the off-thread call returns.
            if (InvokeRequired)
            {
                Invoke(new EventHandler(DotNetInstallationSucceeded), new[] { sender, e });
                return;
            }

            UserMessageBox.Show (this,
                                 Strings.DotNetSuccessfullyInstalled,
                                 MessageBoxButtons.OK, 
                                 MessageBoxIcon.Information);
            // DialogResult is set to OK before Close, so OnClosing, which only rewrites None or
            // Serious Cancel, leaves it unchanged.
            DialogResult = DialogResult.OK;
            Result = DotNetBuggerDialogResult.DotNetSuccessfullyInstalled;
            Close();
        }

        private void DotNetInstallationFailed(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler(DotNetInstallationFailed), new [] { sender, e });
                return;
            }

            UserMessageBox.Show (this, Strings.DotNetUnsuccessfullyInstalled, MessageBoxButtons.OK, MessageBoxIcon.Error);

            SetTexts();

            // Unlike OnLoad, the download button is shown again after a failure whatever the
            // user's rights.
            _btnDownload.Visible = true;
            _linkLabelDownload.Visible = true;
        }

        // Logic for progress update during downloading is here because we need 
        // to see progress of download
        private void OnProgressUpdated(object sender, FileDownloadProgressEventArgs e)
        {
            // The range is reset from each event's total, and DoEvents pumps pending messages so
            // the bar repaints and a cancel click can be handled during the synchronous download.
            _progressBar.Minimum = 0;
            _progressBar.Maximum = e.Total;
            _progressBar.Value = e.Current;
            Application.DoEvents();
        }

        private void OnDownloadingFromMicrosoftUpdate(object sender, EventArgs e)
        {
            // An ampersand marks a mnemonic in button text, so "&Skip" becomes "Skip" before it is
            // quoted in the label.
            string btnRestartText = _btnRestart.Text.Replace("&", "");
            string btnSkipText = _btnSkip.Text.Replace("&", "");

            // Serious offers restart, whose button returns Retry, in place of skip; download and
            // close are hidden.
            _btnRestart.Visible = Serious;
            _btnDownload.Visible = false;
            _btnSkip.Visible = !Serious;
            _btnClose.Visible = false;
            
            if (Serious)
            {
                _lblAction.Text = string.Format(Strings.DotNetSeriousGettingFromMicrosoftUpdate1, btnRestartText);
            }
            else
            {
                _lblAction.Text = string.Format(Strings.DotNetGettingFromMicrosoftUpdate1, btnSkipText);
            }
        }

        /// <summary>
        /// Chooses among four action texts by Serious and by whether download is possible
        /// (administrator or UAC); for example, a Serious dialog for a non-administrator without
        /// UAC names only the close button.
        /// </summary>
        private void SetTexts()
        {
            string btnDownloadText = _btnDownload.Text.Replace("&", "");
            string btnSkipText = _btnSkip.Text.Replace("&", "");
            string btnCloseText = _btnClose.Text.Replace("&", "");

            if (Serious)
            {
                if (_dotNetBuggerLogic.IsAdministator() || _dotNetBuggerLogic.SystemSupportsUserAccountControl())
                {
                    _lblAction.Text = string.Format(Strings.DotNetSeriousActionAdmin2, btnDownloadText, btnCloseText);
                }
                else
                {
                    _lblAction.Text = string.Format(Strings.DotNetSeriousActionUser1, btnCloseText);
                }
            }
            else
            {
                if (_dotNetBuggerLogic.IsAdministator() || _dotNetBuggerLogic.SystemSupportsUserAccountControl())
                {
                    _lblAction.Text = string.Format(Strings.DotNetActionAdmin2, btnDownloadText, btnSkipText);
                }
                else
                {
                    _lblAction.Text = string.Format(Strings.DotNetActionUser1, btnSkipText);
                }
            }

        }

        #endregion Methods 
    }
}
