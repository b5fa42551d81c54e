/*
 * Contract for objects that expose an IGridTransaction through a read-only property.
 */
namespace IBM.VeltaNor.Caching
{
    public interface ITransactionable
    {
        IGridTransaction Transaction { get; }
    }
}
