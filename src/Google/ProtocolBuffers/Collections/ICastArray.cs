/*
 * Internal contract that returns the items as an enumerable of a type the caller chooses.
 */
namespace Google.ProtocolBuffers.Collections
{
    internal interface ICastArray
    {
        System.Collections.Generic.IEnumerable<TItemType> CastArray<TItemType>();
    }
}
