using System;
using System.Collections.Generic;
using System.IO;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Logging;
using com.ibm.ws.xs.xio.protobuf;
using com.ibm.veltanor.objectgrid.security.plugins.builtins;


namespace IBM.Ws.Caching.Xio
{

    /// <summary>
    /// Standalone serializer that keeps its own descriptor cache and keeps local type ids in step
    /// with descriptor metadata exchanged with the server as protobuf descriptor sets.
    /// </summary>
    internal class StandaloneXDFSerializerImpl : SerializerFactory, StandaloneXDFSerializer
    {

        private static readonly ClientLogger logger = ClientLogger
                .GetClientLogger("Client.Xdf", "StandaloneXDFSerializerImpl");
        private StandaloneDescriptorCache standaloneCache;

        private XDFKeySerializerPlugin plugin;

        public class AdditionalBuiltinComplexTypes
        {
         public XDFDescriptorKey classKey;
        public string typeName;
        
        }
        /// <summary>
        /// Complex types given fixed class keys instead of ids assigned in order of first use, so
        /// both sides agree on them.
        /// </summary>
        public static AdditionalBuiltinComplexTypes[] additionalBuiltinTypesArray = new AdditionalBuiltinComplexTypes[] {
             
        new AdditionalBuiltinComplexTypes()
                {
                    classKey = SerializerFactory.createXDFDescriptorKey(130,0),

                    //UserPasswordCredential class,
                    typeName = "com.ibm.veltanor.objectgrid.security.plugins.builtins.UserPasswordCredential"
                }
        };



        public StandaloneXDFSerializerImpl()
            : base(new StandaloneDescriptorCache())
        {
            // The base constructor stores the cache it was given; this cast relies on it being the
            // StandaloneDescriptorCache passed just above.
            standaloneCache = (StandaloneDescriptorCache)cache;
            plugin = new XDFKeySerializerPlugin(this);
            plugin.initialize();
            // Predefined types must be registered after the plugin exists, because resolving and
            // finalizing them goes through this serializer.
            addPredefinedTypes();
        }

        /// <summary>
        /// Serializes the object and returns, alongside the bytes, protobuf metadata only for
        /// descriptors created by this call; the metadata is null when no new type was seen.
        /// </summary>
        public XDFSerializedValue serializeAndGetMetadata(object objectToSerialize)
        {
            XsDataOutputStream outputStream = new XsByteArrayInlineOutputStream();
            // Snapshot of the next type id before serializing; any id at or above it after the
            // call belongs to a descriptor created during serialization.
            int nextTypeIDAssigned = nextTypeToBeAssignedWithoutGlobalCache();

            outputStream.setPosition(0);
            plugin.serializeDataObject(null /*reuseObj*/, objectToSerialize, outputStream);
            byte[] data = outputStream.toByteArray();

            byte[] protoMetadata = null;
            int nextTypeNumber = nextTypeToBeAssignedWithoutGlobalCache();

            // Example: ids 5 before and 8 after means descriptors 5, 6 and 7 were created and are
            // exported here.
            if (nextTypeNumber > nextTypeIDAssigned)
            {
                // we need to dump the metadata for the created descriptors
                XDFDescriptorSetProto.Builder builder = XDFDescriptorSetProto.CreateBuilder();

                for (int i = nextTypeIDAssigned; i < nextTypeNumber; i++)
                {
                    XDFDescriptor descriptor = standaloneCache.getDescriptorFromID(
                        i, 0);
                    XDFDescriptorProto descProto = generateProtoDescriptorFromDescriptor(descriptor);
                    builder.AddDescriptor(descProto);
                }

                protoMetadata = builder.Build().ToByteArray();
            }
            return new XDFSerializedValueImpl(data, protoMetadata);
        }

        /// <summary>
        /// Reconciles local descriptors with the server's; a null argument does nothing.
        /// </summary>
        public void processServerMetadata(byte[] serverProtoData)
        {

            if (serverProtoData != null)
            {

                XDFDescriptorSetProto protoBuf = XDFDescriptorSetProto
                        .ParseFrom(serverProtoData);

                DescriptorGenerationContext refCtx = new DescriptorGenerationContext(
                        this, null, false);

                foreach (XDFDescriptorProto descProto in protoBuf.DescriptorList)
                {

                    refCtx.createDescriptorFromProtoMetadata(descProto);
                }

                finalizeDescriptors(refCtx);

                // Set when any server descriptor disagrees with the client descriptor under the
                // same type id and domain hash.
                bool mergeCompatibleList = false;
                foreach (XDFDescriptor serverRefDesc in refCtx.getNewDescriptors())
                {
                    XDFDescriptorKey classKey = serverRefDesc.getClassKey();

                    XDFDescriptor thisClientDesc = standaloneCache
                            .getDescriptorFromID(classKey.getTypeId(), classKey
                                    .getDomainHashCode());

                    // This assumes the client cache holds a descriptor for every type id the
                    // server sends.
                    if (!thisClientDesc.isCompatibleWith(serverRefDesc))
                    {
                        mergeCompatibleList = true;
                    }
                }

                // On a mismatch, local ids are reassigned against a cache built only from the
                // server descriptors, and client-only descriptors are carried over before the
                // whole set replaces the cached one.
                if (mergeCompatibleList)
                {
                    StandaloneDescriptorCache serverDescCache = new StandaloneDescriptorCache();
                    serverDescCache.init();

                    foreach (XDFDescriptor serverDesc in refCtx.getNewDescriptors())
                    {
                        serverDescCache.addDescriptor(serverDesc.ClassName,
                                serverDesc);
                    }
                    refCtx = new DescriptorGenerationContext(
                            this, serverDescCache, false);

                    // start assigning local ids
                    assignLocalTypeIds(refCtx);
                    foreach (XDFDescriptor desc in standaloneCache.getAllUserCacheEntries())
                    {
                        // make sure that the client's Descriptor has all the
                        // attribute
                        // edge information needed
                        XDFDescriptor localDescriptor = getMatchingDescriptorFromCache(desc,
                            serverDescCache);

                        // A client descriptor missing from the server set is regenerated from its
                        // type when one is known, otherwise copied as is.
                        if (localDescriptor == null)
                        {
                            // not found in the server list, copy the client
                            // descriptor
                            if (desc.Type != null)
                            {
                                refCtx.getDescriptor(desc.Type);
                            }
                            else
                            {
                                refCtx.getNewDescriptors().Add(desc);
                            }
                        }
                    }

                    // ok, let's finalize the new descriptors now
                    finalizeDescriptors(refCtx);
                    // ok, now we have to replace the whole chunk of standalone
                    // descriptors
                    addDescriptorsToCache(refCtx);
                }
            }
        }

        /// <summary>
        /// Without proto metadata the bytes are read with the current type ids; with it they are
        /// read in a separate serializer so the sender's ids can be checked against ours.
        /// </summary>
        public XDFSerializedValue deserializeObject(byte[] serializedData,
        byte[] protoData)
        {
            XDFSerializedValue val;

            if (protoData == null)
            {
                object o = (object)plugin.inflateDataObject<object>(null, new XsByteArrayInputStream(
                                serializedData));
                val = new XDFSerializedValueImpl(o);

                return val;
            }

            /*
            * Ok, we have to assert that all the type ids we have are consistent
            * with the type ids used on the server side. We can't trust the
            * ordering itself, in the sense that the client and server may have
            * different ordering based on application variables, but we can
            * definitely trust the relationships between the classes as defined
            * by type II relationships,
            */

            StandaloneXDFSerializerImpl tmpDeserializer = new StandaloneXDFSerializerImpl();
            // ok, first let's resolve the class we need in the new context,
            // when serialization is called in the new deserializing context, the
            // new type ids will be generated and we can do consistency checks
            // with our existing type ids

            val = tmpDeserializer
                    .deserializeInNewContext<object>(this, serializedData, protoData);
            // ok, now let's run the standalone tests and see if things are
            // consistent from a type id standpoint
            List<XDFDescriptor> replaceableDescriptors = new List<XDFDescriptor>();
            List<XDFDescriptor> unknownDescriptors = new List<XDFDescriptor>();

            StandaloneDescriptorCache cache = this.standaloneCache;
            StandaloneDescriptorCache tmpCache = tmpDeserializer.standaloneCache;

            // Each descriptor the temporary context produced is sorted: identical ones are
            // ignored, compatible ones are merged, and the rest must be regenerated locally.
            foreach (XDFDescriptor desc in tmpCache.getAllUserCacheEntries())
            {
                bool idAssigned = false;
                // let's first see if we have something compatible in our own cache
                XDFDescriptor localDesc = getMatchingDescriptorFromCache(desc,
                    cache);

                if (localDesc != null)
                {
                    if (!localDesc.Equals(desc))
                    {
                        // only bother processing when they are not the same
                        // ok, does this have a compatible relaion to our local
                        // descriptor, preventing the need to adjust the new
                        // descriptors being used
                        if (localDesc.isCompatibleWith(desc))
                        {
                            // ok, we now need to merge any id references in the
                            // localDesc with the new one
                            idAssigned = mergeNewDescriptorIntoExisting(desc,
                                localDesc);

                            // if we had to actually change the local desc, we
                            // want
                            // to report it back to the serializing process as
                            // the primary process still holds the original version.
                            if (idAssigned)
                            {
                                // Merged descriptors are returned in the metadata so the
                                // serializing side can update its copy.
                                replaceableDescriptors.Add(localDesc);
                            }
                        }
                        else
                        {
                            // report the descriptor back as needing to have its Ids
                            // changed on the serializaing side. Better to change it
                            // at that time
                            unknownDescriptors.Add(desc);
                        }
                    }
                }
                else
                {
                    // hmm. find it in our own cache, for now will just add to the
                    // list
                    // of known descriptors, where we will throw an exception later
                    // given we have no access to anything locally of that type.
                    unknownDescriptors.Add(desc);
                }
            }
            // ok, let's go ahead building the descriptors with new ids we
            // potentially reassigned
            if (unknownDescriptors.Count > 0)
            {
                // Regenerates unknown descriptors from local types, checked against this cache; a
                // type that cannot be resolved locally aborts the deserialization.
                DescriptorGenerationContext ctx = new DescriptorGenerationContext(
                        tmpDeserializer, cache, false);
                foreach (XDFDescriptor unkDesc in unknownDescriptors)
                {
                    System.Type nextType = unkDesc.Type;

                    if (nextType != null)
                    {
                        ctx.getDescriptor(nextType);
                    }
                    else
                    {
                        throw new IOException("The local class '" + unkDesc.ClassName
                                + "' could not be found");
                    }
                }

                // Ids must be assigned before finalizing, then the descriptors are added to the
                // cache.
                assignLocalTypeIds(ctx);
                finalizeDescriptors(ctx);
                addDescriptorsToCache(ctx);
                foreach (XDFDescriptor desc in ctx.getNewDescriptors())
                {
                    replaceableDescriptors.Add(desc);
                }
            }

            // ok, we still need to produce a new protoBuffer, because of the
            // mappings of new values
            if (replaceableDescriptors.Count > 0)
            {

                XDFDescriptorSetProto.Builder xDescSetBuilder = XDFDescriptorSetProto
                        .CreateBuilder();
                foreach (XDFDescriptor newDesc in replaceableDescriptors)
                {
                    XDFDescriptorProto descProto = generateProtoDescriptorFromDescriptor(newDesc);
                    xDescSetBuilder.AddDescriptor(descProto);
                }

                val = new XDFSerializedValueImpl(val.getObject(), xDescSetBuilder
                        .Build().ToByteArray());
            }

            return val;
        }

        /// <summary>
        /// Runs on a fresh serializer: loads the sender's descriptors into its cache first so the
        /// new plugin reads the bytes with the sender's type ids.
        /// </summary>
        private XDFSerializedValue deserializeInNewContext<TValue>(
                StandaloneXDFSerializerImpl existingContext, byte[] serializedData,
            byte[] protoData)
        {


            DescriptorGenerationContext refCtx = new DescriptorGenerationContext(
                    this, null, false);
            XDFDescriptorSetProto protoBuf = XDFDescriptorSetProto
                    .ParseFrom(protoData);

            foreach (XDFDescriptorProto descProto in protoBuf.DescriptorList)
            {
                refCtx.createDescriptorFromProtoMetadata(descProto);
            }

            finalizeDescriptors(refCtx);
            addDescriptorsToCache(refCtx);

            XsDataInputStream inputStream = new XsByteArrayInputStream(serializedData);
            XDFKeySerializerPlugin tempKeySerializerPlugin = new XDFKeySerializerPlugin(
                    this);

            tempKeySerializerPlugin.initialize();

            TValue valObj = (TValue)tempKeySerializerPlugin.inflateDataObject<TValue>(null,
                inputStream);

            return new XDFSerializedValueImpl(valObj);
        }

        /// <summary>
        /// Looks up by runtime type first, then falls back to class name for descriptors with no
        /// resolved type.
        /// </summary>
        private XDFDescriptor getMatchingDescriptorFromCache(XDFDescriptor desc,
            DescriptorCache cacheToSearch)
        {
            XDFDescriptor localDescriptor = null;

            System.Type associatedType = desc.Type;

            if (associatedType != null)
            {
                localDescriptor = cacheToSearch.getDescriptor(associatedType);
            }

            if (localDescriptor == null)
            {
                localDescriptor = cacheToSearch.getDescriptor(desc.ClassName);
            }

            return localDescriptor;
        }

        /// <summary>
        /// Registers each built-in type that resolves locally under its fixed class key; types not
        /// found are only logged, while other failures are logged and rethrown.
        /// </summary>
        public void addPredefinedTypes()
        {
            try
            {
                DescriptorGenerationContext ctx = new DescriptorGenerationContext(
                        this, cache);

                foreach (AdditionalBuiltinComplexTypes builtinType in additionalBuiltinTypesArray)
                {
                    System.Type desClass = resolveClassByName(builtinType.typeName, null);

                    if (desClass != null)
                    {
                        XDFDescriptor desc = ctx.getDescriptor(desClass);

                        // The fixed key replaces the generated one before finalizing, so the cache
                        // stores the descriptor under the predefined id.
                        desc.updateClassKey(builtinType.classKey);
                        finalizeDescriptor(ctx, desc);
                        standaloneCache.addDescriptor(desc.ClassName, desc);
                    }
                    else
                    {
                        logger.Debug("Class was not found in the local environment : " + desClass);
                    }
                }
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error generating built-in types - " + e.Message);
                }
                throw;
            }
        }
    }
}
