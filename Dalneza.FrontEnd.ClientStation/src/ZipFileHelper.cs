using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
#if (CODE_ANALYSIS)
using System.Diagnostics.CodeAnalysis;
#endif

namespace Dalneza.FrontEnd.ClientStation
{
    public static class ZipFileHelper
    {
        public static Stream GetZipFileStream(string zipFilename, string filename)
        {
            if (!File.Exists(zipFilename))
            {
                return null;
            }
            ZipInputStream zis = null;
            Stream stream = null;


            try
            {
                zis = new ZipInputStream(File.OpenRead(zipFilename)) { IsStreamOwner = true };

                ZipEntry entry = GetZipEntry(zis, filename);
                if (entry != null)
                {
                    stream = zis;
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Error("ZipFileHelper.GetZipFileStream() - failed to read from file: \"" + zipFilename + "\"", ex);
            }
            finally
            {
                if (stream == null)
                {
                    // dispose zis first
                    if (zis != null) 
                        zis.Close();
                }
            }

            return stream;
        }

        /// <summary>
        /// Gets the zip entry.
        /// </summary>
        /// <param name="zis">The zis.</param>
        /// <param name="filename">The filename.</param>
        private static ZipEntry GetZipEntry(ZipInputStream zis, string filename)
        {
            string cleanFilename = ZipEntry.CleanName(filename);

            ZipEntry entry;
            while ((entry = zis.GetNextEntry()) != null)
            {
                string entryFile = ZipEntry.CleanName(entry.Name);

                if (string.Compare(cleanFilename, entryFile, true, CultureInfo.InvariantCulture) == 0)
                {
                    break;
                }
            }

            return entry;
        }

        /// <summary>
        /// Tests the zip file.
        /// </summary>
        /// <param name="zipFilename">The zip filename.</param>
        public static bool TestZipFile(string zipFilename)
        {
            try
            {
                using (ZipFile zipFile = new ZipFile(zipFilename))
                {
                    return zipFile.TestArchive(true);
                }
            }
            catch (ZipException)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether a file is in zip.
        /// </summary>
        /// <param name="zipFilename">The zip filename.</param>
        /// <param name="filename">The filename.</param>
        /// <returns>
        /// 	<c>true</c> if the specified zip filename is in zip; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFileInZip(string zipFilename, string filename)
        {
            using (Stream stream = GetZipFileStream(zipFilename, filename))
            {
                return stream != null;
            }
        }

        /// <summary>
        /// Creates the zip file from file.
        /// </summary>
        /// <param name="zipFilename">The zip filename.</param>
        /// <param name="filenames">The filename.</param>
        /// <param name="overwriteExistingFile">if set to <c>true</c> [overwrite existing file].</param>
        public static bool CreateZipFileFromFiles(string zipFilename, IEnumerable<Tuple<string, string>> filenames, bool overwriteExistingFile)
        {
            if (!overwriteExistingFile && File.Exists(zipFilename))
            {
                throw new IOException(string.Format("Cannot open file {0}. It already exists.", zipFilename));
            }
            
            try
            {
                using (ZipFile zipFile = ZipFile.Create(zipFilename))
                {
                    zipFile.BeginUpdate();

                    foreach (Tuple<string, string> filename in filenames)
                    {
                        if (!File.Exists(filename.Item1))
                        {
                            throw new IOException(string.Format("Cannot add file {0} to zipfile {1}. Source file does not exist.", filename.Item1, zipFilename));
                        }
                        zipFile.Add(filename.Item1, filename.Item2);    
                    }

                    zipFile.CommitUpdate();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Error("ZipFileHelper.CreateZipFileFromFiles() - failed to add file", ex);
            }
            return false;
        }

        /// <summary>
        /// Extracts the file from zip.
        /// </summary>
        /// <param name="zipFilename">The zip filename.</param>
        /// <param name="filename">The filename.</param>
        /// <returns>Temporary file. Delete it after use.</returns>
        internal static FileInfo ExtractFileFromZip(string zipFilename, string filename)
        {
            if (!File.Exists(zipFilename))
            {
                return null;
            }

            ZipInputStream zis = null;
            FileStream stream = null;
            FileInfo tempFile = null;

            try
            {
                zis = new ZipInputStream(File.OpenRead(zipFilename)) { IsStreamOwner = true };

                ZipEntry entry = GetZipEntry(zis, filename);
                if (entry != null)
                {
                    tempFile = new FileInfo(Path.Combine(Path.GetTempPath(), Path.GetTempFileName()));
  
                    stream = tempFile.Create();

                    Util.CopyStream(stream, zis);
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Error("ResourceHandler.ExtractFileFromZip() - failed to read from file: \"" + zipFilename + "\"", ex);
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
                if (tempFile != null && tempFile.Exists)
                {
                    try
                    {
                        tempFile.Delete();
                    }
                    catch (IOException)
                    {
                    }
                    catch (SecurityException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    tempFile = null;
                }
            }
            finally
            {
                // dispose zis first
                if (zis != null) 
                    zis.Close();

                // dispose stream after
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return tempFile;
        }

        /// <summary>
        /// trys to get the content of an xml file from the zip file, and loads it into an XMLDOC objects
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="filename"></param>
        public static XmlDocument LoadXmlDocument(ZipFile zipFile, string filename)
        {
#region Argument Check
            if (zipFile == null)
            {
                throw new ArgumentNullException("zipFile", "zipFile parameter is null");
            }

            if (filename == null)
            {
                throw new ArgumentNullException("filename", "filename parameter is null");
            }
#endregion
            ZipEntry entry = zipFile.GetEntry(filename);
            if (entry != null)
            {
                using (Stream stream = zipFile.GetInputStream(entry))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(stream);
                    return xmlDoc;
                }
            }
            // XmlDocument does not support passing in a NULL XML value
            return null;
        }
        
        /// <summary>
        /// Writes the contents of a particular zip archive file to the specifed file.
        /// Useful in situations where the when a stream is opened in a certain context, but in a difference circumstance the content of the zip entry
        /// needs to be written to a temp file, instead.
        /// </summary>
        /// <param name="zipFile">The zip file.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="tempFilename">The file to append to</param>
        public static void SaveToTempFile(ZipFile zipFile, string filename, string tempFilename)
        {
#region Parameter Check
            if (zipFile == null)
            {
                throw new ArgumentNullException("zipFile", "zipFile parameter is null");
            }

            if (filename == null)
            {
                throw new ArgumentNullException("filename", "filename parameter is null");
            }
            
            if (tempFilename == null)
            {
                throw new ArgumentNullException("tempFilename", "tempFilename parameter is null");
            }
#endregion

            try
            {
                ZipEntry entry = zipFile.GetEntry(filename);

                if (entry != null)
                {
                    using (Stream sourceStream = zipFile.GetInputStream(entry))
                    {
                        using (FileStream destStream = new FileStream(tempFilename, FileMode.Append, FileAccess.Write))
                        {
                            Util.CopyStream(destStream, sourceStream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClientStation.Log.Error("ZipFileHandler.SaveToTempFile() - failed to read from zip file: \""
                    + zipFile.Name + "\" and write to " + tempFilename, ex);
            }
        }

        public static string ReadToEnd(ZipFile zipFile, string filename)
        {
            #region Parameter Check
            if (zipFile == null)
            {
                throw new ArgumentNullException("zipFile", "zipFile parameter is null");
            }

            if (filename == null)
            {
                throw new ArgumentNullException("filename", "filename parameter is null");
            }
#endregion
            ZipEntry entry = zipFile.GetEntry(filename);
            if (entry != null)
            {
                using (Stream stream = zipFile.GetInputStream(entry))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Extracts an image file from a zip file.
        /// </summary>
        /// <remarks>
        /// If the image could not be loaded an error message is logged.
        /// </remarks>
        /// <param name="zipFile">The in memory zip file.</param>
        /// <param name="filename">The filename of the image.</param>
        /// <returns>The image if it could be loaded; otherwise, <c>null</c>.</returns>
        public static Image GetImage(ZipFile zipFile, string filename)
        {
            #region Parameter Check
            if (zipFile == null)
            {
                throw new ArgumentNullException("zipFile", "zipFile parameter is null");
            }
            
            if (filename == null)
            {
                throw new ArgumentNullException("filename", "filename parameter is null");
            }
            #endregion

            try
            {
                ZipEntry entry = zipFile.GetEntry(filename);

                if (entry != null)
                {
                    using (Stream bitmapStream = zipFile.GetInputStream(entry))
                    {
                        if (bitmapStream != null)
                        {
                            // the image keeps reading from its source stream, so hand it an in-memory copy that stays open
                            MemoryStream imageStream = new MemoryStream();
                            bitmapStream.CopyTo(imageStream);
                            imageStream.Position = 0;
                            return Image.FromStream(imageStream);
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                ClientStation.Log.Error("Unable to load image from zip file: " + filename, ex);
                return null;
            }
        }
    }
}
