/*
 * Declares the file and directory operations callers go through: copying, existence checks,
 * deletion, creation, making a file writeable, splitting and cleaning paths, and reading a file's
 * version.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IFileHelper
    {
        bool CopyFile(string sourcefile, string destinationfile);
        /// <summary>
        /// CopyFile, DeleteFile and CreateDirectory each have a second overload that adds a
        /// throwOnError flag.
        /// </summary>
        bool CopyFile(string sourcefile, string destinationfile, bool throwOnError);
        void CopyDirectory(string sourceDirectory, string destinationDirectory);
        void CopyCultureDirectories(string sourceDirectory, string destinationDirectory);

        bool FileExists(string path);
        bool DeleteFile(string file);
        bool DeleteFile(string filename, bool throwOnError);

        bool DirectoryExists(string path);
        bool CreateDirectory(string dir);
        bool CreateDirectory(string dir, bool throwOnError);
        void DeleteDirectory(string directory);

        bool SetFileWriteable(string filename);

        string GetDirectoryName(string path);
        string GetFilename(string path);
        string RemoveInvalidFilenameChars(string value);
        string RemoveInvalidPathChars(string value);

        /// <summary>
        /// One call yields both the version, as the result, and the debug flag, as an out argument.
        /// </summary>
        Version GetFileVersion(string path, out bool isDebug);
    }
}
