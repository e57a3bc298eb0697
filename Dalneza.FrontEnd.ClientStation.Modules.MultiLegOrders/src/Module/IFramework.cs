using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Module
{
    /// <summary>
    ///     This interface defines a subset of methods and properties of IFramework which are exposed to the IPlugin.
    ///     This primarily acts a wrapper class for providing an interface which is different than how the Factory
    ///     creates an IFramework implementation object.
    /// </summary>
    public interface IFramework
    {
        /// <summary>
        /// The two overloads resolve InstrumentData either from saved InstrumentPersistData or from
        /// an Instrument, with the same type and option arguments.
        /// </summary>
        InstrumentData GetInstrument(InstrumentPersistData instrumentPersistData, InstrumentTypes instrumentTypes,
            InstrumentOptions options);

        InstrumentData GetInstrument(Instrument instrument, InstrumentTypes instrumentTypes, InstrumentOptions options);

        /// <summary>
        ///     Get the option root for an InstrumentData if one exists (i.e. if Type == OPTION).
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns>the option root for an InstrumentData or null if one does not exist.</returns>
        InstrumentData GetOptionRoot(InstrumentData instrument);

        /// <summary>
        /// Takes no arguments, so it carries no detail of what changed.
        /// </summary>
        void NotifyShellImDirty();
    }
}
