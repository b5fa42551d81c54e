using System;
namespace IBM.VeltaNor.Caching
{
  /// <summary>
  /// This exception class is thrown when there is an issue with the transaction. This exception is thrown if there is mis-configuration or due to network problems.
  /// </summary>
  public class TransactionException : GridException
  {
    /// <summary>
    /// Holds the rollback state this exception reports. The active state is derived as its
    /// negation, so the two queries never disagree.
    /// </summary>
    protected bool ivTransactionRolledBack;

    /// <summary>
    /// Checks if transaction was active during exception.
    /// </summary>
    /// <returns>true if active, false otherwise</returns>
    public bool isTransactionActive()
    {
      return !ivTransactionRolledBack;
    }

    /// <summary>
    /// Checks if transaction was rolled back during exception.
    /// </summary>
    /// <returns>true if rolled back, false otherwise</returns>
    public bool wasTransactionRolledBack()
    {
      return ivTransactionRolledBack;
    }

    public TransactionException(string message, bool rolledBack)
      : base(message)
    {
      ivTransactionRolledBack = rolledBack;
    }
    public TransactionException(Exception cause, bool rolledBack)
      : base(String.Empty, cause)
    {
      ivTransactionRolledBack = rolledBack;
    }
    /// <summary>
    /// Passing a TransactionException as the cause also overwrites the cause's own rollback flag,
    /// so the inner and outer exceptions report the same state. A null cause is allowed and leaves
    /// nothing to update.
    /// </summary>
    public TransactionException(TransactionException cause, bool rolledBack)
      : base(String.Empty, cause)
    {
      ivTransactionRolledBack = rolledBack;
      if (cause != null)
      {
        cause.ivTransactionRolledBack = rolledBack;
      }
    }
    public TransactionException(string message, Exception cause, bool rolledBack)
      : base(message, cause)
    {
      ivTransactionRolledBack = rolledBack;
    }
    /// <summary>
    /// Same as the constructor above, but with a message. Passing a null cause skips the cause
    /// update.
    /// </summary>
    public TransactionException(string message, TransactionException cause, bool rolledBack)
      : base(message, cause)
    {
      ivTransactionRolledBack = rolledBack;
      if (cause != null)
      {
        cause.ivTransactionRolledBack = rolledBack;
      }
    }
  }
}
