using Dalneza.Mits2.Communication.Clients;
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Lets a module attach an alert icon and text to an instrument.
    /// </summary>
    public interface IInstrumentAlertSupport
    {
        /// <summary>
        /// Names the module that supplies the alert.
        /// </summary>
        string ModuleName { get; }
        /// <summary>
        /// Quote the state for given instrument
        /// </summary>
        /// <param name="instrument">The instrument to quote</param>
        /// <param name="iconIndex">The Alert Icon Index</param>
        /// <param name="alertText">The Alert Text</param>
        /// <returns>ture if State is valid, false if doesn't relate to given instrument</returns>
        bool GetInstrumentState(Instrument instrument, out int iconIndex, out string alertText);

        /// <summary>
        /// Quote if the given instrument should be opened automatically
        /// </summary>
        /// <param name="instrument">The instrument which is tested if it should be opened</param>
        /// <returns>true if the instrument should be opened, false otherwise</returns>
        bool GetInstrumentOpen(Instrument instrument);
    }

    /// <summary>
    /// Adds an action and change notification on top of the alert queries.
    /// </summary>
    public interface IInstrumentStateProvider : IInstrumentAlertSupport
    {
        /// <summary>
        /// Execute the alert specific action on the given instrument
        /// </summary>
        /// <param name="instrument">The instrument to set up</param>
        void DoAction(Instrument instrument);

        /// <summary>
        /// Raised when an instrument's state changes, so listeners can query it again.
        /// </summary>
        event EventHandler<InstrumentStateEventArgs> StateChanged;
    }
}
