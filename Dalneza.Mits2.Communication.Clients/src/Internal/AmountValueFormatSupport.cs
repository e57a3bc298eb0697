using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// A class that stores information about supported <see cref="AmountValueFormat"/> values for most possible combinations of InstrumentTypes
    /// A combination of <paramref name="InstrumentType"/> can be used against <see cref="GetAmountValueFormats"/> method
    /// to get corresponding valid <see cref="AmountValueFormat"/> values.
    /// <b>Note:</b> The object of this class is mutable and not thread-safe.
    /// </summary>
    public sealed class AmountValueFormatSupport
    {
        /// <summary>
        /// Both arrays are static and are returned directly, so a caller that changes an element
        /// changes the result for every instance.
        /// </summary>
        public static readonly AmountInputFormat[] DefaultAmountValueFormats = new[] { AmountInputFormat.BaseUnits };
        private static readonly AmountInputFormat[] s_cfdOnFuturesAmountValueFormats = new[] { AmountInputFormat.BaseUnits, AmountInputFormat.CurrencyPerTick, AmountInputFormat.NominalValue };

        public AmountValueFormatSupport() {}

        /// <summary>
        /// There is no instance state, so this copy constructor has nothing to copy.
        /// </summary>
        public AmountValueFormatSupport(AmountValueFormatSupport source) {}

        public AmountInputFormat[] GetAmountValueFormats(InstrumentTypes instrumentType)
        {
            // Only CFDs on futures accept the extra per-tick and nominal formats; every other type
            // gets BaseUnits alone.
            if ((instrumentType & InstrumentTypes.CfdOnFutures) == InstrumentTypes.CfdOnFutures)
            {
                return s_cfdOnFuturesAmountValueFormats;
            }
            return DefaultAmountValueFormats;
        }
    }
}
