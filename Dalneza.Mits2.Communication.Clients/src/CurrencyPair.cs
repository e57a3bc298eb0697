using System;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Two currencies to convert between, e.g. an instrument's currency and an account's base
	/// currency. Equal when both codes match (case is ignored).
	/// </summary>
	[Serializable]
	public sealed class CurrencyPair : IEquatable<CurrencyPair>
	{
		private const int CurrencyCodeLength = 3;

		public CurrencyPair(string fromCurrency, string toCurrency)
		{
			FromCurrency = fromCurrency ?? string.Empty;
			ToCurrency = toCurrency ?? string.Empty;
		}

		/// <summary>
		/// From a cross symbol such as "EURUSD": the first three letters are the from-currency,
		/// the next three the to-currency.
		/// </summary>
		public CurrencyPair(string symbol)
		{
			symbol = symbol ?? string.Empty;
			FromCurrency = symbol.Length >= CurrencyCodeLength ? symbol.Substring(0, CurrencyCodeLength) : string.Empty;
			ToCurrency = symbol.Length >= 2 * CurrencyCodeLength ? symbol.Substring(CurrencyCodeLength, CurrencyCodeLength) : string.Empty;
		}

		public string FromCurrency { get; private set; }

		public string ToCurrency { get; private set; }

		/// <summary>The cross symbol the price feed knows, e.g. "EURUSD".</summary>
		public string ToSymbol()
		{
			return FromCurrency + ToCurrency;
		}

		/// <summary>"EUR/USD"; empty when either currency is missing.</summary>
		public override string ToString()
		{
			return FromCurrency.Length == 0 || ToCurrency.Length == 0 ? string.Empty : FromCurrency + "/" + ToCurrency;
		}

		public bool Equals(CurrencyPair other)
		{
			return (object)other != null
				&& string.Equals(FromCurrency, other.FromCurrency, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(ToCurrency, other.ToCurrency, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CurrencyPair);
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(ToSymbol());
		}

		public static bool operator ==(CurrencyPair lhs, CurrencyPair rhs)
		{
			return (object)lhs == null ? (object)rhs == null : lhs.Equals(rhs);
		}

		public static bool operator !=(CurrencyPair lhs, CurrencyPair rhs)
		{
			return !(lhs == rhs);
		}
	}
}
