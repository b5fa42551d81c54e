/*
 * Base map contract exposing the map's name, its grid and its partition manager.
 */
namespace IBM.VeltaNor.Caching.Map
{
    public interface IGridMap<TKey, TValue>
    {
        string Name { get; }

        IGrid Grid { get; }

        IPartitionManager<TKey, TValue> PartitionManager { get; }
    }
}
