/*
 * Builds and parses the framed packets exchanged with the server. Each frame is a six-byte header
 * followed by the body: a two-byte little-endian total length, a version byte, a type byte and a
 * two-byte handle. A MitsMessage holds the header fields and keeps the body in one MsgStream,
 * reachable through both Data and Body. ToBytes and CreateMessage put the header in front of a
 * body for sending. The static Get* readers pull single header fields out of a received buffer,
 * ParseBuffer uses them to cut one complete frame from it, and the enumerable ParseBuffer repeats
 * this until the data runs out or a frame is incomplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Represents a package received from server.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("T={Type} L={Length} H={SubObjectHandle}")]
	public class MitsMessage
	{
		#region statics
		// the most current protocol of the communication
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "protocol")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CURRENT")]
		public const ProtocolType CURRENT_protocolType = ProtocolType.ClmTradeProtocol2_0;

		/// <summary>
		/// Together with MitsReceivedBufferSize this gives ReceivedBufferSize: 16000 + 800 = 16800
		/// bytes.
		/// </summary>
		public const int MaxHttpHeaderSize = 800;		// max size of the cgi bin header
		public const int MitsReceivedBufferSize = 16000; // size of the buffer between
		// between publisher and receiver
		public const int ReceivedBufferSize = MitsReceivedBufferSize + MaxHttpHeaderSize; // maximal size of one package
		// receiver receives into this buffer
		public const int HeaderSize = 6;	// size of the message header
		public const int MagicIdSize = 10;		//the size of the magin string size
		public const int SendPriceDataSize = 3000;

		/// <summary>
		/// Starts at MitsReceivedBufferSize (16000) and is one value shared by every message in the
		/// process.
		/// </summary>
		private static Int32 sendBufferSize = MitsReceivedBufferSize;
		/// <summary>
		/// Size of the send buffer for a single message.
		/// </summary>
		/// <remarks>
		/// A publisher sending data heavy messages (for SendPrice and Order require submission are used) needs to know the value
		/// to correctly fill a buffer before mass of messages is about to be sent.<br/>
		/// The value must be less than <see cref="MitsReceivedBufferSize"/> and default value is <see cref="MitsReceivedBufferSize"/>.
		/// </remarks>
		public static Int32 SendBufferSize
		{
			get { return sendBufferSize; }
			// The value is stored as given, with no range check.
			set { sendBufferSize = value; }
		}
		#endregion

		/// <summary>
		/// Initializes a new message.
		/// </summary>
		public MitsMessage()
		{
			// _protocolType keeps the enum's default value here, unlike the five-argument
			// constructor, which sets ClmTradeProtocol2_0. The body is a growable stream of
			// DefaultBufferSize bytes.
			_data = new MsgStream();
		}

		/// <summary>
		/// Initializes a new message with the values of another message.
		/// </summary>
		/// <param name="message">Message to take the values from, it gets a full copy.</param>
		public MitsMessage(MitsMessage message)
		{
			// ProtocolType is not copied, so the copy keeps the enum's default value.
			Type = message.Type;
			Length = message.Length;
			SubObjectHandle = message.SubObjectHandle;
			// ToBytes returns the source body's own buffer, trimming it first if the source is
			// growable, and the byte[] constructor copies it, so the two messages never share body
			// bytes. The copy is fixed-size and writable, whatever flags the source had.
			Body = new MsgStream(message.Body.ToBytes());
		}

		/// <summary>
		/// Initializes a new message with the provided values.
		/// </summary>
		/// <param name="type">Message type</param>
		/// <param name="subObjectHandle">Message subobject handle</param>
		/// <param name="buffer">Message data</param>
		public MitsMessage(MessageTypes type, Int32 subObjectHandle, byte[] buffer)
			: this(type, buffer.Length, subObjectHandle, buffer, false)
		{
		}

		/// <summary>
		/// Initializes a new message with the provided values.
		/// </summary>
		/// <param name="type">Message type</param>
		/// <param name="msgLen">Message total size</param>
		/// <param name="subObjectHandle">Message subobject handle</param>
		/// <param name="buffer">Message data</param>
		public MitsMessage(MessageTypes type, Int32 msgLen, Int32 subObjectHandle, byte[] buffer)
			: this(type, msgLen, subObjectHandle, buffer, false)
		{
		}

		/// <summary>
		/// Initializes a new message with the provided values.
		/// </summary>
		/// <param name="type">Message type</param>
		/// <param name="msgLen">Message total size</param>
		/// <param name="subObjectHandle">Message subobject handle</param>
		/// <param name="buffer">Message data</param>
		/// <param name="ownsBuffer">Specifies whether the message can keep the provided buffer or should create its copy.</param>
		public MitsMessage(MessageTypes type, Int32 msgLen, Int32 subObjectHandle, byte[] buffer, Boolean ownsBuffer)
		{
			_type = type;
			_length = msgLen;
			_subObjectHandle = subObjectHandle;
			// With ownsBuffer true the caller's array becomes the body buffer, so later changes to
			// that array show up in the message. The resulting stream is fixed-size either way.
			_data = new MsgStream(buffer, ownsBuffer);
			_protocolType = ProtocolType.ClmTradeProtocol2_0;
		}

		/// <summary>
		/// Gets or sets the message type.
		/// </summary>
		[Obsolete("use Type")]
		public MessageTypes Command
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Gets or sets the message type.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
		public MessageTypes Type
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Gets or sets the message total size.
		/// </summary>
		public Int32 Length
		{
			get { return _length; }
			set { _length = value; }
		}

		/// <summary>
		/// Gets or sets the message subobject handle.
		/// </summary>
		public Int32 SubObjectHandle
		{
			get { return _subObjectHandle; }
			set { _subObjectHandle = value; }
		}

		/// <summary>
		/// Gets or sets the message data. Same as <see cref="Body"/>. 
		/// </summary>
		public MsgStream Data
		{
			get { return _data; }
			set { _data = value; }
		}

		public MsgStream Body
		{
			get { return _data; }
			set { _data = value; }
		}

		/// <summary>
		/// Gets or sets the message protocol type.
		/// </summary>
		public ProtocolType ProtocolType
		{
			get { return _protocolType; }
			set { _protocolType = value; }
		}

		private ProtocolType _protocolType;
		private MessageTypes _type;
		private Int32 _length;
		private Int32 _subObjectHandle;
		/// <summary>
		/// Backing store for both Data and Body; replacing it through either property replaces it
		/// for both.
		/// </summary>
		private MsgStream _data;

		/// <summary>
		/// Cast message data to binary stream.
		/// </summary>
		/// <param name="msg">Message</param>
		/// <returns>Binary stream of data.</returns>
		public static explicit operator byte[](MitsMessage msg)
		{
			// Yields only the body bytes, without the six-byte header; ToBytes gives a frame ready
			// to send.
			return msg.Data.ToBytes();
		}

		/// <summary>
		/// Returns the message information as a string
		/// </summary>
		/// <returns>The message information as a string.</returns>
		public override String ToString()
		{
			// S shows Length, which for parsed messages is the body size rather than the frame
			// size.
			return String.Format(CultureInfo.InvariantCulture, "Msg [T:{0} S:{1} H:{2}]", Type, Length, SubObjectHandle);
		}

		/// <summary>
		/// Returns the message as a socket message that can be directly sent to the server.
		/// </summary>
		/// <returns>The message as a socket message that can be directly sent to the server.</returns>
		public Byte[] ToBytes()
		{
			// Body.Length is the written count for a growable body and the whole buffer for a
			// fixed one; for example, a 10-byte body gives a 16-byte frame.
			Int32 streamLength = Body.Length + HeaderSize;
			MsgStream stream = new MsgStream(streamLength);
			// Turning FixedSize off makes Length report the written position and lets ToBytes trim
			// to it. The buffer is already the exact size, so no resize happens.
			stream.FixedSize = false;

			// Only the low 16 bits of the length are written, so frames up to 65535 bytes
			// round-trip through GetLength, which reads the field unsigned.
			stream.WriteShort((Int16)streamLength);
			// Version byte at offset 2, read back by GetVersion.
			stream.WriteByte(7);
			stream.WriteByte((Byte)Type);
			// The handle also keeps only its low 16 bits.
			stream.WriteShort((Int16)SubObjectHandle);
			stream.WriteStream(Body.ToBytes());

			// Resulting layout for body B: length low, length high, 7, type, handle low, handle
			// high, then B.
			return stream.ToBytes();
		}

		#region Static
		/// <summary>
		/// Creates a socket message from the provided values.
		/// </summary>
		/// <param name="subObjectHandle">Message subobject handle</param>
		/// <param name="type">Message type</param>
		/// <param name="buffer">Message data</param>
		/// <returns>The message as a socket message.</returns>
		public static Byte[] CreateMessage(Int32 subObjectHandle, MessageTypes type, Byte[] buffer)
		{
			// Same framing as ToBytes, but for a raw body array instead of a message instance.
			Int32 streamLength = buffer.Length + MitsMessage.HeaderSize;
			MsgStream stream = new MsgStream(streamLength);
			stream.FixedSize = false;

			stream.WriteShort((Int16)streamLength);
			stream.WriteByte(7);
			stream.WriteByte((Byte)type);
			stream.WriteShort((Int16)subObjectHandle);
			stream.WriteStream(buffer);
			return stream.ToBytes();
		}

		/// <summary>
		/// Gets the length from the message header.
		/// </summary>
		/// <param name="value">Message header data, not the whole message data.</param>
		/// <param name="offset">Offset in message header data.</param>
		/// <returns>Total message size.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+2")]
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+1")]
		public static Int32 GetLength(Byte[] value, Int32 offset)
		{
			// Little-endian unsigned 16-bit: bytes 0x10, 0x00 give 16, the total frame size
			// including the header. offset + 1 must lie inside the array.
			return (value[offset] | value[offset + 1] << 8);
		}

		/// <summary>
		/// Gets the communication protocol version from the message header.
		/// </summary>
		/// <param name="value">Message header data, not the whole message data.</param>
		/// <param name="offset">Offset in message header data.</param>
		/// <returns>Communication protocol version.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+3")]
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+2")]
		public static Int32 GetVersion(Byte[] value, Int32 offset)
		{
			return value[offset + 2];
		}

		/// <summary>
		/// Gets the type from the message header.
		/// </summary>
		/// <param name="header">Message header data, not the whole message data.</param>
		/// <param name="offset">Offset in message header data.</param>
		/// <returns>Message type.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+4")]
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+3")]
		public static MessageTypes GetType(Byte[] header, Int32 offset)
		{
			return (MessageTypes)header[offset + 3];
		}

		/// <summary>
		/// Gets subobject handle from the message header.
		/// </summary>
		/// <param name="header">Message header data, not the whole message data.</param>
		/// <param name="offset">Offset in message header data.</param>
		/// <returns>Subobject handle.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+6")]
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+5")]
		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "offset+4")]
		public static Int32 GetHandle(Byte[] header, Int32 offset)
		{
			// Bytes 4 and 5, little-endian and unsigned, so a handle written as -1 comes back as
			// 65535.
			return (header[offset + 4] | header[offset + 5] << 8);
		}

		/// <summary>
		/// Gets the MitsMessage with data read from the provided message buffer.
		/// </summary>
		/// <param name="buffer">Array of bytes containing message data.</param>
		/// <param name="length">Total size currently read message by server. Actual buffer size can include more.</param>
		/// <param name="offset">The offset to a start of the particular message.</param>
		/// <param name="message">Parsed message, or null if not complete data available in the buffer.</param>
		/// <returns>Message total size or zero if message is not valid.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="buffer"/> is null.</exception>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
		public static Int32 ParseBuffer(Byte[] buffer, Int32 length, Int32 offset, out MitsMessage message)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			message = null;
			// length is an end index within buffer, not a count from offset; if no data is left
			// after offset, there is nothing to parse.
			if (offset >= length) return 0;
			// Fewer than HeaderSize bytes are available, so the header itself is incomplete:
			// return 0 with message null and wait for more data.
			if (length < offset + HeaderSize) return 0;

			try
			{
				Int32 msgLength = GetLength(buffer, offset);
				// Incomplete frame: with offset 4 and length 20, a header length of 17 needs bytes
				// up to 21, so 0 is returned; a header length of 16 fits exactly.
				if (length < offset + msgLength) return 0;

				// A header length below HeaderSize gives a negative array size; that exception,
				// like any other non-critical one here, is rethrown as ConnectionException.
				Byte[] data = new Byte[msgLength - HeaderSize];
				Buffer.BlockCopy(buffer, offset + HeaderSize, data, 0, data.Length);

				// The message takes ownership of the freshly copied body. Its Length is the body
				// size, while the method returns the whole frame size.
				message = new MitsMessage(GetType(buffer, offset), data.Length, GetHandle(buffer, offset), data, true);
				// Fixed and read-only: the parsed body can be read from its start, but any Write
				// call throws InvalidOperationException.
				message.Body.FixedSize = true;
				message.Body.IsReadOnly = true;

				// The caller advances its offset by this value to reach the next frame.
				return msgLength;
			}
			catch (Exception ex)
			{
				// Exceptions that ExceptionHelper counts as critical pass through unchanged.
				if (ExceptionHelper.IsCriticalException(ex)) throw;
				throw new ConnectionException("MitsMessage.ParseBuffer failed.", ex);
			}
		}

		/// <summary>
		/// Gets the MitsMessage with data read from the provided message buffer.
		/// </summary>
		/// <param name="buffer">Array of bytes containing message data.</param>
		/// <param name="message">Parsed message, or null if not complete data available in the buffer.</param>
		/// <returns>Bytes read in <paramref name="buffer"/>. Zero when message is not valid or not complete.</returns>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
		public static Int32 ParseBuffer(ArraySegment<byte> buffer, out MitsMessage message)
		{
			message = null;
			// Count is relative to the segment: the frame must fit between Offset and Offset +
			// Count.
			if (buffer.Array == null || buffer.Count <= 0) return 0;
			if (buffer.Count < HeaderSize) return 0;

			try
			{
				Int32 msgLength = GetLength(buffer.Array, buffer.Offset);
				// Compared against the segment's Count, so a frame larger than the bytes available
				// yields 0 and a null message.
				if (buffer.Count < msgLength) return 0;

				Byte[] data = new Byte[msgLength - HeaderSize];
				Buffer.BlockCopy(buffer.Array, buffer.Offset + HeaderSize, data, 0, data.Length);

				message = new MitsMessage(GetType(buffer.Array, buffer.Offset), data.Length, GetHandle(buffer.Array, buffer.Offset), data, true);
				message.Body.FixedSize = true;
				message.Body.IsReadOnly = true;

				return msgLength;
			}
			catch (Exception ex)
			{
				if (ExceptionHelper.IsCriticalException(ex)) throw;
				throw new ConnectionException("MitsMessage.ParseBuffer failed.", ex);
			}
		}

		/// <summary>
		/// Reads the buffer decoded to MitsMessage objects.
		/// </summary>
		/// <param name="buffer">Array of bytes containing message data.</param>
		/// <param name="length">Total size currently read message by server. Actual buffer size can include more.</param>
		/// <param name="offset">The offset to a start of the particular message.</param>
		/// <returns>The enumerator of messages parsed in the buffer.</returns>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
		public static IEnumerable<KeyValuePair<MitsMessage, Int32>> ParseBuffer(Byte[] buffer, Int32 length, Int32 offset)
		{
			// Because this is an iterator, this check and all parsing run only when enumeration
			// starts, not at the call.
			if (buffer == null) throw new ArgumentNullException("buffer");

			MitsMessage msg;
			Int32 decodedBytes = ParseBuffer(buffer, length, offset, out msg);
			// Stops at the first incomplete frame; the caller can sum the yielded byte counts to
			// find where unparsed data begins.
			while (decodedBytes > 0)
			{
				yield return new KeyValuePair<MitsMessage, Int32>(msg, decodedBytes);

				// Advancing by the full frame size moves offset onto the next header.
				offset += decodedBytes;
				decodedBytes = ParseBuffer(buffer, length, offset, out msg);
			}
		}

		#endregion
	}
}
