using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Dalneza.FrontEnd.ClientStation.IO;

namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    /// <summary>
    /// Statistics XML document.
    /// </summary>
    internal class StatisticsRepository
    {
        /// <summary>
        /// Maximum size of a single statistics file.
        /// </summary>
        private const int FileSize = 4194304;
        /// <summary>
        /// Number of archived statistics files.
        /// </summary>
        private const int FileCount = 2;

        /// <summary>
        /// Statistics document.
        /// </summary>
        private XDocument _document;
        /// <summary>
        /// Archive of the statistics files.
        /// </summary>
        private Archive _archive;
        /// <summary>
        /// Path of the statistics file.
        /// </summary>
        private string _path;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatisticsRepository"/> class.
        /// </summary>
        /// <param name="path">Path of the statistics file.</param>
        /// <exception cref="ArgumentException">If <paramref name="path"/> is null or empty.</exception>
        public StatisticsRepository(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("The value cannot be null or empty.", "path");
            }

            _path = path;
            // The archive is prepared before the file is loaded, so any rotation it performs
            // happens before the existing document is read.
            _archive = new Archive(path, FileSize, FileCount);
            _archive.EnsureArchive();

            // With no file yet, a fresh document with an empty CSStatistics root is created; it
            // reaches disk only when Save is called.
            if (File.Exists(_path))
            {
                _document = XDocument.Load(_path);
                return;
            }

            _document = new XDocument(new XElement("CSStatistics"));
        }

        /// <summary>
        /// Appends the given items to the document and saves it.
        /// </summary>
        /// <param name="items">Statistics items.</param>
        public void Save(IList<IStatisticsItem> items)
        {
            foreach (IStatisticsItem item in items)
            {
                XElement element = CreateXElement(item);
                _document.Root.Add(element);
            }

            // The whole document, including items loaded from disk, is rewritten on every save.
            _document.Save(_path);
        }

        /// <summary>
        /// Loads a statistics document.
        /// </summary>
        /// <param name="fullPath">Path of the statistics file.</param>
        /// <returns>Loaded document.</returns>
        public static XDocument Load(string fullPath)
        {
            return XDocument.Load(fullPath);
        }

        /// <summary>
        /// Creates the XML element for a statistics item.
        /// </summary>
        /// <param name="item">Statistics item.</param>
        /// <returns>XML element.</returns>
        private static XElement CreateXElement(IStatisticsItem item)
        {
            // Name and Timestamp are written first, so a parameter whose key is Name or Timestamp
            // overwrites them.
            XElement element = new XElement("Item",
                new XAttribute("Name", item.Name),
                new XAttribute("Timestamp", item.Timestamp));

            foreach (KeyValuePair<string, string> parameter in item.Parameters)
            {
                // SetAttributeValue replaces an attribute with the same key, so duplicate keys
                // keep the last value, and a null value removes the attribute.
                element.SetAttributeValue(parameter.Key, parameter.Value);
            }

            return element;
        }
    }
}
