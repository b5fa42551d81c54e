/*
 * Value kinds a field can map to, numbered 0 through 10 with no gaps.
 */
namespace Google.ProtocolBuffers.Descriptors
{
    public enum MappedType
    {
        Int32 = 0,
        Int64 = 1,
        UInt32 = 2,
        UInt64 = 3,
        Single = 4,
        Double = 5,
        Boolean = 6,
        String = 7,
        ByteString = 8,
        Message = 9,
        Enum = 10,
    }
}
