/*
 * Holds web module settings as pairs of module name and JSON string, and maps them to and from XML
 * through overrides of the base dictionary's per-node read and write hooks. Each pair becomes one
 * element with the module name and the JSON stored as attributes. DeepCopy builds a separate
 * dictionary with the same pairs.
 */
using System.Collections.Generic;
using System.Xml;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
public class SerializableWebModuleSettingsDictionary : SerializableDictionary<string, string>, ISerializableWebModuleSettingsDictionary
{
    private static readonly string XmlElementName = "WebModuleSettings";
    private static readonly string XmlElementKeybinding = "WebModuleSetting";
    private static readonly string XmlAttrKey = "Module";
    private static readonly string XmlAttrValue = "JSON";

    protected override string XmlElementDict => XmlElementName;

    public ISerializableWebModuleSettingsDictionary DeepCopy()
    {
        ISerializableWebModuleSettingsDictionary copy = new SerializableWebModuleSettingsDictionary();

        // string.Clone returns the same instance, but strings are immutable, so the copy shares no
        // state that can change.
        foreach (KeyValuePair<string, string> entrie in this)
        {
            ((IDictionary<string, string>)copy).Add(entrie.Key, (string)entrie.Value.Clone());
        }
        return copy;
    }


    protected override void ReadXMLCurrentNode(XmlReader reader)
    {
        var keyAttr = reader.GetAttribute(XmlAttrKey);
        var valueAttr = reader.GetAttribute(XmlAttrValue);

        // An element missing either attribute is skipped, but the reader still advances past it
        // below.
        if (valueAttr != null && keyAttr != null)
        {
            this.Add(keyAttr, valueAttr);
        }

        // Moves past the current element so the next call starts on the following node;
        // MoveToContent then skips whitespace and comments.
        if (!reader.IsEmptyElement)
        {
            reader.ReadEndElement();
        }
        else
        {
            reader.Read();
        }
        reader.MoveToContent();
    }

    protected override void WriteXMLKeyPairNode(XmlWriter writer, string key)
    {
        writer.WriteStartElement(XmlElementKeybinding);
        writer.WriteAttributeString(XmlAttrKey, key);
        // The value is looked up by the key passed in, so it must already be in the dictionary.
        var value = this[key];
        writer.WriteAttributeString(XmlAttrValue, value);
        writer.WriteEndElement();
    }
}
}
