using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
  /// <summary>
  /// Fails if during an EVICTOR based operation, an entry has change between the
  /// version obtained for the original Get() and a subsequent GetForUpdate().
  /// </summary>
  public class OptimisticCollisionException : GridException
  {
    /// <summary>
    /// The name of the map.
    /// </summary>
    private readonly string ivMapName;
    /// <summary>
    /// The key of the map entry.
    /// </summary>
    private object ivKey;
    /// <summary>
    /// The grid name
    /// </summary>
    private readonly string ivGridName;

    /// <summary>
    /// The key is the only mutable part. The grid and map names are fixed at construction, but
    /// setKey can replace the key afterwards.
    /// </summary>
    public OptimisticCollisionException(string message, string gridName, string mapName, object key) :
      base(message)
    {
      ivGridName = gridName;
      ivMapName = mapName;
      ivKey = key;
    }

    /// <summary>
    /// Retrieves the name of the grid in question.
    /// </summary>
    /// <returns>grid name</returns>
    public string getGridName()
    {
      return ivGridName;
    }
    /// <summary>
    /// Retrieves the name of the map in question.
    /// </summary>
    /// <returns>map name</returns>
    public string getMapName()
    {
      return ivMapName;
    }
    /// <summary>
    /// Retrieves the violated key
    /// </summary>
    /// <returns>key object</returns>
    public object getKey()
    {
      return ivKey;
    }
    /// <summary>
    /// Sets the violated key to a given value.
    /// </summary>
    /// <param name="key">key object to set</param>
    public void setKey(Object key)
    {
      ivKey = key;
    }
  }
}
