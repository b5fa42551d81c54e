/*
 * Bit-flag writer options; OutputEnumValues | OutputJsonTypes gives 9.
 */
namespace Google.ProtocolBuffers.Serialization
{
    [System.Flags]
    public enum XmlWriterOptions
    {
        None = 0,
        OutputEnumValues = 1,
        OutputNestedArrays = 4,
        OutputJsonTypes = 8,
    }
}
