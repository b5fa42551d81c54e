/*
 * Caches serialization descriptors three ways: by class name, by runtime Type, and by numeric type
 * id. Each type-id row holds a small array of descriptors told apart by domain hash code.
 * addDescriptor fills all three indexes, the Type index only when the descriptor has a Type, and
 * keeps the first entry stored for a given name or Type; the removal methods clear the name and
 * Type dictionaries and, for user types, the id rows. init must run before any other member
 * because it creates all three structures, and an override of init has to call it.
 */
using IBM.Ws.Caching.Logging;
using System;
using System.Collections.Generic;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
    /// A DescriptorCache that always starts out empty.  Since user libs for VeltaNor eXtreme
    /// Scale will be loaded on the fly by the servers no preloading will
    /// be done.
	/// </summary>
	class DescriptorCache : ReadOnlyDescriptorCache
	{
		private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "DescriptorCache");

		/// <summary>
		/// Number of cells a new domain array is created with, and the amount it grows by each time
		/// it is full.
		/// </summary>
		private static int DOMAIN_GROWTH_FACTOR = 4;

        Dictionary<string, XDFDescriptor> cacheByClassName;
        Dictionary<Type, XDFDescriptor> cacheByClass;
        /// <summary>
        /// Indexed by type id; each row is a domain array whose null cells are free. It starts with
        /// 100 rows and grows to typeId + 1 rows on demand.
        /// </summary>
        XDFDescriptor[][] cacheByTypeAndDomain;

        public virtual void init()
        {
            cacheByClassName = new Dictionary<string, XDFDescriptor>();
            cacheByClass = new Dictionary<Type, XDFDescriptor>();
            cacheByTypeAndDomain = new XDFDescriptor[100][];
        }

        /**
         * Remove all descriptors associated with user defined classes
         */
        public virtual void removeAllUserDefinedTypes()
        {
            // Walks the id table from the top down to index 71, skipping any index inside a
            // SerializerFactory reserved range, so only ids above 70 outside those ranges are
            // cleared here.
            for (int i = cacheByTypeAndDomain.Length - 1; i > 70; i--)
            {
                // skip reserved ranges
                bool skip = false;
                foreach (int[] range in SerializerFactory.reservedRange)
                {
                    if (i >= range[SerializerFactory.START_TYPE_INDEX] && i <= range[SerializerFactory.END_TYPE_INDEX])
                    {
                        skip = true;
                        break;
                    }
                }
                if (skip)
                {
                    continue;
                }

                XDFDescriptor[] descriptors = cacheByTypeAndDomain[i];
                if (descriptors != null)
                {
                    for (int j = 0; j < descriptors.Length; j++)
                    {
                        XDFDescriptor desc = descriptors[j];
                        if (desc != null)
                        {
                            // remove from the classname cache
                            String className = desc.ClassName;
                            // The name entry and the array cell are cleared before the Type
                            // lookup, so an exception inside the try below still leaves both of
                            // them removed.
                            cacheByClassName.Remove(className);

                            // remove this empty array cell
                            descriptors[j] = null;
                            try
                            {
                                Type type;

                                // try to remove from the class cache
                                if (desc.Type != null)
                                {
                                    cacheByClass.Remove(desc.Type);
                                }
                                else
                                {
                                    // Without a stored Type the class name is resolved with
                                    // Type.GetType; a null result just skips the Type-index
                                    // removal.
                                    type = Type.GetType(className);
                                    if (type != null) cacheByClass.Remove(type);
                                }
                            }
                            catch (Exception)
                            {
                                // ignore
                            }
                        }
                    }
                }
            }

            if (logger.IsDebugEnabled)
            {
                // Diagnostic only: a count difference between the two dictionaries after the sweep
                // is logged at debug level and nothing is changed.
                if (cacheByClass.Count != cacheByClassName.Count)
                {
                    logger.Debug("removeAllUserDefinedTypes : Mismatch in the counts - some class was not removed");
                }
            }
        }

        /**
         * Remove user defined class descriptor
         */
        public virtual void removeDescriptor(String className, XDFDescriptor xdfDesc)
        {
            // Any exception, for example one caused by a null className, is swallowed, so removal
            // never fails the caller.
            try
            {
                // Only the name and Type indexes are touched; the descriptor stays in the type-id
                // table.
                if (xdfDesc != null)
                {
                    // remove from class name cache
                    if (cacheByClassName.ContainsKey(className))
                    {
                        cacheByClassName.Remove(className);
                    }

                    Type type = xdfDesc.Type;

                    // remove from the class cache
                    if (type != null && cacheByClass.ContainsKey(type) && cacheByClass[type] == xdfDesc)
                    {
                        cacheByClass.Remove(type);
                    }
                }
                else
                {
                    if (cacheByClassName.ContainsKey(className))
                    {
                        cacheByClassName.Remove(className);
                    }
                }
            }
            catch (Exception)
            {
                // the remove failed - ignore
            }
        }

        /**
         * Add a descriptor to the cache
         *
         * This will add it to both the
         * classname and class caches.
         **/
        public void addDescriptor(String className, XDFDescriptor descriptorToCache)
        {
            addDescriptor(className, descriptorToCache, true);
        }

        /// <summary>
        /// The first descriptor registered for a name or Type is kept. A later one with the same
        /// name or Type is still offered to the type-id table through addDescriptorByID, which does
        /// its own domain-based duplicate check.
        /// </summary>
        public virtual void addDescriptor(String className, XDFDescriptor descriptorToCache, bool trace)
        {
            if (!cacheByClassName.ContainsKey(className))
            {
                cacheByClassName[className] = descriptorToCache;
            }

            addDescriptorByID(descriptorToCache);

            if (descriptorToCache.Type != null)
            {
                if (!cacheByClass.ContainsKey(descriptorToCache.Type))
                {
                    cacheByClass[descriptorToCache.Type] = descriptorToCache;
                }
            }

            if (trace && logger.IsDebugEnabled)
            {
                logger.Debug("Descriptor added: " + descriptorToCache.ToString());
            }
        }

        /**
         * Add a descriptor to the cache
         *
         * This will add it to the classid cache
         **/
        public void addDescriptorByID(XDFDescriptor descriptorToCache)
        {
            XDFDescriptorKey key = descriptorToCache.getClassKey();
            int typeId = key.getTypeId();
            if (typeId > 0) // don't cache -ve or zero entries
            {
                // The table grows to exactly typeId + 1 rows, copying the existing ones; for
                // example, typeId 250 on a 100-row table gives 251 rows.
                if (typeId >= cacheByTypeAndDomain.Length)
                {
                    XDFDescriptor[][] newCache = new XDFDescriptor[typeId + 1][];
                    System.Array.Copy(cacheByTypeAndDomain, newCache, cacheByTypeAndDomain.Length);
                    cacheByTypeAndDomain = newCache;
                }

                XDFDescriptor[] descriptors = cacheByTypeAndDomain[typeId];

                if (descriptors == null)
                {
                    descriptors = new XDFDescriptor[DOMAIN_GROWTH_FACTOR]; // grow by a very small amount
                    cacheByTypeAndDomain[typeId] = descriptors;
                }

                // The scan stops at the first null cell, which becomes the insert position. An
                // existing entry counts as a duplicate only when its domain hash code is non-null
                // and equal to the key's, so a key without a domain hash code never matches and
                // takes a new cell each time it is added.
                int freeSlot = -1;
                bool exists = false;
                for (int i = 0; i < descriptors.Length; i++)
                {
                    if (descriptors[i] == null)
                    {
                        freeSlot = i;
                        break;
                    }
                    else
                    {
                        if (descriptors[i].getClassKey().getDomainHashCode() != null)
                        {
                            if (descriptors[i].getClassKey().getDomainHashCode().Equals(key.getDomainHashCode()))
                            {
                                exists = true; // if descriptor already exists, don't add it again
                            }
                        }
                    }
                }
                if (!exists)
                {
                    // Every cell is filled, so the row grows by DOMAIN_GROWTH_FACTOR (for example
                    // from 4 cells to 8), and the new descriptor goes into the cell at the old
                    // length, 4.
                    if (freeSlot == -1)
                    {
                        // grow the descriptor domain array - by a little bit
                        XDFDescriptor[] newCache = new XDFDescriptor[descriptors.Length + DOMAIN_GROWTH_FACTOR];
                        System.Array.Copy(descriptors, newCache, descriptors.Length);
                        freeSlot = descriptors.Length;
                        descriptors = newCache;
                        cacheByTypeAndDomain[typeId] = descriptors;
                    }

                    // add to end
                    cacheByTypeAndDomain[typeId][freeSlot] = descriptorToCache;
                }
            }
        }

        /**
         * Invalidate a descriptor in the cache based on the typeId and
         * domain hash code
         *
         * @param classId
         * @param domainHashCode
         */
        public void invalidateDescriptorfromID(int classId, int? domainHashCode)
        {
            // Ids out of range or with no row are ignored. A null domainHashCode selects the first
            // non-null entry in the row; otherwise the first entry with an equal domain hash code
            // is selected.
            if (classId > 0 && classId < cacheByTypeAndDomain.Length && cacheByTypeAndDomain[classId] != null)
            {
                bool definedDomainHashCode = domainHashCode != null;
                for (int i = 0; i < cacheByTypeAndDomain[classId].Length; i++)
                {
                    XDFDescriptor entry = cacheByTypeAndDomain[classId][i];
                    if (entry != null)
                    {
                        if (!definedDomainHashCode || domainHashCode.Equals(entry.getClassKey().getDomainHashCode()))
                        {
                            // Removes the match by moving the last filled cell into its place and
                            // clearing that last cell, which keeps filled cells packed at the
                            // front. When the match is itself the last filled cell, it is copied
                            // onto itself and then cleared. At most one entry is removed per call.
                            for (int j = cacheByTypeAndDomain[classId].Length - 1; j >= 0; j--)
                            {
                                if (cacheByTypeAndDomain[classId][j] != null)
                                {
                                    cacheByTypeAndDomain[classId][i] = cacheByTypeAndDomain[classId][j]; // shuffle one to fill gap
                                    cacheByTypeAndDomain[classId][j] = null; // punch a hole at the end
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose domain hash code equals the key's, or the first entry when
        /// the key has none. An id of 0, or one beyond the table, returns null, while a negative id
        /// throws.
        /// </summary>
        public XDFDescriptor getDescriptorFromID(XDFDescriptorKey id)
        {
            int typeId = id.getTypeId();
            int? domainHashCode = id.getDomainHashCode();

            if (typeId > 0 && typeId < cacheByTypeAndDomain.Length)
            {
                XDFDescriptor[] entries = cacheByTypeAndDomain[typeId];
                if (entries != null)
                {
                    foreach (XDFDescriptor entry in entries)
                    {
                        if (entry != null)
                        {
                            if (domainHashCode == null || domainHashCode.Equals(entry.getClassKey().getDomainHashCode()))
                            {
                                return entry;
                            }
                        }
                    }
                }
            }
            else if (typeId < 0)
            {
                throw new System.Exception("Internal error - typeId is invalid: typeId=" + id.getTypeId());
            }
            return null;
        }

        /**
         * Get a descriptor based on the built in type id - returns the
         * first entry.
         */
        public XDFDescriptor getBuiltInTypeDescriptorFromID(int id)
        {
            // Takes cell 0 with no domain check, so it returns null once a row has been emptied.
            if (id > 0 && id < cacheByTypeAndDomain.Length && cacheByTypeAndDomain[id] != null)
            {
                return cacheByTypeAndDomain[id][0];
            }
            return null;
        }


        public XDFDescriptor getDescriptor(String className)
        {
            if (className != null && cacheByClassName.ContainsKey(className))
            {
                return cacheByClassName[className];
            }

            return null;
        }

        /// <summary>
        /// Unlike the string overload, which checks for null, a null Type here makes ContainsKey
        /// throw ArgumentNullException.
        /// </summary>
        public XDFDescriptor getDescriptor(Type clazz)
        {
            if (cacheByClass.ContainsKey(clazz))
            {
                return cacheByClass[clazz];
            }

            return null;
        }

        /**
         * This is very slow O(n) - should be in a preloaded cache
         * but currently is not needed.
         */
        public XDFDescriptor getDescriptorByClassAlias(String classAlias)
        {
            // Scans the name dictionary and then the Type dictionary, returning the first
            // descriptor whose ClassAlias equals the argument. Dictionary enumeration order is not
            // defined, so when aliases repeat, which descriptor is returned is unspecified.
            foreach (var entry in cacheByClassName.Keys)
            {
                var desc = cacheByClassName[entry];
                if (desc.ClassAlias.Equals(classAlias))
                {
                    return desc;
                }
            }

            foreach (var entry in cacheByClass.Keys)
            {
                var desc = cacheByClass[entry];
                if (desc.ClassAlias.Equals(classAlias))
                {
                    return desc;
                }
            }

            return null;
        }

        public void dumpCacheForDebug(StringBuilder builder)
        {
            builder.Append("Local cache types\n");
            builder.Append("-----------------\n");
            // Appends each descriptor's ToString in id order, then domain-array order, with no
            // separator between entries.
            for (int i = 0; i < cacheByTypeAndDomain.Length; i++)
            {
                XDFDescriptor[] descriptors = cacheByTypeAndDomain[i];
                if (descriptors != null)
                {
                    for (int j = 0; j < descriptors.Length; j++)
                    {
                        XDFDescriptor descriptor = descriptors[j];
                        if (descriptor != null)
                        {
                            builder.Append(descriptor.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looser than the key-based overload: the first non-null entry is returned if either the
        /// entry's or the caller's domain hash code is null, or if the two are equal.
        /// </summary>
        public XDFDescriptor getDescriptorFromID(int classId, int? domainHashCode)
        {
            if (classId > 0 && classId < cacheByTypeAndDomain.Length && cacheByTypeAndDomain[classId] != null)
            {
                for (int i = 0; i < cacheByTypeAndDomain[classId].Length; i++)
                {
                    XDFDescriptor entry = cacheByTypeAndDomain[classId][i];
                    if (entry != null)
                    {
                        int? entryDomainHashCode = entry.getClassKey().getDomainHashCode();
                        if (entryDomainHashCode == null || domainHashCode == null || domainHashCode.Equals(entryDomainHashCode))
                        {
                            return entry;
                        }
                    }
                }
            }
            return null;

        }

        public List<XDFDescriptor> getAllUserDescriptorsForDebug()
        {
            List<XDFDescriptor> items = new List<XDFDescriptor>();
            // Collects every non-null descriptor from index 70 upward, skipping the same reserved
            // ranges that removeAllUserDefinedTypes skips.
            for (int i = 70; i < cacheByTypeAndDomain.Length; i++)
            {
                if (cacheByTypeAndDomain[i] != null)
                {
                    // skip reserved ranges
                    bool skip = false;
                    foreach (int[] range in SerializerFactory.reservedRange)
                    {
                        if (i >= range[SerializerFactory.START_TYPE_INDEX] && i <= range[SerializerFactory.END_TYPE_INDEX])
                        {
                            skip = true;
                            break;
                        }
                    }
                    if (skip)
                    {
                        continue;
                    }

                    foreach (XDFDescriptor desc in cacheByTypeAndDomain[i])
                    {
                        if (desc != null)
                        {
                            items.Add(desc);
                        }
                    }
                }
            }

            return items;
        }
	}
}
