/*
 * Finds or builds serialization descriptors for .NET types during one generation pass. Each lookup
 * checks the shared read-only cache first, then this context's own temporary cache. Only after
 * both miss does it build a descriptor, either by reflecting over the type or by parsing protobuf
 * metadata read from the global descriptor map. Each descriptor built here is put in the temporary
 * cache and recorded in newDescriptors so the caller can collect what this pass produced.
 * Generated class ids come from a per-context counter, and both the counter and reflective
 * generation lock on the context instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBM.Ws.Caching.Logging;
using System.Reflection;
using com.ibm.ws.xs.xio.protobuf;
using System.IO;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using System.Runtime.CompilerServices;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// One instance covers one generation pass. Its temporary cache and new-descriptor list grow as
    /// types are resolved and are never cleared here.
    /// </summary>
    class DescriptorGenerationContext
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "DescriptorGenerationContext");

        public DescriptorGenerationContext(SerializerFactory factory, ReadOnlyDescriptorCache globalReadOnlyCache)
        {
            // Each context gets its own cache, so descriptors built in this pass are invisible to
            // other contexts until the caller publishes them.
            tempCacheForThisGeneration = new DescriptorCache();
            tempCacheForThisGeneration.init();

            // When no global cache is given the field stays null, and every lookup below then
            // skips straight to the temporary cache.
            if (globalReadOnlyCache != null)
            {
                readOnlyDescriptorCache = globalReadOnlyCache;
            }

            this.serializerFactory = factory;
        }
        
        /// <summary>
        /// Lets a caller turn off reads of the global descriptor map; getDescriptorFromGlobalMap
        /// then returns null for any key not already cached locally.
        /// </summary>
        public DescriptorGenerationContext(SerializerFactory factory, ReadOnlyDescriptorCache globalReadOnlyCache, bool globalCacheOnline) : this(factory, globalReadOnlyCache)
        {
            this.globalCacheOnline = globalCacheOnline;
        }


        /// <summary>
        /// Synchronized locks on this context. generateDescriptor already holds that lock when it
        /// calls here, and the lock is re-entrant, so the nested call does not block.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private int getNextClassId()
        {
            // Post-increment hands out the current value and then advances it, so the first id is
            // Int32.MinValue, the second Int32.MinValue + 1, and so on.
            return nextClassId++;
        }

        /// <summary>
        /// Get the serialization descriptor for a class while either using the cached copy
        /// or generating the descriptor on the fly.
        /// </summary>
        public XDFDescriptor getDescriptor(Type objectClass)
        {
            // The lookup order matters: a descriptor in the shared read-only cache wins over a
            // local one, and a new descriptor is generated only when both caches miss.
            XDFDescriptor xdfd = null;
            if (readOnlyDescriptorCache != null)
            {
                xdfd = readOnlyDescriptorCache.getDescriptor(objectClass);
            }

            if (xdfd == null)
            {
                xdfd = tempCacheForThisGeneration.getDescriptor(objectClass);
                if (xdfd == null)
                {
                    xdfd = generateDescriptor(objectClass);
                }
            }
            return xdfd;
        }


        /// <summary>
        /// Locks on this context, so two threads cannot run reflective generation on the same
        /// context at once. The method does not check the caches again itself, so callers reach it
        /// through getDescriptor.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private XDFDescriptor generateDescriptor(Type objectClass)
        {
            logger.Debug("generateDescriptor: Generate the descriptor for " + objectClass.FullName);

            Type objClass = objectClass;
            string className = objClass.FullName;


            // A generated descriptor's key pairs the next local class id with a domain hash of 0.
            XDFDescriptorKey classId = SerializerFactory.createXDFDescriptorKey(getNextClassId(), 0);
            XDFDescriptor xdfd = new XDFDescriptor(this, serializerFactory, classId, objectClass, null, false);
            // The descriptor is recorded before its fields are read. The catch block below takes
            // it back out of the temporary cache, but it stays in this list.
            newDescriptors.Add(xdfd);

            // Registering before the field walk means any getDescriptor call for this same type
            // made during the walk finds this in-progress descriptor instead of generating a
            // second one.
            tempCacheForThisGeneration.addDescriptor(className, xdfd);

            try
            {
                // Fields are walked only for the JAVA serialization format. Any other format
                // leaves the descriptor with no fields added here.
                if ((int)xdfd.SerializationFormat == (int)com.ibm.ws.xs.xio.protobuf.SerializationFormat.JAVA)
                {
                    //start the field id at 1
                    //0 is reserved for the XDFDescriptor itself
                    int fieldId = 1;
                    // Walks from the type itself up through each BaseType until Object or null.
                    // Because the binding flags include DeclaredOnly, each level adds only its own
                    // fields. Field ids run across levels: if B derives from A, B declares x and y
                    // and A declares z, then x and y get 1 and 2 and z gets 3.
                    while (objectClass != null && !objectClass.Equals(typeof(Object)))
                    {
                        // A Nullable<T> is replaced by T, so the fields read come from T.
                        Type nullableType = Nullable.GetUnderlyingType(objectClass);
                        if (nullableType != null)
                        {
                            objectClass = nullableType;
                        }
                        string classAlias = null;
                        // The alias is read per level without inheritance, so each class in the
                        // chain can have its own alias. It is passed to the fields declared at
                        // that level.
                        ClassAliasAttribute[] attrArray = (ClassAliasAttribute[])objectClass.GetCustomAttributes(typeof(ClassAliasAttribute), false);
                        if (attrArray.Length > 0)
                        {
                            classAlias = attrArray[0].Alias;
                            // An alias attribute whose value is null or only whitespace is
                            // rejected with a GridException, after the error is logged.
                            if (classAlias == null || "".Equals(classAlias.Trim()))
                            {
                                GridException e = new GridException(Messages.getMsg("XDF_CLASS_ALIAS_EMPTY_STRING_CWOBJ6325", className));
                                logger.Error("XDF_CLASS_ALIAS_EMPTY_STRING_CWOBJ6325", className);
                                throw e;
                            }
                        }

                        // fieldBindingFlags selects public and non-public instance fields declared
                        // at this level only.
                        FieldInfo[] fieldInfoArray = objectClass.GetFields(fieldBindingFlags);
                        for (int i = 0; i < fieldInfoArray.Length; i++)
                        {
                            // Skipped fields do not use up an id; fieldId advances only for fields
                            // that are serialized.
                            if (!checkFieldsForNonSerializedAttribute(fieldInfoArray[i]))
                            {
                                XDFField xdfField = new XDFField(this, xdfd, fieldId, objectClass, classAlias, fieldInfoArray[i]);
                                xdfd.addField(fieldId, xdfField);

                                // Fields carrying one or more PartitionKeyAttribute entries have
                                // all of them collected and handed to PartitionInfo along with the
                                // new field.
                                int numExpectedKeyPaths = fieldInfoArray[i].GetCustomAttributes(typeof(PartitionKeyAttribute), false).Count(); 
                                if(numExpectedKeyPaths > 0)
                                {
                                    List<PartitionKeyAttribute> attributes = new List<PartitionKeyAttribute>(); 
                                    foreach (System.Attribute attribute in fieldInfoArray[i].GetCustomAttributes(typeof(PartitionKeyAttribute), false))
                                    {
                                        PartitionKeyAttribute keyAttr = (PartitionKeyAttribute)attribute;
                                        attributes.Add(keyAttr); 
                                    }
                                    PartitionInfo.processPartitionKeyAnnotation(xdfField, attributes);
                                }

                                fieldId++;
                            }
                        }

                        // BaseType of Object is null, which also ends the loop for types with no
                        // base.
                        objectClass = objectClass.BaseType;
                    }
                }

                #region 'self-reference'
                //If this class is an array of other objects, we're going to need to make sure we have a serializer for those objects too.
                if (xdfd.isArray() && xdfd.getNumArrayDimensions() > 1)
                {
                    try
                    {
                        // This block runs only for arrays with more than one dimension. It
                        // resolves the element type's descriptor too, so that descriptor exists
                        // before this one is used; a failure is logged and rethrown to the outer
                        // handler.
                        Type elementType = objClass.GetElementType();
                        if (elementType != null)
                        {
                            getDescriptor(elementType);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Debug("generateDescriptor encountered an exception while processing the element of type " + objectClass.FullName + ".  Exception=" + e.Message);
                        throw;
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                // On any failure the half-built descriptor is removed from the temporary cache
                // under its class name before the exception is rethrown, so a later lookup will
                // try generation again.
                tempCacheForThisGeneration.removeDescriptor(objClass.FullName, xdfd);
                logger.Error("XDF_ERROR_INITIALIZING_CSHARP_FIELDS_CWOBJ6345");
                throw;
            }

            logger.Debug("generateDescriptor: Descriptor generated " + xdfd.ToString());
            return xdfd;
        }


        /// <summary>
        /// Shared by reflective generation and by the field lookup in
        /// createDescriptorFromProtoMetadata, so both see the same set of fields for a type.
        /// </summary>
        public static BindingFlags fieldBindingFlags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /**
         * Returns the XDFDescriptor for an object already resolved and generated as part of the cache.
         * (e.g. the field serializer for a well defined type such as MapIndex)
         */
        public XDFDescriptor getGeneratedDescriptor(Type clazz)
        {
            // Same cache order as getDescriptor, but this method never generates: it returns null
            // when neither cache holds the type.
            XDFDescriptor xdfd = null;

            if (readOnlyDescriptorCache != null)
            {
                xdfd = readOnlyDescriptorCache.getDescriptor(clazz);
            }

            if (xdfd == null)
            {
                xdfd = tempCacheForThisGeneration.getDescriptor(clazz);
            }
            return xdfd;
        }


        /// <summary>
        /// Returns true when the field must be skipped, meaning it carries NonSerializedAttribute
        /// or TransientAttribute. Attributes are read with inherit set to true.
        /// </summary>
        private bool checkFieldsForNonSerializedAttribute(FieldInfo field)
        {
            object[] attrList = field.GetCustomAttributes(true);
            for (int i = 0; i < attrList.Length; i++)
            {
                if (attrList[i] is NonSerializedAttribute)
                {
                    return true;
                }
                if (attrList[i] is TransientAttribute)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Create a descriptor from a proto metadata description sent from a java server.
        /// </summary>
        /// <param name="proto"></param>
        public XDFDescriptor createDescriptorFromProtoMetadata(XDFDescriptorProto proto)
        {
            // The entry log converts the whole proto to bytes and renders them as a string before
            // logging.
            logger.Entry("createDescriptorFromProtoMetadata \n" + IBM.Ws.Caching.Utils.ByteArray.ToString(proto.ToByteArray()));

            // The key is built from the proto's own descriptor id and domain hash, so it matches
            // the key under which the server stored the metadata.
            XDFDescriptorKey key = SerializerFactory.createXDFDescriptorKey(proto.DescriptorId, proto.DomainHashCode);

            XDFDescriptor typeInfo = new XDFDescriptor(serializerFactory, key, proto, this);
            //try to resolve the class type
            //We should only honor the assembly qualified name only if it specifically for the key type (i.e. the field type == original specified type for the descriptor)

            Type implType = null;
            // Type resolution is tried in order until one step yields a type. The alias is looked
            // up only when it differs from the class name, then the assembly-qualified name, then
            // the alias through Type.GetType, then the factory's name lookup.
            try
            {
                if (!typeInfo.ClassAlias.Equals(typeInfo.ClassName))
                {
                    implType = serializerFactory.resolveClassByAlias(typeInfo.ClassAlias, null);
                }

                if (implType == null && typeInfo.AssemblyName != null)
                {
                    implType = Type.GetType(typeInfo.AssemblyName);
                }

                if (implType == null)
                {
                    implType = Type.GetType(typeInfo.ClassAlias);
                }

                if (implType == null)
                {
                    implType = serializerFactory.resolveClassByName(typeInfo.ClassAlias, null);
                    if (implType == null)
                    {
                        logger.Debug("createDescriptorFromProtoMetadata: was not able to resolve the type " + typeInfo.ClassAlias);
                    }
                }

            }
            catch (Exception e)
            {
                // A resolution exception is logged and swallowed. The descriptor is still built,
                // and its Type keeps whatever its constructor set.
                logger.Debug("failed to resolve the class " + proto.ClassName + e.Message);

            }
            if (implType != null) typeInfo.Type = implType;

            // The descriptor is registered before its fields are processed, so descriptors built
            // during field resolution can be recorded alongside it in this pass.
            tempCacheForThisGeneration.addDescriptor(typeInfo.ClassName, typeInfo);
            newDescriptors.Add(typeInfo);

            //now process the fields
            try
            {
                foreach (XDFDescriptorFieldProto f in proto.FieldsList)
                {
                    int fieldDescId = f.DescriptorId;
                    // A field's domain hash comes from the field if it has one, otherwise from the
                    // descriptor, and otherwise stays null.
                    int? domainHashCode = null;
                    if (f.HasFieldDomainHashCode)
                    {
                        domainHashCode = f.FieldDomainHashCode;
                    }
                    else if (proto.HasDomainHashCode)
                    {
                        domainHashCode = proto.DomainHashCode;
                    }

                    XDFDescriptor fieldType = null;
                    XDFDescriptorKey fieldDescKey;
                    // Ids above TypeId.MAX_TYPEID are user types looked up in the global map,
                    // which may call this method again for the field's own metadata. Lower ids are
                    // built-in types, keyed with a null domain hash and found only in the local
                    // caches.
                    if (fieldDescId > (int)TypeId.MAX_TYPEID)
                    {
                        fieldDescKey = SerializerFactory.createXDFDescriptorKey(fieldDescId, domainHashCode);

                        fieldType = getDescriptorFromGlobalMap(fieldDescKey);
                    }
                    else
                    {
                        fieldDescKey = SerializerFactory.createXDFDescriptorKey(fieldDescId, null);

                        fieldType = getGeneratedDescriptor(fieldDescKey);

                        //If this is actually a generic collection, 
                        //we want to keep the type of the collection of our data.

                        if (this.isListType((TypeId)fieldDescId))
                        {
                            // For list-like built-in ids, when the local class was resolved, the
                            // field of the same name is looked up on it. If that field's declared
                            // type differs from the built-in descriptor's type, the descriptor for
                            // the declared type is used instead, so the concrete collection type
                            // is kept.
                            if (implType != null)
                            {
                                FieldInfo finfo = implType.GetField(f.Name, fieldBindingFlags);
                                if (finfo != null && finfo.FieldType != fieldType.Type)
                                {
                                    fieldType = serializerFactory.getDescriptor(finfo.FieldType);
                                }
                            }
                        }
                    }

                    XDFField field = new XDFField(typeInfo, f, fieldDescKey, fieldType);
                    typeInfo.addField(f.FieldId, field);
                }
            }
            catch (Exception e)
            {
                // On failure the descriptor is removed from both the temporary cache and
                // newDescriptors. The cause's message is kept in the new IOException, but the
                // original exception is not attached.
                tempCacheForThisGeneration.removeDescriptor(typeInfo.ClassName, typeInfo);
                newDescriptors.Remove(typeInfo);

                throw new System.IO.IOException("createDescriptor failed for " + typeInfo.ClassName + ". Exception=" + e.Message);

            }

            logger.Exit("createDescriptorFromProtoMetadata " + (typeInfo != null ? "\n " + typeInfo.ToString() : "null"));
            return typeInfo;
        }

        /// <summary>
        /// True only for the six collection type ids listed; every other id returns false.
        /// </summary>
        private bool isListType(TypeId fieldTypeId)
        {
            switch (fieldTypeId)
            {
                case TypeId.LIST:
                case TypeId.LINKEDLIST:
                case TypeId.STACK:
                case TypeId.HASHMAP:
                case TypeId.VECTOR:
                case TypeId.ARRAYLIST:
                    return true;
            }
            return false;
        }

        /**
         * Returns the XDFDescriptor for an object already resolved and generated as part of the cache.
         * (e.g. the field serializer for a well defined type such as MapIndex)
         */
        public XDFDescriptor getGeneratedDescriptor(XDFDescriptorKey key)
        {
            // Key-based counterpart of getGeneratedDescriptor(Type), with the same read-only-first
            // order and no generation.
            XDFDescriptor xdfd = null;

            if (readOnlyDescriptorCache != null)
            {
                xdfd = readOnlyDescriptorCache.getDescriptorFromID(key);
            }

            if (xdfd == null)
            {
                xdfd = tempCacheForThisGeneration.getDescriptorFromID(key);
            }

            return xdfd;
        }


        /// <summary>
        /// This method resolves the type info for a given class id in the global 
        /// descriptor cache.  If any of the global entries
        /// were themselves instantiated as part of the deserialization process for this XDFDescriptor,
        /// the method will return the instance we created locally.  Otherwise, the descriptor is
        /// retrieved and cached in this context.
        /// </summary>
        /// <param name="globalClassId"></param>
        public XDFDescriptor getDescriptorFromGlobalMap(XDFDescriptorKey globalClassId)
        {
            logger.Entry("getDescriptorFromGlobalMap classid=" + globalClassId.ToString());

            // Local caches are checked first, so a descriptor already rebuilt in this pass is
            // returned as the same instance.
            XDFDescriptor xdfd = getGeneratedDescriptor(globalClassId);

            if (xdfd != null)
            {
                return xdfd;
            }

            // When the global cache is marked offline, an unknown key returns null without trying
            // a remote read.
            if (!globalCacheOnline)
            {
                return null;
            }

            if (serializerFactory.getMetadataObjectGrid() != null)
            {
                Session s = null;
                try
                {
                    s = serializerFactory.getInternalSession();
                    // The internal session is set to isolation level 2 before the descriptor map
                    // is read.
                    s.setTransactionIsolation(2);
                    ObjectMap catalogMap = s.getMap(Constants.XDF_DESCRIPTOR_CACHE_MAP);
                    // The map holds serialized XDFDescriptorProto bytes keyed by the descriptor
                    // key.
                    byte[] protoBytes = (byte[])catalogMap.get<byte[]>(globalClassId);
                    if (protoBytes != null)
                    {
                        XDFDescriptorProto proto = XDFDescriptorProto.ParseFrom(protoBytes);
                        // The parsed metadata is rebuilt through
                        // createDescriptorFromProtoMetadata, which also adds it to this context's
                        // caches. The raw bytes are then kept on the descriptor.
                        xdfd = createDescriptorFromProtoMetadata(proto);
                        //cache the proto bytes
                        xdfd.storeProtoBytes(protoBytes);
                    }
                    else
                    {
                        // A missing entry is not an error here: it is logged and the method
                        // returns null.
                        logger.Debug("getDescriptorFromGlobalMap: cannot find the metadata for class ID=" + globalClassId.ToString());
                        xdfd = null;
                    }
                }
                catch (Exception e)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getDescriptorFromGlobalMap Exception" + e.Message);
                        logger.Debug(e.StackTrace);
                    }
                    // Any failure while reading, parsing or rebuilding is rethrown as an
                    // IOException that carries the key and the cause.
                    string msg = Messages.getMsg("XDF_TYPEID_FAILED_TO_RESOLVE_CLASS_CWOBJ6328", globalClassId, e.Message);
                    throw new IOException(msg, e);

                }
            }
            else
            {
                // Without a metadata grid the lookup cannot run; an error is logged and null is
                // returned, not thrown.
                String errMessage = Messages.getMsg("OBJECTGRID_NULL_COULD_NOT_LOOKUP_CLASS_NAME_CWOBJ6323", globalClassId);
                logger.Error(errMessage);
            }

            logger.Exit("getDescriptorFromGlobalMap " + (xdfd != null ? "\n" + xdfd.ToString() : "null"));
            return xdfd;
        }


        /// <summary>
        /// Holds both descriptors generated by reflection and those rebuilt from proto metadata in
        /// this pass.
        /// </summary>
        private DescriptorCache tempCacheForThisGeneration;
        /// <summary>
        /// Null when the constructor got no global cache.
        /// </summary>
        private ReadOnlyDescriptorCache readOnlyDescriptorCache;
        private SerializerFactory serializerFactory;

        /// <summary>
        /// Every descriptor created through this context is appended here. Removal happens only
        /// when rebuilding from proto metadata fails.
        /// </summary>
        private List<XDFDescriptor> newDescriptors = new List<XDFDescriptor>();


        /// <summary>
        /// Returns the live list itself, so descriptors added after this call also appear in the
        /// caller's reference.
        /// </summary>
        public List<XDFDescriptor> getNewDescriptors()
        {
            return newDescriptors;
        }

        /// <summary>
        /// Defaults to true; only the three-argument constructor changes it.
        /// </summary>
        private bool globalCacheOnline = true;

        /// <summary>
        /// Starts at the lowest int and counts upward, one per reflectively generated descriptor.
        /// </summary>
        private int nextClassId = Int32.MinValue;


    }
}
