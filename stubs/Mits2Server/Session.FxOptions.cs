// Stand-in for the trading server: FX options traded from the FX ticket's option tab (the trade logic's ForexTradeLogic).
// Their trade messages carry the option's premium as the dealer bid/ask, priced as the FX options board
// prices its tiles (Garman-Kohlhagen from the spot and the cross's OptionVolatility, a fraction of the
// base amount), and the spot as the FX spot bid/ask the ticket suggests its strike from; a market deal
// fills at the premium of its side.
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		/// <summary>The premium of the trade's FX option on one side (ask for a buy); 0 for anything else.</summary>
		private static double FxOptionPremium(TradeData trade, InstrumentData instrument, BuySellType side)
		{
			if (!Instrument.IsForexOption(trade.InstrumentType) || trade.PutCall == PutCallType.None || instrument.Record.Element("OptionVolatility") == null)
				return 0;
			double spot = instrument.Price;
			double years = Math.Max(1, (trade.ExpiryDate - DateTime.Today).TotalDays) / 365;
			double delta;
			double premium = GarmanKohlhagen(trade.PutCall == PutCallType.Put, spot, trade.Strike > 0 ? trade.Strike : spot,
				(double)instrument.Record.Element("OptionVolatility"), years, out delta) / spot;
			return Math.Round(premium * (side == BuySellType.Buy ? 1.02 : 0.98), 6);
		}

		private static void QuoteFxOption(TradeData trade, InstrumentData instrument)
		{
			double ask = FxOptionPremium(trade, instrument, BuySellType.Buy);
			if (ask <= 0)
				return;
			trade.SpotBid = trade.DealerBid;
			trade.SpotAsk = trade.DealerAsk;
			trade.DealerBid = FxOptionPremium(trade, instrument, BuySellType.Sell);
			trade.DealerAsk = ask;
		}
	}
}
