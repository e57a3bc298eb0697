/*
 * Runs a module update in two phases that share the UpdateStatus property. DownloadFiles goes
 * through the module files that need updating and fetches each into the download folder. A file
 * whose hash already matches there is reused. Each new download must pass a version and hash
 * check. InstallFiles then copies every required file into place and records its version; if any
 * install throws, every file installed in that run is rolled back. Silent-download mode decides
 * which update flag counts. Each status change raises UpdateStatusChanged, a FileDownloaded
 * handler can stop the download by setting Cancel, and auto-logout is suspended while either phase
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;

namespace Dalneza.FrontEnd.ClientStation.DialogsLogic
{
  enum UpdateStatus { NotStarted, Downloading, DownloadCompleted, Installing, InstallCompleted, InteruptedByUser, InteruptedBySystem }

  class ModuleUpdateLogic
  {
    /// <summary>
    /// Relative names of the files installed during the current InstallFiles run. The list is
    /// cleared when each run starts and compared case-insensitively; it stops a name from being
    /// installed twice and decides which files RollbackFile restores.
    /// </summary>
    private readonly List<string> _installedFiles = new List<string>();
    private readonly string _downloadDirectory;
    /// <summary>
    /// Per-culture subfolder for Resource files: with download folder D and UI culture "en-US",
    /// resources land in D\en-US.
    /// </summary>
    private readonly string _downloadDirectoryResource;
    private readonly IShell _shell;
    private readonly IShellSettings _shellSettings;
    private readonly ISessionInfo _sessionInfo;
    private readonly IModuleHandler _moduleHandler;
    private readonly bool _silentDownloadMode;
    private readonly IDownloadHelper _downloadHelper;
    private readonly IFileHelper _fileHelper;
    private readonly IVersionHandler _versionHandler;
    /// <summary>
    /// Counts only files fetched over HTTP in this instance that passed the validity check; files
    /// reused from the cache are not counted.
    /// </summary>
    private int _downloadedCount;
    /// <summary>
    /// Number of required files already in the cache when the object was built; it is used only in
    /// InstallFiles' summary log.
    /// </summary>
    private readonly int _downloadedPrevCount;

    //Events for downloading
    public event EventHandler<FileDownloadProgressEventArgs> FileDownloadProgress;
    /// <summary>
    /// Raised after a file is downloaded or reused from the cache; setting Cancel ends the download
    /// loop as InteruptedByUser.
    /// </summary>
    public event EventHandler<FileDownloadProgressEventArgs> FileDownloaded;
    /// <summary>
    /// Raised once for each required file after InstallFile returns, including files it skipped.
    /// </summary>
    public event EventHandler<FileDownloadProgressEventArgs> FileInstalled;
    /// <summary>
    /// Raised with a null sender and only on a real status change; the exception is null except
    /// when the status is InteruptedBySystem.
    /// </summary>
    public event EventHandler<System.IO.ErrorEventArgs> UpdateStatusChanged;

    public ModuleUpdateLogic(IShell shell, bool silentDownloadMode,
      IDownloadHelper downloadHelper, IFileHelper fileHelper, IVersionHandler versionHandler)
    {
      _shell = shell;
      _shellSettings = _shell.ShellSettings;
      _sessionInfo = _shell.SessionInfo;
      _moduleHandler = _shell.Modules;
      _silentDownloadMode = silentDownloadMode;
      _downloadHelper = downloadHelper;
      _downloadDirectory = _downloadHelper.GetDownloadDirectory();
      _downloadDirectoryResource = Path.Combine(_downloadDirectory, _shellSettings.CurrentUICulture.Name);
      _fileHelper = fileHelper;
      _versionHandler = versionHandler;
      // The property already defaults to NotStarted, so this call changes nothing and raises no
      // event.
      SetUpdateStatus(UpdateStatus.NotStarted);

      // Counts the files that need updating and are already marked as cached, before any download
      // runs.
      _downloadedPrevCount = _moduleHandler.ModuleFiles.Count(file => IsFileUpdateRequired(file) && file.FileIsInCache);
      ClientStation.Log.InfoFormat("ModuleUpdateLogic - {0} file(s) already downloaded (cached).", _downloadedPrevCount);
    }

    /// <summary>
    /// Does nothing when there are no subscribers, so cancel keeps its value. All handlers share
    /// one args object, so the last value of Cancel is the one returned.
    /// </summary>
    private void FireFileDownloaded(IDownloadableFile file, ref bool cancel)
    {
      if (FileDownloaded != null)
      {
        var e = new FileDownloadProgressEventArgs(file);
        FileDownloaded(null, e);
        cancel = e.Cancel;
      }
    }

    private void FireFileInstalled(IDownloadableFile file, ref bool cancel)
    {
      if (FileInstalled != null)
      {
        var e = new FileDownloadProgressEventArgs(file);
        FileInstalled(null, e);
        cancel = e.Cancel;
      }
    }

    private void FireUpdateStatusChanged(Exception exception)
    {
      if (UpdateStatusChanged != null)
      {
        var e = new System.IO.ErrorEventArgs(exception);
        UpdateStatusChanged(null, e);
      }
    }

    public UpdateStatus UpdateStatus { get; private set; }

    /// <summary>
    /// Does nothing when the status is unchanged, and then the exception is dropped with it.
    /// </summary>
    private void SetUpdateStatus(UpdateStatus newStatus, Exception exception = null)
    {
      if (UpdateStatus != newStatus)
      {
        UpdateStatus = newStatus;
        FireUpdateStatusChanged(exception);
      }
    }

    /// <summary>
    /// Downloads in ModuleFiles order. Only ClientStationException is caught here; any other
    /// exception leaves the method after auto-logout is turned back on.
    /// </summary>
    public void DownloadFiles()
    {
      try
      {
        _shell.SuspendAutoLogout(true);

        _moduleHandler.UpdateLocalCacheState();
        SetUpdateStatus(UpdateStatus.Downloading);
        _fileHelper.CreateDirectory(_downloadDirectory, true);

        foreach (IDownloadableFile file in _moduleHandler.ModuleFiles)
        {
          // A handler that cancelled on an earlier file has already moved the status, so the loop
          // stops at the next file.
          if (UpdateStatus != UpdateStatus.Downloading)
            return;

          // A false result with the status still Downloading becomes InteruptedByUser, and the
          // next pass then ends the loop. This includes a helper copy that returned false, and a
          // module type that no case below handles.
          if (!DownloadFile(file))
          {
            if (UpdateStatus == UpdateStatus.Downloading)
              SetUpdateStatus(UpdateStatus.InteruptedByUser);
          }
        }

        // The count here includes files cached before this run as well as files downloaded in it.
        if (UpdateStatus != UpdateStatus.Downloading)
        {
          var downloaded = _moduleHandler.ModuleFiles.Count(file => IsFileUpdateRequired(file) && file.FileIsInCache);
          ClientStation.Log.InfoFormat("ModuleUpdateLogic - Download cancelled. {0} file(s) downloaded.", downloaded);
        }
        else
          SetUpdateStatus(UpdateStatus.DownloadCompleted);
      }
      catch (ClientStationException cse)
      {
        ClientStation.Log.Error("ModuleUpdateLogic - Download failed.", cse);
        SetUpdateStatus(UpdateStatus.InteruptedBySystem, cse);
      }
      finally { _shell.SuspendAutoLogout(false); }
    }

    /// <summary>
    /// Download module file if is required.
    /// </summary>
    /// <param name="file">File to download.</param>
    /// <returns>True if downloading may go on with the next file.</returns>
    /// <exception cref="ClientStationException">If downloading of module fails.</exception>
    private bool DownloadFile(IDownloadableFile file)
    {
      bool downloaded = false;
      bool result = false;

      // A file that needs no update returns true, so the loop moves on to the next file.
      if (!IsFileUpdateRequired(file))
        return true;

      // A cached copy with a matching hash skips the download and the post-download check; it
      // still raises FileDownloaded but does not raise _downloadedCount.
      if (IsFileDownloaded(file))
      {
        if (HasValidVersion(file.LocalVersion))
          ClientStation.Log.InfoFormat("Reusing file from cache: Module: {0}, File: {1}, Local version: {2}, Server version: {3}",
            file.ModuleName, file.RelativeFileName, file.LocalVersion.ToString(), file.LatestVersion.ToString());
        else
          ClientStation.Log.InfoFormat("Reusing file from cache: Module: {0}, File: {1}, Server version: {2}",
            file.ModuleName, file.RelativeFileName, file.LatestVersion.ToString());

        var stopDownload = false;
        FireFileDownloaded(file, ref stopDownload);
        if (stopDownload)
        {
          SetUpdateStatus(UpdateStatus.InteruptedByUser);
          return false;
        }

        return true;
      }

      if (HasValidVersion(file.LocalVersion))
        ClientStation.Log.InfoFormat("Downloading file: Module: {0}, File: {1}, Local version: {2}, Server version: {3}",
          file.ModuleName, file.RelativeFileName, file.LocalVersion.ToString(), file.LatestVersion.ToString());
      else
        ClientStation.Log.InfoFormat("Downloading file: Module: {0}, File: {1}, Server version: {2}",
          file.ModuleName, file.RelativeFileName, file.LatestVersion.ToString());

      try
      {
        // The result stays false for module types not listed here, and the caller treats that as
        // an interruption.
        switch (file.ModuleTypeId)
        {
          case ClientModuleType.DesktopClient:
          case ClientModuleType.WebClient:
          case ClientModuleType.CustomDataAccessClient:
            result = downloaded = _downloadHelper.CopyZipFileFromHttp(file.FileName, file.LatestVersion.ToString(), file.HashCode,
              FileDownloadProgress);
            break;

          // First tries the download URL extended with the partner directory: .rxz files are
          // copied as they are, other files are unzipped. If the partner directory is empty, or
          // the partner download throws a non-critical exception, the file is fetched from the
          // default location instead.
          case ClientModuleType.PartnerSettings:
            bool specificDownloadFailed = true;
            string partnerDirectory = _sessionInfo.PartnerDirectory;

            if (!string.IsNullOrEmpty(partnerDirectory))
            {
              var baseUrl = HttpHelper.AddToUrlPath(_sessionInfo.DownloadUrl, partnerDirectory);

              try
              {
                if (file.FileName.EndsWith(".rxz"))
                {
                  result = downloaded = _downloadHelper.CopyFileFromHttp(file.FileName, file.LatestVersion.ToString(),
                                                                file.HashCode,
                                                                _downloadDirectory, baseUrl, true, FileDownloadProgress,
                                                                null); //overwrite previous files
                }
                else
                {
                  result = downloaded = _downloadHelper.CopyZipFileFromHttp(file.FileName, file.LatestVersion.ToString(),
                                                                   file.HashCode,
                                                                   _downloadDirectory, baseUrl, true, FileDownloadProgress,
                                                                   null); //overwrite previous files
                }
                // Set even when the helper returned false, so in that case no fallback download
                // runs.
                specificDownloadFailed = false;
              }
              catch (Exception ex)
              {
                if (Util.IsCriticalException(ex))
                  throw;
                ClientStation.Log.Info("ModuleUpdateLogic - Partner specific download failed, file: '" + file.FileName + "'. Partner directory: \"" + partnerDirectory + "\"", ex);
              }
            }

            if (specificDownloadFailed)
              result = downloaded = _downloadHelper.CopyZipFileFromHttp(file.FileName, file.LatestVersion.ToString(), file.HashCode,
                                                               FileDownloadProgress);
            break;

          // A failed Managed2 download is tolerated unless the file is ForceUpdate. The result is
          // true but nothing counts as downloaded, so the loop continues with no check and no
          // event.
          case ClientModuleType.Managed2:
            try
            {
              result = downloaded = _downloadHelper.CopyFileFromHttp(file.FileName, file.LatestVersion.ToString(), file.HashCode,
                                                            FileDownloadProgress);
            }
            catch (ClientStationException e)
            {
              if (file.FileState == FileState.ForceUpdate)
                throw;
              ClientStation.Log.Warn("ModuleUpdateLogic - Cache download failed, file: '" + file.FileName + "'", e);
              downloaded = false;
              result = true;
            }
            break;

          // Resources come from a URL and folder named after the UI culture. A failure is logged
          // and skipped like a tolerated Managed2 failure.
          case ClientModuleType.Resource:
            string baseUrlForResource = HttpHelper.AddToUrlPath(_sessionInfo.DownloadUrl, _shellSettings.CurrentUICulture.Name);
            _fileHelper.CreateDirectory(_downloadDirectoryResource, true);
            try
            {
              result = downloaded = _downloadHelper.CopyZipFileFromHttp(file.FileName, file.LatestVersion.ToString(), file.HashCode,
                _downloadDirectoryResource, baseUrlForResource, true, FileDownloadProgress, null);
            }
            catch(ClientStationException e)
            {
              ClientStation.Log.Warn("ModuleUpdateLogic - Module resource download failed, file: '" + file.FileName + "'", e);
              downloaded = false;
              result = true;
            }
            break;
        }

        // For a Resource a failed check only writes a warning; downloaded stays true, so the file
        // is still counted and still raises FileDownloaded. Any other type throws, and
        // DownloadFiles turns that into InteruptedBySystem.
        if (downloaded && !CheckFileValidityAfterDownload(file))
        {
          if (file.ModuleTypeId == ClientModuleType.Resource)
            ClientStation.Log.Warn("ModuleUpdateLogic - Module Check Failed. Module: '" + file.FileName + "', resource hashcode mismatch");
          else
          {
            var cp = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.ServerOperations);
            throw new ClientStationException(string.Format(Resources.Shell.Strings.NewUpdateErrorWrongVersion2,
                                                           Path.Combine(_sessionInfo.PartnerDirectory, file.FileName),
                                                           ContactPointHelper.ContactText(cp)));
          }
        }
      }
      catch (ArgumentException ex)
      {
        // Wraps argument errors from the helpers so that DownloadFiles' catch sees them as
        // ClientStationException.
        throw new ClientStationException(Resources.Shell.Strings.NewUpdateErrorDownloading, ex);
      }

      // The result of a real download is replaced by the handler's decision whether to go on.
      if (downloaded)
        result = OnFileDownloaded(file);

      return result;
    }

    private bool HasValidVersion(Version version)
    {
      return version != null && (version.Major != 0 || version.MajorRevision != 0 || version.Minor != 0 || version.MinorRevision != 0);
    }

    /// <summary>
    /// True only when the file exists in the download folder with the expected hash. On a mismatch
    /// the file is deleted, so DownloadFile downloads it again.
    /// </summary>
    private bool IsFileDownloaded(IDownloadableFile file)
    {
      string path = file.DownloadFileName;

      if (!_fileHelper.FileExists(path))
        return false;

      //Verify hashcode
      if (!_downloadHelper.CheckFileHashCode(path, file.HashCode, true))
      {
        //Verify if this is a module resource
        if (file.ModuleTypeId == ClientModuleType.Resource)
          ClientStation.Log.InfoFormat("ModuleUpdateLogic.IsFileDownloaded() - module '{0}' in file '{1}' in the Download folder different from the server one.", file.ModuleName, file.RelativeFileName);
        else
          ClientStation.Log.WarnFormat("ModuleUpdateLogic.IsFileDownloaded() - module '{0}' in file '{1}' in the Download folder different from the server one.", file.ModuleName, file.RelativeFileName);

        // If the check fails, we want to remove the file so that we download
        // instead of installing from cache
        _fileHelper.DeleteFile(file.DownloadFileName);
        ClientStation.Log.InfoFormat("ModuleUpdateLogic.IsFileDownloaded() - file '{0}' removed from the Download folder.", file.FileName);

        return false;
      }

      return true;
    }

    /// <summary>
    /// Checks that the file exists, then its version, then its hash. Only a file that passes all
    /// three is marked FileIsInCache, and InstallFiles' counts rely on that flag.
    /// </summary>
    private bool CheckFileValidityAfterDownload(IDownloadableFile file)
    {
      string path = file.DownloadFileName;

      if (!_fileHelper.FileExists(path))
      {
        ClientStation.Log.Error("ModuleUpdateLogic - File validity check failed. Could not find requested file: '" + path + "'");
        return false;
      }

      var isVersionValid = false;
      // This placeholder only appears in the log for types whose version is not read from the
      // file.
      Version localVersion = new Version("0.0.0.0");

      switch (file.ModuleTypeId)
      {
        case ClientModuleType.CustomDataAccessClient:
        case ClientModuleType.DesktopClient:
        case ClientModuleType.WebClient:
          bool delExistingLocalizationFile;
          // Desktop, web and custom data-access clients must report exactly the server's version;
          // the out flag is discarded.
          localVersion = _fileHelper.GetFileVersion(path, out delExistingLocalizationFile);
          isVersionValid = (localVersion == file.LatestVersion);
          break;
        case ClientModuleType.Resource:
        case ClientModuleType.Managed2:
        case ClientModuleType.PartnerSettings:
          // These types skip the version test and rely on the hash alone. A type not listed in
          // this switch always fails the check.
          isVersionValid = true;
          break;
      }

      if (!isVersionValid)
      {
        ClientStation.Log.Error("ModuleUpdateLogic - File validity check failed. Module: " + file.FileName + ", local version : "
          + localVersion + ", server version : " + file.LatestVersion);

        return false;
      }

      if (!_downloadHelper.CheckFileHashCode(path, file.HashCode, true))
      {
        ClientStation.Log.Error("ModuleUpdateLogic - File validity check failed. Module: " + file.FileName + ", hashcode mismatch");
        return false;
      }

      file.FileIsInCache = true;

      return true;
    }

    /// <summary>
    /// Counts the download and asks the handlers whether to continue; a cancel sets
    /// InteruptedByUser and returns false.
    /// </summary>
    private bool OnFileDownloaded(IDownloadableFile file)
    {
      _downloadedCount++;
      bool stopDownload = false;
      FireFileDownloaded(file, ref stopDownload);
      if (stopDownload)
      {
        SetUpdateStatus(UpdateStatus.InteruptedByUser);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Used for install step in UI thread
    /// Required before call to RestartApplication()
    /// </summary>
    public void InstallFiles()
    {
      // Counts the cached files before installing. If the count equals _downloadedCount, every
      // cached file was downloaded in this instance: 3 cached earlier plus 2 new gives 5 against
      // 2, so the longer log line is used.
      int downloaded = _moduleHandler.ModuleFiles.Count(file => IsFileUpdateRequired(file) && file.FileIsInCache);

      try
      {
        _shell.SuspendAutoLogout(true);

        SetUpdateStatus(UpdateStatus.Installing);
        _installedFiles.Clear();
        _downloadHelper.RemoveAllOldFiles();

        bool stopInstall;
        try
        {
          try
          {
            // The first exception stops the loop and leaves the files that follow it uninstalled.
            foreach (IDownloadableFile file in _moduleHandler.ModuleFiles)
            {
              if (IsFileUpdateRequired(file))
              {
                InstallFile(file, _versionHandler);

                stopInstall = false;
                FireFileInstalled(file, ref stopInstall);
              }
            }
          }
          finally
          {
            // The version handler is closed whether the loop finished or threw, so it is closed
            // before any rollback starts.
            _versionHandler.Close();
          }
        }
        catch (Exception ex)
        {
          if (Util.IsCriticalException(ex))
            throw;
          ClientStation.Log.Error("ModuleUpdateLogic.InstallFiles - failed to install, attempting roll-back", ex);
          try
          {
            foreach (IDownloadableFile file in _moduleHandler.ModuleFiles)
            {
              if (IsFileUpdateRequired(file))
                RollbackFile(file, _versionHandler);
            }
          }
          finally
          {
            _versionHandler.Close();
          }
          throw;
        }

        // Local version info is refreshed only after every file has installed.
        _moduleHandler.UpdateLocalVersionInfo();
      }
      catch (ClientStationException cse)
      {
        ClientStation.Log.Error("ModuleUpdateLogic.InstallFiles - Install failed.", cse);
        SetUpdateStatus(UpdateStatus.InteruptedBySystem, cse);
      }
      finally
      {
        _shell.SuspendAutoLogout(false);

        if (downloaded == _downloadedCount)
          ClientStation.Log.InfoFormat("ModuleUpdateLogic.InstallFiles - {0} file(s) downloaded, {1} file(s) installed.", _downloadedCount, _installedFiles.Count);
        else
          ClientStation.Log.InfoFormat("ModuleUpdateLogic.InstallFiles - {0} file(s) downloaded previously (cached) , {1} file(s) downloaded now, {2} file(s) installed.", _downloadedPrevCount, _downloadedCount, _installedFiles.Count);

        // Set on every exit, so after a failure listeners see InteruptedBySystem and then
        // InstallCompleted.
        SetUpdateStatus(UpdateStatus.InstallCompleted);
      }
    }

    /// <summary>
    /// Install module if required.
    /// </summary>
    /// <param name="file">File to install.</param>
    /// <param name="vh">Handler that records the installed version.</param>
    /// <exception cref="ClientStationException">Thrown if install of module fails.</exception>
    private void InstallFile(IDownloadableFile file, IVersionHandler vh)
    {
      // A file whose relative name was already installed in this run, ignoring case, is skipped.
      if (IsFileUpdateRequired(file) && !IsFileInstalled(file.RelativeFileName))
      {
        // !!!This is the only place where file names are combined again!!!
        // Make sure no one is creating paths for download or install manually.
        string installPath = file.InstallFileName;
        string downloadPath = file.DownloadFileName;

        // check to see if file exists in download folder if not start a rollback
        if (!_fileHelper.FileExists(downloadPath))
        {
          ClientStation.Log.Error("ModuleUpdateLogic.InstallFile() - Downloaded file is missing: \"" + downloadPath + "\"");
          // A missing Resource file is logged and skipped; for any other type the exception starts
          // a rollback in InstallFiles.
          if (file.ModuleTypeId == ClientModuleType.Resource) return;
          throw new ClientStationException(String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorCopyingFile2,
            downloadPath, installPath));
        }

        // Empty the destination folder for Resource files
        if (file.ModuleTypeId == ClientModuleType.Resource)
        {
          // Create the resource folder if it does not exist and clear all files,
          // otherwise folder metadata (e.g. permissions) is lost.
          _fileHelper.CreateDirectory(Path.Combine(file.RootPath, file.SubPath), true);
        }

        // Treat IAFEx, Custom and Partner files Differently since the need to keep only one copy (13103) 
        // -Interim file that are required for a newer release of the Desktop
        _downloadHelper.InstallFile(downloadPath, installPath,
          file.ModuleTypeId != ClientModuleType.PartnerSettings &&
          file.ModuleTypeId != ClientModuleType.Managed2 &&
          file.ModuleTypeId != ClientModuleType.Resource);

        // The file is recorded before its version is updated, so a later rollback still covers it
        // if the version update throws.
        OnFileInstalled(file.RelativeFileName, installPath);

        // Despite the blank line, this condition governs the version update below it.
        if (_moduleHandler.ShouldUseVersionHandler(file))

          vh.UpdateVersionInfoToList(file.ModuleName, file.FileName, file.LatestVersion);
      }
    }

    private void OnFileInstalled(string filename, string filePath)
    {
      _installedFiles.Add(filename);

      ClientStation.Log.Info("ModuleUpdateLogic.FileInstalled() - file installed: \"" + filePath + "\"");
    }

    /// <summary>
    /// Uses an invariant, case-insensitive comparison, so "Bin\A.dll" matches "bin\a.dll".
    /// </summary>
    private bool IsFileInstalled(string filename)
    {
      return _installedFiles.Exists(name => String.Compare(filename, name, StringComparison.InvariantCultureIgnoreCase) == 0);
    }

    /// <summary>
    /// Acts only on files installed in this run. After a successful restore the version entry goes
    /// back to file.LocalVersion, and a failed version write is only logged, so the remaining files
    /// still roll back.
    /// </summary>
    private void RollbackFile(IDownloadableFile file, IVersionHandler vh)
    {
      if (IsFileUpdateRequired(file) && IsFileInstalled(file.RelativeFileName))
      {
        bool rolledBack = _downloadHelper.RollbackFile(file.InstallFileName);

        if (rolledBack)
          OnFileRolledBack(file.RelativeFileName);

        if (rolledBack && _moduleHandler.ShouldUseVersionHandler(file))
        {
          try
          {
            vh.UpdateVersionInfoToList(file.ModuleName, file.FileName, file.LocalVersion);
          }
          catch (ClientStationException cse)
          {
            ClientStation.Log.Error("ModuleUpdateLogic.RollbackComponent() - failed to roll back file version information", cse);
          }
        }
      }
    }

    private void OnFileRolledBack(string filename)
    {
      _installedFiles.Remove(filename);

      ClientStation.Log.Info("ModuleUpdateLogic.FileRolledBack() - file rolled back: \"" + filename + "\"");
    }

    /// <summary>
    /// In silent mode only IsSilentUpdateRequired counts; otherwise only IsUpdateRequired does.
    /// </summary>
    private bool IsFileUpdateRequired(IDownloadableFile file)
    {
      if (_silentDownloadMode)
        return file.IsSilentUpdateRequired;
      else
        return file.IsUpdateRequired;
    }

    public void DeleteDownloadDirectory()
    {
      _downloadHelper.DeleteDownloadDirectory();
    }
  }
}
