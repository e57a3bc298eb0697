/*
 * Turns hex text into bytes, rejecting null and odd lengths before any conversion.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Internal
{
	/// <summary>
	/// Hexadecimal text, two digits per byte.
	/// </summary>
	internal static class Hex
	{
		public static byte[] DecodeHexString(string hex)
		{
			if (hex == null)
				throw new ArgumentNullException("hex");
			if (hex.Length % 2 != 0)
				throw new FormatException("A hexadecimal string has two digits per byte.");

			var bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				// Byte i comes from characters 2i and 2i+1, so "0aFF" gives 0x0A, 0xFF. A pair
				// that is not hex makes Convert.ToByte throw.
				bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
			}
			return bytes;
		}
	}
}
