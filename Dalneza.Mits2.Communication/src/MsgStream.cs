/*
 * Keeps a byte buffer with one position shared by writes and reads. Integers are stored
 * little-endian by hand, while floating-point and 64-bit values go through BitConverter in the
 * machine's byte order. Each Write checks IsReadOnly and then, only for a growable stream, calls
 * Resize so the buffer covers the new bytes; a fixed-size stream never grows. Length is the
 * written position for a growable stream and the whole buffer for a fixed one, and ToBytes trims a
 * growable buffer to that position. Because reads move the same position, Position must be reset
 * before reading back what was written.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Dalneza.Mits2.Communication.Internal;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// A generic data stream. Allows to read and write a lot of data types.
	/// </summary>
	/// <remarks>
	/// Because of different data endian, it cannot be used and sent between a server and an applciation.<br/>
	/// It is used for messages requiring raw binary data such as tariffs data or interactive price handling stream.<br/>
	/// It provides two stream variations to gain performance or lesser memory operations.<br/>
	/// A stream of a fixed length needs <code>MaxLength</code> to be set in the constructor and should contain all data before the next
	/// call to <code>ToBytes</code> method.	<br/>
	/// A stream of a variable length is dynamically extended. It recreates a buffer when the provided size is not enough.
	/// </remarks>
	[DebuggerDisplay("Length={Length}")]
	[SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
	public class MsgStream
	{
		#region Statics

		// default size of the buffer
		private static Int32 defaultBufferSize = 512;

		/// <summary>
		/// Gets or sets the default initial size of the internal buffer. 
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">value is less than 0 or exceeds 16384.</exception>
		public static Int32 DefaultBufferSize {
			get { return defaultBufferSize; }
			set {
				// The value is static and shared, so a change affects every stream later built
				// with the parameterless constructor. A value of 0 is allowed: the first write
				// then grows the buffer through Resize, to 4096 bytes with the default Increment.
				if (value < 0 || value > 16384) throw new ArgumentOutOfRangeException("value");
				defaultBufferSize = value;
			}
		}

		#endregion

		#region Fields

		// holds the stream
		private Byte[] _stream;

		// writing/reading position
		private Int32 _pos;

		// when set to true, a stream will not be grown in any Write method
		private Boolean _fixedSize;

		// when set to true, Write methods will throw an exception
		private Boolean _isReadOnly;

		// the increment by which the size is grown
		private Int32 _increment = 4096;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new message stream for reading and writing. 
		/// </summary>
		/// <remarks>
		/// An internal buffer will be initialized with <see cref="DefaultBufferSize"/> bytes.
		/// </remarks>
		public MsgStream()
		{
            // Growable: _fixedSize stays false, so writes extend this buffer as needed.
            _stream = new Byte[defaultBufferSize];
        }

		/// <summary>
		/// Initializes a new read-write stream with the provided data.
		/// </summary>
		/// <param name="stream">The buffer content is copied.</param>
		public MsgStream(Byte[] stream)
			: this(stream, false)
		{ }

		/// <summary>
		/// Initializes a new read-write stream with the provided data.
		/// </summary>
		/// <param name="stream">Binary data. It is copied unless <paramref name="ownsBuffer"/> is true.</param>
		/// <param name="ownsBuffer">When true, the stream keeps the provided buffer instead of copying it.</param>
		/// <exception cref="ArgumentNullException"><paramref name="stream"/> is null.</exception>
		public MsgStream(Byte[] stream, Boolean ownsBuffer)
		{
			if (stream == null) throw new ArgumentNullException("stream");

			// Owning the array avoids a copy, but the caller and this stream then share the same
			// bytes.
			if (ownsBuffer)
				_stream = stream;
			else {
				_stream = new Byte[stream.Length];
				Buffer.BlockCopy(stream, 0, _stream, 0, stream.Length);
			}

			// A stream built from data is fixed-size, so Length reports the whole array and the
			// data can be read from position 0.
			_fixedSize = true;
		}

		/// <summary>
		/// Copies the first count bytes of stream into a new fixed-size buffer.
		/// </summary>
		public MsgStream(Byte[] stream, Int32 count)
			: this(stream, 0, count)
		{ }

		/// <summary>
		/// Initializes a new stream.
		/// </summary>
		/// <param name="stream">Buffer.</param>
		/// <param name="offset">Offset in the buffer.</param>
		/// <param name="count">Number of bytes to read from the provided buffer.</param>
		public MsgStream(Byte[] stream, Int32 offset, Int32 count)
		{
			if (stream == null) throw new ArgumentNullException("stream");

			// Always a copy of the slice: offset 6 and count 10 keep bytes 6 to 15 as positions 0
			// to 9.
			_stream = new Byte[count];
			Buffer.BlockCopy(stream, offset, _stream, 0, count);
			_fixedSize = true;
		}

		/// <summary>
		/// Initializes a new message stream with the provided data.
		/// </summary>
		/// <param name="data"></param>
		public MsgStream(ArraySegment<Byte> data)
			: this(data.Array, data.Offset, data.Count)
		{ }

		/// <summary>
		/// Initializes a new message stream with the provided size.
		/// </summary>
		/// <param name="size">Internal buffer size.</param>
		public MsgStream(Int32 size)
			: this(size, true)
		{ }

		/// <summary>
		/// Initializes a new message stream with the provided values.
		/// </summary>
		/// <param name="size">Internal buffer size.</param>
		/// <param name="fixedSize">A fixed-size stream can be used for writes but only if all the data fit into the provided <paramref name="size"/>.</param>
		/// <remarks><paramref name="fixedSize"/> value is useful if you create a copy of an existing stream but don't want to share
		/// <see cref="FixedSize"/> property between the copies.</remarks>
		public MsgStream(Int32 size, Boolean fixedSize)
		{
			// The single-argument constructor passes fixedSize true, so a stream made with only a
			// size never grows; passing false gives a growable one.
			_stream = new Byte[size];
			_fixedSize = fixedSize;
		}

		#endregion

		#region Internal helpers

		/// <summary>
		/// Checks if a stream is read-only and throws an exception.
		/// </summary>
		/// <exception cref="InvalidOperationException">Stream is read-only.</exception>
		protected void CheckReadOnly()
		{
			// Protected so that subclasses can refuse writes the same way.
			if (_isReadOnly) throw new InvalidOperationException("MsgStream is read-only.");
		}

		#endregion

		#region Writes

		/// <summary>
		/// Writes a boolean value in a simple binary format.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <exception cref="InvalidOperationException">When stream is read-only. <see cref="MsgStream.IsReadOnly"/></exception>
		/// <exception cref="InvalidOperationException">When stream has a fixed size and no space left. <see cref="MsgStream.FixedSize"/></exception>
		public void WriteBoolean(Boolean value)
		{
			CheckReadOnly();
			// Growth is checked only for growable streams; for a fixed-size stream, a write past
			// the end fails on the array access itself.
			if (!_fixedSize && _stream.Length < _pos + 1) Resize(_pos + 1);
			// Written as 1 or 0; ReadBoolean treats only 1 as true.
			_stream[_pos++] = (Byte)(value ? 1 : 0);
		}

		/// <summary>
		/// Writes a boolean value in a ADO Recordset stream.
		/// </summary>
		/// <param name="value">Value.</param>
		public void WriteAdoBoolean(Boolean value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 1) Resize(_pos + 1);
			// The ADO form uses 255 for true, which only ReadAdoBoolean and PeekAdoBoolean
			// recognise.
			_stream[_pos++] = (Byte)(value ? 255 : 0);
		}

		/// <summary>
		/// Writes one byte.
		/// </summary>
		/// <param name="value">Value.</param>
		public void WriteByte(Byte value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 1) Resize(_pos + 1);
			_stream[_pos++] = value;
		}

		/// <summary>
		/// Writes the value as a two-byte number.
		/// </summary>
		/// <param name="value">Two-byte number.</param>
		public void WriteShort(Int16 value)
		{
			WriteInt16(value);
		}

		/// <summary>
		/// Writes the value as a two-byte number.
		/// </summary>
		/// <param name="value">Two-byte number.</param>
		public void WriteInt16(Int16 value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 2) Resize(_pos + 2);
			// Low byte first: 0x1234 is stored as 0x34, 0x12.
			_stream[_pos++] = (Byte)(value & 0xFF);
			// Masking the promoted int keeps bits 8 to 15, so a negative value such as -1 still
			// writes 0xFF, 0xFF.
			_stream[_pos++] = (Byte)((value & 0xFF00) >> 8);
		}

		/// <summary>
		/// Writes the value as a two-byte number.
		/// </summary>
		/// <param name="value">Two-byte number.</param>
		[CLSCompliant(false)]
		public void WriteUShort(UInt16 value)
		{
			WriteUInt16(value);
		}

		/// <summary>
		/// Writes the value as a two-byte number.
		/// </summary>
		/// <param name="value">Two-byte number.</param>
		[CLSCompliant(false)]
		public void WriteUInt16(UInt16 value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 2) Resize(_pos + 2);
			_stream[_pos++] = (Byte)(value & 0xFF);
			_stream[_pos++] = (Byte)((value & 0xFF00) >> 8);
		}

		/// <summary>
		/// Writes the value as a four-byte number.
		/// </summary>
		/// <param name="value">A four-byte number</param>
		public void WriteInt(Int32 value)
		{
			WriteInt32(value);
		}

		/// <summary>
		/// Writes the value as a four-byte number.
		/// </summary>
		/// <param name="value">A four-byte number</param>
		public void WriteInt32(Int32 value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 4) Resize(_pos + 4);
			_stream[_pos++] = (Byte)(value & 0xFF);
			_stream[_pos++] = (Byte)((value & 0xFF00) >> 8);
			_stream[_pos++] = (Byte)((value & 0xFF0000) >> 16);
			// The arithmetic shift sign-extends, but the byte cast keeps only bits 24 to 31, so
			// the top byte is exact for negative values too.
			_stream[_pos++] = (Byte)((value & unchecked((Int32)0xFF000000)) >> 24);
		}

		/// <summary>
		/// Writes the value as a four-byte number.
		/// </summary>
		/// <param name="value">A four-byte number</param>
		[CLSCompliant(false)]
		public void WriteUInt32(UInt32 value)
		{
			// In the default unchecked context the cast keeps the bit pattern, so 0xFFFFFFFF
			// becomes -1 and is written as four 0xFF bytes.
			WriteInt32((Int32)value);
		}

		/// <summary>
		/// Writes the value as a four-byte number.
		/// </summary>
		/// <param name="value">8 byte value.</param>
		public void WriteUInt(Int64 value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 4) Resize(_pos + 4);
			// Only the low 32 bits of the Int64 are written, low byte first; for example,
			// 0x100000002 writes 02 00 00 00.
			_stream[_pos++] = (Byte)(value & 0xFF);
			_stream[_pos++] = (Byte)((value & 0xFF00) >> 8);
			_stream[_pos++] = (Byte)((value & 0xFF0000) >> 16);
			_stream[_pos++] = (Byte)((value & unchecked((Int32)0xFF000000L)) >> 24);
		}

		/// <summary>
		/// Writes the value as a eight-byte number.
		/// </summary>
		/// <param name="value">An eight-byte number</param>
		public void WriteLong(Int64 value)
		{
			WriteInt64(value);
		}

		/// <summary>
		/// Writes the value as a eight-byte number.
		/// </summary>
		/// <param name="value">An eight-byte number</param>
		public void WriteInt64(Int64 value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 8) Resize(_pos + 8);
			// BitConverter uses the machine's byte order, unlike the hand-built little-endian
			// writes above; on little-endian hosts the result is the same.
			Byte[] tmp = BitConverter.GetBytes(value);
			Buffer.BlockCopy(tmp, 0, _stream, _pos, 8);
			_pos += 8;
		}

		/// <summary>
		/// Writes the value as a four-byte number.
		/// </summary>
		/// <param name="value">Four byte number.</param>
		public void WriteFloat(Single value)
		{
			WriteSingle(value);
		}

		/// <summary>
		/// Writes the value as a four-byte number.
		/// </summary>
		/// <param name="value">Four byte number.</param>
		public void WriteSingle(Single value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 4) Resize(_pos + 4);
			Byte[] v = BitConverter.GetBytes(value);
			Buffer.BlockCopy(v, 0, _stream, _pos, 4);
			_pos += 4;
		}

		/// <summary>
		/// Writes the value as a eight-byte number.
		/// </summary>
		/// <param name="value">Eight byte number.</param>
		public void WriteDouble(Double value)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + 8) Resize(_pos + 8);
			// Machine byte order again, matching ReadDouble and PeekDouble.
			Byte[] v = BitConverter.GetBytes(value);
			Buffer.BlockCopy(v, 0, _stream, _pos, 8);
			_pos += 8;
		}

		/// <summary>
		/// Writes the value as a eight-byte number using OLE datetime oa date.
		/// </summary>
		/// <param name="date">Date to write.</param>
		public void WriteDateTime(DateTime date)
		{
			// convert to OLE date
			Double oleDate = date.ToOADate();
			// Stored as the double from ToOADate and read back by ReadDateTime; DateTime.Kind is
			// not kept.
			WriteDouble(oleDate);
		}

		/// <summary>
		/// Writes an unicode string followed by two byte containing '\0'.
		/// </summary>
		/// <param name="value">String to write.</param>
		public void WriteUnicodeString(String value)
		{
			CheckReadOnly();
			// UTF-16 little-endian bytes, two for each UTF-16 code unit.
			Byte[] buffer = System.Text.Encoding.Unicode.GetBytes(value);

			// Grows once for everything: the 2-byte prefix, the text and the 2-byte terminator;
			// "ab" needs 2 + 4 + 2 = 8 bytes.
			if (!_fixedSize && _stream.Length < _pos + buffer.Length + 2 + 2) Resize(_pos + buffer.Length + 2 + 2);

			// The prefix counts the text plus the terminator (6 for "ab") but not itself;
			// ReadUnicodeString depends on this.
			WriteShort((Int16)(buffer.Length + 2));
			Buffer.BlockCopy(buffer, 0, _stream, _pos, buffer.Length);
			_pos += buffer.Length;
			// These direct array writes skip the growth check, which is why the full size was
			// reserved above.
			_stream[_pos++] = 0;
			_stream[_pos++] = 0;
		}

		/// <summary>
		/// Writes an unicode string followed by two byte containing '\0'.
		/// This version reserves only one byte space for the text length.
		/// </summary>
		/// <param name="value">String to write.</param>
		public void WriteUnicodeString1(String value)
		{
			CheckReadOnly();
			Byte[] buffer = System.Text.Encoding.Unicode.GetBytes(value);

			if (!_fixedSize && _stream.Length < _pos + buffer.Length + 1 + 2) Resize(_pos + buffer.Length + 1 + 2);

			// One-byte prefix: the Byte cast keeps only the low 8 bits, so the prefix is exact
			// only while the encoded text is at most 253 bytes.
			WriteByte((Byte)(buffer.Length + 2));
			Buffer.BlockCopy(buffer, 0, _stream, _pos, buffer.Length);
			_pos += buffer.Length;
			_stream[_pos++] = 0;
			_stream[_pos++] = 0;
		}

		/// <summary>
		/// Writes the length and content of the provided buffer.
		/// </summary>
		/// <param name="value">Buffer containing data.</param>
		public void WriteBinary(Byte[] value)
		{
			CheckReadOnly();
			// Reserves the prefix and the data in one step, so the two inner writes find room
			// without growing again.
			if (!_fixedSize && _stream.Length < _pos + value.Length + 4) Resize(_pos + value.Length + 4);

			// A four-byte length and then the raw bytes, the layout ReadBinary reads back.
			WriteInt(value.Length);
			WriteStream(value);
		}

		/// <summary>
		/// Writes ANSI string followed by one byte containing '\0'.
		/// </summary>
		/// <param name="value">String to write.</param>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ANSI")]
		public void WriteANSIString(String value)
		{
			CheckReadOnly();
			// The prefix below uses the encoded byte count that EncodingHelper returns, not the
			// character count.
			Byte[] buffer = EncodingHelper.GetBytes(value, StringEncoding.Ansi);
			
            if (!_fixedSize && _stream.Length < _pos + buffer.Length + 2 + 1) Resize(_pos + buffer.Length + 2 + 1);

			// The prefix is the text bytes plus the single zero terminator; 3 text bytes give 4.
			WriteShort((Int16)(buffer.Length + 1));
			Buffer.BlockCopy(buffer, 0, _stream, _pos, buffer.Length);
			_pos += buffer.Length;
			_stream[_pos++] = 0;
		}

		/// <summary>
		/// Writes ANSI string followed by '\0', this version reserves one byte for the string length.
		/// </summary>
		/// <param name="value">String to write.</param>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ANSI")]
		public void WriteANSIString1(String value)
		{
			CheckReadOnly();
			Byte[] buffer = EncodingHelper.GetBytes(value, StringEncoding.Ansi);

			if (!_fixedSize && _stream.Length < _pos + buffer.Length + 1 + 1) Resize(_pos + buffer.Length + 1 + 1);

			// A one-byte prefix of text bytes plus one, so it stays exact only up to 254 text
			// bytes.
			WriteByte((Byte)(buffer.Length + 1));
			Buffer.BlockCopy(buffer, 0, _stream, _pos, buffer.Length);
			_pos += buffer.Length;
			_stream[_pos++] = 0;
		}

		/// <summary>
		/// Writes a sequence of bytes.
		/// </summary>
		/// <param name="data">Bytes.</param>
		public void WriteByteArray(Byte[] data)
		{
			WriteByteArray(data, 0, data.Length);
		}

		/// <summary>
		/// Writes the first count bytes of data.
		/// </summary>
		public void WriteByteArray(Byte[] data, Int32 count)
		{
			WriteByteArray(data, 0, count);
		}

		/// <summary>
		/// Writes a sequence of bytes.
		/// </summary>
		/// <param name="data">Bytes.</param>
		/// <param name="offset">Index of the first byte.</param>
		/// <param name="count">The number of bytes to write.</param>
		public void WriteByteArray(Byte[] data, Int32 offset, Int32 count)
		{
			CheckReadOnly();
			// For growable streams this reserves count more bytes, and Resize rounds the growth up
			// to at least Increment.
			if (!_fixedSize && _stream.Length < _pos + count) Resize(_pos + count);

			Buffer.BlockCopy(data, offset, _stream, _pos, count);
			_pos += count;
		}

		/// <summary>
		/// Writes a sequence of bytes. The same as <code>WriteByteArray</code>.
		/// </summary>
		/// <param name="data">Bytes.</param>
		public void WriteStream(Byte[] data)
		{
			WriteByteArray(data);
		}

		/// <summary>
		/// Writes a sequence of bytes.
		/// </summary>
		/// <param name="data">Bytes.</param>
		/// <param name="offset">Index of the first byte.</param>
		/// <param name="size">The number of bytes to write.</param>
		public void WriteStream(Byte[] data, Int32 offset, Int32 size)
		{
			WriteByteArray(data, offset, size);
		}

		/// <summary>
		/// Writes a sequence of bytes.
		/// </summary>
		/// <param name="data">Bytes.</param>
		/// <param name="size">The number of bytes to write.</param>
		public void WriteStream(Byte[] data, Int32 size)
		{
			WriteByteArray(data, 0, size);
		}

		/// <summary>
		/// Writes <code>count</code> number of <code>value</code>.
		/// </summary>
		/// <param name="value">Byte value to write.</param>
		/// <param name="count">Number of bytes occurrences to write.</param>
		public void WriteBytes(Byte value, Int32 count)
		{
			CheckReadOnly();
			if (!_fixedSize && _stream.Length < _pos + count) Resize(_pos + count);
			// Fills byte by byte; a count of zero or less writes nothing.
			for (Int32 i = 0; i < count; i++) _stream[_pos++] = value;
		}

		/// <summary>
		/// Writes <code>count</code> number of <code>value</code>.
		/// </summary>
		/// <param name="value">Byte value to write.</param>
		/// <param name="size">Number of bytes occurrences to write.</param>
		public void StreamSet(Byte value, Int32 size)
		{
			WriteBytes(value, size);
		}

		/// <summary>
		/// Writes a sequence of 4-byte integers.
		/// </summary>
		/// <param name="array">Integers.</param>
		/// <param name="count">Number of integers to write.</param>
		public void WriteIntArray(Int32[] array, Int32 count)
		{
			WriteInt32Array(array, count);
		}

		/// <summary>
		/// Writes a sequence of 4-byte integers.
		/// </summary>
		/// <param name="array">Integers.</param>
		/// <param name="count">Number of integers to write.</param>
		public void WriteInt32Array(Int32[] array, Int32 count)
		{
			CheckReadOnly();
			if (array.Length < count) Logger.Log.Warn("MsgStream.WriteInt32Array: Out of range.");
			// A count of zero or less writes nothing. Each element goes through WriteInt, so the
			// read-only and growth checks repeat for every value.
			if (count > 0) {
				for (Int32 i = 0; i < count; i++)
					WriteInt(array[i]);
			}
		}

		/// <summary>
		/// Writes a sequence of 8-byte floating point numbers.
		/// </summary>
		/// <param name="array">Values.</param>
		/// <param name="count">Number of values to write.</param>
		public void WriteDoubleArray(Double[] array, Int32 count)
		{
			CheckReadOnly();
			if (array.Length < count) Logger.Log.Warn("MsgStream.WriteDoubleArray: Out of range.");
			if (count > 0) {
				// Each element goes through WriteDouble, in machine byte order.
				for (Int32 i = 0; i < count; i++)
					WriteDouble(array[i]);
			}
		}

		#endregion

		#region Reads

		/// <summary>
		/// Reads the two-byte number without moving the stream position.
		/// </summary>
		/// <returns>Two-byte number.</returns>
		public Int16 PeekInt16()
		{
			// Little-endian like the writes. There is no bounds check, so peeking at the last byte
			// of the buffer throws IndexOutOfRangeException.
			return (Int16)(_stream[_pos] | (_stream[_pos + 1] << 8));
		}

		/// <summary>
		/// Reads the two-byte number without moving the stream position.
		/// </summary>
		/// <returns>Two-byte number.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "short")]
		public Int16 PeekShort()
		{
			return PeekInt16();
		}

		/// <summary>
		/// Reads the boolean value without moving the stream position.
		/// </summary>
		/// <returns>Boolean value.</returns>
		public Boolean PeekBoolean()
		{
			// Only a byte of exactly 1 counts as true, so 255 from WriteAdoBoolean reads as false
			// here.
			return _stream[_pos] == 1;
		}

		/// <summary>
		/// Reads the ADO boolean value without moving the stream position.
		/// </summary>
		/// <returns>Boolean value.</returns>
		public Boolean PeekAdoBoolean()
		{
			return _stream[_pos] == 255;
		}

		/// <summary>
		/// Reads the byte without moving the stream position.
		/// </summary>
		/// <returns>One byte.</returns>
		public Byte PeekByte()
		{
			return _stream[_pos];
		}

		/// <summary>
		/// Reads the four-byte number without moving the stream position.
		/// </summary>
		/// <returns>Four-byte integer.</returns>
		public Int32 PeekInt32()
		{
			return (_stream[_pos] | (_stream[_pos + 1] << 8) | (_stream[_pos + 2] << 16) | (_stream[_pos + 3] << 24));
		}

		/// <summary>
		/// Reads the four-byte number without moving the stream position.
		/// </summary>
		/// <returns>Four-byte integer.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
		public Int32 PeekInt()
		{
			return PeekInt32();
		}

		public Double PeekDouble()
		{
			// Position does not move; BitConverter reads eight bytes starting at the current
			// position.
			return BitConverter.ToDouble(_stream, _pos);
		}

		/// <summary>
		/// Reads the two-byte number.
		/// </summary>
		/// <returns>Two-byte number.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "short")]
		public Int16 ReadShort()
		{
			return ReadInt16();
		}

		/// <summary>
		/// Reads the two-byte number.
		/// </summary>
		/// <returns>Two-byte number.</returns>
		public Int16 ReadInt16()
		{
			// C# evaluates operands left to right, so the first _pos++ fetches the low byte and
			// the second the high byte; reordering the expression would swap them.
			return (Int16)(_stream[_pos++] | (_stream[_pos++] << 8));
		}

		/// <summary>
		/// Reads the two-byte number.
		/// </summary>
		/// <returns>Two-byte number.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "ushort")]
		[CLSCompliant(false)]
		public UInt16 ReadUShort()
		{
			return ReadUInt16();
		}

		/// <summary>
		/// Reads the two-byte number.
		/// </summary>
		/// <returns>Two-byte number.</returns>
		[CLSCompliant(false)]
		public UInt16 ReadUInt16()
		{
			return (UInt16)(_stream[_pos++] | (UInt16)(_stream[_pos++] << 8));
		}

		/// <summary>
		/// Reads a boolean value.
		/// </summary>
		/// <returns>Boolean value.</returns>
		public Boolean ReadBoolean()
		{
			return _stream[_pos++] == 1;
		}

		/// <summary>
		/// Reads an ADO formatted boolean value.
		/// </summary>
		/// <returns>Boolean value.</returns>
		public Boolean ReadAdoBoolean()
		{
			return _stream[_pos++] == 255;
		}

		/// <summary>
		/// Reads one byte.
		/// </summary>
		/// <returns>One byte.</returns>
		public Byte ReadByte()
		{
			return _stream[_pos++];
		}

		/// <summary>
		/// Reads a four-byte number.
		/// </summary>
		/// <returns>Four-byte integer.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
		public Int32 ReadInt()
		{
			return ReadInt32();
		}

		/// <summary>
		/// Reads a four-byte number.
		/// </summary>
		/// <returns>Four-byte integer.</returns>
		public Int32 ReadInt32()
		{
			// Same left-to-right rule: the bytes at pos, pos+1, pos+2 and pos+3 become bits 0-7,
			// 8-15, 16-23 and 24-31.
			return (_stream[_pos++] | (_stream[_pos++] << 8) | (_stream[_pos++] << 16) | (_stream[_pos++] << 24));
		}

		/// <summary>
		/// Reads a four-byte number.
		/// </summary>
		/// <returns>Four-byte integer.</returns>
		[CLSCompliant(false)]
		public UInt32 ReadUInt32()
		{
			// Reinterprets the bits, so -1 becomes 4294967295 in the default unchecked context.
			return ((UInt32)ReadInt32());
		}

		/// <summary>
		/// Reads an eight-byte number.
		/// </summary>
		/// <returns>Eight-byte integer.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
		public Int64 ReadLong()
		{
			return ReadInt64();
		}

		/// <summary>
		/// Reads an eight-byte number.
		/// </summary>
		/// <returns>Eight-byte integer.</returns>
		public Int64 ReadInt64()
		{
			Byte[] tmp = new Byte[8];
			Buffer.BlockCopy(_stream, _pos, tmp, 0, 8);
			_pos += 8;
			// Uses BitConverter, matching WriteInt64's machine byte order.
			Int64 value = BitConverter.ToInt64(tmp, 0);
			return value;
		}

		/// <summary>
		/// Reads an eight-byte number, treaded as OLE.
		/// </summary>
		/// <returns>OLE date.</returns>
		public DateTime ReadDateTime()
		{
			// Kind is Unspecified; ReadUtcDateTime relabels the same value as UTC without
			// converting it.
			return DateTime.FromOADate(ReadDouble());
		}

		/// <summary>
		/// Reads an eight-byte number, treaded as OLE as UTC date time.
		/// </summary>
		/// <returns>A UTC date.</returns>
		public DateTime ReadUtcDateTime()
		{
			DateTime d = ReadDateTime();
			// SpecifyKind changes only the Kind flag; the clock value stays the same.
			return DateTime.SpecifyKind(d, DateTimeKind.Utc);
		}

		/// <summary>
		/// Reads a four-byte floating point number.
		/// </summary>
		/// <returns>Single value.</returns>
		public Single ReadSingle()
		{
			Single value = BitConverter.ToSingle(_stream, _pos);
			_pos += 4;
			return value;
		}

		/// <summary>
		/// Reads a four-byte floating point number.
		/// </summary>
		/// <returns>Single value.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "float")]
		public Single ReadFloat()
		{
			return ReadSingle();
		}

		/// <summary>
		/// Reads an eight-byte floating point number.
		/// </summary>
		/// <returns>Double value.</returns>
		public Double ReadDouble()
		{
			Double value = BitConverter.ToDouble(_stream, _pos);
			_pos += 8;
			return value;
		}

		/// <summary>
		/// Reads a unicode string.
		/// </summary>
		/// <returns>String.</returns>
		public String ReadUnicodeString()
		{
			// The prefix includes the two-byte terminator: a prefix of 6 decodes 4 bytes ("ab")
			// and then skips all 6.
			Int32 length = (UInt16)ReadUInt16();
			String result = String.Empty;
			// A zero prefix gives an empty string and moves past nothing but the prefix itself.
			if (length > 0)
				result = System.Text.Encoding.Unicode.GetString(_stream, _pos, length - 2);
			_pos += length;
			return result;
		}

		/// <summary>
		/// Reads an ANSI string.
		/// </summary>
		/// <returns>String.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ANSI")]
		public String ReadANSIString()
		{
			// The prefix includes the one-byte terminator, so length - 1 bytes are decoded and
			// length bytes are skipped.
			Int32 length = (UInt16)ReadUInt16();
			String result = String.Empty;
			if (length > 0)
				result = EncodingHelper.GetString(_stream, _pos, length - 1, StringEncoding.Ansi);
			_pos += length;
			return result;
		}

		/// <summary>
		/// Reads an ANSI string but the length is read as 1 byte value.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ANSI")]
		public String ReadANSIString1()
		{
			Int32 len = 0;
			return ReadANSIString1(ref len);
		}

		/// <summary>
		/// Reads an ANSI string but the length is read as 1 byte value and returns the length of the returned string
		/// in the <code>len</code> parameter.
		/// </summary>
		/// <param name="len">On exit contains the length of the returned string.</param>
		/// <returns>ANSI string.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ANSI")]
		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#")]
		public String ReadANSIString1(ref Int32 len)
		{
			// One-byte prefix, read as a value from 0 to 255.
			Int32 length = (UInt16)ReadByte();
			String result = String.Empty;
			if (length > 0)
				result = EncodingHelper.GetString(_stream, _pos, length - 1, StringEncoding.Ansi);
			_pos += length;
			// len returns the prefix value, which counts the terminator, so it is one more than
			// the decoded byte count.
			len = length;
			return result;
		}

		/// <summary>
		/// Reads the binary data with length specified at the beginning of the data.
		/// </summary>
		/// <returns>A binary data or <code>DBNull.Value</code>.</returns>
		public Object ReadBinary()
		{
			// A length of zero or less returns DBNull.Value after consuming only the four prefix
			// bytes.
			Int32 len = ReadInt();
			if (len > 0)
				return ReadStream(len);
			else
				return DBNull.Value;
		}

		/// <summary>
		/// Reads a binary data as an ANSI string.
		/// </summary>
		/// <returns>String.</returns>
		public String ReadBinaryString()
		{
			// Unlike in ReadANSIString, this prefix is the exact byte count with no terminator,
			// read unsigned.
			UInt16 length = ReadUInt16();
			Byte[] data = ReadStream(length);
			return EncodingHelper.GetString(data, StringEncoding.Ansi);
		}

		/// <summary>
		/// Reads a sixteen-byte guid as string.
		/// </summary>
		/// <returns>String representation of a guid.</returns>
		public String ReadGuidString()
		{
			// The Guid byte-array constructor reads its first three fields little-endian, so the
			// text is not a plain hex dump of the 16 bytes.
			Byte[] data = ReadStream(16);
			String guid = new Guid(data).ToString("D");
			return guid;
		}

		/// <summary>
		/// Reads a sixteen-byte guid.
		/// </summary>
		/// <returns>Guid.</returns>
		public Guid ReadGuid()
		{
			Byte[] data = ReadStream(16);
			Guid guid = new Guid(data);
			return guid;
		}

		/// <summary>
		/// Reads a sequence of bytes.
		/// </summary>
		/// <param name="buffer">Buffer in which the read data will be stored.</param>
		/// <param name="offset">Offset in the buffer.</param>
		/// <param name="count">Number of bytes to read.</param>
		/// <returns>Number of bytes read. If the stream is not big enough, as much bytes as possible are read.</returns>
		public Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
		{
			// Clamps to what remains: with 3 bytes left and count 10, 3 bytes are copied and 3 is
			// returned.
			count = Math.Min(RemainingLength, count);
			Buffer.BlockCopy(_stream, _pos, buffer, offset, count);
			_pos += count;
			return count;
		}

		/// <summary>
		/// Reads a sequence of bytes.
		/// </summary>
		/// <returns>Bytes.</returns>
		public Byte[] ReadStream()
		{
			// Reads to the end of the internal buffer, which for a growable stream can include
			// unwritten bytes past the written data.
			return ReadStream(_stream.Length - _pos);
		}

		/// <summary>
		/// Reads a sequence of bytes.
		/// </summary>
		/// <param name="count">Number of bytes to read.</param>
		/// <returns>Bytes.</returns>
		public Byte[] ReadStream(Int32 count)
		{
			// Checked before allocating, so a count that is too large leaves the position
			// unchanged.
			if (count + _pos > _stream.Length) throw new ArgumentOutOfRangeException("count");

			Byte[] data = new Byte[count];
			Buffer.BlockCopy(_stream, _pos, data, 0, count);
			_pos += count;
			return data;
		}

        /// <summary>
		/// Reads a sequence of 4-byte integers.
		/// </summary>
		/// <param name="array">Array of integers.</param>
		/// <param name="count">Number of integers to read.</param>
		public void ReadIntArray(Int32[] array, Int32 count)
		{
			ReadInt32Array(array, count);
		}

		/// <summary>
		/// Reads a sequence of 4-byte integers.
		/// </summary>
		/// <param name="array">Array of integers.</param>
		/// <param name="count">Number of integers to read.</param>
		public void ReadInt32Array(Int32[] array, Int32 count)
		{
			// Checked before anything is read, so on failure the position is unchanged.
			if (array.Length < count) throw new ArgumentOutOfRangeException("count");
			if (count > 0) {
				for (Int32 i = 0; i < count; i++)
					array[i] = ReadInt32();
			}
		}

		/// <summary>
		/// Reads a sequence of 8-byte floating point numbers.
		/// </summary>
		/// <param name="array">Array of values.</param>
		/// <param name="count">Number of numbers to read.</param>
		public void ReadDoubleArray(Double[] array, Int32 count)
		{
			// Same up-front check, so a short array reads nothing.
			if (array.Length < count) throw new ArgumentOutOfRangeException("count");
			if (count > 0) {
				for (Int32 i = 0; i < count; i++)
					array[i] = ReadDouble();
			}
		}

		/// <summary>
		/// Tells if the two-byte number can be read without exceeding the stream length.
		/// </summary>
		/// <returns>True if the number can be read, otherwise false.</returns>
		public Boolean CanReadInt16()
		{
			return (RemainingLength >= 2);
		}

		/// <summary>
		/// Tells if the two-byte number can be read without exceeding the stream length.
		/// </summary>
		/// <returns>True if the number can be read, otherwise false.</returns>
		public Boolean CanReadShort()
		{
			return CanReadInt16();
		}

		/// <summary>
		/// Tells if the four-byte number can be read without exceeding the stream length.
		/// </summary>
		/// <returns>True if the number can be read, otherwise false.</returns>
		public Boolean CanReadInt32()
		{
			return (RemainingLength >= 4);
		}

		/// <summary>
		/// Tells if the four-byte number can be read without exceeding the stream length.
		/// </summary>
		/// <returns>True if the number can be read, otherwise false.</returns>
		public Boolean CanReadInt()
		{
			return CanReadInt32();
		}

		/// <summary>
		/// Tells if the provided number of eight-byte numbers can be read without exceeding the stream length.
		/// </summary>
		/// <param name="count">Number of eight-byte numbers to read.</param>
		/// <returns>True if the value can be read, otherwise false.</returns>
		public Boolean CanReadDoubleArray(Int32 count)
		{
			// The 32767 cap keeps count * 8 (at most 262128) far from Int32 overflow.
			return count >= 0 &&
			       count < 32767 &&
			       RemainingLength >= count * 8;
		}

		/// <summary>
		/// Tells if the provided number of bytes can be read without exceeding the stream length.
		/// </summary>
		/// <param name="count">Number of bytes to read.</param>
		/// <returns>True if the value can be read, otherwise false.</returns>
		public Boolean CanReadBytes(Int32 count)
		{
			// Same cap as CanReadDoubleArray; negative counts are rejected.
			return (count >= 0 &&
			        count < 32767 &&
			        RemainingLength >= count);
		}

		/// <summary>
		/// Tells if the two-byte length of a string can be read and the provided number of bytes for the string length can be read
		/// without exceeding the stream length.
		/// </summary>
		/// <returns>True if the value can be read, otherwise false.</returns>
		public Boolean CanReadString()
		{
			if (RemainingLength < 2) return false;
            // PeekInt16 is signed, so prefixes of 0x8000 and above read as negative and are
            // reported as unreadable here.
            Int32 length = PeekInt16();
			// Checks against the bytes remaining at the current position, which still include the
			// two prefix bytes, because peeking did not move the position.
			return (length >= 0 && length < 32767 && CanReadBytes(length));
		}

		#endregion

		#region Other

		/// <summary>
		/// Casts a stream to bytes.
		/// </summary>
		/// <param name="ms">Stream.</param>
		/// <returns>Bytes.</returns>
		public static explicit operator Byte[](MsgStream ms)
		{
			// Same as ToBytes, including the trimming of a growable buffer.
			return ms.ToBytes();
		}

		/// <summary>
		/// Gets the internal buffer of the stream.
		/// </summary>
		/// <returns>Bytes.</returns>
		public Byte[] GetInternalStream()
		{
			// Returns the live array, not a copy. For a growable stream it may be longer than the
			// written data, and a later write that grows the stream replaces it.
			return _stream;
		}

		/// <summary>
		/// Gets the content; a variable-length stream is first trimmed to the written data.
		/// </summary>
		/// <returns>Bytes.</returns>
		public Byte[] ToBytes()
		{
			// Trimming replaces _stream with an array exactly _pos long, so the returned array is
			// the stream's own buffer and any later write must grow it again. A fixed-size stream
			// returns its whole buffer whatever the position.
			if (!_fixedSize && _stream.Length != _pos) Array.Resize(ref _stream, _pos);
			return _stream;
		}

		/// <summary>
		/// Gets a string representation from the internal buffer in Unicode encoding.
		/// </summary>
		public String String
		{
			get
			{
				// Decodes the entire buffer, including any unwritten tail of a growable stream.
				String result = System.Text.Encoding.Unicode.GetString(_stream, 0, _stream.Length);
				return result;
			}
		}

		/// <summary>
		/// Gets the actual length of the data. When stream is fixed sized (<see cref="FixedSize"/>) returns the <see cref="TotalLength"/>.
		/// </summary>
		/// <remarks>For dynamic streams returns the same value as <see cref="Position"/>.</remarks>
		public Int32 Length
		{
			get
			{
				if (!_fixedSize) return _pos;
				return _stream.Length;
			}
		}

		/// <summary>
		/// Gets the length of the internal buffer.
		/// </summary>
		public Int32 TotalLength
		{
			get { return _stream.Length; }
		}

		/// <summary>
		/// Gets or sets the current reading or writing stream position.
		/// </summary>
		public Int32 Position
		{
			get { return _pos; }
			// Not range-checked; the Skip methods go through this setter too.
			set { _pos = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating whether the stream can only hold as much data as its initial size.
		/// </summary>
		public Boolean FixedSize
		{
			get { return _fixedSize; }
			// Switching from fixed to growable changes Length and ToBytes at once, which
			// MitsMessage.ToBytes uses to get an exact frame.
			set { _fixedSize = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating whether the stream is read-only.
		/// </summary>
		public Boolean IsReadOnly
		{
			get { return _isReadOnly; }
			// Blocks writes only; reads and changes to Position still work.
			set { _isReadOnly = value; }
		}

		/// <summary>
		/// Gets or sets the size of the allocation of the new buffer.
		/// </summary>
		public Int32 Increment
		{
			get { return _increment; }
			// Not validated. Resize adds it to the current length, so with zero or a negative
			// value growth depends only on the requested size.
			set { _increment = value; }
		}

		/// <summary>
		/// Clones the stream.
		/// </summary>
		public MsgStream Clone
		{
			// MemberwiseClone is shallow: the clone shares the buffer array, so byte writes show
			// in both, while position and flags are separate. A later Resize or ToBytes trim gives
			// that stream its own array.
			get { return (MsgStream)MemberwiseClone(); }
		}

		/// <summary>
		/// Gets the number of bytes until the end of the stream.
		/// </summary>
		public Int32 RemainingLength
		{
			// Measured against the whole buffer, not the written length.
			get { return (_stream.Length - _pos); }
		}

		/// <summary>
		/// Moves the stream position.
		/// </summary>
		public void SkipByte()
		{
			Position += 1;
		}

		/// <summary>
		/// Moves the stream position.
		/// </summary>
		/// <param name="count">Number of bytes to skip.</param>
		public void SkipBytes(Int32 count)
		{
			// No bounds check; a position past the end makes later reads throw.
			Position += count;
		}

		/// <summary>
		/// Moves the stream position.
		/// </summary>
		public void SkipInt16()
		{
			Position += 2;
		}

		/// <summary>
		/// Moves the stream position.
		/// </summary>
		public void SkipInt32()
		{
			Position += 4;
		}

		private void Resize(Int32 newSize)
		{
			// Grows by at least Increment: a 512-byte buffer that needs 513 bytes becomes 4608
			// bytes, while a request larger than length + Increment is used as given. Array.Resize
			// copies the existing bytes into the new array.
			if (newSize < _stream.Length + _increment) newSize = _stream.Length + _increment;
			Array.Resize(ref _stream, newSize);
		}

		#endregion
	}
}
