using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Enums;
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Version bumps require a new sign-off; Revision bumps do not.
    /// </summary>
    public interface IPreTradeDisclaimer
    {
        int DisclaimerId { get; }
        string DisclaimerKey { get; }

        //The mayor version of the disclaimer. It indicates a more significant change in the disclaimer configuration and
        //indicates that the disclaimer should be displayed even if the client has alrway signed off on an older version
        int Version { get; }

        //A revision number that is incremented if a disclaimer has changes of the content but the disclaimer configration
        //itself is still the same (instruement types, duration, url).
        //the client station does not do anything with this revision but to prevent yet another question to the user if the
        //client always wants to see this transaction if a new revision is available. For clients that always wanted to see 
        //this transaction the always show flag is set.
        int Revision { get; }
        
        Uri Url { get; }

        /// <summary>
        /// Set by SignalAbortOccured.
        /// </summary>
        bool AbortOccured { get; }

        string LanguageCode { get; }

        bool SignedOff { get; }

        /// <summary>
        /// Incremented by ClientTradedAfterSigningOff.
        /// </summary>
        int TradesAfterSigningOff { get; }

        bool ShowAlways { get; }

        /// <summary>
        /// Resets the per-display state before the disclaimer is shown again.
        /// </summary>
        void ResetBeforDisplay();

        void SignalAbortOccured();

        void ClientSignedOff();

        void ClientTradedAfterSigningOff();

        /// <summary>
        /// Decides whether this disclaimer applies to an order for the given instrument types.
        /// </summary>
        bool IsCompatibleInstrumentTypes(InstrumentTypes instrumentTypes);

        bool IsCompatibleSubTypes(InstrumentSubTypes subType);
    }
}
