// Stand-in for the old protobuf C# runtime (Google.ProtocolBuffers): coded streams that hand the
// wire primitives on to Google.Protobuf.
using System.IO;
using G = Google.Protobuf;

namespace Google.ProtocolBuffers
{
    public interface ICodedInputStream
    {
        uint ReadRawVarint32();
    }

    public interface ICodedOutputStream
    {
        void WriteRawVarint32(uint value);

        void Flush();
    }

    public sealed class CodedInputStream : ICodedInputStream
    {
        internal readonly G.CodedInputStream Inner;

        private CodedInputStream(G.CodedInputStream inner) { Inner = inner; }

        public static CodedInputStream CreateInstance(Stream input) { return new CodedInputStream(new G.CodedInputStream(input, true)); }

        public static CodedInputStream CreateInstance(byte[] buffer, int offset, int length) { return new CodedInputStream(new G.CodedInputStream(buffer, offset, length)); }

        public uint ReadRawVarint32() { return Inner.ReadUInt32(); }

        /// <summary>Reads one varint byte by byte, so the stream is left just after it.</summary>
        public static uint ReadRawVarint32(Stream input)
        {
            uint result = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                int b = input.ReadByte();
                if (b < 0) throw new InvalidProtocolBufferException("Truncated varint");
                if (shift < 32) result |= (uint)(b & 0x7f) << shift;
                if ((b & 0x80) == 0) return result;
            }
            throw new InvalidProtocolBufferException("Malformed varint");
        }
    }

    public sealed class CodedOutputStream : ICodedOutputStream
    {
        internal readonly G.CodedOutputStream Inner;

        private CodedOutputStream(G.CodedOutputStream inner) { Inner = inner; }

        public static CodedOutputStream CreateInstance(Stream output) { return new CodedOutputStream(new G.CodedOutputStream(output, true)); }

        public static CodedOutputStream CreateInstance(byte[] flatArray) { return new CodedOutputStream(new G.CodedOutputStream(flatArray)); }

        public static int ComputeRawVarint32Size(uint value) { return G.CodedOutputStream.ComputeRawVarint32Size(value); }

        public void WriteRawVarint32(uint value) { Inner.WriteUInt32(value); }

        public void Flush() { Inner.Flush(); }
    }
}
