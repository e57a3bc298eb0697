/*
 * Holds one set of tradable ids built from a series of bitmask messages that share a hash. A
 * message with a different hash clears the set and restarts the decoder, each message's blob is
 * then fed to the decoder, which writes ids into _tradeableIds, and the message flagged as last
 * makes the set ready. Every query and update takes _lockObj, so a query waits while a message is
 * being applied.
 */
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.InstrumentBitmask
{
	/// <summary>
	/// Bitmask received from various sources.
	/// </summary>
	class TradableBitmask
	{
		// The bitmask/blob hash reference number.
		private byte[] _hash;
		// Whether the TradableStorage is open for reading.
		private bool _ready;
		// The container for export tradable
		private readonly IDictionary<int, bool> _tradeableIds;
		// Decoder associated to this storage.
		private readonly BitmaskBlobDecoder _decoder;
		// Prevent concurrent access to the storage
		private readonly object _lockObj = new object();

		/// <summary>
		/// Constructor
		/// </summary>
		public TradableBitmask()
		{
			// Starts empty, so the first message carrying a non-empty hash counts as a new series.
			_hash = new byte[0];// ie. initial.
			_ready = false;
			_tradeableIds = new Dictionary<int, bool>();
			_decoder = new BitmaskBlobDecoder(_tradeableIds, false, false);
		}

		/// <summary>
		/// Check if it has been marked down as ready.
		/// </summary>
		public bool IsReady
		{
			get
			{
				lock (_lockObj)
				{
					return _ready;
				}
			}
		}

		/// <summary>
		/// Returns if the instrument is tradable
		/// </summary>
		/// <param name="id">The ID of the instrumnet</param>
		/// <returns>True is tradable</returns>
		public bool IsTradable(int id)
		{
			lock (_lockObj)
			{
				// Ids stay stored while the set is not ready but are reported as not tradable.
				return (_ready && _tradeableIds.ContainsKey(id));
			}
		}

		/// <summary>
		/// Marks the storage as not ready.
		/// </summary>
		internal void Invalidate()
		{
			lock (_lockObj)
			{
				_ready = false;
			}
		}

		/// <summary>
		/// Retrieve the hash.
		/// </summary>
		internal byte[] Hash
		{
			get
			{
				lock (_lockObj)
				{
					// Returns the stored array itself.
					return _hash;
				}
			}
		}

		/// <summary>
		/// Add stuffs the storage by deserializing BitmaskMessage.
		/// </summary>
		/// <param name="msg">The message to deserialize.</param>
		/// <returns>True if it status was previously not ready, ie. some new bitmask data has been send.</returns>
		internal bool ReceiveTradableMsg(MitsMessage msg)
		{
			bool readyChanged = false;

			lock (_lockObj)
			{
				// A malformed message throws here, before any state has changed.
				BitmaskMessage decodedMsg = new BitmaskMessage(msg);

				// If we've got a new hash, let's re-initiate the storage.
				if (!HashsEqual(_hash, decodedMsg.Hash))
				{
					// Invalidate and IsReady take _lockObj again; the lock is re-entrant for the
					// thread that already holds it.
					Invalidate();
					_tradeableIds.Clear();
					_hash = decodedMsg.Hash;
					_decoder.Reset();
				}

				// Stream data that has been received.
				if (decodedMsg.HasData)
				{
					_decoder.Decode(decodedMsg.IdCount, decodedMsg.Data);
				}

				// If we've reach the last message, then we know all the instruments that are tradable.
				if (decodedMsg.IsLastMessage && !IsReady)
				{
					// Restarts the decoder so a later series under the same hash begins from id 0
					// with an empty stream; the decoded ids stay.
					_decoder.Reset();
					readyChanged = true;
				}

				// A non-last message arriving after readiness makes the set not ready again until
				// its own last message comes.
				_ready = decodedMsg.IsLastMessage;
			}
			return readyChanged;
		}

		private static bool HashsEqual(byte[] hash1, byte[] hash2)
		{
			// Hashes are equal only when they have the same length and the same bytes in order.
			if (hash1.Length != hash2.Length)
			{
				return false;
			}

			for (var i = 0; i < hash1.Length; i++)
			{
				if (hash1[i] != hash2[i])
				{
					return false;
				}
			}

			return true;
		}
	}
}
