using System;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	/// <summary>
	/// Used as a Dictionary key for instrument descriptions. The key consists of
	/// the uic code and the language.
	/// </summary>
	public sealed class DescriptionKey : IEquatable<DescriptionKey>
	{
		/// <summary>
		/// The uic.
		/// </summary>
		public int Uic { get; private set; }
		/// <summary>
		/// The language of the description.
		/// </summary>
		public string LanguageCode { get; private set; }

		/// <summary>
		/// Consructor building the key of Uic and LanguageCode.
		/// </summary>
		public DescriptionKey(int uic, string languageCode)
		{
			// LanguageCode may be null; it matches only another key whose LanguageCode is also
			// null.
			Uic = uic;
			LanguageCode = languageCode;
		}

		/// <summary>
		/// Equals method forwards to the Equals overload in the Equals of IEquatable.
		/// </summary>
		public override bool Equals(object obj)
		{
			// A non-DescriptionKey argument becomes null, and the typed Equals returns false for
			// it.
			DescriptionKey descriptionKey = obj as DescriptionKey;
			return Equals(descriptionKey);
		}

		/// <summary>
		/// Compare two DescriptionKeys using case ordinal preciscion on both Uic and LanguageCode.
		/// </summary>
		public bool Equals(DescriptionKey other)
		{
			if (other == null)
				return false;
			if (this == other)
				return true;
			if (Uic != other.Uic)
				return false;
			// Ordinal comparison, so the language code is case-sensitive.
			if (string.Compare(LanguageCode, other.LanguageCode, StringComparison.Ordinal) != 0)
				return false;
			return true;
		}

		/// <summary>
		/// Standard get hash code implementation.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash is consistent with Equals: the same Uic and an ordinally equal code always
			// give the same hash.
			return Uic.GetHashCode() ^ ((LanguageCode != null) ? LanguageCode.GetHashCode() : 0);
		}
	}
}
