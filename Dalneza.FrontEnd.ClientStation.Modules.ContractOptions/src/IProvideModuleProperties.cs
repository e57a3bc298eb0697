using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Trade panel settings seen by a module. The option root and underlying can only be read,
    /// while the option instrument, account and client can also be set.
    /// </summary>
    public interface IProvideModuleProperties
    {
        InstrumentData OptionRootInstrument { get; }

        InstrumentData UnderlyingInstrument { get; }

        InstrumentData OptionInstrument { get; set; }

        string AccountId { get; set; }

        int ClientId { get; set; }

        bool PanelAccountCollapsed { get; set; }

        /// <summary>
        /// Whenever server notifies a client of new data, we can optionally ignore it
        /// Facilitates the process of "First mouse selects row, but does not select any buttons".
        /// </summary>
        bool NotifyUpdates { get; set; }

        event System.EventHandler PropertiesInitialized;
    }
}
