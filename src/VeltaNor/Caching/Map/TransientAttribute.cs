using System;

namespace IBM.VeltaNor.Caching.Map
{
  /// <summary>
  /// This attribute marks a field or property as being 'transient'.
  /// This means that it would normally be filtered out if it is serialized.
  /// 
  /// Also it will be ignored when being filtered in Map.Query(filter).
  /// </summary>
  public class TransientAttribute : System.Attribute
  {
    /// <summary>
    /// Standard constructor
    /// </summary>
    public TransientAttribute()
    {
    }
  }
}
