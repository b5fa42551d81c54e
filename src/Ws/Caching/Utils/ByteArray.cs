/*
 * Renders bytes as lowercase hexadecimal text, two characters per byte, from either a byte array
 * or a buffer's remaining bytes. Output is capped at a given length and ends with "..." when bytes
 * are left out.
 */
using System;
using System.Linq;
using System.Text;

namespace IBM.Ws.Caching.Utils
{
    internal class ByteArray
    {
        private static char[] HEX_CHARS = { '0', '1', '2', '3', '4', '5', '6', '7', '8',
            '9', 'a', 'b', 'c', 'd', 'e', 'f' };

        public static string ToString( byte[] data)
        {
            if (data == null)
            {
                return "null";
            }
            return ToString(data, data.Length);
    }

	public static string ToString( byte[] data,  int length)
    {
            if (data == null)
            {
                return "null";
            }
	    // Only the first min(data.Length, length) bytes are rendered, so data {0x1F, 0xA0, 0x05}
	    // with length 2 gives "1fa0...".
	    int l = Math.Min(data.Length, length);
	    StringBuilder result = new StringBuilder(l * 2);
	    for (int i = 0; i < l; i++) 
        {
		    result.Append( HEX_CHARS[(data[i] >> 4) & 0xF]);
		    result.Append(HEX_CHARS[data[i] & 0xF]);
	    }
	    if (data.Length > length) 
	    {
		    result.Append("...");
	    }
	    return result.ToString();
    }

	public static string ToString( XsByteBuffer buf,  int length) 
    {
	    // The starting position is saved so the finally block can put it back after the reads,
	    // even when a read throws.
	    int pos = buf.position();
	    try 
	    {
		    int l = Math.Min(buf.remaining(), length);
		    StringBuilder result = new StringBuilder(l * 2);
		    for (int i = 0; i < l; i++) 
            {
			    byte b = buf.get();
			    result.Append(HEX_CHARS[(int)((b >> 4) & 0xF)]);
		        result.Append( HEX_CHARS[(int)(b & 0xF)]);
		    }
		    if (buf.remaining() > 0) 
		    {
			    result.Append("...");
		    }
		    return result.ToString();
	    }
        finally 
	    {
		    buf.position(pos);
	    }
    }
}
}
