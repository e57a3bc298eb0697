/*
 * Declares a store for per-instrument amount and price-distance settings, with update, delete,
 * lookup and default-lookup members keyed by an instrument type or by a single instrument.
 */
namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    public interface IInstrumentDefaultsDataStoreService
    {
        // Price distance 
        void UpdatePriceDistanceData(InstrumentTypes instrumentType, PriceDistanceData data);
        void UpdatePriceDistanceData(InstrumentData instrument, PriceDistanceData data);
        void UpdateAmountData(InstrumentData instrument, AmountData data);

        /// <summary>
        /// Amount data has only an instrument-keyed delete, while price-distance data can be
        /// deleted by type or by instrument.
        /// </summary>
        void DeleteAmountData(InstrumentData instrument);
        void DeletePriceDistanceData(InstrumentTypes instrumentType);
        void DeletePriceDistanceData(InstrumentData instrument);
        /// <summary>
        /// Takes no key, unlike every other delete here.
        /// </summary>
        void ResetAllClientAmounts();

        AmountData GetDefaultAmountData(InstrumentTypes type);
        /// <summary>
        /// Default amounts can also be looked up by the instrument's exchange or base currency.
        /// </summary>
        AmountData GetDefaultAmountDataByExchange(InstrumentData instrument);
        AmountData GetAmountData(InstrumentData instrument);
        AmountData GetDefaultAmountData(InstrumentData instrument);

        PriceDistanceData GetPriceDistanceData(InstrumentTypes instrumentType);
        PriceDistanceData GetPriceDistanceData(InstrumentData instrument);

        PriceDistanceData GetDefaultPriceDistanceData(InstrumentTypes type);
        PriceDistanceData GetDefaultPriceDistanceData(InstrumentData instrument);

        AmountData GetDefaultAmountDataByBaseCurrency(InstrumentData instrument);
    }
}
