using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Iterator over map changes; remove acts on the element that next returned most recently.
	/// </summary>
	internal interface IMapIterator
	{
		bool hasNext();
		Object next();
		void remove();
	}
}
