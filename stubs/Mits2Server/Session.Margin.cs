// Stand-in for the trading server: the margin check of a trade ticket. A request naming margin
// types (the client services' MarginInfoType Type* flags: security, CFD, equity, buy/sell overrides) is answered with
// the margin fields the ticket reads: net free balance, the current initial margin and the initial
// margin required after a buy or a sell of the amount, from the account's positions.
using System;
using System.Linq;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const int MarginFieldFirst = (int)MarginInfoType.InitialNetFreeBalance;   // keys below it are types

		/// <summary>Margin types asked for become the fields: net free balance, current margin, margin after a buy (buy override types asked) and after a sell.</summary>
		private static int[] MarginFields(int[] keys)
		{
			if (keys.Length == 0 || keys.Any(k => k >= MarginFieldFirst))
				return keys;
			var fields = new[] { (int)MarginInfoType.InitialNetFreeBalance, (int)MarginInfoType.InitialCurrentMarginRequired }.AsEnumerable();
			if (keys.Any(k => k == (int)MarginInfoType.TypeBuyOverrideDiff || k == (int)MarginInfoType.TypeBuyOverrideMarkPrice))
				fields = fields.Concat(new[] { (int)MarginInfoType.InitialBuyImpactMarginRequired });
			if (keys.Any(k => k == (int)MarginInfoType.TypeSellOverrideDiff || k == (int)MarginInfoType.TypeSellOverrideMarkPrice))
				fields = fields.Concat(new[] { (int)MarginInfoType.InitialSellmpactMarginRequired });
			return fields.ToArray();
		}

		/// <summary>The account's margin (in its currency) once its net amount of the instrument moves by the signed amount.</summary>
		private double MarginAfter(string account, InstrumentData instrument, double signedAmount, string currency, double margin)
		{
			double unit = Data.Margin(instrument, 1, currency);
			var own = Data.PositionsOf(new[] { account }).Where(p => p.Instrument == instrument).ToList();
			return margin + (Math.Abs(own.Sum(p => p.SignedAmount) + signedAmount) - own.Sum(p => Math.Abs(p.SignedAmount))) * unit;
		}
	}
}
