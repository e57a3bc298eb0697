using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    # region SerializableDictionary class declaration
    /// <summary>
    /// Derived classes supply the root element name and per-entry read and write; this base only
    /// walks the root element.
    /// </summary>
    [Serializable]
    public abstract class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        protected abstract String XmlElementDict { get; }

        /// <summary>
        /// Non-trivial implementation in derived class 
        /// </summary>
        /// <param name="reader"></param>
        protected abstract void ReadXMLCurrentNode(XmlReader reader);
        
        /// <summary>
        /// Non-trivial implementation in derived class 
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="key"></param>
        protected abstract void WriteXMLKeyPairNode(XmlWriter writer, TKey key);

        #region IXmlSerializable Members

        protected virtual void ReadXMLRootNode(XmlReader reader)
        {
            // allow the derived class to process additional attribute
        }
        

        /// <summary>
        /// Returns false when the root element is missing or empty, leaving the dictionary
        /// unchanged; true after reading every child up to the end tag.
        /// </summary>
        public bool ReadXml(XmlReader reader)
        {
            // Captured before the skip loop moves the reader, because the flag describes the node
            // the reader started on.
            bool emptyElement = reader.IsEmptyElement;


            // Skips nodes until the root element is reached, an end element appears, or input runs
            // out.
            while ((reader.Name != XmlElementDict) && reader.Read() && reader.NodeType != XmlNodeType.EndElement)
            {
            }

            if (emptyElement || (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                return false;

            ReadXMLRootNode(reader);
            reader.ReadStartElement(XmlElementDict);
            
            //Position the XmlReader on the next content node.
            reader.MoveToContent();
            
            // ReadXMLCurrentNode must advance the reader on each call, otherwise this loop never
            // ends.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                ReadXMLCurrentNode(reader);
            }

            reader.ReadEndElement(); //Read the end tag for the current element.

            return true;

        }



        protected virtual void WriteXMLRootNode(XmlWriter writer)
        {
            // allow the derived class to put additional attribute to root node. 
        }


        public void WriteXml(XmlWriter writer)
        {

            // Attributes can only be written straight after the start element, so WriteXMLRootNode
            // has to run before any entries.
            writer.WriteStartElement(XmlElementDict);
            WriteXMLRootNode(writer);
            // Loop through each item.
            foreach (TKey key in Keys)
            {
                WriteXMLKeyPairNode(writer, key);
            }
            writer.WriteEndElement();
        }


        #endregion
    }
    # endregion

}
