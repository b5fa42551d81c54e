// Stand-in for the old protobuf C# runtime (Google.ProtocolBuffers): an immutable byte sequence
// with value equality (also through == and as a dictionary key).
using System;

namespace Google.ProtocolBuffers
{
    public sealed class ByteString : IEquatable<ByteString>
    {
        private readonly byte[] bytes;

        internal ByteString(byte[] bytes) { this.bytes = bytes; }

        public static ByteString Empty { get; } = new ByteString(new byte[0]);

        public static ByteString CopyFrom(byte[] bytes) { return new ByteString((byte[])bytes.Clone()); }

        public byte[] ToByteArray() { return (byte[])bytes.Clone(); }

        internal byte[] Bytes { get { return bytes; } }

        public int Length { get { return bytes.Length; } }

        public bool IsEmpty { get { return bytes.Length == 0; } }

        public byte this[int index] { get { return bytes[index]; } }

        public bool Equals(ByteString other)
        {
            if ((object)other == null || other.bytes.Length != bytes.Length) return false;
            for (int i = 0; i < bytes.Length; i++)
                if (bytes[i] != other.bytes[i]) return false;
            return true;
        }

        public override bool Equals(object obj) { return Equals(obj as ByteString); }

        public override int GetHashCode()
        {
            int h = 23;
            foreach (byte b in bytes) h = h * 31 + b;
            return h;
        }

        public static bool operator ==(ByteString a, ByteString b) { return (object)a == null ? (object)b == null : a.Equals(b); }

        public static bool operator !=(ByteString a, ByteString b) { return !(a == b); }
    }
}
