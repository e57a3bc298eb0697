using System.Collections.Generic;
using System.Xml;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    /// <summary>
    /// Maps a web module name to its settings (JSON text) and can round-trip through XML.
    /// </summary>
    public interface ISerializableWebModuleSettingsDictionary : IDictionary<string, string>
    {
        /// <summary>
        /// Gives an independent copy, so edits can be dropped without touching the source.
        /// </summary>
        ISerializableWebModuleSettingsDictionary DeepCopy();

        /// <summary>
        /// The bool reports whether the XML was read.
        /// </summary>
        bool ReadXml(XmlReader reader);
        void WriteXml(XmlWriter writer);
    }
}
