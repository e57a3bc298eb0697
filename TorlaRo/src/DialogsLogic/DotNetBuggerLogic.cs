/*
 * Downloads the .NET Framework 4.6.2 web installer into the user's temp folder, runs it silently,
 * and reports the outcome through events. Download relays progress from the download helper and
 * lets CancelDownload stop it through the shared RequestCancelDownload flag. Install starts the
 * installer and returns at once. When the process exits, or fails to start,
 * InstallationProcessExited rechecks the installed framework state and raises
 * InstallationSucceeded or InstallationFailed. InstallFromMicrosoftUpdate is a separate path that
 * opens the public download page in the shell instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

using Dalneza.FrontEnd.ClientStation.ShellExtensions;

namespace Dalneza.FrontEnd.ClientStation.DialogsLogic
{
    /// <summary>
    /// Provides logic for downloading and installing .NET 4.6.2 framework.
    /// </summary>
    internal class DotNetBuggerLogic
    {
        /// <summary>
        /// .NET Framework installation executable file name
        /// </summary>
        private const string DotNetExecutable = "NDP462-KB3151802-Web.exe";

        /// <summary>
        /// .NET Framework installation executable command:
        /// Do not restart computer; On completion, do not prompt to restart computer; Do not show any dialogs
        /// </summary>
        private const string DotNetExecutableCommand = "/q:a /c:\"install /l /q\"";

        /// <summary>
        /// .NET Framework download folder path-valued string
        /// </summary>
        private const string DotNetDownloadFolder = "../DotNetFramework462/";

        /// <summary>
        /// .NET Framework Microsoft Update URL-valued string
        /// </summary>
        private const string DotNetMicrosoftUpdate = "https://www.microsoft.com/en-us/download/details.aspx?id=53344";

        private readonly IShellSettings _shellSettings;
        private readonly IDotNetBuggerStateLogic _dotNetBuggerStateLogic;
        private readonly string _dotNetFolder;
        private readonly string _executable;
        private readonly IDownloadHelper _downloadhelper;

        /// <summary>
        /// The most recent installer process. It is null before the first Install and after a start
        /// failure. IsInstallProcessRunning and the exit handler read it.
        /// </summary>
        private Process _installation;
        
        /// <summary>
        /// Occurs when download progress is updated.
        /// </summary>
        public event EventHandler<FileDownloadProgressEventArgs> ProgressUpdated;

        /// <summary>
        /// Occurs when .NET 4.6.2 framework was installed successfully.
        /// </summary>
        public event EventHandler<EventArgs> InstallationSucceeded;

        /// <summary>
        /// Occurs when .NET 4.6.2 framework installation process failed.
        /// </summary>
        public event EventHandler<EventArgs> InstallationFailed;

        /// <summary>
        /// Occurs when user wants to download .NET Framework from the Microsoft Update
        /// </summary>
        public event EventHandler<EventArgs> DownloadingFromMicrosoftUpdate;

        /// <summary>
        /// Initializes a new instance of the DotNetBuggerLogic class.
        /// </summary>
        /// <param name="shellSettings">Shell application settings.</param>
        /// <param name="dotNetBuggerStateLogic">Logic checking .NET 4.6.2 version on the system.</param>
        /// <param name="downloadhelper">Downloader of .NET framework from the server.</param>
        public DotNetBuggerLogic(
            IShellSettings shellSettings,
            IDotNetBuggerStateLogic dotNetBuggerStateLogic,
            IDownloadHelper downloadhelper)
        {
            // Each dependency is required, because the constructor and later calls use them
            // without further null checks.
            if (shellSettings == null)
            {
                throw new ArgumentNullException("shellSettings");
            }

            if (dotNetBuggerStateLogic == null)
            {
                throw new ArgumentNullException("dotNetBuggerStateLogic");
            }

            if (downloadhelper == null)
            {
                throw new ArgumentNullException("downloadhelper");
            }

            _shellSettings = shellSettings;
            _dotNetBuggerStateLogic = dotNetBuggerStateLogic;

            _downloadhelper = downloadhelper;

            // Initialize local paths/URIs
            _dotNetFolder = Path.Combine(_shellSettings.DownloadUrl, DotNetDownloadFolder);
            // Built from the same temp folder and file name that DownloadFile passes to the
            // download helper, so Install runs the file the download produced.
            _executable = Path.Combine(GetTempPath(), DotNetExecutable);
        }

        /// <summary>
        /// Gets a value indicating whether the downloading actions request to cancell
        /// </summary>
        public bool RequestCancelDownload
        {
            // Set only by CancelDownload, read by Progress on each progress report, and cleared in
            // Download's finally block.
            get;
            private set;
        }

        /// <summary>
        /// Downloads file with specified name.
        /// </summary>
        public DotNetDownloadResult Download()
        {
            try
            {
                // A false result covers both a cancelled download and a failed one; the
                // cancellation flag below tells them apart.
                bool fileDownloaded = DownloadFile();

                if (fileDownloaded)
                {
                    return DotNetDownloadResult.Success;
                }

                // This read happens inside the try block, before the finally block clears the
                // flag, so a cancelled download reports Cancelled rather than Failed.
                if (RequestCancelDownload)
                {
                    return DotNetDownloadResult.Cancelled;
                }

                ClientStation.Log.Error("Download of .NET 4.6.2 framework failed.");
            }
            catch (Exception ex)
            {
                // Critical exceptions are rethrown. Any other exception is logged and mapped to
                // Failed, while the finally block still resets the flag.
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }

                ClientStation.Log.Error("Download or installation of .NET 4.6.2 framework failed.", ex);

                return DotNetDownloadResult.Failed;
            }
            finally
            {
                // Reset flag
                RequestCancelDownload = false;
            }

            // Reached only when DownloadFile returned false without cancellation or exception. The
            // failure has then been logged twice, once above and once here.
            ClientStation.Log.Error("Download request denied due to insufficient privilleges");

            return DotNetDownloadResult.Failed;
        }

        /// <summary>
        /// Installs .NET 4.6.2 framework.
        /// </summary>
        public void Install()
        {
            try
            {
                // This only starts the process. Success or failure is reported later, when the
                // Exited event fires.
                RunInstallationProcess();

                ClientStation.Log.Debug("Installation of .NET 4.6.2 framework commenced.");
            }
            catch (InvalidOperationException ex)
            {
                // Start failed, so Exited will never fire. The half-built process is released, and
                // the exit handler is called directly so listeners still get a result. Because
                // _installation is now null, no exit code is logged.
                ClientStation.Log.Error("Installation of .NET 4.6.2 framework failed because the process filename is wrong or empty.", ex);
                ReleaseInstallation();
                InstallationProcessExited(this, new EventArgs());
            }
            catch (Win32Exception ex)
            {
                ClientStation.Log.Error("Installation of .NET 4.6.2 framework failed because the file could not be opened.", ex);
                ReleaseInstallation();
                InstallationProcessExited(this, new EventArgs());
            }
        }

        /// <summary>
        /// Returns true if the system supports UAC; otherwise false.
        /// </summary>
        /// <returns>True if the system supports UAC; otherwise false.</returns>
        public bool SystemSupportsUserAccountControl()
        {
            // Compares the OS version against 6.0: for example, 6.1 gives true and 5.1 gives
            // false.
            return Environment.OSVersion.Version >= new Version(6, 0, 0, 0);
        }

        /// <summary>
        /// Downloads framework executable file from server.
        /// </summary>
        protected virtual bool DownloadFile()
        {
            // Progress is passed as the callback, which is how RequestCancelDownload reaches the
            // running download.
            return _downloadhelper.CopyFileFromHttp(
                                                    DotNetExecutable,
                                                    null,
                                                    null,
                                                    GetTempPath(),
                                                    _dotNetFolder,
                                                    false,
                                                    Progress,
                                                    null,
                                                    false);
        }

        /// <summary>
        /// Starts process which installs framework from downloaded executable file.
        /// </summary>
        protected virtual void RunInstallationProcess()
        {
            // A previous installer process is disposed before the field is replaced, so its handle
            // is not leaked.
            if (_installation != null)
            {
                _installation.Dispose();
            }

            // Start process which installs framework
            _installation = new Process();
            // The handler is attached before Start, and EnableRaisingEvents below is required, or
            // Exited never fires and no outcome is reported.
            _installation.Exited += InstallationProcessExited;
            _installation.StartInfo.FileName = _executable;
            _installation.StartInfo.Arguments = DotNetExecutableCommand;
            // Shell execution launches the downloaded executable the way the OS would when the
            // file is opened directly.
            _installation.StartInfo.UseShellExecute = true;
            _installation.EnableRaisingEvents = true;
            _installation.Start();
        }

        /// <summary>
        /// Determines if installation process completed successfully.
        /// </summary>
        protected internal void InstallationProcessExited(object sender, EventArgs e)
        {
            // The outcome is judged by checking the framework state again, not by the exit code.
            // The code is only logged when it fails. When called from the Exited event, this runs
            // on a thread-pool thread, so listeners may be called off the UI thread.
            if (_dotNetBuggerStateLogic.IsDotNet462Installed())
            {
                ClientStation.Log.Info("Installation of .NET 4.6.2 framework succeeded.");
                InstallationSucceeded.SafeInvoke(this, new EventArgs());
            }
            else
            {
                // Null only when reached from Install's start-failure path, where no exit code
                // exists.
                if (_installation != null)
                {
                    ClientStation.Log.Error("Installation of .NET 4.6.2 framework failed. Error code "
                                            + _installation.ExitCode);
                }

                InstallationFailed.SafeInvoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Releases an installation process that could not be started.
        /// </summary>
        private void ReleaseInstallation()
        {
            // Nulling the field makes IsInstallProcessRunning return false after a failed start.
            if (_installation != null)
            {
                _installation.Dispose();
                _installation = null;
            }
        }

        /// <summary>
        /// Ensures the temporary directory exists and returns its path.
        /// </summary>
        private static string GetTempPath()
        {
            // Called both in the constructor and on every download, so the folder is recreated if
            // it was removed in between.
            string tempPath = Path.GetTempPath();

            if (!Directory.Exists(tempPath))
            {
                // Create folder for downloaded executable
                Directory.CreateDirectory(tempPath);
            }

            return tempPath;
        }

        /// <summary>
        /// Download progress event handler.
        /// </summary>
        protected internal void Progress(object sender, FileDownloadProgressEventArgs e)
        {
            // Call handlers registered for event ProgressUpdated
            ProgressUpdated.SafeInvoke(this, e);

            // Cancel the file download operation if parameter RequestCancelDownload is true
            e.Cancel = RequestCancelDownload;
        }

        /// <summary>
        /// Gets a value indicating whether the application is being run by an  Windows administrator. 
        /// </summary>
        /// <returns>Returns true if the application is being run by an administrator; false if not.</returns>
        public virtual bool IsAdministator()
        {
            try
            {
                // Any exception from the native call is treated as administrator, so the method
                // returns true and never blocks the install.
                return NativeMethods.IsUserAnAdmin();
            }
            catch
            {
                // We should not block install from occurring, so simply assume user is an admin
                // if this call stops working.
                return true;
            }
        }

        /// <summary>
        /// Returns true if .NET 4.6.2 Framework is supported by system; otherwise false
        /// </summary>
        /// <returns>True if .NET 4.6.2 Framework is supported by system; otherwise false</returns>
        public bool IsDotNet462Supported()
        {
            // True for 6.3 and above, or exactly 6.1. For example, 10.0 and 6.1 give true, while
            // 6.2 and 6.0 give false.
            return Environment.OSVersion.Version >= new Version(6, 3, 0, 0) ||
                   (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1);
        }

        /// <summary>
        /// Cancels all actions related to download of .NET framework
        /// </summary>
        public void CancelDownload()
        {
            // Only sets the flag. The download stops at its next progress report, when Progress
            // copies the flag into e.Cancel.
            RequestCancelDownload = true;
        }

        /// <summary>
        /// Invokes event EventHandler(DownloadFromMicrosoftUpdate), and starts external process
        /// which goes to the Microsoft Update page to download .Net Framewok 4.6.2 installer
        /// </summary>
        public void InstallFromMicrosoftUpdate()
        {
            // Listeners are told before the browser is launched, so they can react even if the
            // launch throws.
            DownloadingFromMicrosoftUpdate.SafeInvoke(this, new EventArgs());
            StartMicrosoftUpdateInExternalProcess();
        }

        /// <summary>
        /// Starts Microsoft Update web page
        /// </summary>
        protected virtual void StartMicrosoftUpdateInExternalProcess()
        {
            // With shell execution, the URL opens in the system's default handler. Close and the
            // using block only release this object's resources and do not end the browser.
            using (Process process = new Process())
            {
                process.StartInfo.FileName = DotNetMicrosoftUpdate;
                process.StartInfo.UseShellExecute = true;
                process.Start();
                process.Close();
            }
        }

        /// <summary>
        /// Returns flag indicating whether the installation process is running.
        /// </summary>
        /// <returns>True if installation process is running. Otherwise false</returns>
        public bool IsInstallProcessRunning()
        {
            // HasExited is read only when a process exists. False after a failed start because
            // ReleaseInstallation cleared the field.
            return _installation != null && !_installation.HasExited;
        }
    }
}
