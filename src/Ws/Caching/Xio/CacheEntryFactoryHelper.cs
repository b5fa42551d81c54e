/*
 * Logs entry into entry creation with the session's text, then passes the map, key and value to
 * the given factory's createEntry and returns its result unchanged; the session is used only for
 * the trace message.
 */
using System;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Wrapper around some of the CacheEntryFactory interface methods
    /// to facilitate tracing
    /// </summary>
    internal class CacheEntryFactoryHelper
    {
        private const String svClassName = "CacheEntryFactoryHelper";

        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Plugins", "CacheEntryFactoryHelper");
        
        private static NLog.LogMessageGenerator sv;

        public static SystemCacheEntry createEntry( CacheEntryFactory factory
                                                ,   Session session
                                                ,   SystemMap map
                                                ,   Object key
                                                ,   Object value
                                                )
        {
            // The delegate defers only the format string; session.ToString() is evaluated before
            // the call, so a null session throws here whatever the log level.
            logger.Entry( delegate { return "createEntry: session = '{0}'" ; }
                        , session.ToString()
                        );

            return factory.createEntry( map
                                      , key
                                      , value
                                      );
        }
    }
}
