using System;
using System.Collections.Generic;
using IBM.Ws.Caching.Utils;

using System.Collections;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{

    /// <summary>
    /// The .NET version of the HashSetSerializer
    /// In .net SortedSet, HashSet, and ISet are all native to the language, and so are used instead of BitSet
    /// </summary>
    class HashSetSerializer : XDFFieldSerializer
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "HashSetSerializer");

        protected XDFDescriptor xdfDesc;
        protected SerializerFactory serializerFactory;

        private ByteArrayComparator comparator = null;
         private System.Reflection.MethodInfo addMethod = null;

        public HashSetSerializer(XDFDescriptor xdfDescIn) : base()
        {
            xdfDesc = xdfDescIn;
            serializerFactory = xdfDescIn.getSerializerFactory();
            addMethod = xdfDescIn.Type.GetMethod("Add");
        }



        /// <summary>
        /// Wire layout: [fieldId if non-zero][classKey][refKey][int32 length][varint count][float
        /// loadFactor][threshold][elements]. The length is written last by seeking back to a 4-byte
        /// placeholder. It counts only the bytes after that placeholder, so skip can jump over the
        /// body.
        /// </summary>
        public override void serializeObject(int fieldId, object input, OutputContext context)
        {
            XsDataOutputStream stream = context.getOutputStream();

            // Write the Field Head Start of the collection
            if (fieldId != 0) stream.writeVarInt(fieldId);

            // Write the classKey
            context.writeClassKey(xdfDesc.getClassKey());

            // write the refKey
            if (context.serializeReference(input))
            {
                return;
            }

            // Write the object length placeholder
            int objectStart = stream.position();
            stream.setPosition(objectStart + 4);

            int count = 0;
            System.Collections.Generic.IEnumerable<object> dig;
            // The as-cast yields null for a non-generic enumerable, and GetType() on null throws,
            // which sends control to the fallback below. The fallback copies the items into a List
            // and counts them at the same time.
            try
            {
                dig = input as System.Collections.Generic.IEnumerable<object>;     
                dig.GetType();
            }
            catch (NullReferenceException)
            {
                System.Collections.IEnumerable ie = input as System.Collections.IEnumerable;
                if (ie != null)
                {
                    System.Collections.Generic.List<object>dig2 = new List<object>();
                    foreach (object thing in ie)
                    {
                        dig2.Add(thing);
                        count++;
                    }
                    dig = dig2;
                }
                else
                    throw new System.IO.IOException("Type conversion failed in HashSetSerializer - no basic type could be cast ");
            }

            // The fallback path has already counted. A truly empty set also lands here, and the
            // extra pass then finds zero again.
            if (count == 0)
            {
                foreach (object o in dig)
                {
                    count++;
                }
            }

            // Write the number of elements to the array list
            stream.writeVarInt(count);

            // if this list is an input to the hashlist calculation we write
            // space for the hashcode and then we need to read each
            // element (so it's just like running a get)
            if (context.isKeySerializerPlugin())
            {
                serializeHashSetInKey(dig, context);
            }
            else
            {
                // Reads private fields by name through reflection. When a type has no such field,
                // a zero placeholder is written instead.
                System.Reflection.FieldInfo objectLoadFactor =
                    dig.GetType().GetField("loadFactor",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (objectLoadFactor != null)
                {
                    float setLoadFactor = (float)objectLoadFactor.GetValue(dig);
                    stream.writeFloat(setLoadFactor);
                }
                else
                    stream.writeFloat(0);

                System.Reflection.FieldInfo objectThreshold =
                    dig.GetType().GetField("threshold",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                if (objectThreshold != null)
                {
                    // Different writes are possible here: a float when the field exists, a varint
                    // 0 when it does not. The reader always reads a varint.
                    float setThreshold = (float)objectThreshold.GetValue(dig);
                    stream.writeFloat(setThreshold);
                }
                else
                    stream.writeVarInt(0);

                // Now serialize all the elements of the collection
                XDFDescriptor previousDesc = null;
                foreach (object value in dig)
                {
                    if (value == null)
                    {
                        // Just write a 0 for the type classkey denoting null
                        stream.writeVarInt(0);
                    }
                    else
                    {
                        Type fieldType = value.GetType();
                        // The descriptor is cached across consecutive elements of the same type to
                        // avoid repeated lookups.
                        if (previousDesc == null || !(previousDesc.Type.Equals(fieldType)))
                            previousDesc = serializerFactory.getDescriptor(fieldType);

                        previousDesc.Serializer.serializeObject(0, value, context);
                        
                    }
                }
            }

            // update the length place holder
            int objectEnd = stream.position();
            // Example: with the placeholder at 10 and the end at 50, the stored length is 50 - 10
            // - 4 = 36.
            int objectLength = objectEnd - objectStart - 4;
            stream.setPosition(objectStart);
            stream.writeInt(objectLength);
            stream.setPosition(objectEnd);
        }


        /// <summary>
        ///  java-- HashSet/List --> Object[size][hash_code][entry+] | entry* --> null|object[type+data][type[+data], type+data ..] | type[data] + || type+[super class] |
        ///  serialize the set so that we can get key that is byte[] that can be comparable
        /// </summary>
        /// <param name="set"></param>
        /// <param name="context"></param>
        protected void serializeHashSetInKey(System.Collections.Generic.IEnumerable<object> set, OutputContext context)
        {

            XsDataOutputStream stream = context.getOutputStream();
            //Write the load factor and treshold
            stream.writeFloat(0);
            stream.writeVarInt(0);

            //the following to calculate hash value in a order independent manner
            ByteArrayComparator bac = comparator;
            if (comparator == null)
            {
                bac = new ByteArrayComparator();
                comparator = bac;
            }

            // Sorting the elements by their serialized bytes makes the order of the output
            // independent of the set's iteration order.
            System.Collections.Generic.SortedList<ByteArrayNodeKey, object> map =
                new SortedList<ByteArrayNodeKey, object>(bac);
            // first sort them to a tree
            XsByteArrayInlineOutputStream tmp = new XsByteArrayInlineOutputStream();
            try
            {
                OutputContext newContext = XDFContextHelper.getOutputContext(tmp, context.getSerializerPlugin());
                // Shares the outer reference ids, so an element that was already written in the
                // outer stream serializes the same way in this scratch pass.
                newContext.copyReferencesFrom(context);
                
                try
                {
                    // all the values need to be serialized again in new context. Cannot reuse
                    // the outer context as it may have unfinished serialization, and streaming
                    // format requires preceed referenced object's serialization
                    // Process each of the set elements
                    
                    foreach (object o in set)
                    {

                        int start = tmp.position();
                        if (o == null)
                        {
                            // Just write a 0 for the type classkey denoting null
                            tmp.writeVarInt(0);
                        }
                        else
                        {
                            Type fieldType = o.GetType();
                            XDFDescriptor desc = serializerFactory.getDescriptor(fieldType);
                            desc.Serializer.serializeObject(0, o, newContext);
                        }
                        int length = tmp.position() - start;
                        // The key points into tmp's live buffer. It depends on the comparator
                        // reading it before tmp grows or is closed.
                        ByteArrayNodeKey key = new ByteArrayNodeKey(tmp.getUnsafeBytes(), start, length);
                        // Add throws when two elements serialize to identical bytes.
                        map.Add(key, o);

                        // reset the context. copy internal reference Ids into new context from outer context. Doing this enables serialization
                        // of partially de-serialized object, which was read back at the hashing phase
                        
                        newContext.reset();
                        newContext.setOutputStream(tmp);
                        newContext.setPlugin(context.getSerializerPlugin());
                        newContext.copyReferencesFrom(context);
                    }
                }
                finally
                {
                    XDFContextHelper.returnOutputContext(newContext);
                }

                // Now write out the sorted set to be passed to the actual lock Strategy in order of sorted hash value
                foreach (ByteArrayNodeKey key in map.Keys)
                {
                    object val = null;
                    map.TryGetValue(key, out val);

                    if (val == null)
                    {
                        // Just write a 0 for the type classkey denoting null
                        stream.writeVarInt(0);
                    }
                    else
                    {
                        Type fieldType = val.GetType();
                        XDFDescriptor desc = serializerFactory.getDescriptor(fieldType);
                        // The final write goes to the real context, in sorted order, so the outer
                        // reference ids advance in that order too.
                        desc.Serializer.serializeObject(0, val, context);
                    }
                }
            }
            finally
            {
                tmp.close();
            }
        }

        /// <summary>
        /// Needs a public parameterless constructor on the descriptor type, and an Add method found
        /// in the constructor.
        /// </summary>
        public override object deserializeObject<TValue>(InputContext context)
        {

            // Create the list
            object returnObject = System.Activator.CreateInstance(xdfDesc.Type);

            return deserializeObjectHelper(context, returnObject);
        }

        public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
            // Call the field's object method to get the field value
            field.setFieldValue(targetObject, deserializeObject<object>(context));
        }

        public override void skip(InputContext context)
        {
            XsDataInputStream stream = context.InputStream;
            int refId = stream.readVarintAsInt();
            // When only a reference id is present, no body follows and nothing more is consumed.
            if (objectFollowsRefId(refId) == true)
            {
                int length = stream.readInt();
                int endPosition = stream.position() + length;
                stream.position(endPosition);
            }
        }

        public override void toString(InputContext context, System.Text.StringBuilder stringBuilder)
        {
            context.incrementLevel();
            try
            {
                XsDataInputStream stream = context.InputStream;
                int refId = stream.readVarintAsInt();
                if (objectFollowsRefId(refId) == false)
                {
                    context.indent(stringBuilder);
                    stringBuilder.Append("{ Cyclic reference to List type found.  Id=").Append(refId).Append(" }");
                    return;
                }

                int length = stream.readInt();
                int size = stream.readVarintAsInt();
                float loadFactor = stream.readFloat();
                // The load factor and threshold are read only to move past them.
                int threshold = stream.readVarintAsInt();

                XDFDescriptor xdfDesc = null;
                stringBuilder.Append("{");
                for (int i = 0; i < size; i++)
                {
                    // Read the typeId , create and execute the object serializer to process this objec
                    context.readTypeId();
                    if (context.typeId != 0)
                    {
                        // The descriptor is looked up again only when the element type changes
                        // from the previous one.
                        if (null == xdfDesc || !xdfDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
                        {
                            xdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                        }

                        if (xdfDesc != null)
                        {
                            if (xdfDesc.Serializer != null)
                            {
                                xdfDesc.Serializer.toString(context, stringBuilder);
                            }
                        }
                    }
                    else
                    {
                        stringBuilder.Append("null");
                    }

                    stringBuilder.Append(";");

                }
                stringBuilder.Append("}");
            }
            finally
            {
                context.decrementLevel();
            }
        }

        public override com.ibm.ws.xs.xio.protobuf.SerializationFormat getSerializationFormat()
        {
            return com.ibm.ws.xs.xio.protobuf.SerializationFormat.FORMAT_SET;
        }

        public override int hashCode(PartitionContext context)
        {
            int hash = 1;
            // A reference contributes the hash that processReferenceForHashCode gives it, and the
            // body is not read.
            int? refHash = processReferenceForHashCode(context);
            if (refHash != null)
            {
                hash = ((int)(refHash));
                return hash;
            }

            XsDataInputStream stream = context.InputStream;
            int length = stream.readInt();
            int endPosition = stream.position() + length;
            int size = stream.readVarintAsInt();
            float loadFactor = stream.readFloat();
            int threshold = stream.readVarintAsInt();

            XDFDescriptor xdfDesc = null;
            for (int i = 0; i < size; i++)
            {
                // Read the typeId , create and execute the object serializer to process this object
                context.readTypeId();
                // Null elements leave the hash as it is. The formula is hash*31 + elementHash, so
                // the order of elements matters here.
                if (context.typeId != 0)
                {
                    if (null == xdfDesc || !xdfDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
                    {
                        xdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    }

                    hash = hash * 31 + xdfDesc.Serializer.hashCode(context);
                }
            }

            // Get to the end of the data to leave the stream in the right state
            stream.position(endPosition);
            return hash;
        }

        public override bool supportsReferences()
        {
            return true;
        }

        public override int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
        {
            // Read the object header to check if this object is a reference
            XsDataInputStream stream = context.InputStream;
            // The position is taken before the ref id is read, so a match reports where this
            // object starts.
            int position = stream.position();
            int referencedObjectPosition = REFERENCE_NOT_FOUND;
            int refId = stream.readVarintAsInt();
            if (objectFollowsRefId(refId) == false)
            {
                return REFERENCE_NOT_FOUND;
            }

            // Compare this reference ID against the one being searched for
            if (refId == referenceId)
            {
                // This object is the one containing the target field
                referencedObjectPosition = position;
            }
            int length = stream.readInt();

            // Grab the end position of this field so we can reset the position
            int endPosition = stream.position() + length;


            int size = stream.readVarintAsInt();
            float loadFactor = stream.readFloat();
            int threshold = stream.readVarintAsInt();

            XDFDescriptor xdfDesc = null;
            // The loop stops at the first element that contains the reference.
            for (int i = 0; i < size && referencedObjectPosition == REFERENCE_NOT_FOUND; i++)
            {
                // Read the typeId
                context.readTypeId();

                // We've got the class to deserialize this object
                if (context.typeId != 0)
                {
                    if (null == xdfDesc || !xdfDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
                    {
                        xdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    }
                    // Ask the serializer to check for the target refrence
                    referencedObjectPosition = xdfDesc.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
                }
            }

            // Set the position back to the end of the field
            stream.position(endPosition);

            // return the position of the object containing the target reference
            return referencedObjectPosition;
        }

        /// <summary>
		///  -- HashSet/List --> Object[size][hash_code][entry+] 
		///  | entry* --> null|object[type+data][type[+data], type+data ..]
		///             | type[data] + 
		///             | type+[super class]
        /// </summary>
        /// <param name="context"></param>
        /// <param name="lstObject"></param>
        /// <returns></returns>
        public object deserializeObjectHelper(InputContext context, object lstObject)
        {
            XsDataInputStream stream = context.InputStream;

            // Get the object refid
            int refId = stream.readVarintAsInt();
            // A bare reference resolves to an object already deserialized and reads no body.
            if (objectFollowsRefId(refId) == false)
            {
                object returnObj = context.getReferencedObject<object>(refId);
                return returnObj;
            }

            // Object length - used if we need skip
            stream.readInt();
            // Size of the array
            int size = stream.readVarintAsInt();

            // Save the reference for the outer object, Note the inner references are saved as deserializeobject is called for each member.
            context.addReferencedObject(refId, lstObject);

            // end data structure

            float loadFactor = stream.readFloat();
            int threshold = stream.readVarintAsInt();
            XDFDescriptor xdfDesc = null;
            // About to iterate through the objects
            for (int i = 0; i < size; i++)
            {
                // Read the typeId , create and execute the object serializer to process this objec
                context.readTypeId();

                
                // Handle Null - we need to avoid going anywhere near the deserializers due to the refID sequence
                if (context.typeId == XDFFieldSerializer.NULL_VALUE)
                {
                    // The null is added through the reflected Add, which keeps the element count
                    // in step with size.
                    addMethod.Invoke(lstObject, new object[] {null});
                    continue;
                }

                if (null == xdfDesc || !xdfDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
                {
                    xdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                }
                // An element whose type id or serializer cannot be resolved is not added. Its
                // bytes are not consumed either.
                if (xdfDesc != null)
                {
                    if (xdfDesc.Serializer != null)
                    {

                        object obj = xdfDesc.Serializer.deserializeObject<object>(context);

                        addMethod.Invoke(lstObject, new object[] { obj });

                    }
                }

            }

            // Out of the loop entirely, return our list.
            return lstObject;
        }
    }


    /// <summary>
    /// See the java version for comments.
    /// </summary>
    [Serializable]
    class SerializationDomainInfo
    {

        private const long serialVersionUID = 0L;

        private string domainName;
        private long gridMDEpoch;


        public SerializationDomainInfo()
        {

        }

        public SerializationDomainInfo(string domainName, long gridMDEpoch)
        {
            this.domainName = domainName;
            this.gridMDEpoch = gridMDEpoch;
        }

        public string getDomainName()
        {
            return domainName;
        }

        public long getGridMDEpoch()
        {
            return gridMDEpoch;
        }

        public override int GetHashCode()
        {
            /**
			 * Notice: Can't printout any logs since it gets involved into the performance run
			 * and flood the output file. Leave log out even it's tagged as FINEST.
			 **/
            int prime = 31;
            int result = 1;
            result = prime * result + ((domainName == null) ? 0 : domainName.GetHashCode());
            // An epoch of -1 is left out, so such an instance hashes on the domain name alone.
            // Equals still compares the epoch.
            if (gridMDEpoch != -1)
            {
                // Folds the 64-bit epoch into 32 bits by combining its two halves.
                result = prime * result + (int)(gridMDEpoch ^ XioDotNetUtils.JavaTripleShiftLeft(gridMDEpoch, 32));
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            if (!(obj is SerializationDomainInfo))
                return false;
            SerializationDomainInfo other = (SerializationDomainInfo)obj;

            if (domainName == null)
            {
                if (other.domainName != null)
                    return false;
            }
            else if (!domainName.Equals(other.domainName))
                return false;

            if (gridMDEpoch != other.gridMDEpoch)
                return false;

            return true;
        }

        public override string ToString()
        {
            return "SerializationDomainInfo [domainName=" + domainName + ", epoch=" + gridMDEpoch + ", domainHashCode=" + GetHashCode() + "]";
        }

    }

    /// <summary>
    /// Helpers for working with XsByteBuffer instances.
    /// 
    ///  * The following methods are used by the generated builtin plugins:
    ///     byte[] getDirectUnsafeArray(XsByteBuffer xsBB)
    /// </summary>
    class XsByteBufferUtilsInternal
    {

        /// <summary>
        /// Releases each buffer and clears its slot, so calling this again does nothing to those
        /// slots.
        /// </summary>
        public static void releaseBufferArray(XsByteBuffer[] xsBBs)
        {
            if (xsBBs == null)
            {
                return;
            }

            for (int i = 0; i < xsBBs.Length; i++)
            {
                if (xsBBs[i] != null)
                {
                    xsBBs[i].release();
                    xsBBs[i] = null;
                }
            }
        }

        // reset the position of each xsbb in the input array to start
        public static void resetPositions(XsByteBuffer[] xsBBs)
        {
            if ((xsBBs == null) || (xsBBs.Length < 1))
            {
                return;
            }

            foreach (XsByteBuffer xb in xsBBs)
            {
                // A null slot is taken as the end of the used entries, and later slots are left
                // alone.
                if (xb == null)
                {
                    // we have hit the end of the array early
                    return;
                }
                xb.position(0);
            }
        }

        ///
        /// <summary>
        /// returns the underlying array of the bytebuffer, or makes a copy into
        /// an array if the BB is direct(@See ByteBuffer.array)
        /// Caller still need to consider XsByteBuffer.arrayOffset, XsByteBuffer.position etc.
        /// when using this array because it might be copied from a bigger array.  This is
        /// similar to the way ByteBuffer works.
        /// We return the byte array here because
        /// 1) Performance
        /// 2) Never want to expose ByteBuffer to the caller, since it is not a heap buffer,
        ///    and has a lot of unpredictable behavior especially in regards to instanceof + equals.
        /// </summary>
        /// <param name="xsBB"></param>
        public static byte[] getDirectUnsafeArray(XsByteBuffer xsBB)
        {
            // An array-backed buffer returns its whole backing array, not a copy. The caller must
            // apply arrayOffset and position.
            if (xsBB.hasArray())
            {
                return xsBB.array();
            }
            else
            {
                // this is a direct buff (probably off the wire), so we need
                // to make a copy
                int savedPosition = xsBB.position();
                byte[] byteArray = new byte[xsBB.remaining()];
                xsBB.get(byteArray, 0, byteArray.Length);
                xsBB.position(savedPosition);
                return byteArray;
            }
        }

        /// <summary>
        /// returns the bytes of the given XsByteBuffer[] as a single array
        /// </summary>
        /// <param name="xsBBs"></param>
        public static byte[] getDirectUnsafeArray(XsByteBuffer[] xsBBs)
        {
            // Assumes the array has at least one element.
            if (xsBBs.Length == 1)
            {
                // typically the length will be 1
                return getDirectUnsafeArray(xsBBs[0]);
            }
            else
            {
                return XsByteBufferUtils.asByteArray(xsBBs);
            }
        }

        /// <summary>
        /// returns true if the first buffer is backed by an array
        /// </summary>
        /// <param name="xsBBs"></param>
        public static bool areArrayBacked(XsByteBuffer[] xsBBs)
        {
            return xsBBs[0].hasArray();
        }


        /// <summary>
        /// compares the contents of the given XsByteBuffer[] arrays
        /// </summary>
        /// <param name="xsBBs1"></param>
        /// <param name="xsBBs2"></param>
        public static bool compare(XsByteBuffer[] xsBBs1, XsByteBuffer[] xsBBs2)
        {
            if ((xsBBs1.Length == 1) && (xsBBs2.Length == 1))
            {
                if ((xsBBs1[0] == null) || (xsBBs2[0] == null))
                {
                    return false;
                }
                // Both buffers are rewound before and after the check, so equality covers the
                // whole content and leaves position at 0.
                xsBBs1[0].position(0);
                xsBBs2[0].position(0);
                bool result =
                    xsBBs1[0].Equals(xsBBs2[0]);
                xsBBs1[0].position(0);
                xsBBs2[0].position(0);
                return result;
            }
            else
            {
                int xsBBIndex1 = 0;
                int xsBBIndex2 = 0;
                XsByteBuffer xsBB1 = xsBBs1[0];
                XsByteBuffer xsBB2 = xsBBs2[0];
                xsBB1.position(0);
                xsBB2.position(0);

                // Walks both chains byte by byte, moving to the next buffer when one runs out.
                // They are equal only when both run out together.
                do
                {
                    if (xsBB1.position() >= xsBB1.limit())
                    {
                        xsBB1.position(0);
                        xsBBIndex1++;

                        if (xsBBIndex1 >= xsBBs1.Length)
                        {
                            // The second chain must also be fully used, at its last buffer, for
                            // the result to be true.
                            if ((xsBB2.position() >= xsBB2.limit()) && (xsBBIndex2 == xsBBs2.Length - 1))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }

                        xsBB1 = xsBBs1[xsBBIndex1];
                        xsBB1.position(0);
                    }

                    if (xsBB2.position() >= xsBB2.limit())
                    {
                        xsBB2.position(0);
                        xsBBIndex2++;
                        if (xsBBIndex2 >= xsBBs2.Length)
                        {
                            return false;
                        }
                        xsBB2 = xsBBs2[xsBBIndex2];
                        xsBB2.position(0);
                    }
                } while (xsBB1.get() == xsBB2.get());

                xsBB1.position(0);
                xsBB2.position(0);
                // xsBB1 and xsBB2 are different at this byte
                return false;
            }
        }

        ///
        /// <summary>
        /// method is used to sanity check a block of code if needed.
        /// Here pooled means underlying storage is pooled
        /// </summary>
        /// <param name="xsBB"></param>
        /// <param name="isPooled"></param>
        public static bool validateBuffer(XsByteBuffer xsBB, bool isPooled)
        {

            return (xsBB.isPooled() == isPooled);

        }

        ///
        /// <summary>
        /// validate the buffer. It returns true is all of the storage of the xsbbs are pooled
        /// or unpooled based on the isPooled
        /// </summary>
        /// <param name="xsBBs"></param>
        /// <param name="isPooled"></param>
        public static bool validateBufferArray(XsByteBuffer[] xsBBs, bool isPooled)
        {
            bool isValid = true;
            for (int i = 0; i < xsBBs.Length; i++)
            {
                if (xsBBs[i].isPooled() != isPooled)
                {
                    isValid = false;
                    break;
                }
            }

            return isValid;
        }

        /// <summary>
        /// computes a hash code over the remaining bytes, in the manner of Arrays.hashCode
        /// </summary>
        /// <param name="bb"></param>
        public static int computeHashCode(XsByteBuffer bb)
        {
            int limit = bb.limit();
            int position = bb.position();
            int h = 1;
            if (bb.hasArray() == true)
            {
                byte[] array = bb.array();
                int end, idx;
                // The loop runs from position to limit inside the backing array. The buffer's
                // position is not changed.
                for (end = (limit + bb.arrayOffset()),
                    idx = (position + bb.arrayOffset()); idx < end; idx++)
                {
                    // The bytes are signed, as in Java's Arrays.hashCode. Example: for bytes {1,
                    // 2} the result is (31*1+1)*31+2 = 994.
                    h = 31 * h + array[idx];
                }
                return h;
            }
            else
            {
                // Array not present, have to do it by bytes
                while (position < limit)
                {
                    // Absolute get, so the buffer's position is not moved.
                    byte b = bb.get(position);
                    h = 31 * h + b;
                    position++;
                }
            }
            return h;
        }

        ///
        /// <summary>
        /// Get the byte buffer out of the input.
        /// 
        /// </summary>
        /// <param name="xsOrNormalBB"></param>
        public static XsByteBuffer getByteBuffer(Object xsOrNormalBB)
        {

            XsByteBuffer bb = xsOrNormalBB as XsByteBuffer;
            if (bb != null)
            {
                return bb;
            }

            // Only XsByteBuffer is accepted; any other input throws.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// This function is no-op in C#.
        /// Byte buffer will always be "caller owned direct".
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static XsByteBuffer convertToDirect(XsByteBuffer buffer)
        {
            return buffer;
        }
    }
}
