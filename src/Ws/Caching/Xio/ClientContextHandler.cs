
/*
 * Declares writing context to an XsDataOutputStream and reading context from an XsDataInputStream.
 */
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface ClientContextHandler
	{
		void sendContext(XsDataOutputStream output);
		void receiveContext(XsDataInputStream input);
	}
	
}
