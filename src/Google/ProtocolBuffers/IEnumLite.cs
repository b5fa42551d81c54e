/*
 * Minimal enum-value contract exposing a numeric value and its name.
 */
namespace Google.ProtocolBuffers
{
    public interface IEnumLite
    {
        int Number { get; }

        string Name { get; }
    }
}
