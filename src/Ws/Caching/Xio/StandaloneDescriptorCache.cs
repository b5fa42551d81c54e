using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// An empty DescriptorCache that retains up a set of all the
	/// known class descriptors so they can be invalidated and forgotten.  This is only
	/// used when a user library is reloaded since all the local cache entries are invalid
	/// and should be removed.
	/// </summary>
	class StandaloneDescriptorCache : DescriptorCache
	{
        /// <summary>
        /// Holds only descriptors whose type id SerializerFactory reports as carrying a domain hash
        /// code.
        /// </summary>
        HashSet<XDFDescriptor> allDescriptors;

        public override void init()
        {
            base.init();
            allDescriptors = new HashSet<XDFDescriptor>();
        }

        /// <summary>
        /// This hides the base method rather than overriding it, so a call made through a
        /// DescriptorCache reference skips the tracking set.
        /// </summary>
        public void addDescriptor(string className, XDFDescriptor descriptorToCache)
        {
            base.addDescriptor(className, descriptorToCache);
            if (SerializerFactory.typeHasDomainHashCode(descriptorToCache.getClassKey().getTypeId()))
            {
                allDescriptors.Add(descriptorToCache);
            }
        }

        public override void removeAllUserDefinedTypes()
        {
            base.removeAllUserDefinedTypes();
            allDescriptors.Clear();
        }

        public override void removeDescriptor(string className, XDFDescriptor xdfDesc)
        {
            base.removeDescriptor(className, xdfDesc);
            // Removing from the set happens regardless of whether the base removal succeeded.
            allDescriptors.Remove(xdfDesc);
        }

        public List<XDFDescriptor> getAllUserCacheEntries()
        {
            // Returns a copy, so callers can change the list without touching the tracked set.
            List<XDFDescriptor> list = new List<XDFDescriptor>();
            list.AddRange(allDescriptors);
            return list;
        }
	}
}
