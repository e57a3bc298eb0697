/*
 * Reads and updates the locally stored module version list, an XML file named File.Lst in the
 * installation directory. The XML document is loaded lazily on first access through the Document
 * property. If the file is missing or cannot be loaded, an empty document with a Modules root is
 * used instead. GetVersionInfoFromList and UpdateVersionInfoToList look up Module elements by an
 * ID built from the module and file names. Updates only change the in-memory document and set
 * IsModified. Close, which Dispose also calls, writes the document back when it is modified and
 * then drops it, so the next access reloads from disk.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Handles modification of the local module version file, File.Lst.
    /// </summary>
    internal class VersionHandler : IDisposable, IVersionHandler
    {
        #region static fields

        private const String XPathVersionFmt = "/Modules/Module[@ID='{0}_{1}']/Version";
        private const String XPathModuleFmt = "/Modules/Module[@ID='{0}_{1}']";
        private const String XmlFile = "File.Lst";

        #endregion

        #region private fields

        /// <summary>
        /// Null means not loaded yet. Document fills it on first access, and Close clears it again.
        /// </summary>
        private XmlDocument _document;
        private readonly IDownloadHelper _downloadhelper;

        #endregion

        #region constructors

        /// <summary>
        /// Throws ArgumentNullException when no download helper is given.
        /// </summary>
        public VersionHandler(IDownloadHelper downloadhelper)
        {
            if (downloadhelper == null) 
                throw new ArgumentNullException("downloadhelper");
            _downloadhelper = downloadhelper;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Returns true if the document has been modified.
        /// </summary>
        public Boolean IsModified { get; private set; }

        /// <summary>
        /// Returns true if the document has been created.
        /// </summary>
        public Boolean IsCreated { get; private set; }

        /// <summary>
        /// Returns the path of the file list.
        /// </summary>
        private String FileListFileName
        {
            // Recomputed from the download helper on every access, so each load and save uses the
            // current installation directory.
            get { return Path.Combine(_downloadhelper.GetInstallationDirectory(), XmlFile); }
        }

        private XmlDocument Document
        {
            get
            {
                if (_document == null)
                {
                    // Open XML file or create a new document if nonexistent.
                    if (File.Exists(FileListFileName))
                    {
                        // Any load failure is swallowed here and treated the same as a missing
                        // file, so the code below substitutes an empty document. Because Close
                        // saves only when IsModified is set, the unreadable file is overwritten
                        // only after an update.
                        try
                        {
                            _document = new XmlDocument();
                            _document.Load(FileListFileName);
                        }
                        catch {
                            _document = null;
                        }
                    }
                    if (_document == null)
                    {
                        // Create empty document.
                        _document = new XmlDocument();
                        _document.CreateXmlDeclaration("1.0", "utf-8", null);
                        // The Modules root is what UpdateVersionInfoToList reaches through
                        // DocumentElement when it appends new Module elements.
                        _document.AppendChild(_document.CreateElement("Modules"));
                        IsCreated = true;
                    }
                }
                return _document;
            }
            // The assigned value is ignored: any assignment just drops the cached document, and
            // Close uses this after saving.
            set
            {
                _document = null; // document disposed and saved from close method.
            }
        }

        #endregion

        #region public methods

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Returns the version number of the specified module.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Returns the version number of the specified module</returns>
        public Version GetVersionInfoFromList(string moduleName, string fileName)
        {
            Version result = new Version(0, 0, 0, 0);
            try
            {
                String xpath = String.Format(XPathVersionFmt, moduleName, fileName);
                // Reading Document may load or create the document on this call.
                XmlNode nodeVersion = Document.SelectSingleNode(xpath);
                if (nodeVersion != null)
                {
                    String value = nodeVersion.InnerText;
                    if (value.Length > 0)
                        result = new Version(value);
                }
            }
            catch (IOException ex)
            {
                ClientStation.Log.Error("VersionHandler.GetVersionInfoFromList() - failed to read version list.", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                ClientStation.Log.Error("VersionHandler.GetVersionInfoFromList() - failed to read version list.", ex);
            }
            catch (ArgumentException ex)
            {
                ClientStation.Log.Error("VersionHandler.GetVersionInfoFromList() - failed to read version list.", ex);
            }
            catch (XmlException ex)
            {
                ClientStation.Log.Error("VersionHandler.GetVersionInfoFromList() - failed to read version list.", ex);
            }
            // Read failures are only logged, unlike UpdateVersionInfoToList, which rethrows them.
            return result;
        }

        /// <summary>
        /// Update the version info with information from a downloaded file.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="ver">the version number</param>
        public void UpdateVersionInfoToList(string moduleName, string fileName, Version ver)
        {
            try
            {
                String xpath = String.Format(XPathModuleFmt, moduleName, fileName);
                XmlNode nodeModule = Document.SelectSingleNode(xpath);
                if (nodeModule == null)
                {
                    // A missing module gets a new Module element under the root with its ID
                    // attribute set. Its Version, File and DateTime children are then added by the
                    // steps below.
                    nodeModule = Document.DocumentElement.AppendChild(Document.CreateElement("Module"));
                    ((XmlElement)nodeModule).SetAttribute("ID", (moduleName + "_" + fileName));
                }

                // update version
                XmlNode nodeVersion = nodeModule.SelectSingleNode("Version");
                // Each child element is reused if present and created only when absent, so
                // repeated updates for one module never add duplicate children.
                if (nodeVersion == null)
                    nodeVersion = nodeModule.AppendChild(Document.CreateElement("Version"));
                nodeVersion.InnerText = ver.ToString();

                // update file name
                XmlNode nodeFile = nodeModule.SelectSingleNode("File");
                if (nodeFile == null)
                    nodeFile = nodeModule.AppendChild(Document.CreateElement("File"));
                nodeFile.InnerText = fileName;

                // update datetime
                XmlNode nodeDate = nodeModule.SelectSingleNode("DateTime");
                if (nodeDate == null)
                    nodeDate = nodeModule.AppendChild(Document.CreateElement("DateTime"));
                // Round-trip form with seven fractional digits and the local UTC offset, formatted
                // with the invariant culture so the text does not vary with the user's regional
                // settings.
                nodeDate.InnerText =
                    DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture);

                // mark document as modified, so we save it eventually
                IsModified = true;
            }
            catch (IOException ex)
            {
                ClientStation.Log.Error("VersionHandler.UpdateVersionInfoToList() - failed to update file version list.",
                                        ex);
                // Each caught failure is logged and then wrapped in a ClientStationException, so
                // callers see a single exception type for a failed update.
                throw new ClientStationException(ClientStation.Strings.ErrorUpdatingFileList, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                ClientStation.Log.Error("VersionHandler.UpdateVersionInfoToList() - failed to update file version list.",
                                        ex);
                throw new ClientStationException(ClientStation.Strings.ErrorUpdatingFileList, ex);
            }
            catch (ArgumentException ex)
            {
                ClientStation.Log.Error("VersionHandler.UpdateVersionInfoToList() - failed to update file version list.",
                                        ex);
                throw new ClientStationException(ClientStation.Strings.ErrorUpdatingFileList, ex);
            }
            catch (XmlException ex)
            {
                ClientStation.Log.Error("VersionHandler.UpdateVersionInfoToList() - failed to update file version list.",
                                        ex);
                throw new ClientStationException(ClientStation.Strings.ErrorUpdatingFileList, ex);
            }
        }

        /// <summary>
        /// Save list of current module versions and close the file.
        /// </summary>
        public void Close()
        {
            // Nothing is written unless a document was loaded and an update marked it modified.
            // Reads alone never touch the file.
            if (_document != null)
            {
                if (IsModified)
                {
                    if (File.Exists(FileListFileName))
                    {
                        // Runs only for an existing file, before Save overwrites it.
                        FileHelper.SetFileWriteable(FileListFileName);
                    }
                    // An exception from Save leaves Close before the lines below, so the document
                    // and IsModified stay as they were.
                    Document.Save(FileListFileName);
                }
            }
            // Drops the cached document, so the next Document access reloads File.Lst from disk.
            Document = null;
            // Both flags refer to the dropped document, so they are cleared with it.
            IsModified = IsCreated = false;
        }

        #endregion
    }
}
