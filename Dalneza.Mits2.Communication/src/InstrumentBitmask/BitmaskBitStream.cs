/*
 * Turns a growing byte buffer into a bit-by-bit reader with one rewind point. A byte is unpacked
 * into the eight-slot _currentBits array only when its first bit is needed, and a _nextBitIndex of
 * 8 means no unread bits are loaded. GetNextBit counts the bits read since Mark, and
 * MoveBacktoLastMark uses that count to step back, reloading an earlier byte when the mark lies
 * inside it. AddMoreBytes drops the bytes that are fully read but keeps a partly read one, then
 * sets the mark at the current position.
 */
using System;

namespace Dalneza.Mits2.Communication.InstrumentBitmask
{
	/// <summary>
	/// This class is able to stream bits from bytes.
	/// </summary>
	class BitmaskBitStream
	{
		/// <summary>
		/// When true, the first bit taken from a byte is its lowest bit; when false, its highest.
		/// </summary>
		private readonly bool _useLittleEndianForByteToBit;
		private byte[] _currentBytes;
		/// <summary>
		/// Holds the unpacked bits of the byte at _nextByteIndex - 1 once a byte has been loaded.
		/// </summary>
		private bool[] _currentBits;

		/// <summary>
		/// Points to the next byte to get
		/// </summary>
		private int _nextByteIndex;

		/// <summary>
		/// Points to the next bit to get
		/// </summary>
		private int _nextBitIndex;

		/// <summary>
		/// Used to store the bit count since the last mark has been performed.
		/// </summary>
		private int _countSinceLaskMark;

		/// <summary>
		/// Constructor just wants to know if the bit encoding is from little endian.
		/// </summary>
		/// <param name="useLittleEndianForByteToBit">Endianess</param>
		public BitmaskBitStream(bool useLittleEndianForByteToBit)
		{
			_useLittleEndianForByteToBit = useLittleEndianForByteToBit;

			Reset();
		}

		/// <summary>
		/// Adds bytes at the end of the stream.
		/// </summary>
		/// <param name="bytes"></param>
		public void AddMoreBytes(byte[] bytes)
		{
			// Keep the partly read byte so that a mark inside it can still be reached
			int start = (_nextBitIndex < 8 && _nextByteIndex > 0) ? _nextByteIndex - 1 : _nextByteIndex;
			// Example: with 10 bytes held and byte 4 partly read (_nextByteIndex 5, bit 3), start
			// is 4, so six bytes are kept ahead of the new ones and _nextByteIndex becomes 1,
			// still pointing just past the loaded byte.
			int remaining = _currentBytes.Length - start;
			if (remaining > 0)
			{
				// Let's create a new array
				byte[] newArray = new byte[remaining + bytes.Length];
				// Let's move existing stuf
				Array.Copy(_currentBytes, start, newArray, 0, remaining);
				// Let's move add new stuf
				Array.Copy(bytes, 0, newArray, remaining, bytes.Length);
				// Let's swap current bytes with the new array
				_currentBytes = newArray;
			}
			else
			{
				// With nothing left to keep, the caller's array is used as it is, with no copy.
				_currentBytes = bytes;
			}

			// Moves the byte index by the number of dropped bytes; the bits already unpacked in
			// _currentBits stay valid.
			_nextByteIndex -= start;

			// By default, we consider that mark is at the current position of the stream
			Mark();
		}

		/// <summary>
		/// Empty all.
		/// </summary>
		public void Reset()
		{
			_currentBits = new bool[8];
			_currentBytes = new byte[0];
			_nextByteIndex = 0;
			// 8 forces the first GetNextBit to load byte 0.
			_nextBitIndex = 8;
		}

		/// <summary>
		/// Sets a new mark
		/// </summary>
		public void Mark()
		{
			_countSinceLaskMark = 0;
		}

		/// <summary>
		/// Returns true if there is a next bit
		/// </summary>
		/// <returns>A boolean</returns>
		public bool HasNextBit()
		{
			// True while bits of the loaded byte remain or unread bytes follow it.
			return _nextBitIndex < 8 || _nextByteIndex < _currentBytes.Length;
		}

		/// <summary>
		/// Returns the next bit.
		/// </summary>
		/// <returns>A boolean</returns>
		/// <exception cref="System.InvalidOperationException">No more bits to read.</exception>
		public bool GetNextBit()
		{
			if (!CheckBitIndexValid())
			{
				throw new InvalidOperationException("There are no more bits to read. Call HasNextBit() first.");
			}

			// The count goes up only after a bit is known to exist, so it matches the bits
			// actually consumed.
			_countSinceLaskMark++;
			return _currentBits[_nextBitIndex++];
		}

		/// <summary>
		/// Put cursor back to the last mark.
		/// </summary>
		public void MoveBacktoLastMark()
		{
			// Let's retrieve where the mark was.
			var newPos = _nextBitIndex - _countSinceLaskMark;

			// If it was outside the current loaded bytes
			if (newPos < 0)
			{
				// Let's go back to the previous
				_nextBitIndex = 0;
				// Example: at bit 2 of byte k with 13 bits read since the mark, newPos is -11; the
				// byte index drops by 1 and then by 11/8+1 = 2, and the bit becomes 8-3 = 5, so
				// byte k-2 is reloaded at bit 5, which is 13 bits back.
				_nextByteIndex -= 1;

				// Jump if we have to many bytes:
				_nextByteIndex -= (-newPos / 8) + 1;

				// Find bit index
				var newBitPos = 8 - (-newPos % 8);

				// Some special limit case that lead to exception if we don't treat them separately.
				if ((_nextByteIndex == -1) && (newBitPos == 8))
				{
					// When bit is 8, it just mean that the mark was at the very beginning of the stream.
					_nextByteIndex = 0;
					// Example: mark at the very first bit, then 9 bits read: newPos is -8, the
					// byte index ends at -1 and the bit at 8, so both are moved to bit 0 of byte 0
					// and no index of -1 is read.
					newBitPos = 0;
				}

				// Find bits
				MoveToNextByte(); // No need to check return for its unlikely to fail
				// MoveToNextByte leaves the bit index at 0, so it is set afterwards.
				_nextBitIndex = newBitPos;
			}
			else
			{
				// The mark is inside the loaded byte, so only the bit index moves.
				_nextBitIndex = newPos;
			}

			_countSinceLaskMark = 0;
		}

		private bool CheckBitIndexValid()
		{
			// A new byte is loaded only when the current one is used up.
			return _nextBitIndex < 8 || MoveToNextByte();
		}

		private bool MoveToNextByte()
		{
			if (_nextByteIndex >= _currentBytes.Length)
			{
				return false;
			}

			byte nextByte = _currentBytes[_nextByteIndex++];
			for (int i = 0; i < 8; i++)
			{
				if (_useLittleEndianForByteToBit)
				{
					// nextByte > 127 tests the top bit, and the left shift brings the next bit up.
					// Example: 160 is 10100000, giving the bits 1,0,1,0,0,0,0,0 in read order when
					// the flag is false and the same bits reversed when it is true.
					_currentBits[7 - i] = nextByte > 127;
				}
				else
				{
					_currentBits[i] = nextByte > 127;
				}
				nextByte <<= 1;
			}

			_nextBitIndex = 0;
			return true;
		}

	}
}
