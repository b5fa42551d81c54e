/*
 * Declares a named grid of BackingMaps looked up by name, with transaction timeout and isolation,
 * a grid type, destruction, and sessions obtained with an ICredentialGenerator.
 */
using System;
using System.Collections.Generic;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.VeltaNor.Caching.Security;

namespace IBM.Ws.Caching.Xio
{
	internal interface ObjectGrid
	{
		IList<String> getListOfMapNames();

		BackingMap getMap(String name);
		String getName();
		int getTxTimeout();
		int getTxIsolation();
		void destroy();

		Session getSession(ICredentialGenerator credGen);
		int getObjectGridType();
	}
	
}
