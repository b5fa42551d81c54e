/*
 * Translates a server-side exception class name into the matching .NET exception type, and finds a
 * known exception inside an inner-exception chain. A static dictionary is filled once in the type
 * initializer. getJavaToDotNetException looks names up in it and falls back to a generic type for
 * any name it does not know. getRootObjectGridException needs no map: it tests each exception in
 * the chain directly against a fixed set of types. canRetry answers the same for every input.
 */
using System;
using System.Collections.Generic;

using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Security;

namespace IBM.Ws.Caching.Xio 
{
  // Stores a mapping of Java exceptions to C# exceptions
  internal class ExceptionHelper
  {
    /// <summary>
    /// Keyed by the fully qualified server-side class name, compared exactly and case-sensitively
    /// by the default string comparer. Several keys can share one .NET type. In this class the map
    /// is written only in the static constructor and only read afterwards.
    /// </summary>
    private static Dictionary<string, Type> javaToDotNetExceptions = new Dictionary<string, Type>();

    /// <summary>
    /// Runs once before the class is first used. Dictionary.Add rejects a repeated key, so adding a
    /// duplicate entry here would make the type initializer fail, and every later call into
    /// ExceptionHelper would throw TypeInitializationException.
    /// </summary>
    static ExceptionHelper()
    {
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.AvailabilityException", typeof(AvailabilityException));
      // This key and the next both map to MultiplePartitionWriteException, so the returned type
      // alone does not show which of the two server exceptions arrived.
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.ClientServerMultiplePartitionWriteLoaderException", typeof(MultiplePartitionWriteException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.ClientServerMultipleReplicationGroupMemberWriteTransactionCallbackException", typeof(MultiplePartitionWriteException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.ClientServerTransactionCallbackException", typeof(ClientServerTransactionCallbackException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.DuplicateKeyException", typeof(DuplicateKeyException));
      // This key is the exact server-side class name, with no trailing space.
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.KeyNotFoundException", typeof (CacheKeyNotFoundException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.LockDeadlockException", typeof(IBM.VeltaNor.Caching.Map.LockDeadlockException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.LockException", typeof(IBM.VeltaNor.Caching.Map.LockException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.LockTimeoutException", typeof(IBM.VeltaNor.Caching.Map.LockTimeoutException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.NoActiveTransactionException", typeof(NoActiveTransactionException));
      // ObjectGridException and ObjectGridRuntimeException both map to GridException, so the
      // returned type does not show which of the two was raised.
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.ObjectGridException", typeof(GridException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.ObjectGridRuntimeException", typeof(GridException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.ReadOnlyException", typeof(ReadOnlyException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.ReplicationVotedToRollbackTransactionException", typeof(ReplicationVotedToRollbackTransactionException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.SessionNotReentrantException", typeof(NotReentrantException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.TargetNotAvailableException", typeof(TargetNotAvailableException));
      // This objectgrid TransactionException and the plugins TransactionException further down
      // differ only in package and map to different .NET types, so lookups must use the full
      // dotted name.
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.TransactionException", typeof(TransactionException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.TransactionAffinityException", typeof(TransactionAffinityException));
      // This key is the exact server-side class name, with no extra text after it.
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.TransactionAlreadyActiveException", typeof(TransactionAlreadyActiveException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.TransactionTimeoutException", typeof(TransactionTimeoutException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.UnavailableServiceException", typeof(UnavailableServiceException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.UndefinedMapException", typeof(UndefinedMapException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.config.ObjectGridConfigurationException", typeof(GridConfigurationException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.security.ObjectGridSecurityException", typeof(GridSecurityException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.plugins.OptimisticCollisionException", typeof(OptimisticCollisionException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.plugins.TransactionCallbackException", typeof(TransactionCallbackException));
      // The plugins-package TransactionException maps to LifecycleFailedException, not to
      // TransactionException.
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.plugins.TransactionException", typeof(LifecycleFailedException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.plugins.LoaderException", typeof(LoaderException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.plugins.LoaderException.ClientServerLoaderException", typeof(ClientServerLoaderException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.plugins.io.datadescriptor.DataDescriptorException", typeof(DataDescriptorException));
      javaToDotNetExceptions.Add("com.ibm.veltanor.objectgrid.security.plugins.CannotGenerateCredentialException", typeof(CannotGenerateCredentialException));
      javaToDotNetExceptions.Add("com.ibm.ws.objectgrid.RetryPrimaryException", typeof(RetryPrimaryException));
      javaToDotNetExceptions.Add("com.ibm.ws.objectgrid.client.ForwardRetryException", typeof(ForwardRetryException));
      javaToDotNetExceptions.Add("com.ibm.ws.objectgrid.plugins.RemoteOptimisticCollisionException", typeof(RemoteOptimisticCollisionException));
      javaToDotNetExceptions.Add("com.ibm.ws.objectgrid.server.transport.ObjectGridXIOException", typeof(ObjectGridXIOException));
      javaToDotNetExceptions.Add("com.ibm.ws.xs.xio.transport.message.protobuf.XIOProtobufException", typeof(XIOProtobufException));
      javaToDotNetExceptions.Add("com.ibm.ws.xsspi.xio.exception.ActorNotFoundException", typeof(ActorNotFoundException));
      javaToDotNetExceptions.Add("com.ibm.ws.xsspi.xio.exception.AlreadyBoundException", typeof (AlreadyBoundException));
      javaToDotNetExceptions.Add("com.ibm.ws.xsspi.xio.exception.ConnectionRefusedException", typeof (ConnectionRefusedException));
      javaToDotNetExceptions.Add("com.ibm.ws.xsspi.xio.exception.EndpointNotFoundException", typeof (EndpointNotFoundException));
      javaToDotNetExceptions.Add("com.ibm.ws.xsspi.xio.exception.FutureInterruptedException", typeof(FutureInterruptedException));
      javaToDotNetExceptions.Add("com.ibm.ws.xsspi.xio.exception.InvalidXIORefException", typeof(InvalidXIORefException));
      javaToDotNetExceptions.Add("com.ibm.ws.xsspi.xio.exception.MessageTimeOutException", typeof(MessageTimeOutException));
      javaToDotNetExceptions.Add("com.ibm.ws.xsspi.xio.exception.UnknownMessageTypeException", typeof(UnknownMessageTypeException));
      // The only key outside the product's own packages. It maps the standard Java security
      // exception to the caching library's AccessControlException, not to any System type.
      javaToDotNetExceptions.Add("java.security.AccessControlException", typeof(IBM.VeltaNor.Caching.Security.AccessControlException));
    }

    /// <summary>
    /// Private constructor to prevent instantiation of this object
    /// </summary>
    private ExceptionHelper()
    {
    }

    /// <summary>
    /// Given a Java exception type name, this method returns the corresponding
    /// .NET exception type.
    /// </summary>
    /// <param name="javaExceptionType">The name of a Java exception type</param>
    /// <returns>The name of the .NET exception type corresponding to the given Java one</returns>
    public static Type getJavaToDotNetException(string javaExceptionType)
    {
      Type dotNetException = null;
      // Dictionary.TryGetValue throws ArgumentNullException for a null key, so callers must pass a
      // non-null name.
      if (javaToDotNetExceptions.TryGetValue(javaExceptionType, out dotNetException))
      {
        // A Type is returned, not an instance; for example, the DuplicateKeyException name yields
        // typeof(DuplicateKeyException), which the caller still has to construct.
        return dotNetException;
      }
      // Any name not in the map, including one with different casing or extra whitespace, falls
      // back to GridServerRuntimeException, so the result is never null.
      return typeof (GridServerRuntimeException);
    }

    // In order to support setsLossy/setOptimistic before very safely (and after safely) without affecting
    // the population of exceptions, this should never return true. The client needs to see the commit and pick
    // that up whether it was optimistically or pesimstically wriiten.  Adding this means that internally the client
    // would validate every attempt by checking a counter that is periodically being incremented, this adds around
    // 10-15% overhead to throughtput.
    public static bool canRetry(Exception ex)
    {
      // The argument is not inspected; every exception, including null, is reported as not
      // retryable.
      return false;
    }

    /// <summary>
    /// Returns the outermost exception in the chain whose type is one of the eleven tested below,
    /// or null if there is none.
    /// </summary>
    public static Exception getRootObjectGridException(Exception e)
    {
      // Starts at e itself and steps inward through InnerException until it reaches null; a null e
      // skips the loop entirely.
      for (Exception t = e; t != null; t = t.InnerException)
      {
        // Each test uses is, so a subclass of a listed type matches too.
        if (t is ReplicationVotedToRollbackTransactionException)
          return t;
        if (t is TransactionAffinityException){
          return t;
        }
        if (t is CacheKeyNotFoundException){
          return t;
        }
        if(t is DuplicateKeyException){
          return t;
        }
        // The order of these tests only decides which test fires for a single exception, not which
        // exception is returned. For example, a GridException wrapping a LockTimeoutException that
        // wraps a DuplicateKeyException yields the LockTimeoutException, because the outer match
        // is reached first.
        if (t is TargetNotAvailableException)
        {
          return t;
        }
        if (t is IBM.VeltaNor.Caching.Map.LockTimeoutException)
        {
          return t;
        }
        if (t is OptimisticCollisionException)
        {
          return t;
        }
        if (t is AvailabilityException)
        {
          return t;
        }
        if (t is ReadOnlyException){
          return t;
        }
        if (t is NoActiveTransactionException){
          return t;
        }
        if (t is UnavailableServiceException){
          return t;
        }
      }
      // Reached when e is null or when no exception in the chain matches any of the tested types.
      return null;
    }
  }
}
