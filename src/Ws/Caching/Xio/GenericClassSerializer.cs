using System;
using System.Text;

using System.IO;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;
using NLog;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Serializes an object as a reference id, a four byte size and then its fields. Each field is
    /// written as field id, type id and payload, and a null field is written as field id followed
    /// by a null type id.
    /// </summary>
    class GenericClassSerializer : XDFFieldSerializer
    {
        static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "GenericClassSerializer");

        public XDFDescriptor xdfDesc;

        public SerializerFactory serializerFactory
        {
            get
            {
                return _serializerFactory;
            }
        }

        private SerializerFactory _serializerFactory;

        /// <summary>
        /// Uses the descriptor's serializer factory, so the descriptor must already be bound to
        /// one.
        /// </summary>
        public GenericClassSerializer(XDFDescriptor xdfDescIn)
            : base()
        {
            xdfDesc = xdfDescIn;
            _serializerFactory = xdfDescIn.SerializerFactory;
        }

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            XsDataOutputStream outputStream = context.OutputStream;
            // A field id of zero means the object is written at top level and has no field header.
            if (fieldId != 0)
            {
                outputStream.writeVarInt(fieldId);
            }
            // A null object is written as the single value 0 where a reference id would go.
            if (input == null)
            {
                outputStream.writeVarInt(0);
                return;
            }

            context.writeClassKey(xdfDesc.ClassKey);

            // When this returns true, only a back reference to an already written object is
            // emitted, so no size or fields follow.
            if (context.serializeReference(input))
            {
                return;
            }
            // The size is written as a fixed four byte int rather than a varint so it can be
            // overwritten in place once the fields are known.
            int sizeUpdatePosition = outputStream.position();
            outputStream.writeInt(-1);     // write a placeholder for size of serialized object.  (sometimes we don't know the exact size until it's serialized.)
            

            // Index 0 is skipped; field ids start at 1.
            for(int i = 1; i < xdfDesc.getNumFields(); i++)
            {
                XDFField fld = xdfDesc.getField(i);
                if (fld != null && fld.hasLocalTarget())
                {
                    XDFFieldSerializer fieldSerializer = fld.Serializer;
                    Object fldValue = fld.getFieldValue(input);

                    if (fldValue != null)
                    {
                        if (fieldSerializer != null)
                        {
                            fieldSerializer.serializeObject(fld.FieldId, fldValue, context);
                        }
                        else
                        {
                            throw new System.NotSupportedException("No Serializer for class " + fld.ClassName);
                        }
                    }
                    else
                    {
                        outputStream.writeVarInt(fld.FieldId);
                        outputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
                    }
                }
            }

            // The size excludes the four byte placeholder itself. For example, a placeholder at 10
            // and an end at 30 gives a size of 16.
            int currentLocation = outputStream.position();
            int sizeInBytes = currentLocation - sizeUpdatePosition - 4;

            // The stream is moved back after patching so later writes append after this object.
            outputStream.setPosition(sizeUpdatePosition);
            outputStream.writeInt(sizeInBytes);
            outputStream.setPosition(currentLocation);
        }

        /// <summary>
        /// Reads either a back reference or a full object. Fields are matched by id, and unknown or
        /// unmatched fields are skipped so data from other class versions can still be read.
        /// </summary>
        public override object deserializeObject<TValue>(InputContext context)
        {
            XsDataInputStream inputStream = context.InputStream;
            int refIdOrTypeId = inputStream.readVarintAsInt();
            object returnObject;

            if (!objectFollowsRefId(refIdOrTypeId))
            {
                Object obj = context.getReferencedObject<TValue>(refIdOrTypeId);
                returnObject = obj;
            }
            else
            {
                // Fails with an IOException when the size is negative or runs past the remaining
                // bytes.
                int size = readObjectSize(inputStream);
                int endAtPosition = inputStream.position() + size;

                Object newObject = xdfDesc.createNewObjectForSerialization();
                // Registers the object before reading its fields, so a field that refers back to
                // this object resolves to the same instance and cycles end.
                context.addReferencedObject(refIdOrTypeId, newObject);
                if (xdfDesc.HasDeserializableCallback)
                {
                    context.addObjectWithDeserializationCallback(newObject);
                }

                while (endAtPosition > inputStream.position())
                {

                    int fieldId = inputStream.readVarintAsInt();
                    XDFField field = xdfDesc.getField(fieldId);
                    context.readTypeId();

                    // A field that matches neither the expected class nor its proto type id falls
                    // back to the serializer of the type actually written. The field's own
                    // serializer is kept only when both share a concrete simple format.
                    if (context.typeId != InputContext.NULL_VALUE)
                    {
                        if (field != null && field.hasLocalTarget())
                        {
                            if (field.ClassKey.Equals(context.typeId, context.domainHashCode))
                            {
                                field.Serializer.deserializeFieldToObject(field, newObject, context);
                            }
                            else if (context.typeId == (int)field.getProtoTypeId())
                            {
                                field.Serializer.deserializeFieldToObject(field, newObject, context);
                            }
                            else
                            {
                                XDFDescriptor serializedObjDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                                if (serializedObjDesc != null && serializedObjDesc.Serializer != null)
                                {
                                    if (field.Serializer.getSerializationFormat() != com.ibm.ws.xs.xio.protobuf.SerializationFormat.FORMAT_UNSPECIFIED && field.Serializer.getSerializationFormat() != com.ibm.ws.xs.xio.protobuf.SerializationFormat.FORMAT_COMPLEX_OBJECT && field.Serializer.getSerializationFormat() == serializedObjDesc.Serializer.getSerializationFormat())
                                    {
                                        field.Serializer.deserializeFieldToObject(field, newObject, context);
                                    }
                                    else
                                    {
                                        serializedObjDesc.Serializer.deserializeFieldToObject(field, newObject, context);
                                    }
                                }
                                else
                                {
                                    skipUnknownField(context);
                                }
                            }
                        }
                        else
                        {
                            // When the field is unknown locally but its type is known, the value
                            // is still fully read so the stream stays aligned, and the result is
                            // discarded.
                            XDFDescriptor serializedObjDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                            if (serializedObjDesc != null && serializedObjDesc.Serializer != null)
                            {
                                serializedObjDesc.Serializer.deserializeObject<object>(context);
                            }
                            else
                            {
                                skipUnknownField(context);
                            }
                        }
                    }
                    else if (context.typeId == InputContext.NULL_VALUE)  //Handle serialized field is null
                    {
                        // A null written for a primitive, non-nullable field cannot be stored, so
                        // it is rejected rather than left at its default.
                        if (field != null && field.DefinedClass != null && field.DefinedClass.IsPrimitive && !field.IsNullable())
                        {
                            String message = Messages.getMsg("XDF_NULL_VALUE_FOR_NON_NULLABLE_FIELD_CWOBJ6335", new object[] { field.getName(), field.getClassName() });
                            throw new IOException(message);
                        }
                        else if (field != null)
                        {
                            field.setFieldValue(newObject, null);
                        }
                        
                    }
                }
                returnObject = newObject;
            }

            return returnObject;
            

        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            Object deserializedObject = deserializeObject<object>(context);

            field.setFieldValue(targetObject, deserializedObject);
        }

        /// <summary>
        /// Advances past one object. When the context is a query context, it also records where a
        /// full object started so later back references to it can be resolved.
        /// </summary>
        public override void skip(InputContext context)
        {
            int fieldStartPosition = context.InputStream.position();
            int ref_id = context.InputStream.readVarintAsInt();
            // A back reference has no body, so only the id is consumed.
            if (objectFollowsRefId(ref_id))
            {
                QueryContext qc = context as QueryContext;
                if (qc != null)
                {
                    qc.addReferencedObjectPosition(ref_id, fieldStartPosition);
                }
                int size = readObjectSize(context.InputStream);
                context.InputStream.skip(size);
            }
        }


        public void skipUnknownField(InputContext context)
        {
            skipUnknownField(context.typeId, context.domainHashCode, context);
        }


        /// <summary>
        /// When the type is unknown, the data is assumed to be a generic object: a reference id,
        /// then a size when a body follows.
        /// </summary>
        public void skipUnknownField(int typeId, Nullable<int> domainHashCode, InputContext context) 
        {

            XDFDescriptor serializedClassXdfDesc = xdfDesc.SerializerFactory.getDescriptorFromID(typeId, domainHashCode);
            if (serializedClassXdfDesc != null && serializedClassXdfDesc.isBaseType())
            {
                //Can be skipped with class serializer reading typeId of the base class.
                serializedClassXdfDesc.Serializer.skip(context);                
            }
            else //Somewhere in the data serialized we have a Generic (i.e. not any known primitive) object we don't know now to deserialize.  
            {    //Skip the unknown object referred to by refIdOrTypeId since we can't skip the reference the rest of the data is corrupt if we don't
                int refIdOrTypeId = context.InputStream.readVarintAsInt();
                if (objectFollowsRefId(refIdOrTypeId))
                {
                    int size = readObjectSize(context.InputStream);

                    context.InputStream.position(context.InputStream.position() + size);
                }
            }
        }
        /// <summary>
        /// Walks the serialized fields in ascending id order alongside the query plan's columns. It
        /// hands each wanted column to its serializer and skips the rest, and it must leave the
        /// stream at the end of this object.
        /// </summary>
        public override void getSerializedColumnsForQuery(QueryContext context)
        {
            logger.Entry(() => { return "getSerializedColumnsForQuery"; });
            XsDataInputStream inputStream = context.InputStream;
            QueryField currentColumn = context.getCurrentColumn();

            // Save this position in case we jump around inside the stream, we need to come back here. 
            int positionBeforeRefId = inputStream.position();
            int refIdOrTypeId = inputStream.readVarintAsInt();

            if (objectFollowsRefId(refIdOrTypeId))
            {
                // save this object reference id in the queryContext for future computation.
                context.addReferencedObjectPosition(refIdOrTypeId, positionBeforeRefId);
            }
            else
            {
                // This means we found a reference to some previous object in the referencing and 
                // we need to process that serialized field to get our results rather than just
                // returning a cached result from a previous call to getSerializedColumnsForQuery

                // We have to remember our current spot in the stream so we can come back to the right place
                // after we seek
                int tempPosition = inputStream.position();

                // A back reference is resolved by re-reading the earlier object at its recorded
                // position, then restoring the stream.
                inputStream.position(context.getPositionOfObject(refIdOrTypeId));

                getSerializedColumnsForQuery(context);

                // Now return the stream to the position we were in at the start of the method
                inputStream.position(tempPosition);
                return;
            }

            int sizeOfObjectInBytes = readObjectSize(inputStream);
            int endPosition = inputStream.position() + sizeOfObjectInBytes;

            // If the plan doesn't know about this generic class there's no point in continuing.
            if (!context.isFieldInCurrentlyReferencedObject(currentColumn))
            {
                inputStream.position(endPosition);
                return;
            }

            int nextFieldIdToProcessAtThisLevel = context.getNextFieldIdToProcessAtThisLevel(currentColumn);
            while (endPosition > inputStream.position())
            {
                int fieldId = inputStream.readVarintAsInt();
                context.readTypeId();
                XDFField field = xdfDesc.getField(fieldId);

                if (context.typeId != 0)
                {
                    XDFDescriptor serializedClassXdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    if (serializedClassXdfDesc == null || serializedClassXdfDesc.Serializer == null)
                    {
                        skipUnknownField(context);
                        continue;
                    }

                    // Simple-valued fields advance through the plan's columns. When the stream's
                    // field id has passed the plan's next id, later columns are consumed until one
                    // is at or past this id, or the plan runs out.
                    if (!(serializedClassXdfDesc.Serializer is GenericClassSerializer))
                    {
                        if (fieldId > nextFieldIdToProcessAtThisLevel)
                        {
                            do
                            {
                                currentColumn = context.getNextColumn();
                                if (currentColumn != null)
                                {
                                    nextFieldIdToProcessAtThisLevel = context.getNextFieldIdToProcessAtThisLevel(currentColumn);
                                }
                                else
                                {
                                    nextFieldIdToProcessAtThisLevel = XDFQueryPlan.FIELD_NOT_AT_CURRENT_LEVEL;
                                }
                            } while (currentColumn != null && (nextFieldIdToProcessAtThisLevel < fieldId || nextFieldIdToProcessAtThisLevel == XDFQueryPlan.FIELD_NOT_AT_CURRENT_LEVEL));
                        }
                        if (fieldId == nextFieldIdToProcessAtThisLevel)
                        {
                            //Make sure to use serializedClassXdfDesc.Serializer because the classs serializer may be different from the 
                            //one we used in this method to "skip" the serialized field.  This way we use the XDFDescriptor to determine what serializer to use
                            serializedClassXdfDesc.Serializer.getSerializedColumnsForQuery(context);
                            currentColumn = context.getNextColumn();
                            if(currentColumn != null)
                            {
                                nextFieldIdToProcessAtThisLevel = context.getNextFieldIdToProcessAtThisLevel(currentColumn);  
                            }
                            else
                            {
                                inputStream.position(endPosition);
                            }                          
                        }
                        else
                        {
                            if (nextFieldIdToProcessAtThisLevel == XDFQueryPlan.FIELD_NOT_AT_CURRENT_LEVEL)
                            //Should not happen.
                            {
                                inputStream.position(endPosition);
                            }
                            else if (nextFieldIdToProcessAtThisLevel > fieldId)
                            {
                                serializedClassXdfDesc.Serializer.skip(context);
                            }
                        }
                    }
                    else
                    {
                        // A generic field that is itself a requested column with no nested columns
                        // is returned whole. Otherwise the walk descends into it with the field
                        // added to the current reference path.
                        if ((fieldId == nextFieldIdToProcessAtThisLevel) && currentColumn.getNestedFields() == null)
                        {
                            //add the generic class to the results. Deserialization of generic will be done by the query executor
                            context.addObjectToResult(serializedClassXdfDesc.Serializer);

                            currentColumn = context.getNextColumn();
                            if (currentColumn != null)
                            {
                                nextFieldIdToProcessAtThisLevel = context.getNextFieldIdToProcessAtThisLevel(currentColumn);
                            }
                            else
                            {
                                inputStream.position(endPosition);
                            }
                        }
                        else
                        {
                            context.addFieldToCurrentReference(field);
                            serializedClassXdfDesc.Serializer.getSerializedColumnsForQuery(context);
                            context.removeLastFieldFromCurrentReference();

                            // After descending, the nested call may already have advanced the
                            // column, so the current column is re-read rather than taking the next
                            // one.
                            currentColumn = context.getCurrentColumn();
                            if (currentColumn != null)
                            {
                                nextFieldIdToProcessAtThisLevel = context.getNextFieldIdToProcessAtThisLevel(currentColumn);
                            }
                            else
                            {
                                inputStream.position(endPosition);
                            }
                        }
                    }
                }
                else if (fieldId == nextFieldIdToProcessAtThisLevel)
                {
                    // field is null and is the one we want

                    //Report null field back as null.  Parts of the deserialized object model may not be reported,
                    //However this resulting object should be as complete as the object modeled on the server.

                    context.addNullValueToResult();

                    currentColumn = context.getNextColumn();
                    if (currentColumn != null)
                    {
                        nextFieldIdToProcessAtThisLevel = context.getNextFieldIdToProcessAtThisLevel(currentColumn);
                    }
                    else
                    {
                        inputStream.position(endPosition);
                    }
                }

                // Once no further column lives at this level, the remaining fields are skipped in
                // one jump.
                if (nextFieldIdToProcessAtThisLevel == XDFQueryPlan.FIELD_NOT_AT_CURRENT_LEVEL)
                {
                    inputStream.position(endPosition);
                }
            }
            logger.Exit(() => { return "getSerializedColumnsForQuery"; });

        }

        /// <summary>
        /// Writes a readable dump of the object. A back reference is printed as a note instead of
        /// being expanded, which keeps cyclic graphs from recursing forever.
        /// </summary>
        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            context.incrementLevel();
            try
            {

                XsDataInputStream inputStream = context.InputStream;
                int refIdOrTypeId = inputStream.readVarintAsInt();

                if (!objectFollowsRefId(refIdOrTypeId))
                {
                    context.indent(stringBuilder);
                    stringBuilder.Append("{ Cyclic reference to type ").Append(xdfDesc.ClassName).Append(" found.  Id=").Append(refIdOrTypeId).Append(" }");
                    return;
                }
                context.beginObject(stringBuilder);
                // The size is checked here rather than through readObjectSize. A placeholder or
                // bad size makes the dump continue to the end of the stream instead of failing.
                int sizeOfObjectInBytes = inputStream.readInt();
                
                //Safety if the size of object isn't known yet, or there is bad data in stream.
                if (sizeOfObjectInBytes < 0 || sizeOfObjectInBytes > inputStream.available() || (sizeOfObjectInBytes == 0 && xdfDesc.getNumFields() > 0))
                {
                    sizeOfObjectInBytes = inputStream.available();
                }

                int endPosition = inputStream.position() + sizeOfObjectInBytes;
                while (endPosition > inputStream.position())
                {

                    int fieldId = inputStream.readVarintAsInt();
                    context.readTypeId();
                    XDFField field = xdfDesc.getField(fieldId);

                    if (context.typeId != 0)
                    {
                        if (field != null)
                        {
                            XDFDescriptor serializedClassXdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                            if (field != null && serializedClassXdfDesc != null && serializedClassXdfDesc.Serializer != null)
                            {
                                context.indent(stringBuilder);
                                stringBuilder.Append(field.getName()).Append("=");
                                serializedClassXdfDesc.Serializer.toString(context, stringBuilder);
                                stringBuilder.Append(context.EOL());
                            }
                            else
                            {
                                skipUnknownField(context.typeId, context.domainHashCode, context);
                            }
                        }
                        else
                        {
                            skipUnknownField(context);
                        }
                    }
                    else //serialized class had a null field
                    {
                        context.indent(stringBuilder);
                        if (field != null)
                            stringBuilder.Append(field.getName()).Append(" is null").Append(context.EOL());
                        else
                            stringBuilder.Append("unknown field is null").Append(context.EOL());
                    }
                }
                context.endObject(stringBuilder);
            }
            finally
            {
                // The level is restored even when the early return or an exception leaves the
                // method.
                context.decrementLevel();
            }
        }

        public override com.ibm.ws.xs.xio.protobuf.SerializationFormat getSerializationFormat()
        {
            return com.ibm.ws.xs.xio.protobuf.SerializationFormat.FORMAT_COMPLEX_OBJECT;
        }

        /// <summary>
        /// Uses the 31 times h plus b rolling hash over signed bytes. For example, bytes 1 and 2
        /// give (31 + 1) * 31 + 2 = 994.
        /// </summary>
        public override int hashCode(PartitionContext context)
        {
            int hashCode = 1;
            XsDataInputStream inputStream = context.InputStream;
            Nullable<int> hashCodeProcessedForReference = processReferenceForHashCode(context);
            if (hashCodeProcessedForReference.HasValue)
            {
                hashCode = hashCodeProcessedForReference.Value;
                return hashCode;
            }

            // In this mode the raw body bytes are hashed directly, without walking the fields.
            if (xdfDesc.getPartitionCalculationType().Equals(PartitionContext.PartitionCalculationType.NO_REFERENCE_OPTIMIZATION))
            {
                int sizeOfSerializedData = readObjectSize(inputStream);
                int start = inputStream.position();
                byte[] data = inputStream.toByteArray();
                for (int i = start; i < (start + sizeOfSerializedData); i++)
                {
                    sbyte b = (sbyte)data[i];
                    hashCode = 31 * hashCode + b;
                }
                inputStream.position(start + sizeOfSerializedData);

                return hashCode;
            }
            int sizeInBytes = readObjectSize(inputStream);
            int endPosition = inputStream.position() + sizeInBytes;

            while (endPosition > inputStream.position())
            {
                int fieldId = inputStream.readVarintAsInt();
                context.readTypeId();
                XDFField fld = xdfDesc.getField(fieldId);
                if (context.typeId != NULL_VALUE)
                {

                    if (fld != null)
                    {
                        XDFDescriptor serializedClassXdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                        if (fld != null && serializedClassXdfDesc != null && serializedClassXdfDesc.Serializer != null)
                        {

                            hashCode = hashCode * 31 + serializedClassXdfDesc.Serializer.hashCode(context);
                        }
                        else
                        {
                            // An unknown type id may come from a descriptor that is stale in the
                            // cache, so it is recomputed once. The recomputed descriptor then
                            // hashes this field's value bytes.
                            XDFDescriptorKey key = SerializerFactory.createXDFDescriptorKey(context.typeId, context.domainHashCode);

                            // Invalidate descriptor to recompute it
                            serializerFactory.invalidateDescriptorFromClassKey(key);

                            serializedClassXdfDesc = serializerFactory.getDescriptorFromClassKey(key);

                            if (serializedClassXdfDesc != null)
                            {
                                hashCode = hashCode * 31 + serializedClassXdfDesc.Serializer.hashCode(context);
                            }
                            else
                            {
                                String errorText = Messages.getMsg("UNRECOGNIZED_TYPE_ID_CWOBJ6313", new object[] { context.typeId, (context.domainHashCode.HasValue)?context.domainHashCode.ToString(): ""}); //Unrecognized typeId
                                logger.Error(errorText);
                                throw new XDFError(errorText);
                            }
                        }
                    }
                    else
                    {
                        // For a field id not known locally, every remaining byte of the object is
                        // folded into the hash and the loop ends.
                        while (endPosition > inputStream.position())
                        {
                            hashCode = hashCode * 31 + (sbyte)inputStream.readByte();
                        }
                    }
                }
            }
            return hashCode;
        }

        public override bool supportsReferences()
        {
            return true;
        }

        /// <summary>
        /// Rejects a size that is negative or larger than the remaining bytes, so corrupt data
        /// cannot make a caller seek or loop past the end of the stream.
        /// </summary>
        private static int readObjectSize(XsDataInputStream inputStream)
        {
            int size = inputStream.readInt();
            int available = inputStream.available();
            if (size < 0 || size > available)
            {
                throw new IOException("Serialized object size " + size + " is outside the remaining " + available + " bytes of the stream.");
            }
            return size;
        }

        /// <summary>
        /// Searches this object and its nested fields for the start position of the object with the
        /// given reference id. It returns REFERENCE_NOT_FOUND when there is no match and always
        /// leaves the stream at the end of this object.
        /// </summary>
        public override int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
        {
            XsDataInputStream inputStream = context.InputStream;
            // This is the position to jump to later when we deserialize this
            // generic class
            int beginPosition = inputStream.position();

            // Default to 'not found' value that returns when 0 is returned for refId
            // from the stream, which is the null object.
            int result = REFERENCE_NOT_FOUND;
            
            // The reference ID is the first item read, or -1 if null value
            int refId = inputStream.readVarintAsInt();

            if (!objectFollowsRefId(refId))
            {
                //Serialized object is null no point in continuing.
                return REFERENCE_NOT_FOUND;
            }

            //We found the object of interest!
            if (refId == referenceId)
            {
                // On a match the loop condition is already false, so the fields are not walked and
                // the position is jumped to the object's end.
                result = beginPosition;
            }
            
            // Size is required for this method, cant handle the -1 value here
            int sizeOfObjectInBytes = readObjectSize(inputStream);

            // This is used as the loop end condition below - when we
            // are finished reading all fields we can quit.
            int endPosition = inputStream.position() + sizeOfObjectInBytes;

            // Date loop.  We read each field in turn until our
            // cond'ns are satisfied.
            while (endPosition > inputStream.position() && result == REFERENCE_NOT_FOUND)
            {
                // Field Id is always first.
                int fieldId = inputStream.readVarintAsInt();

                context.readTypeId();

                // Get the field we're reading
                XDFField field = xdfDesc.getField(fieldId);

                if (context.typeId != XDFFieldSerializer.NULL_VALUE)
                {
                    // If we know about this field, chances are its serialization format and 
                    // class type is the same as the one in our generic class, and so we could skip 
                    // reading the type ID here and reading the version from the class serializer.
                    if (field != null)
                    {
                        if (field.ClassKey.Equals(context.typeId, context.domainHashCode))
                        {
                            result = field.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
                        }
                        else if ((int)field.getProtoTypeId() == context.typeId)
                        {
                            result = field.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
                        }
                        else
                        // The field's class version and our type don't match,
                        // so we need to switch our index to the actual 
                        // serialized class.
                        {
                            XDFDescriptor serializedClassXdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                            if (serializedClassXdfDesc != null && serializedClassXdfDesc.Serializer != null)
                            {

                                if (field.Serializer.getSerializationFormat() != com.ibm.ws.xs.xio.protobuf.SerializationFormat.FORMAT_UNSPECIFIED && field.Serializer.getSerializationFormat() != com.ibm.ws.xs.xio.protobuf.SerializationFormat.FORMAT_COMPLEX_OBJECT && field.Serializer.getSerializationFormat() == serializedClassXdfDesc.Serializer.getSerializationFormat())
                                {
                                    result = field.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
                                }
                                else
                                {
                                    result = serializedClassXdfDesc.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
                                }
                            }
                            else
                            {
                                skipUnknownField(context);
                            }
                        }
                    }
                    else
                    // We don't have this field in the plan. So we dont know what type it is
                    // we can only use the serialized type in the sdo object serialized data.
                    {
                        XDFDescriptor serializedClassXdfDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                        if (serializedClassXdfDesc != null && serializedClassXdfDesc.Serializer != null)
                        {
                            result = serializedClassXdfDesc.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
                        }
                        else
                        {
                            skipUnknownField(context);
                        }
                    }
                }
            }
            //When exiting the stream position is expected to be placed at the end of the serialized generic class.
            inputStream.position(endPosition);
            return result;
        }
    }
}
