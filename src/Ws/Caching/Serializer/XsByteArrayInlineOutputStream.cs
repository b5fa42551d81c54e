using System;
using System.Collections.Generic;
using System.Text;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Serializer
{
	/**
	 * An output stream that is similar to the Java ByteArrayOutputStream.
	 * 
	 * This minimal implementation enables us to write "stream lengths" into the serialized byte
	 * data.
	 */
	sealed class XsByteArrayInlineOutputStream : XsDataOutputStream
	{
		/**
		 * Logger
		 */
		private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("IBM.Ws.Caching.Serializer", "XsByteArrayInlineOutputStream");
		/// <summary>
		/// UTF-16 surrogate range and the upper bounds for 1-byte and 2-byte UTF-8 characters.
		/// </summary>
		public static int UTF16_SURROGATE_MIN = 0xd800;
		public static int UTF16_SURROGATE_MAX = 0xdfff;
		public static int UTF16_SINGLE_BYTE = 0x7F;
		public static int UTF16_DOUBLE_BYTE = 0x7FF;

		/// <summary>
		/// The largest values that fit in 1 to 4 varint bytes of 7 bits each, e.g. 2^14-1 = 16383.
		/// </summary>
		public static int MAX_ONE_BYTE_VARINT = 127;
		public static int MAX_TWO_BYTE_VARINT = 16383;
		public static int MAX_THREE_BYTE_VARINT = 2097151;
		public static int MAX_FOUR_BYTE_VARINT = 268435455;

		/// <summary>
		/// Buffer used for storing the byte data.
		/// </summary>
		private byte[] _bytes;
		/// <summary>
		/// Count of the bytes written to the stream.
		/// </summary>
		private int _count;

		/// <summary>
		/// Current position of last byte written to the stream.
		/// </summary>
		private int _position;

		/// <summary>
		/// Set only when the buffer came from the buffer manager; close releases the buffer only in
		/// that case.
		/// </summary>
		private bool isallocated;

		/// <summary>
		/// Original size of the buffer.
		/// </summary>
		private int _size = 1024;

		UTF8Encoding encoding = new UTF8Encoding();

		private XsByteBufferManager bufferMgr;
		private XsByteBuffer byteBuffer;

		public int size()
		{
			return _count;
		}

		/// <summary>
		/// Create the output stream.
		/// </summary>
		public XsByteArrayInlineOutputStream()
		{
			// If the manager has not been initialised, it is set up with default client properties
			// before the first allocation.
			bufferMgr = XsByteBufferManager.getInstance();
			if(bufferMgr == null)
			{
				IBM.Ws.Caching.Properties.ClientProperties clientp= new IBM.Ws.Caching.Properties.ClientProperties();
				XsByteBufferManager.Initialize(clientp);
				bufferMgr = XsByteBufferManager.getInstance();
			}
			isallocated = true;
			byteBuffer = bufferMgr.allocate(_size);
			_bytes = byteBuffer.array();
		}

		/// <summary>
		/// Create the output stream.
		/// </summary>
		/// <param name="byteBuffer">buffer to write into, starting at its current position</param>
		public XsByteArrayInlineOutputStream(XsByteBuffer byteBuffer)
		{
			isallocated = false;
			this.byteBuffer = byteBuffer;
			_bytes = byteBuffer.array();
			_position = byteBuffer.position();
		}

		/**
		 * toByteArray
		 * @return byte[]
		 */
		public byte[] toByteArray()
		{
			return getWrittenBytes();
		}

		/// <summary>
		/// This copies up to _position, not _count, so after setPosition moves backwards the later
		/// bytes are left out.
		/// </summary>
		public void toByteBuffer(XsByteBuffer targetBuffer)
		{
			targetBuffer.put(_bytes, 0, _position);
		}

		/**
		 * Get a byte array containing the bytes written to the stream.
		 * @return byte[]
		 */
		public byte[] getWrittenBytes()
		{
			byte[] copy = new byte[_count];
			Array.Copy(_bytes, 0, copy, 0, _count);
			return copy;
		}

		/**
		 * Write unsigned byte to the stream
		 * @param v
		 */
		public void writeByte(byte v)
		{
			// Every write follows the same pattern: grow first, then write, then keep _count at
			// the high-water mark so rewriting earlier bytes never shrinks it.
			setBufferSize(_position + 1);
			_bytes[_position++] = (v);
			_count = _position > _count ? _position : _count;
		}

		public void writeByte(sbyte v)
		{
			setBufferSize(_position + 1);
			_bytes[_position++] = (byte)v;
			_count = _position > _count ? _position : _count;
		}

		public void writeByteArray(byte[] v)
		{
			// Null arrays are written as a 1 marker byte; otherwise a 0 marker, then the varint
			// length, then the bytes.
			if (v == null)
			{
				writeByte((sbyte)1);
			}
			else
			{
				writeByte((sbyte)0);
				int length = v.Length;
				writeVarInt((uint)length);
				setBufferSize(_position + length);
				Array.Copy(v, 0, _bytes, _position, length);
				_position += length;
				_count = _position > _count ? _position : _count;
			}
		}

		public void writeBoolean(bool v)
		{
			setBufferSize(_position + 1);
			_bytes[_position++] = (byte)(v == true ? 1 : 0);
			_count = _position > _count ? _position : _count;
		}

		/// <summary>
		/// Big-endian, e.g. 0x1234 is written as 12 34.
		/// </summary>
		public void writeShort(short v)
		{
			setBufferSize(_position + 2);
			_bytes[_position++] = (byte)((v >> 8) & 0xff);
			_bytes[_position++] = (byte)(v & 0xff);
			_count = _position > _count ? _position : _count;
		}

		public void writeChar(char v)
		{
			writeShort((short)v);
		}

		public void writeChars(char[] v)
		{
			if (v == null)
			{
				writeByte((sbyte)1);
			}
			else
			{
				writeByte((sbyte)0);
				int length = v.Length;
				writeVarInt((uint)length);

				for (int i = 0; i < length; i++)
				{
					writeChar(v[i]);
				}
			}
		}

		public void writeInt(Int32 v)
		{
			setBufferSize(_position + 4);
			_bytes[_position++] = ((byte)((v >> 24) & 0xff));
			_bytes[_position++] = ((byte)((v >> 16) & 0xff));
			_bytes[_position++] = ((byte)((v >> 8) & 0xff));
			_bytes[_position++] = ((byte)(v & 0xff));
			_count = _position > _count ? _position : _count;
		}

		public void writeLong(Int64 v)
		{
			setBufferSize(_position + 8);
			_bytes[_position++] = ((byte)((v >> 56) & 0xff));
			_bytes[_position++] = ((byte)((v >> 48) & 0xff));
			_bytes[_position++] = ((byte)((v >> 40) & 0xff));
			_bytes[_position++] = ((byte)((v >> 32) & 0xff));
			_bytes[_position++] = ((byte)((v >> 24) & 0xff));
			_bytes[_position++] = ((byte)((v >> 16) & 0xff));
			_bytes[_position++] = ((byte)((v >> 8) & 0xff));
			_bytes[_position++] = ((byte)(v & 0xff));
			_count = _position > _count ? _position : _count;
		}

		/**
		* floats
		* Use IEEE 754 floating-point "single format" bit layout.
		* @param v
		*/
		public void writeFloat(float v)
		{
			// BitConverter gives machine byte order; the bytes are reversed to get big-endian,
			// which assumes a little-endian host.
			byte[] floatbytes = BitConverter.GetBytes(v);
			setBufferSize(_position + floatbytes.Length);
			// Write the bytes in reverse order.
			for (int i = 0; i < floatbytes.Length; i++)
			{
				_bytes[_position++] = floatbytes[floatbytes.Length - 1 - i];
			}
			_count = _position > _count ? _position : _count;
		}

		/**
		 * double
		 * Use IEEE 754 floating-point "double format" bit layout.
		 * (double-precision 64-bit floating point numbers)
		 * @param v
		 */
		public void writeDouble(double v)
		{
			byte[] doublebytes = BitConverter.GetBytes(v);
			setBufferSize(_position + doublebytes.Length);
			// Write the bytes in reverse order.
			for (int i = 0; i < doublebytes.Length; i++)
			{
				_bytes[_position++] = doublebytes[doublebytes.Length - 1 - i];
			}
			_count = _position > _count ? _position : _count;
		}

		/**
		 * Write an unsigned integer as a variiable length byte array with bytes being optional.
		 * The likely hood is that the variable length int will consume fewer bytes than the declared
		 * 4.
		 * Max space = 5
		 * @param v array
		 */
		public void writeVarInt(UInt32 v)
		{
			// 5 bytes covers any 32-bit value at 7 bits per byte. Low groups come first with the
			// top bit set as a continuation flag, e.g. 300 is written as AC 02.
			setBufferSize(_position + 5);
			while ((v > 0x7f))
			{
				_bytes[_position++] = ((byte)((v & 0x7f) | 0x80));
				v >>= 7;
			}
			_bytes[_position++] = (byte)(v);
			_count = _position > _count ? _position : _count;
		}

		/**
		 * VarInt for signed values
		 * @param v
		 */
		public void writeVarInt(Int32 v)
		{
			setBufferSize(_position + 5);
			// neg is the top nibble of v, which is 8 or more for every negative number.
			byte neg = (byte)((v & 0xF0000000L) >> 28 & 0xF);
			if (neg == 8 && v < 0)
			{
				while (v < -127)
				{
					_bytes[_position++] = ((byte)((v & 0x7f) | 0x80));
					v >>= 7;
				}
			} else
			{
				// Get rid of the negative flag so we can compare to the MAX_VARINT.
				v &= Int32.MaxValue;
			}
			// Now write the varint out.
			while ((v > 0x7f))
			{
				_bytes[_position++] = ((byte)((v & 0x7f) | 0x80));
				v >>= 7;
			}
			// When the top nibble is non-zero the final byte is that nibble instead of the
			// remaining value.
			if (neg > 0)
			{
				_bytes[_position++] = (neg);
			} else
			{
				_bytes[_position++] = ((byte)(v));
			}
			_count = _position > _count ? _position : _count;
		}

		/**
		 * VarInt for a signed long value
		 * @param v
		 */
		public void writeVarInt(Int64 v)
		{
			// Up to 10 bytes, since 64 bits / 7 is rounded up. After each shift the sign bits are
			// masked so that negative values end.
			setBufferSize(_position + 10);
			while (true)
			{
				if ((v & ~0x7F) == 0)
				{
					_bytes[_position++] = (byte)v;
					_count = _position > _count ? _position : _count;
					return;
				}
				_bytes[_position++] = (byte)(((byte)(v & 0x7F)) | 0x80);
				// The right shift of a negative number keeps it negative, so the
				// bits shifted in at the top are masked off.
				v >>= 7;
				v &= 0x01FFFFFFFFFFFFFF;  // Mask off the sign bit if it is set.
			}
		}

		/**
		 * VarInt for unsigned longs.
		 * @param v
		 */
		public void writeVarInt(UInt64 v)
		{
			setBufferSize(_position + 10);
			while (true)
			{
				if ((v & ~0x7FUL) == 0)
				{
					_bytes[_position++] = (byte)v;
					_count = _position > _count ? _position : _count;
					return;
				}
				_bytes[_position++] = (byte)((v & 0x7F) | 0x80);
				v >>= 7;
				v &= 0x01FFFFFFFFFFFFFFUL;
			}
		}

		public void writeBytes(byte[] bytes, int off, int len)
		{
			// The buffer grows before the null check, so a null array still throws, but only after
			// the resize.
			setBufferSize(_position + len);
			if (bytes == null)
			{
				throw new ArgumentNullException("Input string parameter is null");
			}
			Array.Copy(bytes, off, _bytes, _position, len);
			_position += len;
			_count = _position > _count ? _position : _count;
		}

		/**
		 * writeBytes
		 * @param bytes array
		 */
		public void writeBytes(byte[] bytes)
		{
			if (bytes == null)
			{
				throw new ArgumentNullException("Input string parameter is null");
			}
			writeBytes(bytes, 0, bytes.Length);
		}

		public void writeBytes(sbyte[] bytes, int off, int len)
		{
			setBufferSize(_position + len);
			if (bytes == null)
			{
				throw new ArgumentNullException("Input string parameter is null");
			}

			for (int i = 0; i < len; i++)
			{
				_bytes[_position + i] = (byte)bytes[off + i];
			}
			_position += len;
			_count = _position > _count ? _position : _count;
		}

		/**
		 * writeBytes
		 * @param byte array to copy
		 */
		public void writeBytes(sbyte[] bytes)
		{
			if (bytes == null)
			{
				throw new ArgumentNullException("Input string parameter is null");
			}
			writeBytes(bytes, 0, bytes.Length);
		}

		public void writeString(String s)
		{
			if (s == null)
			{
				throw new ArgumentNullException("Input string parameter is null");
			}
			// Length-prefixed UTF-8 using a signed varint of the byte count; null is rejected.
			byte[] utf8 = encoding.GetBytes(s);
			writeVarInt(utf8.Length);
			writeBytes(utf8);
		}

		/// <summary>
		/// Encodes without an intermediate array, reserving a varint slot sized from the character
		/// count and shifting the payload if the byte count needs a different slot size.
		/// </summary>
		public void writeUTF8String(String s)
		{
			// The maximum amount that we would need to encode a unichar is the baove 3 byte sequence
			// + the surrogate pair counted as 4 bytes.  The + 5 is for the maximum size of the
			// utf-8 string length int.
			int bufferIncrement = (s.Length * 3) + 5;
			setBufferSize(_position + bufferIncrement);
			int estimateLength = 0;
			int stringLength = s.Length;

			// Get the estimated number of bytes for an encoded length.
			estimateLength = getBytesRequiredForVarint(stringLength);
			// Note the position where to write the final varint length as we
			// are using the position pointer as we parse the characters in
			// the string.
			int lengthEncodedPosition = _position;
			// "Increment" the position buffer marker by the estimated length
			// so we have space in the right place for writing our bytes.
			_position = _position + estimateLength;
			for (int i = 0; i < s.Length; i++)
			{
				int c = (int)s[i];
				if (c <= UTF16_SINGLE_BYTE)
				{
					// 1 byte (7 bit unichar)
					_bytes[_position++] = (byte)c;
				} else if (c < UTF16_DOUBLE_BYTE)
				{
					// 2 bytes
					_bytes[_position++] = (byte)((c >> 6) | 0xc0);
					_bytes[_position++] = (byte)((c & 0x3f) | 0x80);
				} else if (c >= UTF16_SURROGATE_MIN && c <= UTF16_SURROGATE_MAX)
				{

					if (s.Length == (i + 1))
					{
						// Not a valid Surrogate pair as we are now the last character of the
						// string.
						throw new System.IO.IOException("Surrogate missing - malformed unicode string.  Last byte:" + c);
					}
					int c2 = (int)s[i + 1];
					++i; // Skip an entry in the current loop as we have used it.
					// This rebuilds the plane from the high surrogate's 4 bits plus 1, giving the
					// upper bits of the 21-bit code point.
					int d = ((c & 0x3C0) >> 6) + 1;
					// Write the 4 bytes for the surrogate pair.
					_bytes[_position++] = ((byte)((d >> 2) | 0xF0));
					_bytes[_position++] = ((byte)((((d & 0x03) << 4) | ((c & 0x3C) >> 2 & 0x0F)) | 0x80));
					_bytes[_position++] = ((byte)((((c & 0x03) << 4) | ((c2 & 0x3C0) >> 6)) | 0x80));
					_bytes[_position++] = ((byte)((c2 & 0x3F) | 0x80));
				} else
				{
					// 3 bytes - not including extended surrogate pairs.
					_bytes[_position++] = ((byte)(((c >> 12) & 0x0f) | 0xE0));
					_bytes[_position++] = ((byte)(((c >> 6) & 0x3f) | 0x80));
					_bytes[_position++] = ((byte)((c & 0x3f) | 0x80));
				}
			}
			// Calculate the number of bytes actually written.
			int numberOfBytes = _position - lengthEncodedPosition - estimateLength;
			// Get the actual size of the VarInt for the string lengrth.
			int bytesRequired = getBytesRequiredForVarint(numberOfBytes);
			// Now check to see if we need to shunt the bytes along to make room for
			// the variable string length encoded in the "right sized space".
			if (bytesRequired != estimateLength)
			{
				int destPosition = lengthEncodedPosition + bytesRequired;
				// Array.Copy handles overlapping ranges within the same array, so moving the
				// payload right here is safe.
				Array.Copy(_bytes, lengthEncodedPosition + estimateLength, _bytes, destPosition, numberOfBytes);
				_position += (bytesRequired - estimateLength);
			}
			// Note: The _position has to be pointing to the end of the string so
			// lets store the current position and then goto the start of the
			// string where we need to write the size of the string.
			int endPosition = _position;
			_position = lengthEncodedPosition;
			// The signed overload must produce exactly bytesRequired bytes here, or it would
			// overwrite payload.
			writeVarInt(numberOfBytes);
			// Now point to the end of the string.
			_position = endPosition;
			_count = _position > _count ? _position : _count;
			return;
		}

		/**
		 * Get the bytes required for the variable int encoding.  0x7f = 0b01111111
		 * These are the bit ranges that can be encoded in 1 bytes.  We can take
		 * numbers up to and including this number, it uses 7 bits to encode the
		 * number so the 8 bit is used to indicate if we need another byte.
		 * @param integerValue
		 * @return
		 */
		private int getBytesRequiredForVarint(int integerValue)
		{
			if (integerValue <= MAX_ONE_BYTE_VARINT)
			{
				// 1 byte
				return 1;
			} else if (integerValue <= MAX_TWO_BYTE_VARINT)
			{
				// 2 bytes
				return 2;
			} else if (integerValue <= MAX_THREE_BYTE_VARINT)
			{
				// 3 bytes
				return 3;
			} else if (integerValue <= MAX_FOUR_BYTE_VARINT)
			{
				// 4 bytes
				return 4;
			} else
			{
				// Maximum value for positive signed integers is 0x7fffFFff which is more
				// than the maxmum value from the padding of the 4 bytes which is 0x0fffFFff.
				// So that means we need, at most, 5 bytes as we only use 7 bits for the number
				// with the last bit the flag I'm then more bytes follow.
				return 5;
			}

		}

		/**
		 * @return int current position
		 */
		public int position()
		{
			return _position;
		}


		public XsDataOutputStream setPosition(int pos)
		{
			// Positions past the end grow the buffer; _count is not changed, so the skipped bytes
			// count only once they are written.
			if (pos < 0)
			{
				throw new ArgumentOutOfRangeException("Requested position " + pos + " is outside " + this);
			}
			// Going beyond the current buffer would only fail on the next write,
			// so grow the buffer to cover the requested position.
			setBufferSize(pos);
			_position = pos;
			return this;
		}

		public int capacity()
		{
			return _bytes.Length;
		}

		/// <summary>
		/// This releases a pooled buffer and drops the array, so writes after close fail until
		/// reOpen or open supplies a buffer.
		/// </summary>
		public void close()
		{
			// The data is extracted before close is called, so release the
			// buffer and reset the stream so it can be reused.
            if (isallocated && byteBuffer != null)
            {
                byteBuffer.release();
                byteBuffer = null;
            }
			_position = 0;
			_count = 0;
			_bytes = null;
			_size = 1024;
		}

		public void open(byte[] bytes)
		{
			_position = 0;
			_count = 0;
			_bytes = bytes;
		}

		/// <summary>
		/// This always allocates from the manager, even when the stream was built over a caller's
		/// buffer.
		/// </summary>
		public void reOpen()
		{
			if (bufferMgr == null)
			{
				bufferMgr = XsByteBufferManager.getInstance();
				if (bufferMgr == null)
				{
					XsByteBufferManager.Initialize(new IBM.Ws.Caching.Properties.ClientProperties());
					bufferMgr = XsByteBufferManager.getInstance();
				}
			}
			isallocated = true;
            byteBuffer = bufferMgr.allocate(_size);
			_bytes = byteBuffer.array();
		}

		public void rewind()
		{
			_position = 0;
			_count = 0;
		}

		public override String ToString()
		{
			if (_bytes == null)
			{
				return "null";
			}
			return " position:" + _position + "/" + _bytes.Length;
		}

		/**
		 * Set the size of the buffer.  This method will resize the byte[] to ensure
		 * the buffer is large enough.
		 * @param position required that we need to write up to (remember we zero index)
		 */
		private static int ADDITIONAL_ALLOCATION = 1024;
		private void setBufferSize(int totalSize)
		{
			// Growth is the larger of double the last size or the request plus 1024, e.g. size
			// 1024 and need 5000 gives 6024.
			if (totalSize > _bytes.Length)
			{
				// Check we don't exceed what can be held in a single XsByteArray
				if (totalSize <= Int32.MaxValue)
				{
					_size = Math.Max(_size *= 2, (totalSize < (Int32.MaxValue - ADDITIONAL_ALLOCATION))
					                       ? totalSize + ADDITIONAL_ALLOCATION : Int32.MaxValue);
					byte[] tmp = new byte[_size];
					_bytes.CopyTo(tmp, 0);
					_bytes = tmp;
				}
				else
				{
					throw new InsufficientMemoryException("Specified Object Size: " + totalSize
					                                      + " is greater than maximum value of 32 bit integer: " +
					                                      Int32.MaxValue);
				}
			}
		}

		/// <summary>
		/// *UNSAFE!* returns the internal byte array directly.
		/// 
		/// THIS ARRAY MIGHT BE MUCH LARGER THAN THE SERIALIZED BYTES MATERIALIZED IN IT.
		/// For safe and efficient access to said materialized bytes, use XsDataOutputStream.toByteArray().
		/// 
		/// Use this method only if you must, and even then consider using the safe version first
		/// as these larger arrays represent a security risk.
		/// </summary>
		public byte[] getUnsafeBytes()
		{
			return _bytes;
		}
	}
}
