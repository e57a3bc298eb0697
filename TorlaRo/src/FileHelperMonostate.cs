/*
 * Adapts the static FileHelper to the IFileHelper interface. Every method forwards its arguments
 * unchanged to the FileHelper method of the same name and returns that method's result. Return
 * values, exceptions and behavior on missing or invalid paths all come from FileHelper. Replacing
 * this with another IFileHelper changes only where the calls go.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Instance face of the static FileHelper, so code that takes an IFileHelper can be given the
    /// real file system. Holds no state of its own: every instance does the same.
    /// </summary>
    internal sealed class FileHelperMonostate : IFileHelper
    {
        /// <summary>
        /// This overload calls FileHelper's matching overload and passes no flag of its own, so its
        /// default error handling is decided in FileHelper.
        /// </summary>
        public bool CopyFile(string sourcefile, string destinationfile)
        {
            return FileHelper.CopyFile(sourcefile, destinationfile);
        }

        public bool CopyFile(string sourcefile, string destinationfile, bool throwOnError)
        {
            return FileHelper.CopyFile(sourcefile, destinationfile, throwOnError);
        }

        public void CopyDirectory(string sourceDirectory, string destinationDirectory)
        {
            FileHelper.CopyDirectory(sourceDirectory, destinationDirectory);
        }

        public void CopyCultureDirectories(string sourceDirectory, string destinationDirectory)
        {
            FileHelper.CopyCultureDirectories(sourceDirectory, destinationDirectory);
        }

        public bool FileExists(string path)
        {
            return FileHelper.FileExists(path);
        }

        /// <summary>
        /// As with CopyFile, each overload maps to its own FileHelper overload rather than filling
        /// in the flag here.
        /// </summary>
        public bool DeleteFile(string file)
        {
            return FileHelper.DeleteFile(file);
        }

        public bool DeleteFile(string filename, bool throwOnError)
        {
            return FileHelper.DeleteFile(filename, throwOnError);
        }

        public bool DirectoryExists(string path)
        {
            return FileHelper.DirectoryExists(path);
        }

        public bool CreateDirectory(string dir)
        {
            return FileHelper.CreateDirectory(dir);
        }

        public bool CreateDirectory(string dir, bool throwOnError)
        {
            return FileHelper.CreateDirectory(dir, throwOnError);
        }

        public void DeleteDirectory(string directory)
        {
            FileHelper.DeleteDirectory(directory);
        }

        public bool SetFileWriteable(string filename)
        {
            return FileHelper.SetFileWriteable(filename);
        }

        public string GetDirectoryName(string path)
        {
            return FileHelper.GetDirectoryName(path);
        }

        public string GetFilename(string path)
        {
            return FileHelper.GetFilename(path);
        }

        public string RemoveInvalidFilenameChars(string value)
        {
            return FileHelper.RemoveInvalidFilenameChars(value);
        }

        public string RemoveInvalidPathChars(string value)
        {
            return FileHelper.RemoveInvalidPathChars(value);
        }

        /// <summary>
        /// FileHelper assigns isDebug through the passed out parameter, and the returned Version
        /// comes back as is.
        /// </summary>
        public Version GetFileVersion(string path, out bool isDebug)
        {
            return FileHelper.GetFileVersion(path, out isDebug);
        }
    }
}
