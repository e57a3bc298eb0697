/*
 * Shows a dialog where the user types free text and then saves a zip report to a path they pick.
 * The constructor keeps the client id, user id and workspace path, which Load and SaveReport read
 * later. btnSave_Click picks the file and calls SaveReport. SaveReport builds the report text,
 * then adds it, each log file and the workspace through AddFile and AddEntry. The form closes with
 * OK only after the zip is written; on an ordinary error it stays open.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using ICSharpCode.SharpZipLib.Zip;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// Collects a problem report: a zip file holding the report text with the user's own words,
    /// the application's log files and the workspace, saved where the user chooses.
    /// </summary>
    internal class ProblemReportForm : Form
    {
        private readonly int _clientId;
        private readonly int _userId;
        /// <summary>
        /// Path of a file added to the zip only when it is non-empty and the file exists; null or
        /// empty skips it.
        /// </summary>
        private readonly string _workspace;
        private Label lblAdditionalInfo;
        private TextBox txtAdditionalInfo;
        private Button btnSave;
        private Button btnCancel;

        public ProblemReportForm(int clientId, int userId, string workspace)
        {
            _clientId = clientId;
            _userId = userId;
            _workspace = workspace;
            InitializeComponent();
        }

        private void ProblemReportForm_Load(object sender, EventArgs e)
        {
            // The caption uses the same formatted subject line that heads the report text.
            Text = string.Format(CultureInfo.CurrentCulture, Strings.ProblemReportSubject2, _clientId, _userId);
            Icon = ClientStation.Resources.GetApplicationIcon();
            lblAdditionalInfo.Text = Strings.ProblemReportAdditionalInfo;
            btnSave.Text = UIHelper.StripAcceleratorKeys(Strings.SaveProblemReport);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The suggested name uses the invariant culture, so client 42 gives
            // ProblemReport42.zip with no digit grouping.
            using (var dialog = new SaveFileDialog
                   {
                       Title = Strings.SaveProblemReport,
                       Filter = Strings.ZipFile + " (*.zip)|*.zip",
                       FileName = "ProblemReport" + _clientId.ToString(CultureInfo.InvariantCulture) + ".zip"
                   })
            {
                // Cancelling the file dialog returns with no file written and the form still open.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    SaveReport(dialog.FileName);
                    // Setting DialogResult closes the modal form; this line is reached only if
                    // SaveReport did not throw.
                    DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    // Critical exceptions propagate. All others are logged and shown, and the form
                    // stays open so Save can be tried again.
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }
                    ClientStation.Log.Error("ProblemReportForm - failed to create the problem report.", ex);
                    UserMessage.Error(Strings.ProblemReportZipError, ex);
                }
            }
        }

        /// <summary>
        /// Writes the zip; log files in use are read shared, and missing files are left out.
        /// </summary>
        private void SaveReport(string zipFilename)
        {
            var report = new StringBuilder();
            report.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.ProblemReportSubject2, _clientId, _userId));
            report.AppendLine(Strings.ProblemReportClientID + " " + _clientId.ToString(CultureInfo.InvariantCulture));
            report.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.ProblemReportReportGenerated1, Formatting.FormatDateTime(CultureInfo.CurrentCulture, DateTime.Now)));
            report.AppendLine();
            // The user's text goes last, after a blank line, exactly as typed; an empty box leaves
            // only the header lines.
            report.AppendLine(txtAdditionalInfo.Text);

            // File.Create overwrites an existing file at that path. Disposing the ZipOutputStream
            // finishes the archive and closes the file.
            using (var zip = new ZipOutputStream(File.Create(zipFilename)))
            {
                // Encoding.UTF8.GetBytes writes no byte-order mark, so the entry holds only the
                // text bytes.
                AddEntry(zip, "ProblemReport.txt", Encoding.UTF8.GetBytes(report.ToString()));

                string logFolder = Settings.GetLocalGenericApplicationDataFolder(Settings.GetCompanyRegLocation());
                if (Directory.Exists(logFolder))
                {
                    // The pattern also takes names with a suffix after .log, such as app.log.1;
                    // only the top folder is searched.
                    foreach (string logFile in Directory.GetFiles(logFolder, "*.log*"))
                    {
                        AddFile(zip, logFile);
                    }
                }
                if (!string.IsNullOrEmpty(_workspace) && File.Exists(_workspace))
                {
                    AddFile(zip, _workspace);
                }
            }
        }

        private static void AddFile(ZipOutputStream zip, string filename)
        {
            // FileShare.ReadWrite lets this open a log file that another writer still holds open;
            // without it the open fails while logging goes on.
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var content = new MemoryStream())
            {
                stream.CopyTo(content);
                // The whole file is buffered so its length is known for the entry header. The
                // entry name drops the folders and keeps only the file name.
                AddEntry(zip, Path.GetFileName(filename), content.ToArray());
            }
        }

        private static void AddEntry(ZipOutputStream zip, string name, byte[] content)
        {
            // Size comes from the byte array length and is set before any data is written.
            zip.PutNextEntry(new ZipEntry(name) { DateTime = DateTime.Now, Size = content.Length });
            zip.Write(content, 0, content.Length);
            zip.CloseEntry();
        }

        private void InitializeComponent()
        {
            this.lblAdditionalInfo = new System.Windows.Forms.Label();
            this.txtAdditionalInfo = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblAdditionalInfo
            // 
            this.lblAdditionalInfo.Location = new System.Drawing.Point(12, 12);
            this.lblAdditionalInfo.Name = "lblAdditionalInfo";
            this.lblAdditionalInfo.Size = new System.Drawing.Size(400, 18);
            this.lblAdditionalInfo.TabIndex = 0;
            // 
            // txtAdditionalInfo
            // 
            this.txtAdditionalInfo.Location = new System.Drawing.Point(12, 34);
            this.txtAdditionalInfo.Multiline = true;
            this.txtAdditionalInfo.Name = "txtAdditionalInfo";
            this.txtAdditionalInfo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAdditionalInfo.Size = new System.Drawing.Size(400, 160);
            this.txtAdditionalInfo.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(256, 204);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(337, 204);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // ProblemReportForm
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 239);
            this.Controls.Add(this.lblAdditionalInfo);
            this.Controls.Add(this.txtAdditionalInfo);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProblemReportForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.ProblemReportForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
