/*
 * Reads alerts by type, instrument, and open and read flags, marks them read by detail or by type
 * and instrument, gives a state provider per type, and registers handlers.
 */
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    public interface IInstrumentAlertProvider : IDisposable {
        IEnumerable<AlertDetail> GetAlerts(AlertType? type, Instrument inst, bool? open, bool? read);

        IInstrumentStateProvider GetStateProvider(AlertType type);

        void MarkRead(AlertDetail detail, bool read);

        void MarkRead(AlertType type, Instrument inst, bool read);

        /// <summary>
        /// Add and remove take a list of types, so one handler can be registered for several alert
        /// types in one call.
        /// </summary>
        void AddAlertHandler(List<AlertType> types, EventHandler<AlertEventArgs> handler);
        void RemoveAlertHandler(List<AlertType> types, EventHandler<AlertEventArgs> handler);
    }
}
