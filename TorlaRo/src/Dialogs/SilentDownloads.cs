/*
 * A wait dialog that downloads and then installs module updates through ModuleUpdateLogic, driven
 * by that object's status events. Loading the form queues DownloadFiles. A DownloadCompleted
 * status queues InstallFiles. InstallCompleted closes with OK, and either interruption closes with
 * Cancel. Closing is refused while work is pending, and the abort button only sets a flag that
 * later progress events pass on as Cancel.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.DialogsLogic;
using UpdateStatus = Dalneza.FrontEnd.ClientStation.DialogsLogic.UpdateStatus;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    internal class SilentDownloads : System.Windows.Forms.Form
    {
        private readonly IModuleHandler _moduleHandler;
        private ModuleUpdateLogic _updateLogic;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label lblPleaseWait;
        private bool _requestAbortDownloads;
        private Button btnAbortDownloads;

        /// <summary>
        /// Only builds the controls, so _updateLogic stays null here and Dispose checks for that.
        /// </summary>
        protected SilentDownloads()
        {
            InitializeComponent();
        }

        public SilentDownloads(Shell shell)
            : this()
        {
            _moduleHandler = shell.Modules;
            var downloadHelper = new DownloadHelper();
            _updateLogic = new ModuleUpdateLogic(shell, true, downloadHelper, new FileHelperMonostate(),
                                      new VersionHandler(downloadHelper));
            // Both handlers are removed again in Dispose.
            _updateLogic.FileDownloadProgress += FileDownloadProgress;
            _updateLogic.UpdateStatusChanged += UpdateStatusChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_updateLogic != null)
                {
                    _updateLogic.FileDownloadProgress -= FileDownloadProgress;
                    _updateLogic.UpdateStatusChanged -= UpdateStatusChanged;
                    _updateLogic = null;
                }
            }
            base.Dispose(disposing);
        }

        private void UpdateStatusChanged(object sender, ErrorEventArgs e)
        {
            switch (_updateLogic.UpdateStatus)
            {
                case UpdateStatus.NotStarted:
                    Cursor = Cursors.Default;
                    break;
                case UpdateStatus.DownloadCompleted:
                    // BeginInvoke queues installation so it starts after this handler returns
                    // instead of running inside it.
                    BeginInvoke(new MethodInvoker(_updateLogic.InstallFiles));
                    break;
                case UpdateStatus.InstallCompleted:
                    // The result is set before Close so the caller sees OK.
                    DialogResult = DialogResult.OK;
                    // The download directory is kept while modules still report needing an update.
                    if (!_moduleHandler.IsFilesInNeedOfAnUpdate)
                    {
                        _updateLogic.DeleteDownloadDirectory();
                    }
                    Close();
                    break;

                case UpdateStatus.InteruptedByUser:
                    DialogResult = DialogResult.Cancel;
                    Close();
                    break;
                case UpdateStatus.InteruptedBySystem:
                    DialogResult = DialogResult.Cancel;
                    Close();
                    // The error message is shown after the close request, with the exception
                    // carried by the status event.
                    UserMessage.Error(Resources.Shell.Strings.NewUpdateModuleDownloadError, e.GetException());
                    break;
                default:
                    break;
            }
        }

        private void SilentDownloads_Load(object sender, EventArgs e)
        {
            // Queued so the download starts after Load returns and the form can appear first.
            BeginInvoke(new MethodInvoker(_updateLogic.DownloadFiles));
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Pending states block any close, including one by the user. InstallCompleted and both
            // interrupted states are not listed, so the Close calls in UpdateStatusChanged
            // succeed.
            if (_updateLogic.UpdateStatus == UpdateStatus.NotStarted
                || _updateLogic.UpdateStatus == UpdateStatus.Downloading
                || _updateLogic.UpdateStatus == UpdateStatus.DownloadCompleted
                || _updateLogic.UpdateStatus == UpdateStatus.Installing)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        private void btnAbortDownloads_Click(object sender, EventArgs e)
        {
            // This only records the request, and the button is disabled so it cannot be pressed
            // again. Cancellation takes effect at the next FileDownloadProgress event.
            _requestAbortDownloads = true;
            btnAbortDownloads.Enabled = false;
        }

        private void FileDownloadProgress(object sender, FileDownloadProgressEventArgs e)
        {
            e.Cancel = _requestAbortDownloads;
            // Pumps pending window messages between progress reports, so an abort click can be
            // handled during the download.
            Application.DoEvents();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SilentDownloads));
            this.lblPleaseWait = new System.Windows.Forms.Label();
            this.btnAbortDownloads = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPleaseWait
            // 
            resources.ApplyResources(this.lblPleaseWait, "lblPleaseWait");
            this.lblPleaseWait.Name = "lblPleaseWait";
            // 
            // btnAbortDownloads
            // 
            resources.ApplyResources(this.btnAbortDownloads, "btnAbortDownloads");
            this.btnAbortDownloads.Name = "btnAbortDownloads";
            this.btnAbortDownloads.Click += new System.EventHandler(this.btnAbortDownloads_Click);
            // 
            // SilentDownloads
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnAbortDownloads);
            this.Controls.Add(this.lblPleaseWait);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SilentDownloads";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SilentDownloads_Load);
            this.ResumeLayout(false);
        }
    }
}
