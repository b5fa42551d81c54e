using System;
using System.Linq;

namespace IBM.VeltaNor.Caching
{
  /// <summary>
  /// This exception is thrown when during the Client.VeltaNor.connect() call a problem is encountered
  /// that may result in one of the more detailed exceptions.  This normally includes our failure codes, but
  /// it may be possible to reach this without that, e.g. the OtherSocketException.  That will result in a message
  /// identifying that exception, usually it is due to the client's network configuration, e.g. the TCPKeepAlive feature.
  /// </summary>
  public class ConnectException: GridException
  {
    /// <summary>
    /// Possible failure codes
    /// </summary>
    public enum ConnectFailureType
    {
      /// <summary>
      /// Failed very early on, when processing VeltaNor API java properties.
      /// </summary>
      BadConfiguration = 1,

      /// <summary>
      /// reason can't be determined; possibly from Novell's OT TCP/IP stack.
      /// </summary>
      Unknown = 2,

      /// <summary>
      /// client-side message will be "JCVQ0907E: The client is unable to authenticate...
      /// </summary>
      FailedSecurity = 3,

      /// <summary>
      /// server-side message will be: "JCVS1014E: The connection from .."
      /// </summary>
      ConnectionRefused = 4,

      /// <summary>
      /// Codes start at 1, so a default value of zero matches none of these names.
      /// </summary>
      ServerDefinitionNotFound = 5,
    }

    private ConnectFailureType _failureCode;

    public ConnectFailureType FailureCode
    {
      get { return _failureCode; }
    }

    /// <summary>
    /// This is not part of the suggested API, at least at this time.
    /// </summary>
    public ConnectException()
    {
      _failureCode = ConnectFailureType.Unknown;
    }
    public ConnectException(string message)
      : base(message)
    {
      _failureCode = ConnectFailureType.Unknown;
    }
    /// <summary>
    /// The failure code name is appended to the message in angle brackets. For example, "Failed"
    /// with ConnectionRefused gives "Failed &lt;ConnectionRefused&gt; ".
    /// </summary>
    public ConnectException(string message, ConnectFailureType failureCode)
      : base(message + " <" + failureCode + "> ")
    {
      _failureCode = failureCode;
    }
    /// <summary>
    /// Constructors that take no failure code report Unknown, so FailureCode is always one of the
    /// named values.
    /// </summary>
    public ConnectException(Exception cause)
      : base(cause)
    {
      _failureCode = ConnectFailureType.Unknown;
    }
    public ConnectException(string message, Exception cause)
      : base(message, cause)
    {
      _failureCode = ConnectException.ConnectFailureType.Unknown;
    }
    /// <summary>
    /// This appends the code to the message the same way as the message-and-code constructor, while
    /// also keeping the cause.
    /// </summary>
    public ConnectException(string message, Exception cause, ConnectFailureType failureCode)
      : base(message + " <" + failureCode + "> ", cause)
    {
      _failureCode = failureCode;
    }
  }
}
