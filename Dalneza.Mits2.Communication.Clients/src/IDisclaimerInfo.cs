/*
 * Read-only view of one disclaimer: its ids, type and key, the instrument scope it covers, its
 * show settings, and its title and body in one language with a version and revision.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Enums;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface IDisclaimerInfo
    {
        int DisclaimerId { get; }

        int RowId { get; }

        DisclaimerTypes DisclaimerType { get; }
        string DisclaimerKey { get; }

        /// <summary>
        /// These two members and the count and sequence members below are nullable, so null means
        /// unset and is distinct from a zero mask or zero count; read HasValue before Value.
        /// </summary>
        InstrumentTypes? LegalInstruments { get; }
        InstrumentSubTypeMask? InstrumentSubTypeMask { get; }

        bool ShowAlways { get; }

        int? ShowCount { get; }

        int? Counted { get; }

        int? SequenceNo { get; }

        bool? ExposureIncreaseOnly { get; }

        DisclaimerMiFidConfiguration? MiFIDConfiguration { get; }

        string LanguageCode { get; }

        string Title { get; }

        string Body { get; }

        /// <summary>
        /// Respond in IDisclaimerSystem takes an int version and revision beside the disclaimer id,
        /// matching these two members.
        /// </summary>
        int Version { get; }

        int Revision { get; }
    }
}
