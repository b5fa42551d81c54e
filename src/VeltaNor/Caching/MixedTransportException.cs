using System.Linq;

namespace IBM.VeltaNor.Caching
{
  /// <summary>
  /// Standard exception for cases when connection name is "bogus::::port" - most likely from first time initialization.
  /// </summary>
  public class MixedTransportException : GridException
  {
    /// <summary>
    /// This carries no data of its own, and the parameterless form leaves the message at the base
    /// default.
    /// </summary>
    public MixedTransportException() :
    base()
    {
    }
    public MixedTransportException(string message) 
      : base(message)
    {
    }
    
  }
}
