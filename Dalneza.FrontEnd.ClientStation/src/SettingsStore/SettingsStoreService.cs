/*
 * Keeps application settings in one XML file in the shell's application data folder, handing each
 * registered consumer the part of the file under its node path. Register stores the consumer by
 * path and reads its element at once. The consumer gets null when the file, the element or a
 * readable file is missing, so it falls back to its defaults. WriteAll checks the file against the
 * settings node tree and deletes it when it can't be parsed or lacks the element of a node that
 * has children. It then writes the whole tree anew, or copies the existing file node by node,
 * letting changed consumers replace their stored content and adding elements for nodes the file
 * lacks. Until Initialize supplies a shell the file path is empty, so reads give null and writes
 * do nothing.
 */
namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using Dalneza.FrontEnd.Utils;

    public class SettingsStoreService : ISettingsStore
    {
        /// <summary>
        /// Set by the first Initialize and cleared by Dispose; its Settings supplies the folder the
        /// settings file lives in.
        /// </summary>
        private IShell _shell;

        /// <summary>
        /// Map from settings store path to its consumer
        /// </summary>
        private IDictionary<string, ISettingsStoreConsumer> _consumers;

        public SettingsStoreService()
        {
            // Paths are compared ignoring case, so two paths that differ only in case count as the
            // same registration.
            this._consumers = new Dictionary<string, ISettingsStoreConsumer>(StringComparer.OrdinalIgnoreCase);
            this.FileFacade = new FileFacadeImplementation();
        }

        public void Register(ISettingsNode node, ISettingsStoreConsumer settingsStoreConsumer)
        {
            var pathEntry = node.XPath;

            if (node == SettingsNode.RootNode)
            {
                throw new ArgumentException("Can't subscribe to the root Xml node.", "node");
            }

            if (this._consumers.ContainsKey(pathEntry))
            {
                throw new ArgumentException(
                    @"The settings store path specified is already registered.\r\nEach settings store path could be assigned only to the single consumer.", 
                    "node");
            }

            this._consumers.Add(pathEntry, settingsStoreConsumer);
            // Reading happens during registration, so the consumer has its stored settings, or
            // null, before Register returns.
            this.Read(pathEntry, settingsStoreConsumer);
        }

        /// <summary>
        /// Replaceable so that file existence, deletion and the writeable flag can be substituted.
        /// Opening readers and writers still goes straight to the file system.
        /// </summary>
        internal IFileFacade FileFacade { private get; set; }

        private void Read(string path, ISettingsStoreConsumer consumer)
        {
            string settingsStoreFileName = GetSettingsStoreFullPath();
            if (this.FileFacade.Exists(settingsStoreFileName))
            {
                try
                {
                    using (XmlReader reader = CreateXmlReader(settingsStoreFileName))
                    {
                        // Each name is found with ReadToFollowing, which moves to the next element
                        // of that name anywhere later in the document, not only among children.
                        // For a path A, B, C the reader stops on the first C after the first B
                        // after the first A. If any name is absent the reader reaches EOF.
                        var elementsInPath = path.Split(SettingsNode.PathSeparator[0]);
                        for (int i = 0; i < elementsInPath.Length; i++)
                        {
                            reader.ReadToFollowing(elementsInPath[i]);
                        }

                        // A self-closing element carries no settings, so it is treated like a
                        // missing one.
                        if (reader.IsEmptyElement || reader.EOF)
                        {
                            consumer.ReadXml(null);
                        }
                        else
                        {
                            consumer.ReadXml(reader);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Fatal exceptions propagate; any other, including one thrown by the
                    // consumer's own ReadXml, leads to a second ReadXml call with null.
                    if (Util.IsFatalException(exc))
                    {
                        throw;
                    }

                    ClientStation.Log.Error("Method: SettingsStoreService.Read<T>(). Exception occured during settings store IO read operation.", exc);

                    // Exception while reading the stored settings is not fatal:
                    // No matter what the issues may be with the settings store - 
                    // the best way to present them is to leave the application to operate with the defaults.
                    consumer.ReadXml(null);
                }
            }
            else
            {
                consumer.ReadXml(null);
            }
        }

        public void UnRegister(ISettingsNode node)
        {
            // Removing an unregistered path does nothing. The element of a removed path stays in
            // the file and is copied unchanged by later writes.
            this._consumers.Remove(node.XPath);
        }

        public void WriteAll()
        {
            string settingsStoreFileName = GetSettingsStoreFullPath();
            SettingsNode pathEntryPoint = SettingsNode.RootNode;

            Dictionary<string, ISettingsNode> leafNodesWithNoSettings;
            // Validation also returns the nodes whose elements are absent from the file, which the
            // forward-only update appends.
            if (!ValidateSettingsStoreXmlFile(settingsStoreFileName, pathEntryPoint, out leafNodesWithNoSettings))
            {
                // Discard the corrupted file! (Assuming Settings.xml does not have any critical domain information!)
                this.FileFacade.Delete(settingsStoreFileName);
            }

            // The path is empty when no shell has been set, and then nothing is written.
            if (!string.IsNullOrEmpty(settingsStoreFileName))
            {
                if (FileFacade.Exists(settingsStoreFileName))
                {
                    PerformForwardOnlyUpdateForTheExistingSettingsFile(settingsStoreFileName, leafNodesWithNoSettings);
                }
                else
                {
                    CreateFirstTimeSettingsFile(settingsStoreFileName, pathEntryPoint);
                }
            }
        }

        internal virtual void CreateFirstTimeSettingsFile(string settingsStoreFileName, ISettingsNode pathEntryPoint)
        {
            // Default writer settings, so this first file has no indentation. The consumer of
            // every registered path writes here, whether or not it has changes.
            using (XmlWriter writer = XmlWriter.Create(settingsStoreFileName))
            {
                WriteSettingsLevel(pathEntryPoint, this._consumers, writer);
            }
        }

        /// <summary>
        /// With the shell cleared, a later Initialize can set a new one.
        /// </summary>
        public void Dispose()
        {
            this._consumers.Clear();
            this._shell = null;
        }

        public void RegisterServices(IClientStationServices services)
        {
        }

        public void Initialize(IShell shell)
        {
            // Later calls are ignored while a shell is set.
            if (this._shell == null)
            {
                this._shell = shell;
            }
        }

        protected bool ValidateSettingsStoreXmlFile(string settingsStoreFileName, ISettingsNode pathEntryPoint, out Dictionary<string, ISettingsNode> leafNodesWithNoSettings)
        {
            bool structureMatches = true;
            // Returned empty, with true, when the file does not exist.
            leafNodesWithNoSettings = new Dictionary<string, ISettingsNode>(StringComparer.OrdinalIgnoreCase);

            if (this.FileFacade.Exists(settingsStoreFileName))
            {
                // Every node path from the root down starts out as missing; each path found in the
                // file is removed, and what remains are nodes with no element.
                FillPlanarPathStore(pathEntryPoint, leafNodesWithNoSettings);

                try
                {
                    using (XmlReader reader = CreateXmlReader(settingsStoreFileName))
                    {
                        Stack<string> pathTracker = new Stack<string>();

                        // Chosen so the first element can never match the previous depth.
                        int currentDepth = int.MinValue;
                        while (reader.Read())
                        {
                            switch (reader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    // The stack keeps the last element seen at a level until a
                                    // sibling or the parent's end tag replaces it. For
                                    // <A><B/><C></C></A>: A is pushed, then B. C at B's depth pops
                                    // B and pushes C. A's end tag, shallower than C, pops C,
                                    // leaving A.
                                    if (reader.Depth == currentDepth && pathTracker.Count > 0)
                                    {
                                        pathTracker.Pop();
                                    }

                                    pathTracker.Push(reader.Name);
                                    currentDepth = reader.Depth;

                                    string currentPath = GetPathStringFromStack(pathTracker);
                                    if (leafNodesWithNoSettings.ContainsKey(currentPath))
                                    {
                                        leafNodesWithNoSettings.Remove(currentPath);
                                    }

                                    break;

                                case XmlNodeType.EndElement:
                                    // Only an end tag shallower than the previous node pops. An
                                    // end tag at the same depth closes the element still on top,
                                    // which stays until replaced.
                                    if (reader.Depth < currentDepth && pathTracker.Count > 0)
                                    {
                                        pathTracker.Pop();
                                    }

                                    currentDepth = reader.Depth;

                                    break;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    if (Util.IsFatalException(exc))
                    {
                        throw;
                    }

                    structureMatches = false;
                    ClientStation.Log.Error("SettingsStoreService.ValidateSettingsStoreXmlFile<T>(...). Exception occured during settings store IO read operation. Method:", exc);
                }

                foreach (var node in leafNodesWithNoSettings)
                {
                    // A missing leaf is accepted because it can be added on the next write. A
                    // missing node with children makes the file invalid, and WriteAll deletes it.
                    if (node.Value.HasChildren)
                    {
                        // Violation of the Xml settings store file structure contract!
                        // i.e.: Settings.xml file was tampered with and/or has no enough information 
                        //       that meets the leaf node parent element settings structure requirements
                        structureMatches = false;
                        break;
                    }
                }
            }

            return structureMatches;
        }

        protected virtual XmlReader XmlReaderCreateInMemory(string settingsStoreFileName)
        {
            // The whole file is loaded into memory so the same file can be reopened for writing
            // while this reader is still being read. Whitespace and comments are not ignored here,
            // but the copy loop has no case for them, so they are not carried over.
            byte[] fileContents = File.ReadAllBytes(settingsStoreFileName);
            MemoryStream inMemory = new MemoryStream(fileContents);
            var reader = XmlReader.Create(
                inMemory,
                new XmlReaderSettings { CloseInput = true });
            return reader;
        }

        protected virtual XmlReader CreateXmlReader(string inputUri)
        {
            return XmlReader.Create(
             inputUri,
             new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true });
        }

        protected virtual XmlWriter CreateXmlWriter(string outputFileName, XmlWriterSettings writerSettings)
        {
            return XmlWriter.Create(outputFileName, writerSettings);
        }

        protected virtual string ReadSmokeTestString(string settingsStoreFileName)
        {
            string smokeTest;
            using (StreamReader reader = File.OpenText(settingsStoreFileName))
            {
                // A file shorter than this leaves the remaining characters as '\0'.
                char[] content = new char[PrivateConsts.SmokeTestLength];
                reader.Read(content, 0, content.Length);
                smokeTest = new string(content);
            }

            return smokeTest;
        }

        private void PerformForwardOnlyUpdateForTheExistingSettingsFile(string settingsStoreFileName, Dictionary<string, ISettingsNode> nodesWithNoSettings)
        {
            // When no consumer has changes the file is left untouched, and missing nodes are not
            // added either.
            if (this.HasChangedConsumers()) 
            {
                using (XmlReader xmlReaderReference = XmlReaderCreateInMemory(settingsStoreFileName))
                {
                    Stack<string> pathTracker = new Stack<string>();
                    var settingsNodes = new Dictionary<string, ISettingsNode>(StringComparer.OrdinalIgnoreCase);
                    // All known node paths let the skipping loop recognise elements of child
                    // settings nodes, which must still be copied.
                    FillPlanarPathStore(SettingsNode.RootNode, settingsNodes);
                    bool skipStoredContent = false;

                    int currentDepth = int.MinValue;
                    XmlWriterSettings writerSettings = new XmlWriterSettings()
                    {
                        CloseOutput = true, // release file system lock on the file for further calls
                        Indent = true,      // more human readable format
                        IndentChars = "\t", // tab indentation
                        ConformanceLevel = ConformanceLevel.Document
                    };

                    FileFacade.SetFileWriteable(settingsStoreFileName);
                    using (XmlWriter settingsXmlWriter = CreateXmlWriter(settingsStoreFileName, writerSettings))
                    {
                        settingsXmlWriter.WriteStartDocument();
                        // Node types without a case, such as the XML declaration, whitespace,
                        // comments and CDATA, are not copied. WriteStartDocument and indentation
                        // recreate the declaration and layout.
                        while (xmlReaderReference.Read())
                        {
                            // The stored content of an element whose consumer has just written it
                            // anew is skipped, so it is not copied as well; the elements of child
                            // settings nodes are not its content and are copied as any other.
                            while (skipStoredContent && xmlReaderReference.Depth > currentDepth
                                && !(xmlReaderReference.NodeType == XmlNodeType.Element && settingsNodes.ContainsKey(GetPathStringFromStack(pathTracker) + SettingsNode.PathSeparator + xmlReaderReference.Name)))
                            {
                                xmlReaderReference.Skip();
                            }

                            skipStoredContent = false;
                            switch (xmlReaderReference.NodeType)
                            {
                                case XmlNodeType.Attribute:
                                    settingsXmlWriter.WriteAttributeString(xmlReaderReference.Name, xmlReaderReference.Value);
                                    break;

                                case XmlNodeType.Text:
                                    settingsXmlWriter.WriteString(xmlReaderReference.Value);
                                    break;

                                case XmlNodeType.ProcessingInstruction:
                                    settingsXmlWriter.WriteProcessingInstruction(xmlReaderReference.Name, xmlReaderReference.Value);
                                    break;

                                case XmlNodeType.Element:
                                    // Same depth tracking as in validation, so the stack always
                                    // ends with the element being opened or closed.
                                    if (xmlReaderReference.Depth == currentDepth && pathTracker.Count > 0)
                                    {
                                        pathTracker.Pop();
                                    }

                                    pathTracker.Push(xmlReaderReference.Name);
                                    settingsXmlWriter.WriteStartElement(xmlReaderReference.Name);
                                    settingsXmlWriter.WriteAttributes(xmlReaderReference, false);

                                    // A changed consumer writes its own content, and the stored
                                    // content that follows is skipped at the top of the loop; the
                                    // end tag is still read, so the EndElement case closes it.
                                    if (ProcessConsumer(pathTracker, settingsXmlWriter)) 
                                    {
                                        // For a changed registered element B with a stored child
                                        // X, the consumer writes new content and this flag is set.
                                        // The next node X is deeper than B, so it is skipped.
                                        // Skipping stops at B's end tag, which is at B's depth.
                                        skipStoredContent = !xmlReaderReference.IsEmptyElement;
                                    }

                                    if (xmlReaderReference.IsEmptyElement)
                                    {
                                        // output: <elem1 attribute1="value"></elem1> instead of <elem1 attribute1="value"  /> -> consistency must be kept since <elem2 ...> depends to <elem1 ...> to be re-written correctly ...
                                        settingsXmlWriter.WriteEndElement();
                                    }

                                    // The loop at the top uses this depth to tell the element's
                                    // own content from what follows it.
                                    currentDepth = xmlReaderReference.Depth;

                                    break;

                                case XmlNodeType.EndElement:
                                    if (xmlReaderReference.Depth < currentDepth && pathTracker.Count > 0)
                                    {
                                        pathTracker.Pop();
                                    }

                                    currentDepth = xmlReaderReference.Depth;

                                    // Peek gives the name of the element being closed, not its
                                    // full path. Missing nodes whose parent has that name are
                                    // written just before its end tag.
                                    ProcessConsumersWithNoSettings(pathTracker.Peek(), settingsXmlWriter, nodesWithNoSettings);

                                    settingsXmlWriter.WriteEndElement();
                                    break;
                            }                            
                        }

                        settingsXmlWriter.WriteEndDocument();
                        settingsXmlWriter.Flush();
                    }                      
                }

                string smokeTest = ReadSmokeTestString(settingsStoreFileName);
                // A mismatch is only logged; the written file is kept.
                if (!smokeTest.StartsWith(PublicConsts.SmokeTestExpectation, StringComparison.OrdinalIgnoreCase))
                {
                    ClientStation.Log.Warn(
                    string.Format(
                        "SettingsStoreService.WriteAll() - Settings XML has not been written correctly.\r\n  Actual leading chars content: {0}\r\n  Expected: {1}",
                    smokeTest.Substring(0, PrivateConsts.SmokeTestLength),
                    PublicConsts.SmokeTestExpectation));
                }
            }
        }

        private bool HasChangedConsumers()
        {
            bool changed = false;
            foreach (var nodeConsumer in this._consumers)
            {
                if (nodeConsumer.Value.HasChanges)
                {
                    changed = true;
                    break;
                }
            }

            return changed;
        }

        private bool ProcessConsumer(Stack<string> pathTracker, XmlWriter writer)
        {
            string currentPath = GetPathStringFromStack(pathTracker);
            return this.ProcessConsumer(currentPath, writer);
        }

        private bool ProcessConsumer(string path, XmlWriter writer)
        {
            // Content is written only for a registered path whose consumer has changes. The true
            // result tells the caller to skip the stored content.
            if (this._consumers.ContainsKey(path) && this._consumers[path].HasChanges)
            {
                this._consumers[path].WriteXml(writer);
                return true;
            }

            return false;
        }

        private void ProcessConsumersWithNoSettings(string currentPath, XmlWriter writer, Dictionary<string, ISettingsNode> nodesWithNoSettings)
        {
            foreach (var node in nodesWithNoSettings)
            {
                // Only the parent's name is compared, case-sensitively, so nodes under different
                // parents with the same name all match. A self-closing parent produces no end tag,
                // so this is not reached for it.
                if (currentPath.Equals(node.Value.Parent.Name))
                {
                    writer.WriteStartElement(node.Value.Name);
                    // This is going to mixin the consumer provided settings node into the <writer> xml output as well ... if necessary ...
                    ProcessConsumer(node.Key, writer);
                    writer.WriteEndElement();
                }
            }
        }

        private static string GetPathStringFromStack(Stack<string> pathTracker)
        {
            // ToArray lists a stack from the top, so it is reversed to put the root first. A stack
            // with Root at the bottom and Grid on top gives Root, then the separator, then Grid.
            string[] elements = pathTracker.ToArray();
            Array.Reverse(elements);
            // Matches registered keys only if XPath joins names with the same separator.
            string currentPath = string.Join(SettingsNode.PathSeparator, elements);
            return currentPath;
        }        

        private string GetSettingsStoreFullPath()
        {
            string settingsStoreFileName = string.Empty;
            if (this._shell != null)
            {
                settingsStoreFileName = Path.Combine(this._shell.Settings.GetApplicationDataFolder(), PrivateConsts.SettingsStoreFileName);
            }

            return settingsStoreFileName;
        }

        /// <summary>
        /// Recursive, writing a node's consumer content before its child nodes' elements.
        /// </summary>
        private static void WriteSettingsLevel(ISettingsNode pathNameNode, IDictionary<string, ISettingsStoreConsumer> consumers, XmlWriter writer)
        {
            var entryPoint = pathNameNode.XPath;
            writer.WriteStartElement(pathNameNode.Name);
           
            if (consumers.ContainsKey(entryPoint))
            {
                consumers[entryPoint].WriteXml(writer);
            }

            foreach (var node in pathNameNode.Children)
            {
                WriteSettingsLevel(node, consumers, writer);
            }

            writer.WriteEndElement();
        }

        private static void FillPlanarPathStore(ISettingsNode pathNameNode, Dictionary<string, ISettingsNode> planarPathStore)
        {
            var path = pathNameNode.XPath;

            // Dictionary.Add throws if two nodes share a path, ignoring case with the comparers
            // used here.
            planarPathStore.Add(path, pathNameNode);

            foreach (var node in pathNameNode.Children)
            {
                FillPlanarPathStore(node, planarPathStore);
            }
        }

        private class FileFacadeImplementation : IFileFacade
        {
            public bool Exists(string path)
            {
                return File.Exists(path);
            }

            public void Delete(string path)
            {
                FileHelper.DeleteFile(path);
            }

            public void Copy(string sourceFileName, string destFileName)
            {
                FileHelper.CopyFile(sourceFileName, destFileName);
            }

            public void SetFileWriteable(string sourceFileName)
            {
                FileHelper.SetFileWriteable(sourceFileName);
            }
        }

        private static class PrivateConsts
        {
            public const string SettingsStoreFileName = "Settings.xml";
            public const int SmokeTestLength = 128;
        }

        public static class PublicConsts
        {
            /// <summary>
            /// The smoke test compares the start of the written file with this declaration,
            /// ignoring case.
            /// </summary>
            public const string SmokeTestExpectation = @"<?xml version=""1.0"" encoding=""utf-8""?>";
        }
    }
} 
