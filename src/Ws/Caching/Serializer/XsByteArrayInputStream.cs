/*
 * Reads big-endian primitives, base-128 varints and length-prefixed strings from a byte array that
 * the stream shares with its caller and never copies. The state is one cursor, _position, which
 * moves forward through _bytes up to _size; _size can be smaller than the array. Every single-byte
 * read goes through _get or _peek, which call checkSpace first. Running past _size therefore
 * throws IndexOutOfRangeException, except read(), which returns -1. reOpen and close point the
 * same instance at a new array and reset the cursor, so one object can be reused across buffers.
 */
using System;
using System.Text;
using System.IO;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Serializer
{  
   internal sealed class XsByteArrayInputStream : XsDataInputStream
   {
      private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("IBM.Ws.Caching.Serializer", "XsByteArrayInlineOutputStream");
      #region constants.

      private const int EOF = -1;

      #endregion constants.


      #region accessors
      public int position()
      {
        return this._position;
      }

      /// <summary>
      /// Accepts any value from 0 to _size inclusive; setting it to _size leaves available() at 0,
      /// so the next read() returns EOF.
      /// </summary>
      public XsDataInputStream position(int i)
      {
        if (i < 0)
        {
            throw new ArgumentOutOfRangeException("Invalid position " + i);
        }
        if (i > this._size)
        {
           throw new ArgumentOutOfRangeException("Invalid position " + i + " exceeds size " + this._size);
        }
        this._position = i;
        return this;
      }

      /// <summary>
      /// A zero skip does nothing and a negative one throws. A positive skip moves the cursor only
      /// when the new position stays within _size, so skipping exactly to the end is allowed.
      /// </summary>
      public void skip(int n)
      {
          if (n > 0)
          {
              long nextPos = this._position + n;
              if (nextPos < Int32.MaxValue && nextPos <= this._size)
              {
                  this._position = (int)nextPos;
                  return;
              }
              throw new ArgumentOutOfRangeException("Invalid skip length - length exceeds length of current buffer" + n);
          }
          else if (n < 0)
          {
              throw new ArgumentOutOfRangeException("Invalid skip length - value must be greater than 0" + n);
          }
      }

      public int available()
      {
        return this._size - this._position;
      }

      public int size()
      {
        return this._size;
      }
      #endregion accessors

      #region operations
      /// <summary>
      /// Only this method signals end of data with -1 rather than an exception. The mask returns
      /// the byte as 0..255, so a data byte can never be confused with EOF.
      /// </summary>
      public int read()
      {
        if (this._position >= this.size())
        {
          return EOF;
        }
        else
        {
          return this._get() & 0xFF;
        } 
      }

      public int readInt()
      {
        return _getInt();
      }

      /// <summary>
      /// Any nonzero byte reads as true, not just 1.
      /// </summary>
      public bool readBoolean()
      {
        return this._get() != 0;
      }

      public byte readByte()
      {
        return this._get();
      }

      public byte peekByte()
      {
        return this._peek();
      }

      public int readUnsignedByte()
      {
        return this._get() & 0xFF;
      }

      public short readShort()
      {
        return this._getShort();
      }

      /// <summary>
      /// C# evaluates operands left to right, so the first byte read becomes the high byte. For
      /// example, bytes 0x01 0x02 give 258.
      /// </summary>
      public int readUnsignedShort()
      {
        return ((this._get() & 0xFF) << 8) | (this._get() & 0xFF);
      }

      /// <summary>
      /// Reads two big-endian bytes as one UTF-16 code unit; the cast back to char undoes the sign
      /// of the short.
      /// </summary>
      public char readChar()
      {
        return (char)this.readShort();
      }

      public long readLong()
      {
        return this._getLong();
      }

      /// <summary>
      /// The four bytes arrive in big-endian order and are reversed before conversion, because
      /// BitConverter reads in the host's byte order, which is little-endian on common platforms.
      /// </summary>
      public float readFloat()
      {
        Byte[] bytes = new byte[]{this._get(), this._get(), this._get(), this._get()};
        Byte[] tempbytes = new byte[bytes.Length];

        for (int i = 0; i < bytes.Length; ++i)
        {
          tempbytes[i] = bytes[(bytes.Length - 1) - i];
        }

        return BitConverter.ToSingle(tempbytes, 0);
      }

      public double readDouble()
      {
        Byte[] bytes = new byte[] { this._get(), this._get(), this._get(), this._get(), this._get(), this._get(), this._get(), this._get()};
        Byte[] tempbytes = new byte[bytes.Length];

        for (int i = 0; i < bytes.Length; ++i)
        {
          tempbytes[i] = bytes[(bytes.Length - 1) - i];
        }

        return BitConverter.ToDouble(tempbytes, 0);
      }

      // Varints
      public uint readVarintToUint32()
      {
        uint val = this._get();
        uint v = 0;
        int pos;

        for (pos = 0; val >= 0x80 && pos < 32; pos += 7, val = this._get())
        {
          v |= (val & 0x7f) << pos;
        }
        
        // Add last byte 
        v |= (val & 0x7F) << pos;

        return v;
      }

      /// <summary>
      /// Decodes as a 32-bit varint and then throws IOException if the value does not fit in 16
      /// bits.
      /// </summary>
      public ushort readVarintToUint16()
      {
         uint val = this.readVarintToUint32();
       
         if (val <= ushort.MaxValue)
         {
           return (ushort)val;
         }
         else
         {
            throw new System.IO.IOException("Unsigned value exceeds the size of a ushort. Val=" + val);
         }
      }
     
      /// <summary>
      /// Same decoding as readVarintToUint32, but it accumulates in a signed int, so a value with
      /// bit 31 set comes back negative.
      /// </summary>
      public int readVarintAsInt()
      {
        int val = this._get();
        int v = 0;
        int pos;

        for (pos = 0; val >= 0x80 && pos < 32; pos += 7, val = this._get())
        {
          v |= (val & 0x7f) << pos;
        }

        // Add last byte 
        v |= (val & 0x7f) << pos;

        return v;
      }

      /// <summary>
      /// Reads at most ten bytes, at shifts 0, 7, ..., 63. If the tenth byte still has its
      /// continuation bit set, the loop ends and the method throws instead of reading further.
      /// </summary>
      public long readVarintAsLong()
      {
        long result = 0;

        for (int shift = 0; shift < 64; shift += 7)
        {
          byte b = this._get();
          
          result |= (long)(b & 0x7F) << shift;

          if ((b & 0x80) == 0)
          {
            return result;
          } 
        }
        throw new System.IO.IOException("Varint representation is invalid or exceeds 64-bits");

      }

      public ulong readVarintToUint64()
      {
        ulong result = 0;

        for (int shift = 0; shift < 64; shift += 7)
        {
          byte b = this._get();
          result |= (ulong)(b & 0x7F) << shift;

          if ((b & 0x80) == 0)
          {
            return result;
          } 

        }
        throw new System.IO.IOException("Varint representation is invalid or exceeds 64-bits");


      }

      /// <summary>
      /// Copies the smaller of len and available() bytes, so it can return less than len, and it
      /// returns 0 at the end of the stream. The argument checks run before any data is consumed.
      /// </summary>
      public int readBytes(byte[] b, int off, int len)
      {
         if (b == null)
         {
            throw new ArgumentNullException("null input byte array");
         }
         if (off < 0)
         {
             throw new ArgumentOutOfRangeException("Illegal offset " + off + ". Must be positive");
         }
         if (len < 0)
         {
             throw new ArgumentOutOfRangeException("Illegal length " + len + ". Must be positive");
         }
         if (off + len > b.Length)
         {
            throw new ArgumentOutOfRangeException("Requested length " + len + " from offset " + off + " exceeds array length " + b.Length);
         }

         int readable = Math.Min(len, this.available());

         Array.Copy(this._bytes, this._position, b, off, readable);

         // Advance position.
         this._position += readable;
         return readable;
      }

      /// <summary>
      /// Same contract as the byte[] overload, but it copies byte by byte, casting each value to
      /// sbyte, so values 128..255 become negative.
      /// </summary>
      public int readBytes(sbyte[] b, int off, int len)
      {
          if (b == null)
          {
              throw new ArgumentNullException("null input byte array");
          }
          if (off < 0)
          {
              throw new ArgumentOutOfRangeException("Illegal offset " + off + ". Must be positive");
          }
          if (len < 0)
          {
              throw new ArgumentOutOfRangeException("Illegal length " + len + ". Must be positive");
          }
          if (off + len > b.Length)
          {
              throw new ArgumentOutOfRangeException("Requested length " + len + " from offset " + off + " exceeds array length " + b.Length);
          }

          int readable = Math.Min(len, this.available());
          for (int i = 0; i < readable; i++)
          {
              b[i + off] = (sbyte)(_bytes[_position + i]);
          }

          // Advance position.
          this._position += readable;
          return readable;
      }

      /// <summary>
      /// Checks len against available() first, so the readBytes call that follows always copies
      /// exactly len bytes.
      /// </summary>
      public void readFully(byte[] b, int off, int len)
      {
         if (len > this.available())
         {
             throw new ArgumentOutOfRangeException("Requested length " + len + " from position " + this._position + " exceeds stream length " + this.available());
         }

         this.readBytes(b, off, len);
      }

      public void readFully(byte[] b)
      {

         if (b == null)
         {
            throw new ArgumentNullException("null input byte array");
         }
         this.readFully(b, 0, b.Length);
      }

      public void readFully(sbyte[] b, int off, int len)
      {
          if (len > this.available())
          {
              throw new ArgumentOutOfRangeException("Requested length " + len + " from position " + this._position + " exceeds stream length " + this.available());
          }

          this.readBytes(b, off, len);
      }

      public void readFully(sbyte[] b)
      {

          if (b == null)
          {
              throw new ArgumentNullException("null input byte array");
          }
          this.readFully(b, 0, b.Length);
      }

      /// <summary>
      /// The varint prefix counts chars, not bytes, and each char takes two bytes. Reading stops at
      /// c.Length, so any chars beyond the array's size stay in the stream.
      /// </summary>
      public void readChars(char[] c)
      {
         if (c == null)
         {
            throw new ArgumentNullException("null input array");
         }

         int len = readVarintAsInt();

         for (int i = 0; i < len && i < c.Length; ++i)
         {
            c[i] = this.readChar();
         }
      }

      /// <summary>
      /// The varint prefix is a byte count. checkLength rejects a negative count, or one larger
      /// than what remains, before the buffer is allocated.
      /// </summary>
      public string readString()
      {
        int len = this.readVarintAsInt();
        this.checkLength(len);
        byte[] bytes = new byte[len];

        this.readFully(bytes);
        return this.encoding.GetString(bytes);
      }

      /// <summary>
      /// Decodes UTF-8 by hand into a reusable char buffer. Each byte yields at most one char, and
      /// a 4-byte sequence yields two, so a buffer of length chars is always large enough.
      /// </summary>
      public string readUTF8String()
      {
         int length = this.readVarintAsInt();
         if (length == 0)
         {
             return "";
         }
         this.checkLength(length);

         char[] localBuffer = this.tempBuffer;
         // The shared buffer only grows and is kept for later calls, which avoids allocating on
         // each string up to the largest one seen so far.
         if (length > this.tempBufferSize)
         {
             this.tempBuffer = new char[length];
             this.tempBufferSize = length;
             localBuffer = this.tempBuffer;
         }

         int pos = this._position;
         int end = pos + length;

         // The cursor moves past the whole string before decoding starts. If an incomplete
         // sequence throws, the position is already at the end of the string.
         this._position += length;
         int location = 0;
         for (int i = pos; i < end; i++)
         {
             if ((_bytes[i] & 0x80) == 0)
             {
                 localBuffer[location++] = (char)_bytes[i];
             }
             else if ((_bytes[i] & 0xE0) == 0xC0)
             {
                 checkSequence(i, 1, end);
                 localBuffer[location++] = (char)((_bytes[i] & 0x1F) << 6 | (_bytes[i + 1] & 0x3F));
                 i++;
             }
             else if ((_bytes[i] & 0xF0) == 0xE0)
             {
                 checkSequence(i, 2, end);
                 localBuffer[location++] = (char)((_bytes[i] & 0xF) << 12 | (_bytes[i + 1] & 0x3F) << 6 | (_bytes[i + 2] & 0x3F));
                 i += 2;
             }
             else
             {
                 checkSequence(i, 3, end);
                 // Turns a 4-byte sequence into a surrogate pair; the plane bits minus one form
                 // the top of the high surrogate. For example, F0 9F 98 80 gives UVWXY = 1, then
                 // 0, so the high surrogate is 0xD800 | 0x3C | 0x1 = 0xD83D and the low one is
                 // 0xDC00 | (8 << 6) | 0 = 0xDE00, which is U+1F600.
                 short UVWXY = (short)(((_bytes[i] & 0x7) << 2) | ((_bytes[i + 1] & 0x30) >> 4));
                 UVWXY--;
                 localBuffer[location++] = (char)(0xD800 | (UVWXY << 6) | ((_bytes[i + 1] & 0xF) << 2) | ((_bytes[i + 2] & 0x30) >> 4));
                 localBuffer[location++] = (char)(0xDC00 | ((_bytes[i + 2] & 0xF) << 6) | (_bytes[i + 3] & 0x3F));
                 i += 3;
             }
         }

         return new string(localBuffer, 0, location);

      }

      #endregion operations


      #region implementation
      
      /// <summary>
      /// All single-byte reads go through here, so the bounds check against _size and the cursor
      /// increment happen in one place.
      /// </summary>
      private byte _get()
      {
        this.checkSpace(1);
        return this._bytes[this._position++];
      }

      /// <summary>
      /// Returns the next byte without moving the cursor.
      /// </summary>
      private  byte _peek()
      {
        this.checkSpace(1);
        return this._bytes[this._position];       
      }

      private  short _getShort()
      {
        return (short) (((this._get() & 0xff) << 8) | 
                       ((this._get() & 0xff)));
      }

      /// <summary>
      /// The four bytes are combined big-endian. The left-to-right evaluation of the | operands
      /// decides which byte lands in which position.
      /// </summary>
      private  int _getInt()
      {
        return ((this._get() & 0xFF) << 24) | 
               ((this._get() & 0xFF) << 16) |
               ((this._get() & 0xFF) <<  8) | 
               ((this._get() & 0xff));
      } 

      /// <summary>
      /// Each byte is widened with 0xFFL before shifting; an int shift by 32 or more would wrap the
      /// shift count instead of moving the bits into the upper half.
      /// </summary>
      private  long _getLong()
      {
        return  (((this._get() & 0xFFL)) << 56) | 
                (((this._get() & 0xFFL)) << 48) |
                (((this._get() & 0xFFL)) << 40) | 
                (((this._get() & 0xFFL)) << 32) |
                (((this._get() & 0xFFL)) << 24) | 
                (((this._get() & 0xFFL)) << 16) |
                (((this._get() & 0xFFL)) <<  8) | 
                (((this._get() & 0xff)));
      }
      #endregion implementation


      #region XCreatable
      /// <summary>
      /// Points the stream at a shared empty array instead of null, so any later read fails in
      /// checkSpace rather than with a null reference.
      /// </summary>
      public void close()
      {
        this._bytes = XsByteArrayInputStream._EMPTY_BYTE_ARRAY;
        this._position = 0;
        this._size = 0;
      }
      #endregion XCreatable

      #region constructors
      /// <summary>
      ///constructs a new data stream from a byte array.
      ///The user must be aware of the following about constructing a DataStream from a buffer.
      ///- The length of the stream will be the length of the incoming array.
      ///- The stream will <code>not</code> copy the array.  Therefor changing the array after
      ///stream creation will cause undetermined behavior and should not be done.
      ///</summary> 
      ///<param name="bytes"> the array to read</param>
      public XsByteArrayInputStream(byte[] bytes)
      {
         if (bytes == null)
         {
            throw new ArgumentNullException("Can not construct a stream from null array of bytes");
         }

         reOpen (bytes);

      }

      /// <summary>
      /// bytesAvailable becomes _size, so only that prefix of the array can be read.
      /// </summary>
      public XsByteArrayInputStream(byte[] bytes, int bytesAvailable)
      {
         if (bytes == null)
         {
            throw new ArgumentNullException("Can not construct a stream from null array of bytes");
         }

         this.reOpen (bytes, bytesAvailable);
      }

      /// <summary>
      /// constructs a data stream from an the contents of another.  Based on
      /// the byteBuffer limit.
      /// </summary>
      /// <param name="byteBuffer">the source buffer</param>
      public XsByteArrayInputStream(XsByteBuffer byteBuffer)
      {
         this._bytes = byteBuffer.array();
         this._size = byteBuffer.limit();
         this._position = 0;
      }
      #endregion constructors


      #region toByteArray
      /// <summary>
      /// Resets the cursor only; the array and _size are kept.
      /// </summary>
      public XsDataInputStream rewind()
      {
        this._position = 0;
        return this;
      }

      /// <summary> extracts all of the bytes in the data stream.</summary>
      /// <returns>the array backing the data stream, not a copy.
      ///</returns>
      public byte[] toByteArray()
      { 
        return this._bytes;
      }

      /// <summary> 
      ///points the stream at a new array of bytes, without copying it, and
      ///resets the position to the start.
      ///</summary>
      ///<param name="bytes"> the array to read</param>
      public void reOpen(byte[] bytes)
      {
        this._bytes = bytes;
        this._position = 0;
        this._size = bytes.Length;
      }

      /// <summary>
      /// Throws if bytesAvailable is larger than the array. A smaller value hides the tail of the
      /// array from every read.
      /// </summary>
      public void reOpen(byte[] bytes, int bytesAvailable)
      {

        if (bytes.Length < bytesAvailable)
        {
            throw new ArgumentException("The bytes available parameter (" + bytesAvailable +
                ") exceeeds the size  of the byte array size: " + bytes.Length);
        }

        this._bytes = bytes;
        this._position = 0;
        this._size = bytesAvailable;


      }

      public void reOpen(XsByteBuffer buf)
      {
        this._bytes = buf.array();
        this._size = buf.limit();
        this._position = 0;
      }

      /// <summary>check that the request for data can be satisfied
      ///</summary><param name="requestedSize"> size of state being requested </param>
      private void checkSpace(int requestedSize)
      {
        if (requestedSize > (this._size - this._position))
        {
            throw new IndexOutOfRangeException("Attempted to read beyond the buffer length."
                  + "  Request size is " + requestedSize
                  + " byte(s).  Buffer size is " + this._size
                  + "bytes.  Current position is " + this._position);
        }
      }

      private void checkLength(int length)
      {
        if (length < 0 || length > this.available())
        {
            throw new System.IO.IOException("Invalid length " + length + ". Bytes available: " + this.available());
        }
      }

      /// <summary>
      /// The last continuation byte must lie before end. With end 5, a 2-byte lead at index 3
      /// passes, since 4 &lt; 5, while one at index 4 throws.
      /// </summary>
      private static void checkSequence(int index, int extraBytes, int end)
      {
        if (index + extraBytes >= end)
        {
            throw new System.IO.IOException("Incomplete UTF-8 sequence at offset " + index);
        }
      }

      /// <summary>
      /// Writes the bytes from the start of the array up to the cursor, that is, the part already
      /// consumed, not the remainder.
      /// </summary>
      public void toByteBuffer(XsByteBuffer target)
      {
          target.put(_bytes, 0, this._position);
      }

      #endregion toByteArray

      #region state
      private byte[] _bytes;
      private int _position;
      /// <summary>
      /// The logical length, which may be less than _bytes.Length when a stream is opened with
      /// bytesAvailable or from a byte buffer's limit.
      /// </summary>
      private int _size;
      private UTF8Encoding encoding = new UTF8Encoding();
      /// <summary>
      /// Scratch space for readUTF8String, replaced by a larger array when a longer string arrives.
      /// tempBufferSize tracks the current length of this buffer.
      /// </summary>
      private char[] tempBuffer = new char[200];
      private int tempBufferSize = 200;

      private static readonly byte[] _EMPTY_BYTE_ARRAY = new byte[0];

      #endregion state
   }
}
