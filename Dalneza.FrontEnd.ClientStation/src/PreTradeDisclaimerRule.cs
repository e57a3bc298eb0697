/*
 * Holds one pre-trade disclaimer's fixed settings and tracks its state across a display: whether
 * the client signed off, whether an abort occurred, and how many trades followed the sign-off.
 * ResetBeforDisplay clears the flags, ClientSignedOff must come before
 * ClientTradedAfterSigningOff, and trades made before the sign-off are not counted. Aborts and
 * counted trades are reported through the optional notify handler, with the rule as both sender
 * and payload.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.Helpers;

namespace Dalneza.FrontEnd.ClientStation
{
    public sealed class PreTradeDisclaimerRule : IPreTradeDisclaimer
    {
        private readonly EventHandler<NotifyEventArgs> _notify;

        public PreTradeDisclaimerRule(int disclaimerId, string disclaimerKey, int version, int revision,
            InstrumentTypes compatibleInstruments, InstrumentSubTypeMask compatibleSubTypes, string languageCode,
            string url, bool showAlways, int tradesAfterAccept, int tradesNeeded, 
            bool exposureIncreaseOnly, EventHandler<NotifyEventArgs> notify)
        {
            CompatibleInstruments = compatibleInstruments;
            CompatibleSubTypes = compatibleSubTypes;
            TradesNeeded = tradesNeeded;
            DisclaimerKey = disclaimerKey;
            DisclaimerId = disclaimerId;
            Version = version;
            Revision = revision;
            LanguageCode = languageCode;
            // new Uri throws for a null, relative or malformed url, so construction fails without
            // a valid absolute address.
            Url = new Uri(url);
            ShowAlways = showAlways;
            // The count starts from the caller's value and ResetBeforDisplay does not clear it, so
            // it carries across displays.
            TradesAfterSigningOff = tradesAfterAccept;
            ExposureIncreaseOnly = exposureIncreaseOnly;

            ResetBeforDisplay();
			_notify = notify;
        }

        public InstrumentTypes CompatibleInstruments { get; }
        public InstrumentSubTypeMask CompatibleSubTypes { get; }
	    public int TradesNeeded { get; }
	    public int DisclaimerId { get; }
	    public string DisclaimerKey { get; }
	    public int Version { get; }
	    public int Revision { get; }
	    public string LanguageCode { get; }
	    public Uri Url { get; }
        public bool SignedOff { get; private set; }
        public int TradesAfterSigningOff { get; private set; }
        public bool ExposureIncreaseOnly { get; private set; }
        public bool ShowAlways { get; private set; }

        public bool AbortOccured { get; private set; }
        public void ResetBeforDisplay()
        {
            AbortOccured = false;
            SignedOff = false;
        }

        public void SignalAbortOccured()
        {
            AbortOccured = true;
			_notify?.Invoke(this, new NotifyEventArgs(ClientStationEvent.PreTradeDisclaimerErrorOccured, this));
        }

        public void ClientSignedOff()
        {
            SignedOff = true;
        }

        public void ClientTradedAfterSigningOff()
        {
            if (SignedOff)
            {
                TradesAfterSigningOff++;
				_notify?.Invoke(this, new NotifyEventArgs(ClientStationEvent.PreTradeDisclaimerTradeSignal, this));
            }
        }
	    public void ResponseRegistrationFailed()
	    {
			// Undoes one counted trade, only for rules that need trades and only while the count
			// is positive: a count of 1 drops to 0, and a count of 0 stays 0.
			if (TradesNeeded > 0 && TradesAfterSigningOff > 0)
				TradesAfterSigningOff--;
	    }

        public bool IsCompatibleInstrumentTypes(InstrumentTypes instrumentTypes)
        {
            // A None mask accepts every type; otherwise any shared flag is enough, so a mask of
            // two flags accepts an argument having either one.
            return (CompatibleInstruments == InstrumentTypes.None) || ((CompatibleInstruments & instrumentTypes) != 0) ;
        }

        public bool IsCompatibleSubTypes(InstrumentSubTypes subType)
        {
            // The sub-type is first mapped to a mask bit so it can be tested the same way as
            // instrument types.
            return (CompatibleSubTypes == InstrumentSubTypeMask.None) || ((CompatibleSubTypes & SubTypeHelper.MapToSubTypeMask(subType)) != 0);
        }
    }
}
