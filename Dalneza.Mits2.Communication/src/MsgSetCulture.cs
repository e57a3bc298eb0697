/*
 * Builds a stream that holds only the culture code, as a length-prefixed UTF-16 string with a
 * two-byte zero terminator.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// This class creates a binary stream of SetCulture structure.
	/// </summary>
	public sealed class MsgSetCulture : MsgStream
	{
		/// <summary>
		/// Initializes a message with the provided culture code.
		/// </summary>
		/// <param name="cultureCode">Culture code.</param>
		public MsgSetCulture(String cultureCode)
		{
			WriteUnicodeString(cultureCode);
		}
	}
}
