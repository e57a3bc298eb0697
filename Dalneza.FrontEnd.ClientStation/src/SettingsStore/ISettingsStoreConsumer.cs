/*
 * Lets a settings consumer report pending changes and load or save its state as XML.
 */
namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    using System.Xml;

    using Dalneza.Mits2.Communication.Clients;

    public interface ISettingsStoreConsumer
    {
        bool HasChanges { get; }
        void ReadXml(XmlReader reader);
        void WriteXml(XmlWriter writer);
    }
}
