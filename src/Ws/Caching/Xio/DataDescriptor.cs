/*
 * Declares an Initializable descriptor holding a path separator string and a dictionary of
 * Attribute objects keyed by string, the same dictionary shape that EmbeddedType uses.
 */
using System;
using System.Collections.Generic;


using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface DataDescriptor : Initializable
	{
		string getPathSeparator();
		void setPathSeparator(string pathSeparator);

		IDictionary<String, Attribute> getAttributes();
		void setAttributes(IDictionary<String, Attribute> attributes);
	}
}
