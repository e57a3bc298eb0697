using System;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Instruments
{
    /// <summary>
    /// How instruments are shown and found in the instrument trees and lists.
    /// </summary>
    public static class InstrumentHelper
    {
        /// <summary>
        /// The text an instrument is listed with: "symbol - description".
        /// </summary>
        public static string GetInstrumentText(InstrumentData instrument)
        {
            return instrument.Symbol + " - " + instrument.Description;
        }

        /// <summary>
        /// Whether tree elements of <paramref name="type"/> stand for an instrument.
        /// </summary>
        public static bool IsElementTypeInstrument(ElementType type)
        {
            return DynamicStoreInstrumentTreeElement.IsElementTypeInstrument(type);
        }

        /// <summary>
        /// Whether <paramref name="text"/> is the ISIN code of <paramref name="instrument"/> (letter
        /// case and surrounding spaces ignored).
        /// </summary>
        public static bool IsIsinCodeMatch(InstrumentData instrument, string text)
        {
            return !string.IsNullOrEmpty(instrument.IsinCode) && text != null
                   && string.Equals(instrument.IsinCode, text.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
