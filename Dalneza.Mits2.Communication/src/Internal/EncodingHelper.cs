/*
 * Converts between strings and bytes for the four StringEncoding values by mapping each one to a
 * .NET Encoding; any other value throws ArgumentException. The checkLength overload first measures
 * the text with StrLen, which stops at the first zero byte for single-byte encodings.
 */
using System;
using System.Text;

namespace Dalneza.Mits2.Communication.Internal
{
	/// <summary>
	/// Support for converting between string values and encoded data.
	/// </summary>
	internal static class EncodingHelper
	{
		#region GetString

		/// <summary>
		/// Gets a string from the specified encoded data.
		/// </summary>
		public static string GetString(byte[] buffer, StringEncoding encoding)
		{
			return GetString(buffer, 0, buffer.Length, encoding);
		}

		/// <summary>
		/// Gets a string from the specified encoded data.
		/// </summary>
		public static string GetString(byte[] buffer, bool checkLength, StringEncoding encoding)
		{
			// Example: ASCII bytes 41 42 00 43 with checkLength give length 2 and the string "AB";
			// without checkLength all four bytes are decoded, including the zero character.
			int length = (checkLength) ? StrLen(buffer, encoding) : buffer.Length;
			return GetString(buffer, 0, length, encoding);
		}

		/// <summary>
		/// Gets a string from the specified encoded data.
		/// </summary>
        public static string GetString(byte[] buffer, int index, int count, StringEncoding encoding)
		{
			Encoding encoder;

			switch (encoding)
			{
			case StringEncoding.Ascii: encoder = Encoding.ASCII; break;
			// Ansi here always means code page 1252, not the machine's default code page.
			case StringEncoding.Ansi: encoder = Encoding.GetEncoding(1252); break;
			case StringEncoding.Utf8: encoder = Encoding.UTF8; break;
			case StringEncoding.Unicode: encoder = Encoding.Unicode; break;
			default: throw new ArgumentException("Unsupported StringEncoding.", "encoding");
			}

			return encoder.GetString(buffer, index, count);
		}
		#endregion GetString

		#region GetBytes

		public static byte[] GetBytes(string text, StringEncoding encoding)
		{
			Encoding encoder;

			switch (encoding)
			{
			case StringEncoding.Ascii: encoder = Encoding.ASCII; break;
			case StringEncoding.Ansi: encoder = Encoding.GetEncoding(1252); break;
			case StringEncoding.Utf8: encoder = Encoding.UTF8; break;
			case StringEncoding.Unicode: encoder = Encoding.Unicode; break;
			default: throw new ArgumentException("Unsupported StringEncoding.", "encoding");
			}

			return encoder.GetBytes(text);
		}

		#endregion GetBytes

		#region Helper Functions

		private static int StrLen(byte[] value, StringEncoding encoding)
		{
			if (value == null) return 0;

			// UTF-16 text has zero bytes inside ordinary characters, such as 'A' encoded as 41 00,
			// so scanning for a zero byte would cut the text short; the whole buffer is used
			// instead.
			if (encoding == StringEncoding.Unicode) return value.Length;

			for (int ii = 0; ii < value.Length; ii++)
			{
				if (value[ii] == 0) return ii;
			}

			return value.Length;
		}

		#endregion Helper Functions
	}
}
