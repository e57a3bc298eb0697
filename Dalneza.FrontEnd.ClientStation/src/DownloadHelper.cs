/*
 * Downloads files from the download server over HTTP, either plain or gzip-compressed, into a
 * chosen directory or the Download subfolder of the local application data folder. It also manages
 * the "_old" backup files used while installing downloaded files. The central overload builds the
 * request URL, polls the asynchronous response so the caller can cancel and so a timeout can end
 * the wait, then streams the body to disk. Progress goes through the caller's handler, which can
 * cancel at any step. Failures are wrapped in ClientStationException, and a partial file is always
 * deleted. CopyZipFileFromHttp tries the ".gz" URL first and falls back to the plain file.
 */
using System;
using System.Configuration.Assemblies;
using System.Globalization;
using System.IO;
using System.Net;
using System.Web;
using Dalneza.Mits2.Communication;

using System.IO.Compression;

namespace Dalneza.FrontEnd.ClientStation
{
  public class DownloadHelper : IDownloadHelper
  {
    /// <summary>
    /// Milliseconds. This limit is used both as the request's own Timeout and as the limit for the
    /// manual wait loop around BeginGetResponse.
    /// </summary>
    public static readonly int RequestTimeout = 15000;
    /// <summary>
    /// Appended to the server URL only; the local file keeps the plain filename because its content
    /// is decompressed while it is written.
    /// </summary>
    public static readonly string ZipExtension = ".gz";
    private const string DownloadSubDirectory = "Download";

    #region private Properties
    /// <summary>
    /// Each of these properties reads the shell's current session or settings on every access, so a
    /// change in settings affects the next download without any cached copy.
    /// </summary>
    private string DownloadUrl => ClientStation.Shell.SessionInfo.DownloadUrl;

    private ProxyDetectionMethod HttpProxyDetectionMethod => ClientStation.Shell.Settings.HttpProxyDetectionMethod;

    private ProxyInfo HttpProxy => ClientStation.Shell.Settings.HttpProxy;

    private CultureInfo CurrentUICulture => ClientStation.Shell.ShellSettings.CurrentUICulture;

    private string LocalGenericApplicationDataFolder => ClientStation.Shell.GetLocalGenericApplicationDataFolder();

    #endregion

    /// <summary>
    /// Download a file from download server and store it in the given directory.
    /// Currently HTTP is the only option.
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="downloadToPath"></param>
    /// <param name="httpAddress"></param>
    /// <returns></returns>
    public bool CopyFileFromHttp(string filename, string version, string hashCode, string downloadToPath, string httpAddress, bool noErrorLog, EventHandler<FileDownloadProgressEventArgs> progressHandler, IWebProxy proxy)
    {
      // Same as the full overload with downloadZip false, so the plain file is requested.
      return CopyFileFromHttp(filename, version, hashCode, downloadToPath, httpAddress, noErrorLog, progressHandler, proxy, false);
    }

    public bool CopyFileFromHttp(string filename,
                                string version,
                                string hashCode,
                                string downloadToPath,
                                string httpAddress,
                                bool noErrorLog,
                                EventHandler<FileDownloadProgressEventArgs> progressHandler,
                                IWebProxy proxy,
                                bool downloadZip)
    {
      // Becomes true only when the whole body was copied without cancellation; the finally block
      // uses it to decide whether the target file is deleted.
      bool success = false;

      if (String.IsNullOrEmpty(filename))
      {
        ClientStation.Log.Error("DownloadHelper.CopyFileFromHttp -  filename argument is empty");
        throw new ArgumentException("Invalid filename", "filename");
      }
      if (String.IsNullOrEmpty(httpAddress))
      {
        ClientStation.Log.Error("DownloadHelper.CopyFileFromHttp - Http address argument is empty");
        throw new ArgumentException("Invalid HTTP address", "httpAddress");
      }
      if (String.IsNullOrEmpty(downloadToPath))
      {
        ClientStation.Log.Error("DownloadHelper.CopyFileFromHttp -  DownloadToPath argument is empty");
        throw new ArgumentException("Invalid download path", "downloadToPath");
      }

      // Build URL
      string downloadUrl = httpAddress;
      // Example: filename "client.dll" with downloadZip set gives a path ending in
      // "client.dll.gz". The query parts v=<version> and h=<hash or empty> are then added to it.
      downloadUrl = HttpHelper.AddToUrlPath(downloadUrl, filename);

      if (downloadZip)
      {
        // A failed compressed attempt is expected when the server has no ".gz" copy, so no error
        // is logged for it; CopyZipFileFromHttp then retries with the plain file.
        noErrorLog = true;
        downloadUrl += ZipExtension;
      }
      downloadUrl = HttpHelper.AddQueryString(downloadUrl, new string[] 
      {
        HttpUtility.HtmlEncode(String.Format("v={0}", version)),
        HttpUtility.HtmlEncode(String.Format("h={0}", String.IsNullOrEmpty(hashCode) ? string.Empty : hashCode)),
      });
      
      // The local path never carries the ".gz" suffix, because the stream is decompressed before
      // it is written.
      string downloadFile = Path.Combine(downloadToPath, filename);

      // Proxy
      if (proxy == null)
      {
        // Built from the current settings only when the caller passes no proxy.
        proxy = HttpHelper.CreateProxy(HttpProxyDetectionMethod, HttpProxy);
      }

      WebResponse webResponse = null;
      Stream responseStream = null; // response stream  
      FileStream fileStream = null; // where we are copying the bytes
      Exception exception = null;

      try
      {
        // Copy chunk size. Progress events fire once per chunk, so a smaller buffer means more
        // frequent callbacks.
        byte[] buffer = new byte[2048];

        ClientStation.Log.Info("DownloadHelper.CopyFileFromHttp() - Requesting file: \"" + downloadUrl + "\"");

        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(downloadUrl);
        // Downloads share a connection group of their own, so they don't reuse connections opened
        // for other requests.
        request.ConnectionGroupName = "CSv2 download";
        // Redirect responses are not followed; a 3xx status comes back as a failure or as a
        // non-file body instead of being fetched from a new location.
        request.AllowAutoRedirect = false;
        request.UserAgent = "ClientStation 2";
        // Both headers ask proxies and servers for a fresh copy, because the same URL can serve a
        // new file version.
        request.Headers.Add("Cache-Control", "no-cache");
        request.Headers.Add("Pragma", "no-cache");
        request.Proxy = proxy;
        request.Timeout = RequestTimeout; // throws WebException after timeout happens

        // Timeout does not apply to the asynchronous BeginGetResponse, which is why the loop below
        // enforces RequestTimeout itself.
        var asyncResult = request.BeginGetResponse(null, null);

        // wait for the response while showing progress updates until cancel request is received or timeout happens
        bool cancel = false;
        var waitTimer = System.Diagnostics.Stopwatch.StartNew();
        // Polls every 100 ms. Each pass fires a 0-of-100 progress event so the UI stays responsive
        // and the handler gets a chance to set Cancel while the server has not yet answered.
        while (!cancel && !asyncResult.AsyncWaitHandle.WaitOne(100, false))
        {
          if (waitTimer.ElapsedMilliseconds >= RequestTimeout)
          {
            // Aborting completes the async result. The following EndGetResponse throws
            // WebException, which derives from InvalidOperationException and is therefore caught
            // below as a download failure.
            request.Abort(); // EndGetResponse then throws WebException
            break;
          }
          FireDownloadProgress(progressHandler, 0, 100, filename, ref cancel);
        }
        // handle cancellation, close connection
        if (cancel)
        {
          try
          {
            // Abort and then EndGetResponse so the pending asynchronous operation completes and
            // its connection is released. The WebException this causes is expected and logged only
            // at debug level.
            request.Abort();
            request.EndGetResponse(asyncResult);
          }
          catch (WebException webEx)
          {
            ClientStation.Log.Debug("DownloadHelper.CopyFileFromHttp Web response canceled", webEx);
          }
        }
        else // read from the result into the file
        {
          webResponse = request.EndGetResponse(asyncResult);
          // -1 when the server sent no Content-Length, and that value is passed on unchanged as
          // the progress total.
          long total = webResponse.ContentLength;
          Stream rs = webResponse.GetResponseStream();
          // Counts the bytes taken from the network. When the body is gzip, progress is therefore
          // measured in compressed bytes, which matches ContentLength, and not in the larger
          // decompressed output.
          CounterStream webStream = new CounterStream(rs);
          int bytesRead;

          if (!downloadZip)
          {
            // Assigned before the file is created, so the finally block closes the network stream
            // even if creating the file throws.
            responseStream = webStream; // just in case another WebException occurs
          }
          else
          {
            // leaveOpen is false, so closing the gzip stream in finally also closes the counting
            // and network streams. Corrupt gzip data surfaces as InvalidDataException during Read.
            GZipStream zipped = new GZipStream(webStream, CompressionMode.Decompress, false);
            responseStream = zipped;
          }
          // create the file after we know we have data, goodness for us it's buffered
          fileStream = new FileStream(downloadFile, FileMode.Create, FileAccess.Write);

          // total 0 if there are no data
          FireDownloadProgress(progressHandler, 0, (int)total, filename, ref cancel);

          // Stops when Read returns 0 at end of body, or when the handler set Cancel during the
          // previous progress event. In the cancel case the partial file is removed in finally.
          while (!cancel && (bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
          {
            fileStream.Write(buffer, 0, bytesRead);
            long current = webStream.BytesRead;
            // progress statistics events - because we don't know how much we can read at once the
            // Progress can exceed 100% in case the total file size is known and cancellation is requested
            FireDownloadProgress(progressHandler, (int)current, (int)total, filename, ref cancel);
          }
        }
        // A cancel from either the wait loop or the copy loop leaves success false, so the method
        // returns false without throwing.
        if (!cancel)
          success = true;
      }
      catch (UriFormatException uriFormatEx)
      {
        // Each expected failure type is logged (unless suppressed) and remembered. It is rethrown
        // as ClientStationException only after finally has closed the streams and removed the
        // partial file. Exception types not listed here propagate unwrapped, after the same
        // cleanup.
        FileDownloadFailed(noErrorLog, filename, downloadUrl, uriFormatEx);
        exception = uriFormatEx;
      }
      catch (NotSupportedException notSupportedEx)
      {
        FileDownloadFailed(noErrorLog, filename, downloadUrl, notSupportedEx);
        exception = notSupportedEx;
      }
      catch (IOException ioEx)
      {
        FileDownloadFailed(noErrorLog, filename, downloadUrl, ioEx);
        exception = ioEx;
      }
      catch (UnauthorizedAccessException unauthorizedEx)
      {
        FileDownloadFailed(noErrorLog, filename, downloadUrl, unauthorizedEx);
        exception = unauthorizedEx;
      }
      catch (ArgumentException argumentEx)
      {
        FileDownloadFailed(noErrorLog, filename, downloadUrl, argumentEx);
        exception = argumentEx;
      }
      catch (InvalidOperationException invalidOperationEx)
      {
        FileDownloadFailed(noErrorLog, filename, downloadUrl, invalidOperationEx);
        exception = invalidOperationEx;
      }
      catch (InvalidDataException invalidDataEx)
      {
        FileDownloadFailed(noErrorLog, filename, downloadUrl, invalidDataEx);
        exception = invalidDataEx;
      }
      finally
      {
        if (fileStream != null)
        {
          // The file is closed before the delete below, otherwise the open handle would make
          // File.Delete fail.
          fileStream.Close();
        }
        if (responseStream != null)
        {
          responseStream.Close();
        }
        // Covers failure, cancellation and timeout alike, so a truncated file never stays at
        // downloadFile and is never mistaken for a valid download.
        if (!success)
        {
          try
          {
            if (File.Exists(downloadFile))
            {
              File.Delete(downloadFile);
            }
          }
          catch (Exception ex)
          {
            // Delete errors are swallowed so they don't hide the original failure; only exceptions
            // that Util.IsCriticalException flags are rethrown.
            if (Util.IsCriticalException(ex)) throw;
          }
        }
      }
      // The original exception is kept as the inner exception, and the message names only the
      // file.
      if (exception != null)
        throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorDownloadingFile1, filename), exception);

      if (success)
        ClientStation.Log.Info("DownloadHelper.CopyFileFromHttp() - Successfully downloaded file: \"" + downloadFile + (downloadZip ? "\" (compressed)" : "\""));
      else
        ClientStation.Log.Info("DownloadHelper.CopyFileFromHttp() - Download cancelled, file: \"" + downloadFile + "\"");
      // True means the file is fully written. False means the caller cancelled; errors never reach
      // here because they throw.
      return success;
    }

    // Class just to count the bytes read from the stream
    private class CounterStream : Stream
    {
      /// <summary>
      /// Every read is forwarded to this stream. Dispose releases it and sets the field to null, so
      /// calls after disposal fail on the null reference.
      /// </summary>
      private Stream _innerStream;

      public CounterStream(Stream stream)
      {
        _innerStream = stream;
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          if (_innerStream != null)
          {
            _innerStream.Dispose();
            _innerStream = null;
          }
        }
        base.Dispose(disposing);
      }

      public override void Flush()
      {
        _innerStream.Flush();
      }

      public override long Seek(long offset, SeekOrigin origin)
      {
        return _innerStream.Seek(offset, origin);
      }

      public override void SetLength(long value)
      {
        _innerStream.SetLength(value);
      }

      /// <summary>
      /// Adds the count that the inner stream actually returned, which can be less than count, so
      /// BytesRead is the exact number consumed so far.
      /// </summary>
      public override int Read(byte[] buffer, int offset, int count)
      {
        int bytesRead = _innerStream.Read(buffer, offset, count);
        BytesRead += bytesRead;
        return bytesRead;
      }

      public int BytesRead { get; private set; }

      public override void Write(byte[] buffer, int offset, int count)
      {
        _innerStream.Write(buffer, offset, count);
      }

      #region Work on inner stream

      public override bool CanRead
      {
        get { return _innerStream.CanRead; }
      }

      public override bool CanSeek
      {
        get { return _innerStream.CanSeek; }
      }

      public override bool CanWrite
      {
        get { return _innerStream.CanWrite; }
      }

      public override long Length
      {
        get { return _innerStream.Length; }
      }

      public override long Position
      {
        get
        {
          return _innerStream.Position;
        }
        set
        {
          _innerStream.Position = value;
        }
      }

      public override void Close()
      {
        // Closes the inner stream directly.
        _innerStream.Close();
      }

      #endregion
    }


    /// <summary>
    /// Download a file from download server and store it in the download subdirectory.
    /// Currently HTTP is the only option.
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public bool CopyFileFromHttp(string filename, string version, string hashCode, EventHandler<FileDownloadProgressEventArgs> progressHandler)
    {
      // Uses the configured session download URL and the default proxy, with error logging
      // enabled.
      string downloadToPath = GetDownloadDirectory();
      return CopyFileFromHttp(filename, version, hashCode, downloadToPath, DownloadUrl, false, progressHandler, null);
    }

    /// <summary>
    /// Download a compressed file from download server and store it in the given directory.
    /// Falls back to the uncompressed file if the compressed one can't be downloaded.
    /// Currently HTTP is the only option.
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="downloadToPath"></param>
    /// <param name="httpAddress"></param>
    /// <returns></returns>
    public bool CopyZipFileFromHttp(string filename,
                                    string version,
                                    string hashCode,
                                    string downloadToPath,
                                    string httpAddress,
                                    bool noErrorLog,
                                    EventHandler<FileDownloadProgressEventArgs> progressHandler,
                                    IWebProxy proxy)
    {
      // compressedFileNotDownloaded is set only when the compressed attempt throws. A cancelled
      // compressed attempt returns false without an exception and is not retried.
      bool success = false, compressedFileNotDownloaded = false;

      try
      {
        success = CopyFileFromHttp(filename, version, hashCode, downloadToPath, httpAddress, noErrorLog, progressHandler, proxy, true);
      }
      catch (Exception ex)
      {
        // Any non-critical failure counts as "no compressed copy available": missing ".gz" file,
        // bad gzip data or a timeout.
        if (Util.IsCriticalException(ex)) throw;
        compressedFileNotDownloaded = true;
        ClientStation.Log.Warn("DownloadHelper.CopyZipFileFromHttp() - failed to download compressed version of file: \"" + filename + "\"");
      }

      // The plain retry uses the same arguments, and its exceptions reach the caller.
      if (compressedFileNotDownloaded)
        return CopyFileFromHttp(filename, version, hashCode, downloadToPath, httpAddress, noErrorLog, progressHandler, proxy, false);

      return success;
    }

    /// <summary>
    /// Download a compressed file from download server and store it in the download subdirectory.
    /// Currently HTTP is the only option.
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public bool CopyZipFileFromHttp(string filename, string version, string hashCode, EventHandler<FileDownloadProgressEventArgs> progressHandler)
    {
      string downloadToPath = GetDownloadDirectory();
      // The fallback to the plain file happens inside the called overload.
      return CopyZipFileFromHttp(filename, version, hashCode, downloadToPath, DownloadUrl, false, progressHandler, null);
    }


    #region Private helper methods

    /// <summary>
    /// The sender is always null. cancel is overwritten only when a handler is present, so with no
    /// handler a download can never be cancelled.
    /// </summary>
    private void FireDownloadProgress(EventHandler<FileDownloadProgressEventArgs> progressHandler, int progress, int total, string filename, ref bool cancel)
    {
      if (progressHandler != null)
      {
        FileDownloadProgressEventArgs eventArgs = new FileDownloadProgressEventArgs(progress, total, filename);
        progressHandler(null, eventArgs);
        // The handler signals cancellation by setting Cancel on the event args it received, which
        // is read back here.
        cancel = eventArgs.Cancel;
      }
    }

    /// <summary>
    /// With noErrorLog set the failure is not logged here, although the caller still rethrows it.
    /// </summary>
    private void FileDownloadFailed(bool noErrorLog, string filename, string downloadUrl, Exception e)
    {
      if (!noErrorLog)
      {
        ClientStation.Log.Error("DownloadHelper.FileDownloadFailed() -  Error downloading file: \"" + filename + "\". URL: \"" + downloadUrl + "\"", e);
      }
    }

    #endregion

    #region IDownloadHelper Members

    /// <summary>
    /// Makes sure all the old backed up files are removed.
    /// </summary>
    public int RemoveOldFiles(string directory)
    {
      int removed = 0;
      if (Directory.Exists(directory))
      {
        // Only files whose names end with "_old" are matched, which are the backups made by
        // RenameToOld.
        string[] files = Directory.GetFiles(directory, "*_old");
        foreach (string file in files)
        {
          FileHelper.DeleteFile(file, true);
          // Counts every matching file handed to FileHelper.DeleteFile. The count comes from the
          // matches, not from a confirmed delete.
          removed++;
        }
      }
      return removed;
    }

    /// <summary>
    /// If file exists - rename it to 'oldfilename'.
    /// </summary>
    /// <param name="file"></param>
    /// <returns>True if the file was renamed, false otherwise</returns>
    public bool RenameToOld(string file, bool throwOnError)
    {
      bool succeeded = false;
      try
      {
        if (File.Exists(file))
        {
          FileAttributes attributes = File.GetAttributes(file);
          // The read-only flag is cleared before the file is renamed.
          if ((attributes & FileAttributes.ReadOnly) != 0)
          {
            File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
          }
          File.Move(file, file + "_old");
          succeeded = true;
        }
      }
      catch (IOException e)
      {
        // Each expected failure is logged as a warning; it is rethrown as ClientStationException
        // only when throwOnError is set, and otherwise the method returns false.
        RenameToOldFailed(file, throwOnError, e);
      }
      catch (UnauthorizedAccessException e)
      {
        RenameToOldFailed(file, throwOnError, e);
      }
      catch (ArgumentException e)
      {
        RenameToOldFailed(file, throwOnError, e);
      }
      return succeeded;
    }

    private void RenameToOldFailed(string file, bool throwOnError, Exception e)
    {
      ClientStation.Log.Warn("DownloadHelper.RenameToOld() - Failed to rename file to *_old: '" + file + "'", e);
      if (throwOnError)
        throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorRenamingFile1, file), e);
    }

    public void InstallFile(string sourceFile, string destinationFile, bool throwOnError)
    {
      if (File.Exists(destinationFile))
      {
        RenameToOld(destinationFile, throwOnError);
      }
      FileHelper.CopyFile(sourceFile, destinationFile, throwOnError);
    }

    /// <summary>
    /// Try to roll back previous update.
    /// If there is a backed up file with the same name and the "_old" suffix -
    /// delete the new file and rename the backed up one back.
    /// </summary>
    /// <param name="file"></param>
    /// <returns>True if the file was rolled back</returns>
    public bool RollbackFile(string file)
    {
      // True only when a backup existed and both the delete and the rename succeeded. Without a
      // backup the new file is left in place and false is returned.
      bool retVal = false;
      string backedUpFilename = file + "_old";
      if (File.Exists(backedUpFilename))
      {
        try
        {
          // just delete the new file and restore the old one
          FileHelper.DeleteFile(file);

          // rename the old file
          File.Move(backedUpFilename, file);
          // If the delete succeeded but the Move failed, the caught exception leaves neither file
          // under the original name.
          retVal = true;
        }
        catch (ClientStationException e)
        {
          ClientStation.Log.Error("DownloadHelper.RollbackFile() - Failed to roll back file: '" + file + "'", e);
        }
        catch (IOException e)
        {
          ClientStation.Log.Error("DownloadHelper.RollbackFile() - Failed to roll back file: '" + file + "'", e);
        }
        catch (UnauthorizedAccessException e)
        {
          ClientStation.Log.Error("DownloadHelper.RollbackFile() - Failed to roll back file: '" + file + "'", e);
        }
        catch (ArgumentException e)
        {
          ClientStation.Log.Error("DownloadHelper.RollbackFile() - Failed to roll back file: '" + file + "'", e);
        }
      }
      return retVal;
    }

    public void RemoveAllOldFiles()
    {
      string installationDirectory = GetInstallationDirectory();
      // Cleans the install folder, the local application data folder and the satellite folders for
      // the current UI culture.
      RemoveOldFiles(installationDirectory);
      RemoveOldFiles(LocalGenericApplicationDataFolder);

      // Example: with culture de-DE this is "<install>\de-DE", and the block below adds
      // "<install>\de".
      string installationLocalizationDirectory = Path.Combine(installationDirectory, CurrentUICulture.Name);
      RemoveOldFiles(installationLocalizationDirectory);

      // A neutral culture such as "de" has no language folder above it. For the invariant culture
      // the parent name is empty, so Path.Combine returns the install directory itself, and the
      // check below stops it from being cleaned twice.
      if (!CurrentUICulture.IsNeutralCulture)
      {
        string installationNeutralLocalizationDirectory = Path.Combine(installationDirectory, CurrentUICulture.Parent.Name);
        if (installationNeutralLocalizationDirectory != installationDirectory && installationNeutralLocalizationDirectory != installationLocalizationDirectory)
          RemoveOldFiles(installationNeutralLocalizationDirectory);
      }
    }

    public string GetDownloadDirectory()
    {
      string downloadPath = LocalGenericApplicationDataFolder;
      // Example: "<local app data>\Download". The folder may not exist yet, so callers must create
      // it before writing.
      downloadPath = Path.Combine(downloadPath, DownloadSubDirectory);
      return downloadPath;
    }

    public void DeleteDownloadDirectory()
    {
      string downloadPath = GetDownloadDirectory();
      if (Directory.Exists(downloadPath))
      {
        try
        {
          // FileHelper failures that come as ClientStationException are only logged. Any other
          // exception type propagates.
          FileHelper.DeleteDirectory(downloadPath);
        }
        catch (ClientStationException e)
        {
          ClientStation.Log.Error("DownloadHelper.DeleteDownloadDirectory() - Failed to delete directory: \"" + downloadPath + "\"", e);
        }
      }
    }

    public string GetInstallationDirectory()
    {
      // The folder of the running executable, which is where InstallFile puts application files.
      return System.Windows.Forms.Application.StartupPath;
    }

    /// <summary>
    /// Calculate hash hode of a file and compare with the known hash code.
    /// </summary>
    /// <param name="file"></param>
    /// <param name="hashCode"></param>
    /// <returns>True if matches </returns>
    public bool CheckFileHashCode(string file, string hashCode, bool logProblems)
    {
      // Hash code is optional on the link page, do not require it
      if (String.IsNullOrEmpty(hashCode)) return true;

      // The comparison is exact and case-sensitive. The expected value must use the same text
      // format that HashStringFromFile produces for SHA1.
      string fileHashCode = HashCodeHelper.HashStringFromFile(file, AssemblyHashAlgorithm.SHA1);
      bool matches = (fileHashCode == hashCode);
      if (logProblems && !matches)
        ClientStation.Log.Info($"New version available (hash code check). File='{file}', file value='{fileHashCode}', expected value='{hashCode}'");
      return matches;
    }

    /// <summary>
    /// No need to download the installation file if it's already present.
    /// </summary>
    /// <param name="downloadFile"></param>
    /// <param name="hashCode"></param>
    /// <returns>True if the check passed okay (no need to download)</returns>
    public bool ScanCacheForUsableFile(string downloadFile, string hashCode)
    {
      // If there is no hash code, that means file was not there the last time -> not found in cache
      if (String.IsNullOrEmpty(hashCode)) return false;

      // temp file
      if (!FileHelper.FileExists(downloadFile))
      {
        return false; // not found in cache
      }

      // compare the file with the already downloaded file if it's the same, let's use it
      return CheckFileHashCode(downloadFile, hashCode, false);
    }

    #endregion
  }
}
