/*
 * A map from int keys to key actions, with deep copy, a trading-keyboard switch, and XML read and
 * write; ReadXml returns its success as a bool.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
  public interface ISerializableKeyActionDictionary : IDictionary<int, IKeyAction>
  {
    ISerializableKeyActionDictionary DeepCopy();

    bool TradingKeyboardEnabled { get; set; }

    bool ReadXml(XmlReader reader);
    void WriteXml(XmlWriter writer);
  }
}
