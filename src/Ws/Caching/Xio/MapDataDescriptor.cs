/*
 * Declares an Initializable and Destroyable map descriptor with an addressable key name and
 * Association objects keyed by string, each of which names an attribute and a target map.
 */
using System;
using System.Collections.Generic;


using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface MapDataDescriptor : Initializable , Destroyable
    {
		String getAddressableKeyName();
		void setAddressableKeyName(String addressableKeyName);

        IDictionary<String, Association> getAssociations();
		void setAssociations(IDictionary<String, Association> associations);
	}
}
