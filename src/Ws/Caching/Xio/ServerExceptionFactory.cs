using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// SCTC requires that we throw different exception types
    /// with SAME minor codes depending on whether we are deployed on
    /// ORB/IIOP-Bridge or HTTP-Tunneling. Thus the serverside has a 
    /// pluggable factory that knows how to create the correct exception type
    /// and how to fiddle with the exception attributes.
    /// </summary>
	internal abstract class ServerExceptionFactory 
    {
		/// <summary>
		/// Created lazily by xio() and then shared by every caller.
		/// </summary>
		private static ServerExceptionFactory XIO;
			
		internal enum ExceptionType 
        {
			INTERNAL       ,
			TRANSIENT      ,
			BAD_OPERATION  ,
			BAD_PARAM      ,
			MARSHAL        ,
			NO_PERMISSION  ,
			NO_RESPONSE    ,
			OBJ_ADAPTER    ,
			OBJECT_NOT_EXIST
		}

		internal enum ExceptionAttribute 
        {
			COMPLETED      ,
			MINORCODE
		}

		internal abstract Exception createException(ExceptionType type, String message);
		internal abstract bool isException(ExceptionType type, Exception e);
		internal abstract Object getAttribute(ExceptionAttribute attribute, Exception e);
		internal abstract void setAttribute(ExceptionAttribute attribute, Exception e, Object value);
        internal abstract bool isRemotableRemovedException(Exception re);
        internal abstract bool isRemotableNonResponsiveException(Exception re);
        internal abstract bool isBadOperation_NoMessageException(Exception re);

		internal static ServerExceptionFactory xio() 
        {
		    if (XIO == null) 
            {
				XIO = new XIOExceptionFactory();
            }
		    return XIO;
		}
       
		/// <summary>
		/// Every transport type gets the same XIO factory.
		/// </summary>
		internal static  ServerExceptionFactory current(XsTransportType transportType)
        {
            return xio();
		}

		/// <summary>
		/// Minor code and completion flag go through the subclass's setAttribute as a boxed int and
		/// bool.
		/// </summary>
		internal Exception createTransient(String message, int minorCode, bool completed) 
        {
		    Exception e = createException(ServerExceptionFactory.ExceptionType.TRANSIENT, message);
		    setAttribute(ServerExceptionFactory.ExceptionAttribute.MINORCODE, e, minorCode);
		    setAttribute(ServerExceptionFactory.ExceptionAttribute.COMPLETED, e, completed);
		    return e;
		}

        /// <summary>Test if an exception or a wrapped inner exception is of the specified type. </summary>
        ///   
        /// <param name="type">
        /// </param>
        /// <param name="e">
        /// 
        /// </param>
        internal bool isCausedByException(ExceptionType type, Exception e)
        {
            // Checks e itself first, then each InnerException in turn.
            if (isException(type, e))
            {
                return true;
            }
            else
            {
                Exception cause = e.InnerException;
                // The cause != e test ends the walk if the chain leads straight back to e.
                for (; cause != null && cause != e; cause = cause.InnerException)
                {
                    if (isException(type, cause))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
	}
}
