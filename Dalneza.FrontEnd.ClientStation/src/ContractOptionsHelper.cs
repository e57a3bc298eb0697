using System;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>Provides helper methods for mapping contract options and instruments.</summary>
    public static class ContractOptionsHelper
    {
        /// <summary>Retrieves the underlying instruments types for the specified option types.</summary>
        /// <param name="optionType">The option type to retrieve underlying instrument types for.</param>
        /// <returns>The instruments types retrieved from the specified <paramref name="optionType"/>.</returns>
        public static InstrumentTypes GetUnderlyingInstrumentType(InstrumentTypes optionType)
        {
            const InstrumentTypes CfdType = InstrumentTypes.Cfd;
            const InstrumentTypes CfdSpreadType = InstrumentTypes.CfdSpread;
            const InstrumentTypes RealSingleStockType = InstrumentTypes.RealSingleStock;

            // Each option flag in the input maps to its underlying kind. Several flags may be set
            // at once and the results are combined with OR; option flags not listed add nothing.
            InstrumentTypes result = 0;
            if ((optionType & InstrumentTypes.ContractForDifferenceOption) != 0)
            {
                result |= CfdType;
            }

            if ((optionType & InstrumentTypes.ContractForDifferenceSpreadOption) != 0)
            {
                result |= CfdSpreadType;
            }

            if ((optionType & InstrumentTypes.RealSingleStockOption) != 0)
            {
                result |= RealSingleStockType;
            }

            return result;
        }

        /// <summary>Retrieves the underlying instruments types for the specified option types.</summary>
        /// <param name="underlyingType">The option type to retrieve underlying instrument types for.</param>
        /// <returns>The instruments types retrieved from the specified <paramref name="underlyingType"/>.</returns>
        public static InstrumentTypes GetOptionInstrumentType(InstrumentTypes underlyingType)
        {
            // This is the inverse of GetUnderlyingInstrumentType. The result is 0 when the
            // underlying kind has no supported option kind.
            const InstrumentTypes CfdType = InstrumentTypes.Cfd;
            const InstrumentTypes CfdSpreadType = InstrumentTypes.CfdSpread;
            const InstrumentTypes RealSingleStockType = InstrumentTypes.RealSingleStock;

            InstrumentTypes result = 0;
            if ((underlyingType & CfdType) != 0)
            {
                result |= InstrumentTypes.ContractForDifferenceOption;
            }

            if ((underlyingType & CfdSpreadType) != 0)
            {
                result |= InstrumentTypes.ContractForDifferenceSpreadOption;
            }

            if ((underlyingType & RealSingleStockType) != 0)
            {
                result |= InstrumentTypes.RealSingleStockOption;
            }

            return result;
        }

        /// <summary>Checks if the specified type is one of the supported underlying types.</summary>
        /// <param name="type">The instrument type to check.</param>
        /// <returns>
        /// <c>true</c> if the specified <paramref name="type"/> is one of the supported underlying option types,
        /// otherwise <c>false</c>.
        /// </returns>
        public static bool IsOptionUnderlyingType(InstrumentTypes type)
        {
            // The accepted underlying set is built from the option set, so a new option kind added
            // to the mapping above also widens this check.
            const InstrumentTypes TheOptionTypes = InstrumentTypes.ContractForDifferenceOption |
                                                    InstrumentTypes.ContractForDifferenceSpreadOption |
                                                    InstrumentTypes.RealSingleStockOption;

            bool result = (type & GetUnderlyingInstrumentType(TheOptionTypes)) != 0;
            return result;
        }

        /// <summary>Checks if the specified type is one of the supported option types.</summary>
        /// <param name="type">The instrument type to check.</param>
        /// <returns>
        /// <c>true</c> if the specified <paramref name="type"/> is one of the supported option types,
        /// otherwise <c>false</c>.
        /// </returns>
        public static bool IsOptionType(InstrumentTypes type)
        {
            const InstrumentTypes TheOptionTypes = InstrumentTypes.ContractForDifferenceOption |
                                                    InstrumentTypes.ContractForDifferenceSpreadOption |
                                                    InstrumentTypes.RealSingleStockOption;

            // True if any supported option flag is set, even when other flags are set as well.
            bool result = (type & TheOptionTypes) != 0;
            return result;
        }

        /// <summary>Retrieves option root instrument data for the specified <paramref name="underlyingInstrument"/>.</summary>
        /// <param name="instrumentLookup">The instrument lookup.</param>
        /// <param name="underlyingInstrument">The underlying instrument.</param>
        /// <returns>
        /// The <see cref="InstrumentData"/> instance of a valid option root instrument if found,
        /// otherwise the default invalid instrument data.
        /// </returns>
        public static InstrumentData GetOptionRootFromUnderlying(
            IInstrumentHandler instrumentLookup, InstrumentData underlyingInstrument)
        {
            if (underlyingInstrument == null || !underlyingInstrument.IsValid ||
                underlyingInstrument.OptionRootIds == null || underlyingInstrument.OptionRootIds.Count == 0)
            {
                return InstrumentData.NoInstrument;
            }

            // Only the first option root id is looked up; any further ids are ignored.
            int firstRootId = underlyingInstrument.OptionRootIds[0];
            InstrumentTypes optionType = GetOptionInstrumentType(underlyingInstrument.Type);
            // Option root lookup uses the option kind derived from the underlying's type, which
            // may be 0 for unsupported underlyings.
            InstrumentData optionRootData = instrumentLookup.GetOptionRoot(firstRootId, optionType);

            if (optionRootData != null && optionRootData.IsValid)
            {
                return optionRootData;
            }

            return InstrumentData.NoInstrument;
        }

        /// <summary>
        /// Retrieves tradable option root instrument data for the specified
        /// <paramref name="underlyingInstrument"/>.
        /// </summary>
        /// <param name="instrumentLookup">The instrument lookup.</param>
        /// <param name="underlyingInstrument">The underlying instrument.</param>
        /// <returns>
        /// The <see cref="InstrumentData"/> instance of a valid and tradable option root instrument if found,
        /// otherwise the default invalid instrument data.
        /// </returns>
        public static InstrumentData GetTradableOptionRootFromUnderlying(
            IInstrumentHandler instrumentLookup, InstrumentData underlyingInstrument)
        {
            // Always returns non-null: an invalid result, or one that cannot be traded, is
            // replaced by NoInstrument.
            InstrumentData rootInstrumentData = GetOptionRootFromUnderlying(instrumentLookup, underlyingInstrument);

            if (rootInstrumentData.IsValid && rootInstrumentData.IsTradable)
            {
                return rootInstrumentData;
            }

            return InstrumentData.NoInstrument;
        }
    }
}
