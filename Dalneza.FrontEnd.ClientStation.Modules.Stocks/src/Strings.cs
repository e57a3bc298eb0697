/*
 * Exposes localized text for the stocks module as static properties, each looking up a fixed
 * resource key on every read. All lookups go through one lazily created instance, built under a
 * lock and handed this type, which is asked for the string by name with a null culture.
 */
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	internal sealed class Strings : ResourceStrings
	{
		/// <summary>
		/// Created on the first lookup and reused for every later one; nothing resets it.
		/// </summary>
		private static Strings s_instance;

		/// <summary>
		/// Guards creation of s_instance so concurrent first reads build only one instance.
		/// </summary>
		private static readonly object s_syncObject = new object();

		/// <summary>
		/// Each key string matches its property name exactly, trailing digit included.
		/// </summary>
		public static string StockAllocatedPosition4 => GetStringInternal("StockAllocatedPosition4");

		public static string StockClosePositionSummary4 => GetStringInternal("StockClosePositionSummary4");

		public static string StockCloseNetPositionSummary5 => GetStringInternal("StockCloseNetPositionSummary5");

		public static string StockCloseAllocSummaryFirstPart1 => GetStringInternal("StockCloseAllocSummaryFirstPart1");

		public static string StockCloseAllocSummarySecondPart5 => GetStringInternal("StockCloseAllocSummarySecondPart5");

		public static string StockCloseAllocDetailedSummary6 => GetStringInternal("StockCloseAllocDetailedSummary6");

		public static string StockAdvTradeSummary5 => GetStringInternal("StockAdvTradeSummary5");

		public static string StockOrderTradeSummary2 => GetStringInternal("StockOrderTradeSummary2");

		public static string StockCloseAllocDetailedPositions => GetStringInternal("StockCloseAllocDetailedPositions");

		public static string MarketDepthTitle => GetStringInternal("MarketDepthTitle");

		public static string MarketDepthTitleWithCurrency1 => GetStringInternal("MarketDepthTitleWithCurrency1");

		public static string ErrorUnsupportedInstrument1 => GetStringInternal("ErrorUnsupportedInstrument1");

		public static string ToolTipTrailingStopLinkIndicator => GetStringInternal("ToolTipTrailingStopLinkIndicator");

		public static string TooltipNetPosition => GetStringInternal("TooltipNetPosition");

		/// <summary>
		/// Private, so Instance is the only way to obtain an object.
		/// </summary>
		private Strings()
			: base(typeof(Strings))
		{
		}

		private static Strings Instance
		{
			get
			{
				// The lock is taken on every read, not only the first.
				lock (s_syncObject)
				{
					if (s_instance == null)
					{
						s_instance = new Strings();
					}
					return s_instance;
				}
			}
		}

		private static string GetStringInternal(string name)
		{
			// A null CultureInfo leaves the choice of culture to GetStringBase.
			return Instance.GetStringBase((CultureInfo)null, name);
		}
	}
}
