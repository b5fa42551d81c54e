/*
 * Internal read contract over a positioned byte source. It offers fixed-size primitive reads,
 * strings, varints decoded to signed or unsigned widths, bulk reads into arrays, peeking, skipping
 * and positioning. It can be reopened on a new byte array or XsByteBuffer, and its contents can be
 * written out to either.
 */
namespace IBM.Ws.Caching.Serializer
{
    using IBM.Ws.Caching.Utils;

    internal interface XsDataInputStream
    {
        /// <summary>
        /// The setter form returns an XsDataInputStream, which allows chained calls such as
        /// position(0).readInt().
        /// </summary>
        XsDataInputStream position(int i);

        int position();

        int size();

        bool readBoolean();

        byte readByte();

        byte peekByte();

        int readUnsignedByte();

        void readFully(byte[] b, int off, int len);

        void readFully(byte[] b);

        void readFully(sbyte[] b);

        char readChar();

        void readChars(char[] c);

        int readInt();

        float readFloat();

        double readDouble();

        long readLong();

        short readShort();

        int readUnsignedShort();

        string readString();

        XsDataInputStream rewind();

        byte[] toByteArray();

        int readVarintAsInt();

        uint readVarintToUint32();

        ushort readVarintToUint16();

        long readVarintAsLong();

        ulong readVarintToUint64();

        void skip(int bytesToSkip);

        void reOpen(byte[] bytes);

        void reOpen(XsByteBuffer buf);

        void toByteBuffer(XsByteBuffer target);

        void close();

        int available();
    }
}
