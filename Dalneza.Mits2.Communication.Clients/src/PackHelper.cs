using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients
{
    internal static class PackHelper
    {
		/// <summary>
		/// Decomposes the byte to extract the packsize and scalefactor
		/// </summary>
		/// <param name="packData">The value that holds both the Pack and the ScaleFactor</param>
		/// <param name="scaleFactor">The output of the scale factor</param>
		/// <returns>PackSizeType</returns>
		public static PackSizeType GetPackType(byte packData, out int scaleFactor)
		{
			// Low nibble selects the PackSizeType; high nibble is a signed power-of-ten exponent
			// in -8..7. Example: 0xE2 gives pack type 2 and scale -2.
			scaleFactor = 0;
			// The cast keeps only bits 0-3, so pack types above 15 can never be decoded from this
			// byte.
			var packSize = (PackSizeType)(byte)(packData & 0x0F);
			var scaleFlags = (packData & 0xF0) >> 4;
			// The shifted nibble is already limited to 0-15, which is the range SignExtend4
			// expects.
			scaleFactor = SignExtend4(scaleFlags);

			return packSize;
		}

		/// <summary>
		/// Reads the field from stream and converts it to a double.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="packType">Type of the pack as a PackSizeType.</param>
		/// <param name="scaleFactor">The scale factor.</param>
		/// <returns>Returns the value as a double; PackSizeType.None is read as a double</returns>
		public static double ReadPackedField(MsgStream stream, PackSizeType packType, int scaleFactor)
		{
			return ReadPackedField(stream, packType, scaleFactor, DefaultPackType.Double);
		}

		/// <summary>
		/// Reads the packed field.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="packType">Type of the pack.</param>
		/// <param name="scaleFactor">The scale factor.</param>
		/// <param name="defaultType">Type of the default.</param>
		/// <returns>Returns the value as a double or double.NaN if PackSizeType.None is passed in and the DefaultPackType is not 'Double'</returns>
		public static double ReadPackedField(MsgStream stream, PackSizeType packType, int scaleFactor, DefaultPackType defaultType)
		{
			double retVal;
			bool negate = false;
			byte bit8;
			short bit16;
			ushort unegBit16;
			int bit32;
			uint unegBit32;
			switch (packType)
			{
				case PackSizeType.Byte:
					bit8 = stream.ReadByte();
					retVal = UnpackValue(bit8, scaleFactor);
					break;
				case PackSizeType.Int16:
					bit16 = stream.ReadInt16();
					retVal = UnpackValue(bit16, scaleFactor);
					break;
				case PackSizeType.NInt16:
					// NInt16 carries a magnitude as an unsigned 16-bit value and the sign is
					// applied only after scaling.
					negate = true;
					goto case PackSizeType.UInt16; // Fall Through
				case PackSizeType.UInt16:
					// Reading as unsigned lets values 32768..65535 stay positive before negate is
					// applied.
					unegBit16 = (ushort)stream.ReadShort();
					retVal = UnpackValue(unegBit16, scaleFactor, negate);
					break;
				case PackSizeType.Int32:
					bit32 = stream.ReadInt32();
					retVal = UnpackValue(bit32, scaleFactor);
					break;
				case PackSizeType.NInt32:
					negate = true;
					goto case PackSizeType.UInt32; // Fall Through
				case PackSizeType.UInt32:
					// Casting to uint keeps the full 0..4294967295 range instead of letting the
					// top bit make the value negative.
					unegBit32 = (uint)stream.ReadInt32();
					retVal = UnpackValue(unegBit32, scaleFactor, negate);
					break;
				case PackSizeType.Double:
					retVal = stream.ReadDouble();
					retVal = AdjustToScale(retVal, scaleFactor);
					break;
				// None reads an 8-byte double only when the default is Double; otherwise nothing
				// is consumed from the stream and NaN is returned.
				case PackSizeType.None:
					if (defaultType == DefaultPackType.Double)
					{
						// fall through and read the double
						goto case PackSizeType.Double;
					}
					retVal = double.NaN;
					break;
				// An unknown pack type returns NaN without reading, so any bytes that follow in
				// the stream are left unread.
				default:
					retVal = double.NaN;
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Byte count a field of this type takes in the stream; None reports 8 because it may be
		/// read as a double. Unknown types report 0.
		/// </summary>
		public static int GetDataSize(PackSizeType packType)
		{
			switch (packType)
			{
				case PackSizeType.Byte:
					return 1;
				case PackSizeType.Int16:
				case PackSizeType.NInt16:
				case PackSizeType.UInt16:
					return 2;
				case PackSizeType.Int32:
				case PackSizeType.NInt32:
				case PackSizeType.UInt32:
					return 4;
				case PackSizeType.None:
				case PackSizeType.Double:
					return 8;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Takes a b-bit number and converts it to a signed number with the appropriate 
		/// # of bits in it.
		/// </summary>
		/// <param name="x">The value you want to sign extend.</param>
		/// <param name="b">The number of bits.</param>
		/// <returns>The value converted to a 32-bit signed int.</returns>
		public static int SignExtend(int x, int b)
		{
			// Requires b between 1 and 31; m is the sign bit of the b-bit field, e.g. 8 when b is
			// 4.
			int m = 1 << (b - 1); // mask can be pre-computed if b is fixed

			// Clears every bit above position b so higher garbage cannot change the result.
			x = x & ((1 << b) - 1);  // (Skip this if bits in x above position b are already zero.)
			// Flipping the sign bit and subtracting it maps 0..2^b-1 onto -2^(b-1)..2^(b-1)-1;
			// with b = 4, 0xF becomes 7 ^ ... giving -1.
			int val = (x ^ m) - m;
			return val;
		}

		/// <summary>
		/// Takes a 4-bit number and converts it to a signed number with only 4 bits in it.
		/// </summary>
		/// <param name="x">The value you want to sign extend.</param>
		/// <returns>
		/// The value converted to a 32-bit signed int.
		/// </returns>
		public static int SignExtend4(int x)
		{
			// Assumes x is already in 0-15; 0..7 stay as they are and 8..15 become -8..-1, e.g. 14
			// gives -2.
			int val = (x ^ 8) - 8;
			return val;
		}

		/// <summary>
		/// Unpacks the value stored in packed and applies the scalefactor.
		/// </summary>
		/// <param name="packed">The packed value.</param>
		/// <param name="scaleFactor">The power of ten to scale by.</param>
		/// <returns>the value as a double taking scale into account.</returns>
		public static double UnpackValue(byte packed, int scaleFactor)
		{
			double retVal = packed;
			return AdjustToScale(retVal, scaleFactor);
		}
		public static double UnpackValue(sbyte packed, int scaleFactor)
		{
			double retVal = packed;
			return AdjustToScale(retVal, scaleFactor);
		}
		public static double UnpackValue(short packed, int scaleFactor)
		{
			double retVal = packed;
			return AdjustToScale(retVal, scaleFactor);
		}
		public static double UnpackValue(ushort packed, int scaleFactor, bool negate)
		{
			double retVal = packed;
			return AdjustToScale(retVal, scaleFactor, negate);
		}

		public static double UnpackValue(int packed, int scaleFactor)
		{
			double retVal = packed;
			return AdjustToScale(retVal, scaleFactor);
		}
		public static double UnpackValue(uint packed, int scaleFactor, bool negate)
		{
			double retVal = packed;
			return AdjustToScale(retVal, scaleFactor, negate);
		}

		public static double AdjustToScale(double value, int scaleFactor)
		{
			return AdjustToScale(value, scaleFactor, false);
		}

		public static double AdjustToScale(double value, int scaleFactor, bool negate)
		{
			// A zero exponent skips scaling; only the negate flag is applied.
			if (scaleFactor == 0)
			{
				return negate ? -value : value;
			}

			// Example: value 1234 with scale -2 gives 12.34; with scale 3 it gives 1234000.
			var scale = Math.Pow(10.0, scaleFactor);
			var retVal = value * scale;
			if (negate)
			{
				retVal = -retVal;
			}

			return retVal;
		}
	}
}
