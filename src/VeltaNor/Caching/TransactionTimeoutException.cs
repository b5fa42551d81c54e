using System;

namespace IBM.VeltaNor.Caching
{
  /// <summary>
  /// If something in the transaction causes a timeout
  /// </summary>
  public class TransactionTimeoutException : System.Exception
  {
    /// <summary>
    /// Serialization version, will be compatible if class has not changed.
    /// </summary>
    private const long serialVersionUID = 4673938838136171299L;

    /// <summary>
    /// If this transaction is related to a server transaction (sometimes the local transaction is not).
    /// </summary>
    private string ivTxIdString;

    /// <summary>
    /// Timestamp on the first occurance.
    /// </summary>
    private readonly System.DateTime ivOccuranceTime = DateTime.Now;

    /// <summary>
    /// When only a cause is given, no server transaction id is known, so the id is set to an empty
    /// string rather than left null.
    /// </summary>
    public TransactionTimeoutException(string message, Exception cause)
      : base(message, cause)
    {
      ivTxIdString = "";
    }
    /// <summary>
    /// The id is stored as passed and may be null. The occurrence time is taken from local time
    /// when the exception is built, not when it is thrown.
    /// </summary>
    public TransactionTimeoutException(string message, string txIdString) : base(message)
    {
      ivTxIdString = txIdString;
    }
    public DateTime whenOccurred()
    {
      return ivOccuranceTime;
    }
    public string getTxIDString()
    {
      return ivTxIdString;
    }
  }
}
