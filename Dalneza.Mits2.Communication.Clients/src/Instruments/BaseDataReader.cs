/*
 * Loads instrument base data from a gzip-compressed XML file. The module name of a cache part is
 * looked up in the module list, the matching file under the data path is decompressed, and every
 * element with the configured name becomes a T. The base class walks the XML and creates each
 * object through CreateDataObject, while a subclass fills it through ReadBaseDataSubElement one
 * child element at a time. Parsed objects are added to the caller's collection and their count is
 * returned, or -1 when no file can be located.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
    internal abstract class BaseDataReader<T> where T : class, new()
    {
        private readonly InstrumentBuilder.InstrumentCacheInputData _inputData;

        protected BaseDataReader(InstrumentBuilder.InstrumentCacheInputData icid)
        {
            _inputData = icid;
        }

        /// <summary>
        /// Called with the reader on a child element. Returning false makes the caller skip that
        /// subtree; returning true leaves advancing the reader to the override, since nothing else
        /// moves it in that branch.
        /// </summary>
        protected abstract bool ReadBaseDataSubElement(XmlReader reader, T data);

        protected ILog Log
        {
            get { return _inputData.Log; }
        }

        /// <summary>
        /// Reads forward until the reader sits on a start element with the given name, reaches end
        /// of file, enters the error state or throws an XmlException. The result is true whenever
        /// it stopped without end of file or the error state.
        /// </summary>
        protected static bool MoveToElement(XmlReader reader, string xmlElementName)
        {
            while (!reader.EOF)
            {
                if (reader.ReadState == ReadState.Error)
                {
                    break;
                }
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == xmlElementName))
                {
                    break;
                }
                try
                {
                    reader.Read();
                }
                catch (XmlException)
                {
                    break;
                }
            }
            return !reader.EOF && !(reader.ReadState == ReadState.Error);
        }

        /// <summary>
        /// Returns the file of the first module whose name matches case-insensitively under the
        /// invariant culture, or an empty string when the list is null or nothing matches.
        /// </summary>
        private static string GetModuleFileName(string moduleNameToLookFor, IEnumerable<ModuleInfo> moduleList)
        {
            if (moduleList != null)
            {
                // we take the first one which has the same name
                foreach (ModuleInfo mi in moduleList)
                {
                    if (string.Compare(moduleNameToLookFor, mi.ModuleName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return mi.FileNameOrUrl;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// errorOccured is true only when the XML reader finished in the error state; a -1 result,
        /// from an unknown module or a missing file, leaves it false.
        /// </summary>
        public virtual int LoadBaseData(InstrumentBuilder.InstrumentCachePart cachePart, ICollection<T> data, out bool errorOccured)
        {
            // caller wants all available instruments
            errorOccured = false;
            string instrumentModuleFile = GetModuleFileName(cachePart.ModuleName, _inputData.ModuleList);
            if ((instrumentModuleFile != null) && (instrumentModuleFile.Length > 0))
            {
                // gz file
                string xicFilename = Path.Combine(_inputData.DataPath, instrumentModuleFile);
                if (!File.Exists(xicFilename))
                {
                    Log.Error("InstrumentCache - file not found: \"" + xicFilename + "\"");
                    return -1;
                }
                // Passing false for leaveOpen means disposing the gzip stream also closes the
                // underlying file.
                using (GZipStream gz = new GZipStream(File.OpenRead(xicFilename), CompressionMode.Decompress, false))
                {
                    return ReadBaseDataElements(gz, cachePart.XmlElementName, cachePart.LegalInstrumentTypes, data, out errorOccured);
                }
            }

            return -1;
        }

        private int ReadBaseDataElements(Stream dataStream,
            string xmlElementName,
            InstrumentTypes instrumentTypes,
            ICollection<T> data, out bool errorOccured)
        {
            int nCount = 0;

            using (StreamReader sr = new StreamReader(dataStream))
            {
                // CheckCharacters is off, so characters outside the XML character range do not
                // stop the read.
                XmlReaderSettings xrSettings = new XmlReaderSettings {IgnoreWhitespace = false, CheckCharacters = false};
                
                XmlReader reader = XmlReader.Create(sr, xrSettings);
                reader.MoveToContent();

                // An XmlException inside one element is logged and the scan continues with the
                // next match; elements that yield null are neither added nor counted.
                while (MoveToElement(reader, xmlElementName))
                {
                    try
                    {
                        T instrument = ReadBaseDataElement(reader, xmlElementName, instrumentTypes);
                        if (instrument != null)
                        {
                            data.Add(instrument);
                            nCount++;
                        }
                    }
                    catch (XmlException xe)
                    {
                        Log.Error("Error reading element from XIC file: '" + xmlElementName + "'", xe);
                    }
                }
                errorOccured = reader.ReadState == ReadState.Error;
            }

            return nCount;
        }

        protected virtual T ReadBaseDataElement(XmlReader reader, string xmlElementName,
            InstrumentTypes instrumentTypes)
        {
            // For a class type default(T) is null, so null is returned when the reader is not on
            // the expected start element.
            T data = default(T);
            if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == xmlElementName))
            {
                data = CreateDataObject(instrumentTypes);
                // A self-closing element has no children, so it is marked finished at once and its
                // new object is returned as created.
                bool bRead = reader.IsEmptyElement;
                reader.Read();
                while (!bRead && !reader.EOF && reader.ReadState != ReadState.Error)
                {
                    try
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (!ReadBaseDataSubElement(reader, data))
                                reader.Skip();
                        }
                        else
                        {
                            // The element's own closing tag ends the loop, and the Read below
                            // moves past it so the next scan starts after this element.
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == xmlElementName)
                            {
                                bRead = true;
                            }
                            if (!reader.Read())
                            {
                                bRead = true;
                            }
                        }
                    }
                    catch (XmlException xe)
                    {
                        Log.Error("Error reading element from XIC file: '" + xmlElementName + "'", xe);
                    }
                }
            } return data;

        }
        /// <summary>
        /// The base ignores instrumentTypes; overrides may use it to preset the new object.
        /// </summary>
        protected virtual T CreateDataObject(InstrumentTypes instrumentTypes)
        {
            return new T();
        }
    }
}
