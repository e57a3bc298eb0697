using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;

namespace Dalneza.FrontEnd.ClientStation {
	/// <summary>
	/// File helper functions
	/// Issues to handle
	/// FNF = File not found
	/// NoExist = Directory does not exist
	/// AccessIssues = UnauthorizedAccess
	/// PathTooLong = PathTooLong
	/// Other Argument errors
	/// IO errors
	/// </summary>
	public static class FileHelper {
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		private static ILog Log => ClientStation.Log;

		/// <summary>
		/// 	<para> Copies an existing file to a new file.  Overwriting a file of the same name is allowed.</para>
		/// </summary>
		/// <param name="sourcefile">
		///		<para>The file to copy.</para>
		///	</param>
		///	<param name="destinationfile">
		///		<para>The name of the destination file.  This cannot be a directory.</para>
		///	</param>
		public static bool CopyFile(string sourcefile, string destinationfile) {
			// Errors are logged and reported as false instead of thrown.
			return FileHelper.CopyFile(sourcefile, destinationfile, false);
		}

		/// <summary>
		/// 	<para> Copies an existing file to a new file.  Overwriting a file of the same name is allowed.</para>
		/// </summary>
		/// <param name="sourcefile">
		///		<para>The file to copy.</para>
		///	</param>
		///	<param name="destinationfile">
		///		<para>The name of the destination file.  This cannot be a directory.</para>
		///	</param>
		/// <param name="throwOnError">
		///		<para>Throws an exception if an error occurs</para>
		/// </param>
		public static bool CopyFile(string sourcefile, string destinationfile, bool throwOnError) {
			bool success = false;
			try {
				// Overwrite is always true, so an existing destination file is replaced;
				// throwOnError only decides whether failures throw or return false.
				File.Copy(sourcefile, destinationfile, true);
				success = true;
			}
			catch (IOException e) {
				FileHelper.CopyFileFailed(sourcefile, destinationfile, throwOnError, e);
			}
			catch (UnauthorizedAccessException e) {
				FileHelper.CopyFileFailed(sourcefile, destinationfile, throwOnError, e);
			}
			catch (ArgumentException e) {
				FileHelper.CopyFileFailed(sourcefile, destinationfile, throwOnError, e);
			}
			return success;
		}

		private static void CopyFileFailed(string sourcefile, string destinationfile, bool throwOnError, Exception e) {
			Log.Warn("FileHelper.CopyFileFailed() - Error copying file: \"" + sourcefile + "\"", e);
			if (throwOnError) {
				throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCopyingFile2, sourcefile, destinationfile), e);
			}
		}

		public static void CopyDirectory(string sourceDirectory, string destinationDirectory) {
			if (!Directory.Exists(destinationDirectory)) {
				FileHelper.CreateDirectory(destinationDirectory, true);
			}

			// Only top-level files are copied; subdirectories are not descended into.
			var files = Directory.GetFiles(sourceDirectory);
			foreach (var file in files) {
				var filename = Path.GetFileName(file);
				var destFilename = Path.Combine(destinationDirectory, filename);
				// Each file is copied with throwOnError set, so the first failure aborts the loop
				// and leaves earlier files copied.
				FileHelper.CopyFile(file, destFilename, true);
				// Copies keep the source attributes, so read-only flags are cleared to let later
				// overwrites or deletes succeed.
				FileHelper.SetFileWriteable(destFilename);
			}
		}

		public static void CopyCultureDirectories(string sourceDirectory, string destinationDirectory) {
			// copy the cultures
			var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
			foreach (var cultureInfo in cultures) {
				// The invariant culture has an empty name and is skipped, since combining it would
				// point at the source directory itself.
				if (cultureInfo.Name != null && cultureInfo.Name.Length > 0) {
					var sourceCultureDirectory = Path.Combine(sourceDirectory, cultureInfo.Name);
					if (Directory.Exists(sourceCultureDirectory)) {
						var destCultureDirectory = Path.Combine(destinationDirectory, cultureInfo.Name);
						try {
							FileHelper.CopyDirectory(sourceCultureDirectory, destCultureDirectory);
						}
						catch (ClientStationException e) {
							// Wraps the per-file error so the message names the culture
							// directories as well as the inner file.
							throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCopyingDirectory2, sourceCultureDirectory, destCultureDirectory), e);
						}
					}
				}
			}
		}

		public static bool FileExists(string path) {
			return File.Exists(path);
		}

		/// <summary>
		/// 	<para> Deletes the specified file</para>
		/// </summary>
		/// <param name="file">
		///		<para>The file to delete.</para>
		///	</param>
		///	<returns>
		///		<para>TRUE if the file was deleted, otherwise FALSE.</para>
		///	</returns>
		public static bool DeleteFile(string file) {
			return FileHelper.DeleteFile(file, false);
		}

		/// <summary>
		/// 	<para> Deletes the specified file</para>
		/// </summary>
		/// <param name="filename">
		///		<para>The file to delete.</para>
		///	</param>
		///	<returns>
		///		<para>TRUE if the file was deleted, otherwise FALSE.</para>
		///	</returns>
		public static bool DeleteFile(string filename, bool throwOnError) {
			var success = false;
			try {
				// SetFileWriteable throws ClientStationException on its own failures, which is
				// caught below and handled according to throwOnError like the other errors.
				FileHelper.SetFileWriteable(filename);
				File.Delete(filename);
				success = true;
			}
			catch (IOException e) {
				FileHelper.DeleteFileFailed(filename, throwOnError, e);
			}
			catch (UnauthorizedAccessException e) {
				FileHelper.DeleteFileFailed(filename, throwOnError, e);
			}
			catch (ArgumentException e) {
				FileHelper.DeleteFileFailed(filename, throwOnError, e);
			}
			catch (ClientStationException e) {
				FileHelper.DeleteFileFailed(filename, throwOnError, e);
			}
			return success;
		}

		private static void DeleteFileFailed(string filename, bool throwOnError, Exception e) {
			Log.Warn("FileHelper.DeleteFileFailed() - Failed to delete file: \"" + filename + "\"", e);
			if (throwOnError) {
				throw new ClientStationException(string.Format(Strings.ErrorDeletingFile1, filename), e);
			}
		}

		public static bool DirectoryExists(string path) {
			return Directory.Exists(path);
		}

		/// <summary>
		/// 	<para> Creates all directories and subdirectories as specified by the specified directory</para>
		/// </summary>
		/// <param name="dir">
		///		<para>The directory to create.</para>
		///	</param>
		///	<returns>
		///		<para>TRUE if the directory was created, otherwise FALSE.</para>
		///	</returns>
		public static bool CreateDirectory(string dir) {
			return FileHelper.CreateDirectory(dir, false);
		}

		/// <summary>
		/// 	<para> Creates all directories and subdirectories as specified by the specified directory</para>
		/// </summary>
		/// <param name="dir">
		///		<para>The directory to create.</para>
		///	</param>
		///	<param name="throwOnError">
		///		<para>If error is encountered during creation, this controls whether an exception is thrown or TRUE is returned indicating success or FALSE returned indicating failure.</para>
		///	</param>
		///	<returns>
		///		<para>TRUE if the directory was created, otherwise FALSE.</para>
		///	</returns>
		public static bool CreateDirectory(string dir, bool throwOnError) {
			var success = false;
			try {
				Directory.CreateDirectory(dir);
				success = true;
			}
			catch (IOException e) {
				FileHelper.CreateDirectoryFailed(dir, throwOnError, e);
			}
			catch (UnauthorizedAccessException e) {
				FileHelper.CreateDirectoryFailed(dir, throwOnError, e);
			}
			catch (ArgumentException e) {
				FileHelper.CreateDirectoryFailed(dir, throwOnError, e);
			}
			catch (NotSupportedException e) {
				FileHelper.CreateDirectoryFailed(dir, throwOnError, e);
			}
			return success;
		}

		private static void CreateDirectoryFailed(string dir, bool throwOnError, Exception e) {
			Log.Warn("FileHelper.CreateDirectoryFailed() - Failed to create directory: \"" + dir + "\"", e);
			if (throwOnError) {
				throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCreatingDirectory1, dir), e);
			}
		}

		[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1500:CurlyBracketsForMultiLineStatementsMustNotShareLine", Justification = "Reviewed. Suppression is OK here.")]
		public static void DeleteDirectory(string directory) {
			try {
				// Recursive delete removes all contents, not only an empty directory.
				Directory.Delete(directory, true);
			}
			catch (IOException e) { DeleteDirectoryFailed(directory, e); }
			catch (UnauthorizedAccessException e) { DeleteDirectoryFailed(directory, e); }
			catch (ArgumentException e) { DeleteDirectoryFailed(directory, e); }
		}

		private static void DeleteDirectoryFailed(string directory, Exception e) {
			Log.Warn("FileHelper.DeleteDirectoryFailed() - Failed to delete directory: '" + directory + "'", e);
			// Always throws after logging, so DeleteDirectory never fails silently.
			throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorDeletingDirectory1, directory), e);
		}

		public static bool SetFileWriteable(string filename) {
			var success = false;
			try {
				var attrs = File.GetAttributes(filename);
				// Returns true only when the read-only flag was actually cleared; a file that is
				// already writable gives false without an error.
				if ((attrs & FileAttributes.ReadOnly) != 0) {
					File.SetAttributes(filename, attrs & (~FileAttributes.ReadOnly));
					success = true;
				}
			}
			catch (IOException e) {
				FileHelper.SetFileWriteableFailed(filename, e);
			}
			catch (UnauthorizedAccessException e) {
				FileHelper.SetFileWriteableFailed(filename, e);
			}
			catch (ArgumentException e) {
				FileHelper.SetFileWriteableFailed(filename, e);
			}
			return success;
		}

		private static void SetFileWriteableFailed(string filename, Exception e) {
			Log.Warn("FileHelper.SetFileWriteableFailed() - Failed change file attributes for file: \"" + filename + "\"", e);
			// Unlike the copy and create helpers, this always throws after logging; there is no
			// option to only log.
			throw new ClientStationException(string.Format(Strings.ErrorMakingFileWriteable1, filename), e);
		}

		public static string GetDirectoryName(string path) {
			// On IOException or ArgumentException the result stays empty; a root path or null
			// input can still give null from Path.GetDirectoryName.
			var directoryName = "";
			try {
				directoryName = Path.GetDirectoryName(path);
			}
			catch (IOException) { }
			catch (ArgumentException) { }
			return directoryName;
		}

		public static string GetFilename(string path) {
			// Errors give an empty string instead of an exception.
			var filename = "";
			try {
				filename = Path.GetFileName(path);
			}
			catch (IOException) { }
			catch (ArgumentException) { }
			return filename;
		}

		public static string RemoveInvalidFilenameChars(string value) {
			return RemoveInvalidChars(Path.GetInvalidFileNameChars(), value);
		}

		public static string RemoveInvalidPathChars(string value) {
			return RemoveInvalidChars(Path.GetInvalidPathChars(), value);
		}

		private static string RemoveInvalidChars(char[] invalidChars, string value) {
			var result = new StringBuilder(value);
			for (var i = 0; i < result.Length; i++) {
				foreach (var invalidChar in invalidChars) {
					if (result[i] == invalidChar) {
						result.Remove(i, 1);
						// After a removal the next character shifts into position i, so i is
						// stepped back to test that character too; "a??b" becomes "ab" rather than
						// "a?b".
						i--;
						break;
					}
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// 	<para> Gets the file version of the specified file.</para>
		/// </summary>
		/// <param name="path">
		///		<para>A string that contains the path to the file.</para>
		///	</param>
		///	<param name="isDebug">
		///		<para>Returns <see langword="true" /> if the file is marked as a debug build.</para>
		///	</param>
		///	<returns>
		///		<para>A Version containing the four-part version of the specified file</para>
		///	</returns>
		///	<exception cref="SecurityException">
		///		<para>The required file permissions are denied.</para>
		///	</exception>
		/// <exception cref="ArgumentException">
		///		<para>path is a zero-length string, contains only white space, or contains one or more invalid characters.</para>
		///		<para>-or-</para>
		///		<para>path refers to a nondefault stream of a file.</para>
		///	</exception>
		///	<exception cref="ArgumentNullException">
		///		<para>path is <see langword="null" />.</para>
		///	</exception>
		///	<exception cref="NotSupportedException">
		///		<para>path refers to a non-file device, such as <c>con:</c>, <c>com1:</c>, <c>lpt1:&quot;</c>, etc. </para>
		///		<para>-or-</para>
		///		<para>path refers to a nondefault stream of a file; that is, a stream other than the &quot;<c>$DATA</c>&quot; stream.</para>
		///	</exception>
		///	<exception cref="PathTooLongException">
		///		<para>The specified path, file name, or both exceed the system-defined maximum length. For example, for Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters.</para>
		///	</exception>
		///	<exception cref="OutOfMemoryException">
		///		<para>There is insufficient memory to complete the operation.</para>
		///	</exception>
		///	<exception cref="FileNotFoundException">
		///		<para>The file specified in the path parameter cannot be found.</para>
		///	</exception>
		///	<exception cref="UnauthorizedAccessException">
		///		<para>The file cannot be accessed.</para>
		///	</exception>
		public static Version GetFileVersion(string path, out bool isDebug) {
			var info = FileVersionInfo.GetVersionInfo(path);
			// A file counts as a debug build only when its Comments version field is exactly
			// "Debug", case included.
			isDebug = (info.Comments == "Debug");
			// All four parts come from the file version resource, not the assembly version.
			return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
		}
	}
}
