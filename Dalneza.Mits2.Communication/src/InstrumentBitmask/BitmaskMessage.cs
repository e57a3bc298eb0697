/*
 * Parses one bitmask message: a more-data flag, a length-prefixed hash and then, only if at least
 * eight bytes remain, an id count and a length-prefixed blob. Each length is checked against the
 * bytes left before it is read, and any shortfall raises a ConnectionException. A message without
 * the trailing part leaves the count at 0 and the blob null, so HasData reports false.
 */
namespace Dalneza.Mits2.Communication.InstrumentBitmask
{
	/// <summary>
	/// This class is able to interpret some received data.
	/// Let's ensure supported messages are tradable msg and that the msg is well construted before building the object.
	/// </summary>
	class BitmaskMessage
	{
		/// <summary>
		/// Tells if there is more messages after this last dedicated message.
		/// </summary>
		private readonly bool _moreData;

		/// <summary>
		/// Stores the hash.
		/// </summary>
		private readonly byte[] _hash;

		/// <summary>
		/// The number of Id stored in the blob.
		/// </summary>
		private readonly int _idCount;

		/// <summary>
		/// Stores blob if any.
		/// </summary>
		private readonly byte[] _blob;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="msg">The base message to decode.</param>
		/// <exception cref="ConnectionException">Throws exception if the received message is not well formed.</exception>
		public BitmaskMessage(MitsMessage msg)
		{
			// Reading starts at the stream's current position, so a caller may have consumed
			// leading bytes first.
			var stream = msg.Data;

			// At least 5 bytes must remain before the flag and the hash length are read.
			CheckSize(stream, 5);
			_moreData = stream.ReadBoolean();
			var hashLength = stream.ReadInt();
			CheckSize(stream, hashLength);
			_hash = new byte[hashLength];
			stream.Read(_hash, 0, hashLength);

			// Default IDs if not detailed in message.
			if (stream.CanReadBytes(8))
			{
				// The count and the blob length are read only as a pair; a message with fewer than
				// eight bytes after the hash has neither.
				_idCount = stream.ReadInt();
				var blobLength = stream.ReadInt();
				CheckSize(stream, blobLength);

				_blob = new byte[blobLength];
				stream.Read(_blob, 0, blobLength);
			}
		}

		private static void CheckSize(MsgStream stream, int size)
		{
			if (stream.CanReadBytes(size) == false)
			{
				throw new ConnectionException(Dalneza.Mits2.Communication.Internal.ErrorHelper.Format(Strings.ErrorMitsProtocolMessageError1, "InstrumentBitmap"), -2147221492);
			}
		}

		/// <summary>
		/// Returns true is this is the last message to decode to retrieve all IDs.
		/// </summary>
		public bool IsLastMessage
		{
			get { return !_moreData; }
		}

		/// <summary>
		/// Returns Hash if data is present
		/// </summary>
		public byte[] Hash
		{
			get { return _hash; }
		}

		/// <summary>
		/// Check if Blob is available.
		/// </summary>
		public bool HasData
		{
			// Based on the announced count alone, not on the blob's length.
			get { return _idCount > 0; }
		}

		/// <summary>
		/// Count of Ids that has been encoded in the bytes
		/// </summary>
		public int IdCount
		{
			get { return _idCount; }
		}

		/// <summary>
		/// Returns Bytes.
		/// </summary>
		public byte[] Data
		{
			get { return _blob; }
		}
	}
}
