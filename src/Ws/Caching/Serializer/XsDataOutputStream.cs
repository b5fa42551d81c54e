/*
 * Internal write contract that mirrors XsDataInputStream. It writes primitives, chars, byte ranges
 * from byte or sbyte arrays, strings, and varints of four integer types, with size, position and
 * rewind control. Output comes out as a byte array or into an XsByteBuffer.
 */
namespace IBM.Ws.Caching.Serializer
{
    using IBM.Ws.Caching.Utils;

    internal interface XsDataOutputStream
    {
        int size();

        byte[] toByteArray();

        void toByteBuffer(XsByteBuffer targetBuffer);

        void writeBoolean(bool v);

        void writeByte(byte v);

        void writeByte(sbyte v);

        void writeChar(char v);

        void writeChars(char[] v);

        void writeInt(int v);

        void writeFloat(float v);

        void writeDouble(double v);

        void writeLong(long v);

        void writeShort(short v);

        void writeBytes(byte[] bytes, int off, int len);

        void writeBytes(sbyte[] bytes, int off, int len);

        void writeString(string s);

        void writeVarInt(int v);

        void writeVarInt(uint v);

        void writeVarInt(long v);

        void writeVarInt(ulong v);

        void rewind();

        int position();

        /// <summary>
        /// Unlike the input side, the position is set through a separately named setPosition
        /// method.
        /// </summary>
        XsDataOutputStream setPosition(int pos);

        void close();

        void reOpen();
    }
}
