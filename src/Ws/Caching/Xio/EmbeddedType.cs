/*
 * Declares an Initializable holder of Attribute objects keyed by string; Attribute returns this
 * type from getEmbeddedType.
 */
using System;
using System.Collections.Generic;


using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface EmbeddedType : Initializable
	{
		IDictionary<String, Attribute> getAttributes();
		void setAttributes(IDictionary<String, Attribute> attributes);
	}
}
