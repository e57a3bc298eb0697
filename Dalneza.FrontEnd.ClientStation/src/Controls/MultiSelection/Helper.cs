/*
 * Resolves a persisted instrument reference into one live object from the shell's instrument
 * registry, tried in order: group collection, then group, then single instrument.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection
{
    class Helper
    {
        private static IShell Shell => ClientStation.Shell;
        public static void ParseInstrumentPersistData(InstrumentPersistData instrumentPersistData,
            out InstrumentData instrumentData,
            out InstrumentGroup instrumentGroup,
            out InstrumentGroupCollection instrumentGroupCollection)
        {
            // All three outputs start null so callers can test which one was filled; a null input
            // returns with all three still null.
            instrumentData = null;
            instrumentGroup = null;
            instrumentGroupCollection = null;

            if (instrumentPersistData == null)
            {
                return;
            }

            instrumentGroupCollection = Shell.Instruments.GetInstrumentGroupCollection(instrumentPersistData);

            if (instrumentGroupCollection != null)
            {
                return;
            }

            // A group lookup that yields null falls through to the single-instrument lookup, so at
            // most one output ends up non-null.
            if (Shell.Instruments.IsInstrumentGroup(instrumentPersistData))
            {
                instrumentGroup = Shell.Instruments.GetInstrumentGroup(instrumentPersistData);

                if (instrumentGroup != null)
                {
                    return;
                }
            }

            instrumentData = Shell.Instruments.GetInstrument(instrumentPersistData);
        }
    }
}
