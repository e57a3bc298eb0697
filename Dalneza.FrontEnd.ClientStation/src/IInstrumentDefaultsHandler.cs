using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;

// NOTE: This file needs to be in a shared project namespace as it is also used by
//       CrossTableTrade - at least for now. Technically this is more of a framework
//       utility rather than a necessary part of the trade deck, but anyway.

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Stores default and saved amount and price distance settings per instrument type or per
    /// instrument.
    /// </summary>
    public interface IInstrumentDefaultsHandler
    {
        /// <summary>
        /// Has to be called directly, since the interface does not inherit IDisposable.
        /// </summary>
        void Dispose(); // Too much hassle to do proper IDisposable separate interface -> therefore explicit Dispose method

        /// <summary>
        /// Default amount for an instrument type, or for one instrument.
        /// </summary>
        double GetDefaultAmount(InstrumentTypes instrumentType);
        double GetDefaultAmount(InstrumentData instrument);

        AmountData GetDefaultAmountData(InstrumentTypes instrumentType);
        AmountData GetDefaultAmountData(InstrumentData instrument);

        /// <summary>
        /// Amount settings saved for one instrument.
        /// </summary>
        AmountData GetAmountData(InstrumentData instrument);
        void SaveAmountData(InstrumentData instrument, AmountData data);

        void DeleteAmountData(InstrumentData instrument);
        /// <summary>
        /// Removes the saved amounts of every instrument.
        /// </summary>
        void DeleteAllAmountData();

        IList<AmountInputFormat> GetAmountInputFormats(InstrumentData instrument);



        PriceDistanceData GetDefaultPriceDistanceData(InstrumentTypes instrumentType);
        PriceDistanceData GetDefaultPriceDistanceData(InstrumentData instrument);

        /// <summary>
        /// Price distance settings for an instrument type or for one instrument.
        /// </summary>
        PriceDistanceData GetPriceDistanceData(InstrumentTypes instrumentType);
        PriceDistanceData GetPriceDistanceData(InstrumentData instrument);

        void SavePriceDistanceData(InstrumentTypes instrumentType, PriceDistanceData data);
        void SavePriceDistanceData(InstrumentData instrument, PriceDistanceData data);



        /// <summary>
        /// Removes saved price distance settings so the defaults apply again.
        /// </summary>
        void DeletePriceDistanceData(InstrumentTypes instrumentType);
        void DeletePriceDistanceData(InstrumentData instrument);
    }
}
