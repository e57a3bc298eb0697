/*
 * Declares a public connection interface that extends IConnectionBase, IServiceProviderExt and
 * System.IServiceProvider, so an implementer must also supply GetService(Type). It adds read-only
 * properties for login state, client and user ids, instrument-type masks, a data path, and module
 * and Forex DMA lists. It also adds four events and one method, OnTradeActionCompleted, which
 * takes a TradeActionCompletedEventArgs.
 */
using System;
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.InstrumentBitmask;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
	public interface IConnectionInternal : IConnectionBase, IServiceProviderExt, IServiceProvider
	{
		bool IsLoggedInStandard { get; }
		int ClientId { get; }
		int UserId { get; }
		InstrumentTypes ClientLegalInstruments { get; }
		InstrumentTypes ClientVisibleInstruments { get; }
		InstrumentTypes PartnerLegalInstruments { get; }
		InstrumentSubTypeMask PartnerInstrumentSubTypeMask { get; }
		ForexDmaInstrumentList ForexDmaInstrumentList { get; }
		string DataPath { get; }
		ModuleInfoList ModuleList { get; }
		event EventHandler ModuleListUpdated;
		event EventHandler InstrumentBitmapUpdated;
		event EventHandler<ServerEventMessageEventArgs> ServerEventMessageReceived;
		event EventHandler ForexDmaInstrumentListUpdated;
		bool IsLoggedIn { get; }
		ITradableInstruments TradableInstruments { get; }
		void OnTradeActionCompleted(TradeActionCompletedEventArgs args);
	}
}
