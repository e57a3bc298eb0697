/*
 * A modal Windows Forms dialog that lists pending module and resource updates together with
 * release notes, downloads and installs them through ModuleUpdateLogic, and reports through
 * RestartApplication and UpdatesSkipped what the caller should do next. Loading the form navigates
 * the embedded browser to about:blank. When that load completes, the handler fetches the update
 * counts, turns an XML summary into HTML with an XSLT sheet, writes it into the browser and may
 * start downloading on its own. ModuleUpdateLogic then raises progress and status events.
 * UpdateStatusChanged reacts to them by refreshing the buttons through UpdateUIState, starting the
 * install once the download is done and finishing in OnInstallCompleted. The static helpers decide
 * whether release notes are shown and read the highest release note id from a server connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Dalneza.FrontEnd.ClientStation.DialogsLogic;
using Dalneza.FrontEnd.ClientStation.Resources;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// Summary description for NewUpdates.
    /// </summary>
    internal class NewUpdates : Form
    {
        #region private readonly fields

        /// <summary>
        /// Persisted preferences that this dialog reads and writes: the auto-install choice, the id
        /// of the last release note shown, and the environment-switch flag that makes an upgrade
        /// mandatory.
        /// </summary>
        private readonly IShellSettings _shellSettings;
        /// <summary>
        /// Supplies the update counts, the downloadable files and the module items. Every file list
        /// built here keeps only entries whose IsUpdateRequired is true.
        /// </summary>
        private readonly IModuleHandler _moduleHandler;
        /// <summary>
        /// May be null. CreateReleaseNoteHtml and ShouldReleaseNotesBeDisplayed both check for null
        /// before they read it.
        /// </summary>
        private readonly ReleaseNoteList _releaseNoteList;

        #endregion

        #region private formerly static fields

        /// <summary>
        /// Runs the download and install and raises the events handled further down. Its
        /// UpdateStatus is the value that UpdateUIState, UpdateUIHeading, UpdateStatusText and
        /// UpdateStatusChanged all switch on. Dispose sets it to null after removing the handlers.
        /// </summary>
        private ModuleUpdateLogic _updateLogic;

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by the first call to ExpandDialog so that later calls keep the size the user may
        /// have dragged the window to.
        /// </summary>
        private bool _sizeChanged;
        /// <summary>
        /// True when the module handler reports a mandatory upgrade or the environment has been
        /// switched. It swaps Later for Cancel, changes the heading wording and makes OnClosing
        /// force RestartApplication.
        /// </summary>
        private bool _mustUpgrade;
        /// <summary>
        /// Filled in webBrowser_DocumentCompleted. A value of zero or less puts the dialog in
        /// release-notes-only mode, and the value also sets the progress bar maximums.
        /// </summary>
        private int _filesToUpdate;
        private HtmlDocument _document;
        /// <summary>
        /// Loaded from settings in NewUpdates_Load and raised by CreateReleaseNoteHtml.
        /// UpdateReleaseNoteId writes it back, but only when it is positive.
        /// </summary>
        private int _lastReleaseNoteId;
        /// <summary>
        /// Reported by GetFileUpdateInfo. When true it forces RestartApplication after install even
        /// if none of the updated files is loaded in this process.
        /// </summary>
        private bool _forceRestartAfterInstall;
        /// <summary>
        /// Kept in a field so the handler attached to the browser's DOM document stays referenced
        /// for the life of the form.
        /// </summary>
        private DocHostUIHandler _uiHandler;
        /// <summary>
        /// Shared between btnBreak_Click and the download event handlers. The button only sets it;
        /// the next progress or downloaded event turns it into e.Cancel, and the InteruptedByUser
        /// status clears it so a retry can run.
        /// </summary>
        private bool _breakClicked;
        #endregion

        #region UI controls

        private Container components;
        private Label lblReleaseNotes;
        private Button btnContinue;
        private Button btnDownload;
        private Button btnInstall;
        private Button btnLater;
        private CheckBox chkDownload;
        private Button btnRestart;
        private Button btnBreak;
        private Button btnReTry;
        private Button btnCancel;
        private ProgressBar progressBarFile;
        private Label labelUpdateStatus;
        private Panel panelReleaseNotesUpdateInfo;
        private Panel panelUpdateInfo;
        private Button btnClose;
        private Label lblHeading;
        private Label lblTitle;
        private Button btnDetails;
        private GroupBox grpSeparator;
        private ProgressBar progressBarTot;
        private WebBrowser webBrowser;
        private Panel panelUpdateSummary;

        private ProgressBar progressBarPreparing;
        private Label labelPreparingUpdates;

        #endregion

        #region Properties

        /// <summary>
        /// Set to true by OnInstallCompleted when a restart is forced or an updated file is loaded
        /// here, and always by OnClosing when the upgrade is mandatory.
        /// </summary>
        public bool RestartApplication { get; private set; }
        /// <summary>
        /// Set only by btnLater_Click, so dismissing the dialog with Cancel or Escape in mandatory
        /// mode leaves it false.
        /// </summary>
        public bool UpdatesSkipped { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Kept for the designer. The auto-scale settings are applied after InitializeComponent so
        /// that they take effect on the fully built control tree.
        /// </summary>
        protected NewUpdates()
        {
            InitializeComponent();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// The shell supplies both the settings and the module handler. The same DownloadHelper
        /// instance goes to ModuleUpdateLogic directly and through the VersionHandler, so both work
        /// through one helper.
        /// </summary>
        public NewUpdates(ReleaseNoteList releaseNoteList, Shell shell)
            : this()
        {
            _shellSettings = shell.ShellSettings;
            _moduleHandler = shell.Modules;
            _releaseNoteList = releaseNoteList;

            var helper = new DownloadHelper();
            _updateLogic = new ModuleUpdateLogic(shell, false, helper, new FileHelperMonostate(),
                                                 new VersionHandler(helper));
            // These four subscriptions are the only path by which download and install progress
            // reach the UI. Dispose removes exactly these four.
            _updateLogic.FileDownloadProgress += FileDownloadProgress;
            _updateLogic.FileDownloaded += FileDownloaded;
            _updateLogic.FileInstalled += FileInstalled;
            _updateLogic.UpdateStatusChanged += UpdateStatusChanged;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Handlers are removed before the reference is dropped, so a still-running update
                // object cannot call back into a disposed form.
                if (_updateLogic != null)
                {
                    _updateLogic.FileDownloadProgress -= FileDownloadProgress;
                    _updateLogic.FileDownloaded -= FileDownloaded;
                    _updateLogic.FileInstalled -= FileInstalled;
                    _updateLogic.UpdateStatusChanged -= UpdateStatusChanged;
                    _updateLogic = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds an XML document whose root is update. It holds releasenote elements (header and
        /// body) first and then one upgrade element per file that needs updating, and transforms it
        /// with Update.xsl into the HTML shown in the browser. As a side effect it advances
        /// _lastReleaseNoteId.
        /// </summary>
        private string CreateReleaseNoteHtml()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<update/>");

            // Set only on the path where no release note id was stored yet. It switches on the
            // second, module-filtered pass below.
            bool foundNewReleaseNote = false;

            if (_releaseNoteList != null)
            {
                foreach (ReleaseNoteInfo note in _releaseNoteList)
                {
                    // With a stored id above zero, every note in the list is appended with no
                    // filtering by id, and the loop below only raises _lastReleaseNoteId to the
                    // highest id seen. Example: stored 5 and notes 7, 3, 9 gives three notes and a
                    // final id of 9.
                    if (_lastReleaseNoteId > 0)
                    {
                        XmlElement element = doc.CreateElement("releasenote");
                        doc.DocumentElement.AppendChild(element);

                        XmlElement subelement = doc.CreateElement("header");
                        subelement.InnerText = note.HeaderText;
                        element.AppendChild(subelement);
                        subelement = doc.CreateElement("body");
                        subelement.InnerText = note.BodyText;
                        element.AppendChild(subelement);
                    }

                    int id = note.Id;
                    // With no stored id, no note is appended in this loop. The first note's id is
                    // recorded (not the maximum), and the loop stops. Example: notes 7, 3, 9 give
                    // _lastReleaseNoteId 7 and hand over to the filtered pass.
                    if (_lastReleaseNoteId == 0)
                    {
                        foundNewReleaseNote = true;
                        _lastReleaseNoteId = id;
                        break;
                    }
                    else if (id > _lastReleaseNoteId)
                    {
                        _lastReleaseNoteId = id;
                    }
                }

                /* Only release notes for "applications" that the user does have installed MITS10 applications. 
                 * For example release notes for modul "RfsCousDiveing" will not be displayed if there not 
                 * installed any applications on this computer that use RfsCousDiveing */
                if (foundNewReleaseNote)
                {
                    // The filtered pass appends a note only when its module item exists and still
                    // needs an update, so notes for modules not present here are left out.
                    foreach (ReleaseNoteInfo note in _releaseNoteList)
                    {
                        object moduleItemId = note.ModuleItemId;
                        // Notes with no module item (DBNull) are skipped in this pass, because
                        // they cannot be matched to an installed module.
                        if (moduleItemId != DBNull.Value)
                        {
                            var id = Convert.ToInt32(moduleItemId);
                            var moduleItem = _moduleHandler.GetModuleItem(id);
                            if (moduleItem != null && moduleItem.IsUpdateRequired)
                            {
                                XmlElement element = doc.CreateElement("releasenote");
                                doc.DocumentElement.AppendChild(element);

                                XmlElement subelement = doc.CreateElement("header");
                                subelement.InnerText = note.HeaderText;
                                element.AppendChild(subelement);
                                subelement = doc.CreateElement("body");
                                subelement.InnerText = note.BodyText;
                                element.AppendChild(subelement);
                            }
                        }
                    }
                }
            }

            // Sorted by display name so that the upgrade rows come out in a stable alphabetical
            // order, whatever order the module handler uses.
            IEnumerable<IDownloadableFile> files = _moduleHandler.ModuleFiles.Where(f => f.IsUpdateRequired).OrderBy(f => f.DisplayName);

            foreach (IDownloadableFile file in files)
            {
                XmlElement element = doc.CreateElement("upgrade");
                doc.DocumentElement.AppendChild(element);
                element.SetAttribute("name", file.DisplayName); // Filename or Resource Name (Resource_en-US.xml)
                element.SetAttribute("modulename", file.ModuleName); // Application Name or Resource Name (FilBasApplication, Language)
                element.SetAttribute("localversion", file.LocalVersion.ToString()); // Current Version
                element.SetAttribute("latestversion", file.LatestVersion.ToString()); // New Version
                // The attribute values are the literal strings True and False, which the
                // stylesheet compares against.
                element.SetAttribute("resource", file.ModuleTypeId == ClientModuleType.Resource ? "True" : "False"); // Is it a resource file
                element.SetAttribute("filestate", file.FileState.ToString());
                element.SetAttribute("filename", file.FileName);
            }

            // The localized strings are passed as XSLT parameters with an empty namespace, so the
            // stylesheet gets its labels in the user's language.
            var parameters = new XsltArgumentList();
            #region Translations
            parameters.AddParam("NewUpdateModuleMissing", "", Resources.Shell.Strings.NewUpdateModuleMissing);
            parameters.AddParam("NewUpdateModuleNew", "", Resources.Shell.Strings.NewUpdateModuleNew);
            parameters.AddParam("NewUpdateModuleUpgrade", "", Resources.Shell.Strings.NewUpdateModuleUpgrade);
            parameters.AddParam("NewUpdateResourceMissing", "", Resources.Shell.Strings.NewUpdateResourceMissing);
            parameters.AddParam("NewUpdateResourceUpgrade", "", Resources.Shell.Strings.NewUpdateResourceUpgrade);
            parameters.AddParam("NewUpdateModuleHeaderText", "", Resources.Shell.Strings.NewUpdateModuleHeaderText);
            #endregion
            string html;

            try
            {
                // The CSS file name is handed to the transform together with the stylesheet. A
                // non-critical failure is logged and replaced by the text ERROR, so the dialog
                // still opens.
                html = XslTransformHelper.Transform(doc, parameters, "Update.xsl", "Common.css");
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }

                ClientStation.Log.Error("NewUpdates.CreateReleaseNoteHtml() - XML Transformation of release notes failed", ex);
                // This string is written into the browser as it is, in place of the release-note
                // HTML.
                return "ERROR";
            }

            return html;
        }

        /// <summary>
        /// Saves the highest release note id seen to settings. The positive check keeps a zero from
        /// a run with no notes from overwriting the stored id.
        /// </summary>
        private void UpdateReleaseNoteId()
        {
            if (_lastReleaseNoteId > 0)
            {
                _shellSettings.LastReleaseNoteId = _lastReleaseNoteId;
            }
        }

        private void OnInstallCompleted()
        {
            // A restart is needed when one is forced or when any file marked for update is already
            // loaded as a module of this process, because such a file cannot be swapped in while
            // the process runs.
            RestartApplication = _forceRestartAfterInstall || AssembliesLoaded();

            // The download directory is removed right after install, before any UI work, so
            // leftover files do not remain even if the dialog is then closed.
            _updateLogic.DeleteDownloadDirectory();

            progressBarTot.Value = progressBarTot.Maximum;
            progressBarPreparing.Value = progressBarPreparing.Maximum;
            // The file bar is set to 1 of 1 so it shows full whatever size the last downloaded
            // file had.
            progressBarFile.Maximum = 1;
            progressBarFile.Value = 1;

            UpdateUIState();
            UpdateReleaseNoteId();

            // The environment flag is cleared through the global shell settings, so a completed
            // install ends the mandatory mode that the flag caused.
            ResetMitsEnvironmentChangedFlag(ClientStation.Shell.Settings);

            // In auto-install mode the dialog closes by itself after install, unless release notes
            // still need to be read.
            if (chkDownload.Checked)
            {
                if (!ShouldReleaseNotesBeDisplayed(_releaseNoteList, _shellSettings)) // Don't close if releasenotes should be displayed.
                {
                    if (RestartApplication)
                    {
                        // OK and Yes are the same results that the designer gives btnRestart and
                        // btnContinue, so the caller sees the same outcome whether the user clicks
                        // or the dialog closes itself.
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        DialogResult = DialogResult.Yes;
                    }

                    Close();
                }
            }
        }

        /// <summary>
        /// Compares each loaded process module's file name with each file that needs an update,
        /// ignoring case under the invariant culture, and returns at the first match. It returns
        /// false when either list is empty.
        /// </summary>
        private bool AssembliesLoaded()
        {
            foreach (ProcessModule module in Process.GetCurrentProcess().Modules)
            {
                foreach (var file in _moduleHandler.ModuleFiles)
                {
                    if (file.IsUpdateRequired && string.Compare(module.ModuleName, file.FileName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the heading text from the update status and the mandatory flag. The localized
        /// format strings take the dismissing button's caption first and the proceeding button's
        /// caption second.
        /// </summary>
        private void UpdateUIHeading()
        {
            // Currently in this state when no new program updates are available but new releases notes exist. 
            if (_filesToUpdate <= 0)
            {
                // The ampersand is stripped because it marks the keyboard mnemonic in button text
                // and would otherwise appear in the sentence.
                string installText = btnContinue.Text.Replace("&", "");
                lblHeading.Text = string.Format(Resources.Shell.Strings.GentleUpdateInfoText1, installText);
                return;
            }

            // In mandatory mode the dismissing button is Cancel (or Break while running), and
            // Later otherwise. The Forcing and Gentle format strings differ only in wording.
            switch (_updateLogic.UpdateStatus)
            {
                case UpdateStatus.NotStarted:
                    if (_mustUpgrade)
                    {
                        string cancelText = btnCancel.Text.Replace("&", "");
                        string downloadText = btnDownload.Text.Replace("&", "");
                        lblHeading.Text = string.Format(Resources.Shell.Strings.ForcingUpdateInfoText2, cancelText, downloadText);
                    }
                    else
                    {
                        string laterText = btnLater.Text.Replace("&", "");
                        string downloadText = btnDownload.Text.Replace("&", "");
                        lblHeading.Text = string.Format(Resources.Shell.Strings.GentleUpdateInfoText2, laterText, downloadText);
                    }
                    break;

                case UpdateStatus.Downloading:
                // Downloading and installing share one heading built from the Break and Install
                // captions.
                case UpdateStatus.Installing:
                    if (_mustUpgrade)
                    {
                        string breakText = btnBreak.Text.Replace("&", "");
                        string installText = btnInstall.Text.Replace("&", "");
                        lblHeading.Text = string.Format(Resources.Shell.Strings.ForcingUpdateInfoText2, breakText, installText);
                    }
                    else
                    {
                        string breakText = btnBreak.Text.Replace("&", "");
                        string installText = btnInstall.Text.Replace("&", "");
                        lblHeading.Text = string.Format(Resources.Shell.Strings.GentleUpdateInfoText2, breakText, installText);
                    }
                    break;

                case UpdateStatus.DownloadCompleted:
                    if (_mustUpgrade)
                    {
                        string cancelText = btnCancel.Text.Replace("&", "");
                        string installText = btnInstall.Text.Replace("&", "");
                        lblHeading.Text = string.Format(Resources.Shell.Strings.ForcingUpdateInfoText2, cancelText, installText);
                    }
                    else
                    {
                        string laterText = btnLater.Text.Replace("&", "");
                        string installText = btnInstall.Text.Replace("&", "");
                        lblHeading.Text = string.Format(Resources.Shell.Strings.GentleUpdateInfoText2, laterText, installText);
                    }
                    break;

                // The heading ends in one of two messages, depending on the restart decision
                // OnInstallCompleted has already made.
                case UpdateStatus.InstallCompleted:
                    if (RestartApplication)
                    {
                        lblHeading.Text = Resources.Shell.Strings.NewUpdateStatusCompleteAndRestart;
                    }
                    else
                    {
                        lblHeading.Text = Resources.Shell.Strings.NewUpdateStatusComplete;
                    }
                    break;

                case UpdateStatus.InteruptedByUser:
                case UpdateStatus.InteruptedBySystem:
                    if (_mustUpgrade)
                    {
                        string cancelText = btnCancel.Text.Replace("&", "");
                        string reTryText = btnReTry.Text.Replace("&", "");
                        lblHeading.Text = string.Format(Resources.Shell.Strings.ForcingUpdateInfoText2, cancelText, reTryText);
                    }
                    else
                    {
                        string laterText = btnLater.Text.Replace("&", "");
                        string reTryText = btnReTry.Text.Replace("&", "");
                        lblHeading.Text = string.Format(Resources.Shell.Strings.GentleUpdateInfoText2, laterText, reTryText);
                    }
                    break;
            }
        }

        /// <summary>
        /// The single place that maps update status to visible buttons, the Enter/Escape buttons
        /// and focus. It then refreshes the heading and status text and repaints, so every status
        /// change should end up here.
        /// </summary>
        private void UpdateUIState()
        {
            if (_filesToUpdate > 0)
            {
                switch (_updateLogic.UpdateStatus)
                {
                    case UpdateStatus.NotStarted:
                        btnDownload.Visible = true;
                        // The visible proceeding button is made AcceptButton and is given focus,
                        // so Enter follows the current step.
                        AcceptButton = btnDownload;
                        btnDownload.Select();
                        btnInstall.Visible = false;
                        btnBreak.Visible = false;
                        btnContinue.Visible = false;
                        btnRestart.Visible = false;
                        btnClose.Visible = false;
                        btnReTry.Visible = false;
                        // The mandatory mode offers Cancel instead of Later. Both close with
                        // DialogResult.Cancel, but only Later sets UpdatesSkipped.
                        if (_mustUpgrade)
                        {
                            btnCancel.Visible = true;
                            btnLater.Visible = false;
                            CancelButton = btnCancel;
                        }
                        else
                        {
                            btnLater.Visible = true;
                            btnCancel.Visible = false;
                            CancelButton = btnLater;
                        }
                        break;

                    case UpdateStatus.Downloading:
                        btnBreak.Visible = true;
                        btnBreak.Enabled = true;
                        btnInstall.Visible = false;
                        btnCancel.Visible = false;
                        btnContinue.Visible = false;
                        btnDownload.Visible = false;
                        btnLater.Visible = false;
                        btnRestart.Visible = false;
                        btnClose.Visible = false;
                        btnReTry.Visible = false;
                        break;

                    // No proceeding button is shown here, because UpdateStatusChanged queues
                    // InstallFiles as soon as this status arrives.
                    case UpdateStatus.DownloadCompleted:
                        btnInstall.Visible = false;
                        btnDownload.Visible = false;
                        btnBreak.Visible = false;
                        btnContinue.Visible = false;
                        btnRestart.Visible = false;
                        btnClose.Visible = false;
                        btnReTry.Visible = false;
                        if (_mustUpgrade)
                        {
                            btnCancel.Visible = true;
                            btnLater.Visible = false;
                            CancelButton = btnCancel;
                        }
                        else
                        {
                            btnLater.Visible = true;
                            btnCancel.Visible = false;
                            CancelButton = btnLater;
                        }
                        break;

                    case UpdateStatus.Installing:
                        // Clearing CancelButton stops Escape from closing the dialog while files
                        // are being installed.
                        CancelButton = null;
                        btnBreak.Visible = false;
                        btnInstall.Visible = false;
                        btnCancel.Visible = false;
                        btnContinue.Visible = false;
                        btnDownload.Visible = false;
                        btnLater.Visible = false;
                        btnRestart.Visible = false;
                        btnClose.Visible = false;
                        btnReTry.Visible = false;
                        break;

                    case UpdateStatus.InstallCompleted:
                        if (RestartApplication)
                        {
                            btnRestart.Visible = true;
                            AcceptButton = btnRestart;
                            btnRestart.Select();
                            btnClose.Visible = false;
                            btnContinue.Visible = false;
                        }
                        else
                        {
                            btnContinue.Visible = true;
                            AcceptButton = btnContinue;
                            btnContinue.Select();
                            btnRestart.Visible = false;
                            btnClose.Visible = false;
                        }
                        btnInstall.Visible = false;
                        btnBreak.Visible = false;
                        btnCancel.Visible = false;
                        btnDownload.Visible = false;
                        btnLater.Visible = false;
                        btnReTry.Visible = false;
                        // The details button is hidden once install finishes, because ExpandDialog
                        // is not called on this path.
                        btnDetails.Visible = false;
                        break;

                    case UpdateStatus.InteruptedByUser:
                    case UpdateStatus.InteruptedBySystem:
                        btnReTry.Visible = true;
                        if (_mustUpgrade)
                        {
                            btnCancel.Visible = true;
                            btnLater.Visible = false;
                            CancelButton = btnCancel;
                        }
                        else
                        {
                            btnLater.Visible = true;
                            btnCancel.Visible = false;
                            CancelButton = btnLater;
                        }
                        btnBreak.Visible = false;
                        btnInstall.Visible = false;
                        btnContinue.Visible = false;
                        btnDownload.Visible = false;
                        btnRestart.Visible = false;
                        btnClose.Visible = false;
                        break;
                }
            }
            else
            {
                // Release-notes-only mode: the progress panel is hidden, Continue is the only
                // button, and the dialog is expanded so the notes are visible.
                panelUpdateInfo.Visible = false;
                btnInstall.Visible = false;
                btnBreak.Visible = false;
                btnCancel.Visible = false;
                btnContinue.Visible = true;
                btnDownload.Visible = false;
                btnLater.Visible = false;
                btnRestart.Visible = false;
                btnClose.Visible = false;
                btnReTry.Visible = false;
                ExpandDialog();

                lblTitle.Text = Resources.Shell.Strings.ReleaseNoteHeading;
            }
            // The heading and status text are refreshed after the button visibility because they
            // read the button captions and RestartApplication.
            UpdateUIHeading();
            UpdateStatusText();
            Refresh();
        }

        /// <summary>
        /// Sets the status line below the progress bars for the current status. Downloading and
        /// DownloadCompleted are left to FileDownloadProgress, which writes the per-file text.
        /// </summary>
        private void UpdateStatusText()
        {
            switch (_updateLogic.UpdateStatus)
            {
                // In non-mandatory mode the text is left as it was.
                case UpdateStatus.NotStarted:
                    if (_mustUpgrade)
                    {
                        labelUpdateStatus.Text = Resources.Shell.Strings.NewUpdateModuleRequireRestart;
                    }
                    break;

                case UpdateStatus.Installing:
                    labelUpdateStatus.Text = Resources.Shell.Strings.NewUpdateStatusInstalling;
                    break;

                case UpdateStatus.InstallCompleted:
                    if (RestartApplication)
                    {
                        labelUpdateStatus.Text = Resources.Shell.Strings.NewUpdateStatusCompleteAndRestart;
                    }
                    else
                    {
                        labelUpdateStatus.Text = Resources.Shell.Strings.NewUpdateStatusComplete;
                    }
                    break;

                case UpdateStatus.InteruptedByUser:
                    labelUpdateStatus.Text = Resources.Shell.Strings.NewUpdateStatusCancelled;
                    break;

                case UpdateStatus.InteruptedBySystem:
                    labelUpdateStatus.Text = Resources.Shell.Strings.NewUpdateStatusFailed;
                    break;
            }
        }

        /// <summary>
        /// Called after an interruption so that a retry starts from empty bars. Maximums are kept,
        /// and Value 0 is valid because each minimum is set to 0.
        /// </summary>
        private void ClearProgressBars()
        {
            progressBarPreparing.Value = 0;
            progressBarTot.Value = 0;
            progressBarFile.Value = 0;
        }

        /// <summary>
        /// Reveals the release-note area by switching to a resizable border and growing the client
        /// height. Because of _sizeChanged it runs only once.
        /// </summary>
        private void ExpandDialog()
        {
            btnDetails.Visible = false;
            chkDownload.Visible = true;

            if (!_sizeChanged)
            {
                FormBorderStyle = FormBorderStyle.Sizable;
                // The height keeps a 608 by 384 aspect ratio against the current width. Example:
                // width 760 gives 384 * 1.25 = 480, and width 608 gives 384.
                var adjustedSize = new Size(ClientSize.Width, (int)(384 * ((float)ClientSize.Width / 608)));
                ClientSize = adjustedSize;
                // The expanded size becomes the minimum, so the user can enlarge the dialog but
                // not shrink it below the release-note layout.
                MinimumSize = ClientSize;
                _sizeChanged = true;
            }
        }

        /// <summary>
        /// Swaps the summary panel and heading for the per-file progress panel. DoEvents lets the
        /// change paint before the download call that follows in each caller.
        /// </summary>
        private void ShowDownloadDetails()
        {
            panelUpdateSummary.Visible = false;
            lblHeading.Visible = false;

            chkDownload.Visible = true;
            panelUpdateInfo.Visible = true;

            Application.DoEvents();
        }

        #endregion

        #region Events

        /// <summary>
        /// The order matters here. _lastReleaseNoteId has to be loaded before the about:blank load
        /// completes, because that handler calls CreateReleaseNoteHtml, which reads it.
        /// </summary>
        private void NewUpdates_Load(object sender, EventArgs e)
        {
            chkDownload.Checked = _shellSettings.AlwaysInstallUpdates;

            Icon = ClientStation.Resources.GetApplicationIcon();
            UpdateUIHeading();

            // Resize dialog and remove releasenote information part of client.
            var adjustedSize = new Size(ClientSize.Width, panelReleaseNotesUpdateInfo.Location.Y);

            // The client height is cut to the top of the release-note panel, which hides that
            // panel until ExpandDialog grows the form.
            MinimumSize = adjustedSize;
            ClientSize = adjustedSize;

            // Navigating to about:blank creates a document to write into. Its DocumentCompleted
            // event is what starts the rest of the dialog's work.
            webBrowser.Navigate("about:blank");
            _document = webBrowser.Document;
            // The custom UI handler is attached to the raw DOM document of the blank page right
            // after navigation.
            _uiHandler = new DocHostUIHandler(_document.DomDocument);

            _lastReleaseNoteId = _shellSettings.LastReleaseNoteId;
        }

        /// <summary>
        /// Does the main setup once the blank page is loaded: update counts, progress bar ranges,
        /// release-note HTML, UI state and, in auto-install mode, the download itself. The URL
        /// check limits this to the about:blank load.
        /// </summary>
        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) // Show the releasenotes
        {
            // Only displays the form if there is updates or there is new Releasenotes.
            if (e.Url.ToString() == "about:blank")
            {
                int totalSize;
                // The total size is received only because the call needs an out parameter for it.
                _moduleHandler.GetFileUpdateInfo(out _filesToUpdate, out _mustUpgrade, out _forceRestartAfterInstall, out totalSize);
                // An environment switch makes the upgrade mandatory even when the module handler
                // does not.
                _mustUpgrade = _mustUpgrade | _shellSettings.MitsEnvironmentHasBeenSwitched;

                // Kills the form if there is no updates and no new releasenotes
                if (_filesToUpdate == 0 && !ShouldReleaseNotesBeDisplayed(_releaseNoteList, _shellSettings))
                {
                    Close();
                }

                progressBarTot.Minimum = 0;
                // Each downloaded file steps the total bar by one and completion adds two.
                // Example: 3 files give a maximum of 5, reached by three steps and an increment of
                // 2.
                progressBarTot.Maximum = _filesToUpdate + 2;
                progressBarTot.Step = 1;

                progressBarPreparing.Minimum = 0;
                // The preparing bar counts downloaded files only, so its maximum equals the file
                // count.
                progressBarPreparing.Maximum = _filesToUpdate;
                progressBarPreparing.Step = 1;

                // The blank document is reopened and filled with the generated HTML instead of
                // navigating to a file.
                _document.OpenNew(true);
                _document.Write(CreateReleaseNoteHtml());
                UpdateUIState();

                // With always-install on, the download starts without the user clicking. The
                // install then follows through UpdateStatusChanged.
                if (chkDownload.Checked)
                {
                    if (_filesToUpdate > 0)
                    {
                        ExpandDialog();
                        ShowDownloadDetails();
                        _updateLogic.DownloadFiles();

                        // If everything has finished by the time DownloadFiles returns, and
                        // nothing needs a restart or a mandatory acknowledgement, the dialog
                        // closes with OK after saving the release note id.
                        if (!RestartApplication && !_mustUpgrade && _updateLogic.UpdateStatus == UpdateStatus.InstallCompleted)
                        {
                            if (!ShouldReleaseNotesBeDisplayed(_releaseNoteList, _shellSettings))
                            {
                                DialogResult = DialogResult.OK;
                                UpdateReleaseNoteId();
                                Close();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every close path. It saves the always-install checkbox and, in mandatory mode,
        /// always reports that a restart is needed, even if the user cancelled.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            _shellSettings.AlwaysInstallUpdates = chkDownload.Checked;
            if (_mustUpgrade)
            {
                RestartApplication = true;
            }
        }

        /// <summary>
        /// Does the same steps as the automatic start in webBrowser_DocumentCompleted, started by
        /// the user.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            ClientStation.Log.Info("Downloading started by a user.");

            ExpandDialog();
            ShowDownloadDetails();
            _updateLogic.DownloadFiles();
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            ClientStation.Log.Info("Installing started by a user.");
        }

        /// <summary>
        /// The only place UpdatesSkipped is set. The button's DialogResult.Cancel is the result the
        /// caller receives.
        /// </summary>
        private void btnLater_Click(object sender, EventArgs e)
        {
            ClientStation.Log.Warn("User postponed upgrade of modules");

            UpdatesSkipped = true;
            Close();
        }

        /// <summary>
        /// The designer gives this button DialogResult.Yes, so the form closes with that result
        /// after the id is saved.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            UpdateReleaseNoteId();
        }

        /// <summary>
        /// This handler is also wired to btnClose. Both buttons save the release note id, and the
        /// form closes with each button's designer-set DialogResult.
        /// </summary>
        private void btnRestart_Click(object sender, EventArgs e)
        {
            UpdateReleaseNoteId();
        }

        /// <summary>
        /// The download is not stopped here. The next FileDownloadProgress or FileDownloaded event
        /// sees the flag and sets e.Cancel.
        /// </summary>
        private void btnBreak_Click(object sender, EventArgs e)
        {
            ClientStation.Log.Info("Downloading cancelled by a user.");

            _breakClicked = true;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Starts the download again after an interruption. The bars were already cleared and the
        /// break flag reset when the interruption status arrived.
        /// </summary>
        private void btnReTry_Click(object sender, EventArgs e)
        {
            ClientStation.Log.Info("Downloading retried by a user.");

            _updateLogic.DownloadFiles();
        }

        /// <summary>
        /// The progress panel is shown only while nothing has been fully downloaded yet. The
        /// expansion to show the release notes always happens.
        /// </summary>
        private void btnDetails_Click(object sender, EventArgs e)
        {
            if (_updateLogic.UpdateStatus != UpdateStatus.DownloadCompleted &&
                _updateLogic.UpdateStatus != UpdateStatus.Installing &&
                _updateLogic.UpdateStatus != UpdateStatus.InstallCompleted)
            {
                ShowDownloadDetails();
            }

            ExpandDialog();
        }

        /// <summary>
        /// Cancels through the event arguments when Break was pressed. Otherwise it updates the
        /// per-file bar and status text, and pumps messages so the UI responds during the download.
        /// </summary>
        private void FileDownloadProgress(object sender, FileDownloadProgressEventArgs e)
        {
            if (_breakClicked)
            {
                e.Cancel = true;
                return;
            }

            // The bar is rescaled only when a new positive total arrives. A total of zero or less
            // keeps the previous maximum, and SetProgressBar clamps the value to it.
            if (progressBarFile.Maximum != e.Total)
            {
                if (e.Total > 0)
                {
                    progressBarFile.Minimum = 0;
                    progressBarFile.Maximum = e.Total;
                }
            }

            SetProgressBar(progressBarFile, e.Current);
            labelUpdateStatus.Text = string.Format(CultureInfo.CurrentCulture, Resources.Shell.Strings.NewUpdateStatusDownloading1, e.Text);

            Application.DoEvents();
        }

        /// <summary>
        /// Each completed file advances both the total and the preparing bar by one step, unless
        /// Break was pressed.
        /// </summary>
        private void FileDownloaded(object sender, FileDownloadProgressEventArgs e)
        {
            if (_breakClicked)
            {
                e.Cancel = true;
                return;
            }

            StepProgressBar(progressBarTot);
            StepProgressBar(progressBarPreparing);
            Application.DoEvents();
        }

        private void FileInstalled(object sender, FileDownloadProgressEventArgs e)
        {
        }

        /// <summary>
        /// Turns status changes from ModuleUpdateLogic into UI updates. The ErrorEventArgs carries
        /// the exception shown when the system interrupts the download.
        /// </summary>
        private void UpdateStatusChanged(object sender, ErrorEventArgs e)
        {
            switch (_updateLogic.UpdateStatus)
            {
                case UpdateStatus.NotStarted:
                    break;

                // Clears any text left over from an earlier attempt before the per-file messages
                // begin.
                case UpdateStatus.Downloading:
                    labelUpdateStatus.Text = "";
                    UpdateUIState();
                    break;

                // The install is started from here automatically. btnInstall_Click only writes a
                // log entry.
                case UpdateStatus.DownloadCompleted:
                    UpdateUIState();

                    // Install files if download completed without error.
                    // NOTE: If there are many small installation-files the installation might start _BEFORE_ DownloadCompleted event
                    //       because events are not raised in a FIFO queue. BeginInvoke prevents cross-thread exception.
                    BeginInvoke((MethodInvoker)_updateLogic.InstallFiles);
                    break;

                case UpdateStatus.Installing:
                    // The wait cursor covers the whole install and is restored on
                    // InstallCompleted.
                    Cursor = Cursors.WaitCursor;
                    UpdateUIState();
                    break;

                case UpdateStatus.InstallCompleted:
                    // The increment of 2 fills the two extra units added to the total bar maximum
                    // in webBrowser_DocumentCompleted.
                    progressBarTot.Increment(2);
                    Cursor = Cursors.Arrow;
                    OnInstallCompleted();
                    break;

                case UpdateStatus.InteruptedByUser:
                    // Resetting the flag lets a later retry run instead of being cancelled at its
                    // first progress event.
                    _breakClicked = false;
                    ClearProgressBars();
                    UpdateUIState();
                    break;

                case UpdateStatus.InteruptedBySystem:
                    ClearProgressBars();
                    UpdateUIState();
                    // The bars and buttons are reset before the modal error message, so the retry
                    // state is visible behind it.
                    UserMessage.Error(Resources.Shell.Strings.NewUpdateModuleDownloadError, e.GetException());
                    break;
            }
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// True only when a positive id was stored earlier and the list holds at least one note. It
        /// reads the saved setting, so a first run with no stored id never shows release notes.
        /// </summary>
        public static bool ShouldReleaseNotesBeDisplayed(ReleaseNoteList releaseNoteList, IShellSettings shellSettings)
        {
            return ((shellSettings.LastReleaseNoteId > 0) && (releaseNoteList != null) && (releaseNoteList.Count > 0));
        }

        /// <summary>
        /// Returns the highest note id from the connection, or 0 when there is no list or reading
        /// it throws a non-critical exception. Because it starts at 0, negative ids never come
        /// back.
        /// </summary>
        public static int GetLastReleaseNoteId(IConnectionControl serverConnection)
        {
            int lastReleaseNoteId = 0;

            try
            {
                if (serverConnection.ReleaseNoteList != null)
                {
                    foreach (ReleaseNoteInfo note in serverConnection.ReleaseNoteList)
                    {
                        lastReleaseNoteId = Math.Max(lastReleaseNoteId, note.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                // Do not re-throw. Any exceptions will just tell GetLastReleaseNoteId() to not display release notes.
            }

            return lastReleaseNoteId;
        }

        /// <summary>
        /// Clears the environment-switch flag only when it is set. The cast to Settings throws
        /// InvalidCastException if the ISettings passed in is another implementation.
        /// </summary>
        public static void ResetMitsEnvironmentChangedFlag(ISettings settings)
        {
            if (settings.MitsEnvironmentHasBeenSwitched)
            {
                // Fire of an settingschanged event.

                var s = (Settings)settings;
                s.MitsEnvironmentHasBeenSwitched = false;
                s.SetCurrentEnvironmentSettings();
            }
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// Moves one unit past the current value. SetProgressBar clamps this at the maximum, so
        /// extra steps are harmless.
        /// </summary>
        private static void StepProgressBar(ProgressBar bar)
        {
            SetProgressBar(bar, bar.Value + 1);
        }

        /// <summary>
        /// Clamps to the maximum and sets the value so the bar shows it at once. Example with
        /// maximum 10 and value 3: asking for 5 sets 6 and then 5, asking for 12 sets 10 directly,
        /// and asking for 1 sets 1 directly.
        /// </summary>
        private static void SetProgressBar(ProgressBar bar, int value)
        {
            if (value > bar.Maximum)
            {
                value = bar.Maximum;
            }

            // Moving down, or staying in place, needs no workaround.
            if (value <= bar.Value)
            {
                bar.Value = value;
            }
            else if (value == bar.Maximum)
            {
                // never move more than one step at a time, 
                // unless we're ending with below
                bar.Value = value;
            }
            else
            {
                // set it to one over (if we're not at the end), then back down
                // to value requested. This prevents us from waiting for the
                // animation to finish going up.
                bar.Value = value + 1;
                // The one-over value never exceeds the maximum, because the case of reaching the
                // maximum is handled by the branch above.
                bar.Value = value;
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(NewUpdates));
            this.progressBarTot = new System.Windows.Forms.ProgressBar();
            this.progressBarFile = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnReTry = new System.Windows.Forms.Button();
            this.btnBreak = new System.Windows.Forms.Button();
            this.btnRestart = new System.Windows.Forms.Button();
            this.btnContinue = new System.Windows.Forms.Button();
            this.lblReleaseNotes = new System.Windows.Forms.Label();
            this.btnLater = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnInstall = new System.Windows.Forms.Button();
            this.chkDownload = new System.Windows.Forms.CheckBox();
            this.labelUpdateStatus = new System.Windows.Forms.Label();
            this.panelReleaseNotesUpdateInfo = new System.Windows.Forms.Panel();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.grpSeparator = new System.Windows.Forms.GroupBox();
            this.panelUpdateInfo = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblHeading = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnDetails = new System.Windows.Forms.Button();
            this.panelUpdateSummary = new System.Windows.Forms.Panel();
            this.progressBarPreparing = new System.Windows.Forms.ProgressBar();
            this.labelPreparingUpdates = new System.Windows.Forms.Label();
            this.panelReleaseNotesUpdateInfo.SuspendLayout();
            this.panelUpdateInfo.SuspendLayout();
            this.panelUpdateSummary.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBarTot
            // 
            resources.ApplyResources(this.progressBarTot, "progressBarTot");
            this.progressBarTot.Name = "progressBarTot";
            // 
            // progressBarFile
            // 
            resources.ApplyResources(this.progressBarFile, "progressBarFile");
            this.progressBarFile.Name = "progressBarFile";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnReTry
            // 
            resources.ApplyResources(this.btnReTry, "btnReTry");
            this.btnReTry.Name = "btnReTry";
            this.btnReTry.Click += new System.EventHandler(this.btnReTry_Click);
            // 
            // btnBreak
            // 
            resources.ApplyResources(this.btnBreak, "btnBreak");
            this.btnBreak.Name = "btnBreak";
            this.btnBreak.Click += new System.EventHandler(this.btnBreak_Click);
            // 
            // btnRestart
            // 
            resources.ApplyResources(this.btnRestart, "btnRestart");
            this.btnRestart.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnRestart.Name = "btnRestart";
            this.btnRestart.Click += new System.EventHandler(this.btnRestart_Click);
            // 
            // btnContinue
            // 
            resources.ApplyResources(this.btnContinue, "btnContinue");
            this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // lblReleaseNotes
            // 
            resources.ApplyResources(this.lblReleaseNotes, "lblReleaseNotes");
            this.lblReleaseNotes.Name = "lblReleaseNotes";
            // 
            // btnLater
            // 
            resources.ApplyResources(this.btnLater, "btnLater");
            this.btnLater.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnLater.Name = "btnLater";
            this.btnLater.Click += new System.EventHandler(this.btnLater_Click);
            // 
            // btnDownload
            // 
            resources.ApplyResources(this.btnDownload, "btnDownload");
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnInstall
            // 
            resources.ApplyResources(this.btnInstall, "btnInstall");
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
            // 
            // chkDownload
            // 
            resources.ApplyResources(this.chkDownload, "chkDownload");
            this.chkDownload.Name = "chkDownload";
            // 
            // labelUpdateStatus
            // 
            resources.ApplyResources(this.labelUpdateStatus, "labelUpdateStatus");
            this.labelUpdateStatus.Name = "labelUpdateStatus";
            // 
            // panelReleaseNotesUpdateInfo
            // 
            resources.ApplyResources(this.panelReleaseNotesUpdateInfo, "panelReleaseNotesUpdateInfo");
            this.panelReleaseNotesUpdateInfo.Controls.Add(this.webBrowser);
            this.panelReleaseNotesUpdateInfo.Controls.Add(this.grpSeparator);
            this.panelReleaseNotesUpdateInfo.Controls.Add(this.lblReleaseNotes);
            this.panelReleaseNotesUpdateInfo.Name = "panelReleaseNotesUpdateInfo";
            // 
            // webBrowser
            // 
            resources.ApplyResources(this.webBrowser, "webBrowser");
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
            // 
            // grpSeparator
            // 
            resources.ApplyResources(this.grpSeparator, "grpSeparator");
            this.grpSeparator.Name = "grpSeparator";
            this.grpSeparator.TabStop = false;
            // 
            // panelUpdateInfo
            // 
            resources.ApplyResources(this.panelUpdateInfo, "panelUpdateInfo");
            this.panelUpdateInfo.Controls.Add(this.labelUpdateStatus);
            this.panelUpdateInfo.Controls.Add(this.progressBarFile);
            this.panelUpdateInfo.Controls.Add(this.progressBarTot);
            this.panelUpdateInfo.Name = "panelUpdateInfo";
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new System.EventHandler(this.btnRestart_Click);
            // 
            // lblHeading
            // 
            resources.ApplyResources(this.lblHeading, "lblHeading");
            this.lblHeading.Name = "lblHeading";
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.Name = "lblTitle";
            // 
            // btnDetails
            // 
            resources.ApplyResources(this.btnDetails, "btnDetails");
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // panelUpdateSummary
            // 
            this.panelUpdateSummary.Controls.Add(this.progressBarPreparing);
            this.panelUpdateSummary.Controls.Add(this.labelPreparingUpdates);
            resources.ApplyResources(this.panelUpdateSummary, "panelUpdateSummary");
            this.panelUpdateSummary.Name = "panelUpdateSummary";
            // 
            // progressBarPreparing
            // 
            resources.ApplyResources(this.progressBarPreparing, "progressBarPreparing");
            this.progressBarPreparing.MarqueeAnimationSpeed = 10;
            this.progressBarPreparing.Name = "progressBarPreparing";
            // 
            // labelPreparingUpdates
            // 
            resources.ApplyResources(this.labelPreparingUpdates, "labelPreparingUpdates");
            this.labelPreparingUpdates.Name = "labelPreparingUpdates";
            // 
            // NewUpdates
            // 
            this.AcceptButton = this.btnDownload;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnLater;
            this.Controls.Add(this.panelUpdateSummary);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.btnInstall);
            this.Controls.Add(this.chkDownload);
            this.Controls.Add(this.btnReTry);
            this.Controls.Add(this.btnLater);
            this.Controls.Add(this.btnBreak);
            this.Controls.Add(this.btnRestart);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.panelUpdateInfo);
            this.Controls.Add(this.panelReleaseNotesUpdateInfo);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.lblHeading);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewUpdates";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.NewUpdates_Load);
            this.panelReleaseNotesUpdateInfo.ResumeLayout(false);
            this.panelUpdateInfo.ResumeLayout(false);
            this.panelUpdateSummary.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
