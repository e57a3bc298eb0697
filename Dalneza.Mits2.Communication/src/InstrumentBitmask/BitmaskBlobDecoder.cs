/*
 * Rebuilds a set of integer ids from a compressed bit stream and marks each one true in the
 * caller's dictionary. Each id is coded as a difference from the previous one: a run of 1 bits
 * closed by a 0 picks a row of BlockSize, and that many further bits give an offset added to the
 * row's BlockBase. Decode may be fed the data in several chunks; when a code is cut off at the end
 * of a chunk, the stream is rewound to the start of that code, and decoding picks it up again once
 * the next chunk arrives. _prevId carries over between chunks until Reset.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.InstrumentBitmask
{
	class BitmaskBlobDecoder
	{
		private static readonly int[] BlockSize;
		private static readonly int[] BlockBase;

		static BitmaskBlobDecoder()
		{
			BlockSize = new[] { 3, 6, 9, 12, 15, 18, 21, 24, 32 };

			BlockBase = new int[BlockSize.Length];
			BlockBase[0] = 0;
			for (var i = 1; i < BlockSize.Length; ++i)
			{
				// Each row starts just past the largest value of the row before, giving bases 0,
				// 8, 72, 584 and so on, so no difference can be coded in two rows.
				BlockBase[i] = (1 << BlockSize[i - 1]) + BlockBase[i - 1];
			}
		}
		/// <summary>
		/// Shared with the owner; decoded ids are written straight into it.
		/// </summary>
		private readonly IDictionary<int, bool> _target;
		private readonly bool _useLittleEndianForBitToId;
		private readonly BitmaskBitStream _bitStream;
		private int _prevId;

		public BitmaskBlobDecoder(IDictionary<int, bool> target, bool useLittleEndianForByteToBit, bool useLittleEndianForBitToId)
		{
			_target = target;
			_useLittleEndianForBitToId = useLittleEndianForBitToId;
			_bitStream = new BitmaskBitStream(useLittleEndianForByteToBit);

			Reset();
		}

		/// <summary>
		/// Reads at most idCount ids from the stream and stops early when the data runs out; ids
		/// already written to _target stay there.
		/// </summary>
		public void Decode(int idCount, byte[] bytes)
		{
			// Let's load the stream with new bytes.
			_bitStream.AddMoreBytes(bytes);

			// Let's retrieve a full id for a while.
			var newId = idCount > 0 ? GetNextId() : -1;

			// As long as we found an id and didn't consider all announced ids since last reset.
			for (int i = 0; newId >= 0 && i < idCount; i++)
			{
				// Let's mark it down.
				OutputId(newId);
				// Let's find here a next one.
				newId = i + 1 < idCount ? GetNextId() : -1;
			}
		}

		public void Reset()
		{
			_bitStream.Reset();
			// The next decoded difference is counted from 0 again.
			_prevId = 0;
		}

		private void OutputId(int id)
		{
			_target[id] = true;
		}

		/// <summary>
		/// This method returns a new Id.
		/// </summary>
		/// <returns>An integer equal or greater than 0 if Id could be returned</returns>
		private int GetNextId()
		{
			// The mark is set before reading so a cut-off code can be undone as a whole.
			_bitStream.Mark();

			// The bit streams moves to find the next difference
			var diff = GetNextDiff();
			// If no Diff has been found: considered that all the stream is read. We'll have to wait for new data.
			if (diff < 0)
			{
				// Steps back over the partial code; _prevId is left as it was, so the retry adds
				// the same difference.
				_bitStream.MoveBacktoLastMark();
				return -1;
			}

			// We do have difference, so we can add it to the previous Id to reconstruct the Id.
			var res = _prevId + diff;

			// If we've reach this POINT, it meant that the stream is open and the cursor is pointing to the first next bit available.

			// We let's update our internal context.
			_prevId = res;

			// And return the new reconstructed Id.
			return res;
		}

		private int GetNextDiff()
		{
			// First get block index.
			var blockIndex = GetBlockTableIndex();
			// Make sure something has been found
			if (blockIndex < 0)
			{
				return blockIndex;
			}

			// Then know the relevant data in dedicated tables
			var bitSize = BlockSize[blockIndex];
			var baseValue = BlockBase[blockIndex];

			// Now we are able to read the difference
			var newDiff = ReadDiff(bitSize, baseValue);

			// If differnce is -1: it's means the stream it not open anymore and that we're waiting for new data.
			// Whatever it is, we return it straight ahead.
			return newDiff;
		}

		/// <summary>
		/// Example: the bits 1,1,0 give row 2 (9 bits); eight 1 bits give row 8 with no closing 0,
		/// because the loop stops there.
		/// </summary>
		private int GetBlockTableIndex()
		{
			if (_bitStream.HasNextBit() == false)
			{
				return -1;
			}

			var data = _bitStream.GetNextBit();

			var ret = 0;
			while (data)
			{
				ret += 1;

				if (_bitStream.HasNextBit() == false)
				{
					return -1;
				}

				// Row 8 is the last row, so no closing 0 is read after its eight 1 bits.
				if ((ret + 1) >= BlockSize.Length)
				{
					break;
				}

				data = _bitStream.GetNextBit();
			}

			return ret;
		}

		private int ReadDiff(int bitCount, int baseNumber)
		{
			var offset = 0;
			// Example: row 1 with the bits 000011 gives offset 3 when the high bit comes first, or
			// 48 when the low bit comes first, so the difference is 8+3 = 11 or 8+48 = 56.
			for (var i = 0; i < bitCount; i++)
			{
				if (_bitStream.HasNextBit() == false)
				{
					return -1;
				}

				if (_bitStream.GetNextBit())
				{
					if (_useLittleEndianForBitToId)
					{
						offset |= 1 << (i);
					}
					else
					{
						offset |= 1 << (bitCount - 1 - i);
					}
				}
			}

			return baseNumber + offset;
		}
	}
}
