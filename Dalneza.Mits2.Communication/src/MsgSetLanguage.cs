/*
 * Builds a stream holding the language code as a length-prefixed UTF-16 string, followed by the
 * release note id as a four-byte little-endian integer, in that order.
 */
using System;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// This class creates a binary stream of SetLanguage structure.
	/// </summary>
	public sealed class MsgSetLanguage : MsgStream
	{
		/// <summary>
		/// Initializes a message with the provided language code and last release note identification.
		/// </summary>
		/// <param name="languageCode">Language code.</param>
		/// <param name="lastReleaseNoteId">Last used release identification.</param>
		public MsgSetLanguage(String languageCode, Int32 lastReleaseNoteId)
		{
			WriteUnicodeString(languageCode);
			WriteInt(lastReleaseNoteId);
		}
	}
}
