// Stand-in for the trading server: the state price moves go out with. Forex spot, forwards and options
// (as the FX options board quotes them) and CFDs have streamed dealer prices (AutoQuote: tradable as they
// come); other trade sub-objects get PriceUpdate.
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private static TradeMsgStates PriceState(TradeData trade)
		{
			return (trade.InstrumentType & (InstrumentTypes.ForexSpot | InstrumentTypes.ForexForward | InstrumentTypes.ForexOptionsAll | InstrumentTypes.Cfd)) != 0 ? TradeMsgStates.AutoQuote : TradeMsgStates.PriceUpdate;
		}
	}
}
