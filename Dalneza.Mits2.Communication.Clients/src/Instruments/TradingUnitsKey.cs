using System;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	/// <summary>
	/// Used as a Dictionary key for trading units. The key consists of two strings;
	/// the trading unit and the language.
	/// </summary>
	public sealed class TradingUnitsKey : IEquatable<TradingUnitsKey>
	{
		/// <summary>
		/// The trading unit, typically part of the SUA (Symbol, Underlying, Asset type) identifier.
		/// </summary>
		public string Key { get; private set; }
		/// <summary>
		/// The language of the trading unit.
		/// </summary>
		public string LanguageCode { get; private set; }

		/// <summary>
		/// Consructor building the key of two strings; Key and LanguageCode.
		/// </summary>
		public TradingUnitsKey(string key, string languageCode)
		{
			// Null is accepted for either part; Equals and GetHashCode treat a null string as a
			// value of its own.
			Key = key;
			LanguageCode = languageCode;
		}

		/// <summary>
		/// Equals method forwards to the Equals overload in the Equals of IEquatable.
		/// </summary>
		public override bool Equals(object obj)
		{
			// A non-TradingUnitsKey argument becomes null, and the typed Equals returns false for
			// it.
			TradingUnitsKey tradingUnitKey = obj as TradingUnitsKey;
			return Equals(tradingUnitKey);
		}

		/// <summary>
		/// Compare two TradingUnitKeys using case ordinal preciscion on both Key and LanguageCode.
		/// </summary>
		public bool Equals(TradingUnitsKey other)
		{
			if (other == null)
				return false;
			// Reference check, resolved by the class's reference equality because no == operator
			// is declared.
			if (this == other)
				return true;
			// Ordinal, case-sensitive comparison: en-US and en-us are different keys.
			if (string.Compare(Key, other.Key, StringComparison.Ordinal) != 0)
				return false;
			if (string.Compare(LanguageCode, other.LanguageCode, StringComparison.Ordinal) != 0)
				return false;
			return true;
		}

		/// <summary>
		/// Standard get hash code implementation.
		/// </summary>
		public override int GetHashCode()
		{
			// Uses XOR, so swapping Key and LanguageCode values gives the same hash; Equals still
			// keeps those keys apart.
			return ((Key != null) ? Key.GetHashCode() : 0) ^ ((LanguageCode != null) ? LanguageCode.GetHashCode() : 0);
		}
	}
}
