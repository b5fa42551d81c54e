using System;
using System.Linq;

namespace IBM.VeltaNor.Caching
{
  /// <summary>
  /// Encodes a java.lang.RuntimeException, or possibly any Exception that doesn't require handling.  .AccessControlException is likely a subclass of this.
  /// .RuntimeException is not capable of serializing a cause stack, thus this class.  Note that this does not encode the actual exception;
  /// on the .Net client it is not possible to encode an exception from java, so we can only store a text representation, once.  This can then be safely
  /// serialized if it gets passed via Session.Invoke rather than locally.
  /// </summary>
  public class GridServerRuntimeException : Exception
  {
    /// <summary>
    /// Full name of the Java class, including namespace.
    /// </summary>
    private string javaExceptionClassName;

    /// <summary>
    /// The Java class name is stored as given, with no check. The message falls back to the default
    /// for Exception.
    /// </summary>
    public GridServerRuntimeException(string javaExceptionClassName)
    {
      this.javaExceptionClassName = javaExceptionClassName;
    }

    public GridServerRuntimeException(string message, string javaExceptionClassName) :
      base(message)
    {
      this.javaExceptionClassName = javaExceptionClassName;
    }

    /// <summary>
    /// The inner exception is a .NET exception. The Java exception itself is kept only as a class
    /// name and any message text.
    /// </summary>
    public GridServerRuntimeException(string message, Exception innerException, string javaExceptionClassName) :
      base(message, innerException)
    {
      this.javaExceptionClassName = javaExceptionClassName;
    }

    /// <summary>
    /// Java exceptions get put into the .NET based on their class name.
    /// </summary>
    public string JavaExceptionClassName
    {
      get { return javaExceptionClassName; }
    }

    /// <summary>
    /// The Java class name is appended after the standard text, so logs show which server exception
    /// this stands for, for example
    /// "{javaExceptionClassName=java.security.AccessControlException}".
    /// </summary>
    public override string ToString()
    {
      return base.ToString() + "{javaExceptionClassName=" + javaExceptionClassName + "}";
    }
  }
}
