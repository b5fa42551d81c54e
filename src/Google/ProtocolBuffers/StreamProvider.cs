/*
 * Delegate type for a parameterless callback that returns a Stream.
 */
namespace Google.ProtocolBuffers
{
    public delegate System.IO.Stream StreamProvider();
}
