using System;

namespace IBM.VeltaNor.Caching.Security
{
  /// <summary>
  /// Named for .Net parlance; represents java.security.AccessControlException on the VeltaNor Server.
  /// </summary>
  public class AccessControlException : GridServerRuntimeException
  {
    /// <summary>
    /// Full name of the exception in java, including namespace.
    /// </summary>
    private const string JAVACLASS = "java.security.AccessControlException";

    /// <summary>
    /// Standard constructor.  This is not part of the suggested API, at least at this time.
    /// </summary>
    public AccessControlException():
      base(JAVACLASS)
    {
    }

    /// <summary>
    /// Every constructor passes the same fixed Java class name, so JavaExceptionClassName always
    /// reports that name for this type.
    /// </summary>
    public AccessControlException(string message) :
      base(message, JAVACLASS)
    {
    }

    public AccessControlException(string message, Exception innerException) :
      base(message, innerException, JAVACLASS)
    {
    }

    /// <summary>
    /// When only a cause is given, the message is empty rather than taken from the cause.
    /// </summary>
    public AccessControlException(Exception cause):
      base(String.Empty, cause, JAVACLASS)
    {
    }
  }
}
