/*
 * Bit-flag reader options; None is zero, so it sets no bit.
 */
namespace Google.ProtocolBuffers.Serialization
{
    [System.Flags]
    public enum XmlReaderOptions
    {
        None = 0,
        ReadNestedArrays = 1,
    }
}
