// Stand-in for the trading server: the margin check of a trade ticket. A request naming margin
// types (018 MarginInfoType Type* flags: security, CFD, equity, buy/sell overrides) is answered with
// the margin fields the ticket reads: net free balance, the current initial margin and the initial
// margin required after a buy or a sell of the amount, from the account's positions.
using System;
using System.Linq;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const int MarginFieldFirst = 0x0800;   // 018 MarginInfoType.InitialNetFreeBalance; keys below it are types

		/// <summary>Margin types asked for become the fields: net free balance, current margin, margin after a buy (buy override types asked) and after a sell.</summary>
		private static int[] MarginFields(int[] keys)
		{
			if (keys.Length == 0 || keys.Any(k => k >= MarginFieldFirst))
				return keys;
			var fields = new[] { 0x0800, 0x800000 }.AsEnumerable();
			if (keys.Any(k => k == 0x10 || k == 0x20))
				fields = fields.Concat(new[] { 0x2000000 });   // InitialBuyImpactMarginRequired
			if (keys.Any(k => k == 0x80 || k == 0x100))
				fields = fields.Concat(new[] { 0x8000000 });   // InitialSellmpactMarginRequired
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
