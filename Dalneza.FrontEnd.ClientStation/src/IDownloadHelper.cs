/*
 * Declares the download and install operations for updatable files. These cover fetching a file or
 * zip archive over HTTP with a hash code and a progress handler, and moving files into the
 * installation. Replaced files are kept as old copies that can be rolled back or removed later.
 * The shorter overloads leave out the path, address, proxy and logging choice, so the implementer
 * must supply those.
 */
using System;
using System.Net;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IDownloadHelper
    {
        bool CopyFileFromHttp(
            string filename,
            string version,
            string hashCode,
            string downloadToPath,
            string httpAddress,
            bool noErrorLog,
            EventHandler<FileDownloadProgressEventArgs> progressHandler,
            IWebProxy proxy);

        bool CopyFileFromHttp(
            string filename,
            string version,
            string hashCode,
            string downloadToPath,
            string httpAddress,
            bool noErrorLog,
            EventHandler<FileDownloadProgressEventArgs> progressHandler,
            IWebProxy proxy,
            bool downloadZip);

        bool CopyFileFromHttp(
            string fileName,
            string version,
            string hashCode,
            EventHandler<FileDownloadProgressEventArgs> progressHandler);

        bool CopyZipFileFromHttp(
            string filename,
            string version,
            string hashCode,
            string downloadToPath,
            string httpAddress,
            bool noErrorLog,
            EventHandler<FileDownloadProgressEventArgs> progressHandler,
            IWebProxy proxy);

        bool CopyZipFileFromHttp(
            string filename,
            string version,
            string hashCode,
            EventHandler<FileDownloadProgressEventArgs> progressHandler);

        int RemoveOldFiles(string directory);
        /// <summary>
        /// RenameToOld and InstallFile take throwOnError, so the caller decides per call whether a
        /// failure is raised as an exception.
        /// </summary>
        bool RenameToOld(string file, bool throwOnError);
        void InstallFile(string sourceFile, string destinationFile, bool throwOnError);
        bool RollbackFile(string file);

        void RemoveAllOldFiles();

        /// <summary>
        /// The installation and download directories are separate, so files arrive in one and are
        /// installed into the other.
        /// </summary>
        string GetInstallationDirectory();
        string GetDownloadDirectory();

        void DeleteDownloadDirectory();

        /// <summary>
        /// This takes the same hashCode that the download calls receive, so a file can be checked
        /// against the value it was fetched with.
        /// </summary>
        bool CheckFileHashCode(string file, string hashCode, bool logProblems);

        bool ScanCacheForUsableFile(string downloadFile, string hashCode);
    }
}
