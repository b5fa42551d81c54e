namespace IBM.Ws.Caching.Session
{

using System;

/// <summary>
/// This abstract base class is used by the various concrete Session
/// implementations to represent a client-specific virtual connection, and
/// maintain various state.
/// </summary>
abstract public class Session
{

    /// <summary>
    /// Opens this client session's virtual connection.
    /// Subclasses implement this method to perform initialization
    /// that's specific to their implementation.
    /// </summary>
    abstract public void openSessionInt();

    /// <summary>
    /// Attempt to shut this session down. Subclasses
    /// implement this method to perform shutdown that is
    /// specific to their implementation.
    /// </summary>
    /// <param name="e">The cause of the session closing.</param>
    abstract public void closeSession(Exception e);

	// Tells whether this is a client or server session.
	abstract internal bool isServerSession();

	/// <summary>
	/// Connection for outgoing traffic; a subclass may throw if it has none.
	/// </summary>
	abstract internal CFWConnection getOutboundConnection();

	/// <summary>
	/// Set only in the constructor and returned unchanged by getDefaultMaxRequests.
	/// </summary>
	readonly private System.Int32 defaultMaxRequests;
    private Object openBy = null;
    /// <summary>
    /// Holds one of OPEN, CLOSING or CLOSED and starts as CLOSED.
    /// </summary>
    private int state;

    /// <summary>
    /// State codes returned by getState.
    /// </summary>
    private const int OPEN = 0;
    private const int CLOSING = 1;
	private const int CLOSED = 2;

    public int getState()
    {
        return state;
    }

    public Object getOpenBy()
    {
        return openBy;
    }

    /// <summary>
    /// Constructor.
    /// Record the session protocol used on this session.
    /// </summary>
    /// <param name="appType"></param>
    protected internal Session(int appType, Int32 maxRequests)
    {
        openBy = null;
		this.defaultMaxRequests = maxRequests;
        state = CLOSED;
    }

    /// <summary>
    /// Only moves the state to CLOSING; it does not call closeSession.
    /// </summary>
    public void isCloseable()
    {

        state = CLOSING;

    }

    /// <summary>
    /// Open the session for publishing.
    /// Once this session is opened, allow gets and puts.
    /// </summary>
    public void openSession(Object openBy)
    {
        // openBy is recorded before openSessionInt runs, so it stays set even if that call throws,
        // while the state becomes OPEN only after openSessionInt returns.
        this.openBy = openBy;
        openSessionInt();
        state = OPEN;
    }

    /// <summary>
    /// Accessor for default max requests.
    /// </summary>
    /// <returns> default max outstanding requests for this type of session </returns>
    public Int32 getDefaultMaxRequests()
    {
        return defaultMaxRequests;
    }
}
}
