using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace IBM.Ws.Caching.Xio
{



	internal class DictionarySerializer : XDFFieldSerializer
	{
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "DictionarySerializer");

        protected XDFDescriptor xdfDesc;
        private SerializerFactory serializerFactory;
        private ByteArrayComparator comparator;
        public MethodInfo addMethod = null;

        public DictionarySerializer(XDFDescriptor xdfDescIn)
        {
            xdfDesc = xdfDescIn;
            serializerFactory = xdfDescIn.getSerializerFactory();
            if (xdfDescIn.Type != null)
            {
                addMethod = xdfDescIn.Type.GetMethod("Add");
            }
        }

		///
		/// <summary>
		/// Serializer to serialize an object to the XDF stream.
		/// It checks the object for a null and write the null. If the object is not
		/// null it first writes the field  it will write the ClassKey.  This will
		/// be followed by the length of the serialized Dictionary and an the number
		/// of keys.   Then the load factor, if available, followed by the threshold
		/// value, if available, then each key, object pair which are preface by
		/// non-Zero these are prepended with class keys.   </summary>
		/// <param name="fieldId">        id of the field </param>
		/// <param name="input">        object to be serialized </param>
		/// <param name="context">        the OutputContext containing the current serialization state </param>
        public override void serializeObject(int fieldId, object input, OutputContext context)
        {
            XsDataOutputStream os = context.OutputStream;

            if (fieldId > 0)
            {
                os.writeVarInt(fieldId);
            }
            if (input == null)
            {
                os.writeVarInt(NULL_VALUE);
            }
            else
            {
                IDictionary dictionary = input as IDictionary;
                if (dictionary == null)
                {
                    os.writeVarInt(NULL_VALUE);
                    String message = "The type " + input.GetType().Name +
                           " could not be cast as an IDictionary ";
                    logger.Debug(message);
                    throw new InvalidCastException(message);
                }


                context.writeClassKey(xdfDesc.ClassKey);

                //Check for a cyclic reference...
                if (context.serializeReference(input))
                {
                    return;
                }

                // Write an Int that has the total length of the Dictionary
                // Save the start position, then leave a spot for later
                // Then update the length and reset the stream
                int startPosition = os.position();
                os.setPosition(startPosition + 4);
                os.writeVarInt(dictionary.Count);

                if (context.isKeySerializerPlugin())
                {
                    serializeHashMapInKey(dictionary, context);
                }
                else
                {
                    //This is not safe unless the underlying object appears identical to a .net HashTable.
                    //Java HashMaps look different, for the moment, we're going to support only Collections.Hashtable, Generic.Dictionary)
                    System.Reflection.FieldInfo loadFactorField = dictionary.GetType().GetField("loadFactor", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    if (loadFactorField != null)
                    {
                        float loadFactor = (float)loadFactorField.GetValue(dictionary);
                        os.writeFloat(loadFactor);
                    }
                    else
                    {
                        os.writeFloat((float)0);
                    }
                    System.Reflection.FieldInfo thresholdField = dictionary.GetType().GetField("threshold", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    if (thresholdField != null)
                    {
                        float threshold = (float)thresholdField.GetValue(dictionary);
                        os.writeFloat(threshold);
                    }
                    else
                    {
                        os.writeVarInt(0);
                    }

                    //Start with a clean list.
                    XDFDescriptor lastKeyDesc = null;
                    XDFDescriptor lastValueDesc = null;

                    foreach (object k in ((System.Collections.IDictionary)dictionary).Keys)
                    {
                        if (k == null)
                        {
                            context.OutputStream.writeVarInt(NULL_VALUE);
                        }
                        else
                        {
                            System.Type kType = k.GetType(); 
                            if (lastKeyDesc == null || !lastKeyDesc.Type.Equals(kType))
                            {
                                lastKeyDesc = serializerFactory.getDescriptor(kType);
                            }
                            lastKeyDesc.Serializer.serializeObject(0, k, context);
                        }

                        Object value = ((System.Collections.IDictionary)dictionary)[k];

                        if (value == null)
                        {
                            context.OutputStream.writeVarInt(NULL_VALUE);
                        }
                        else
                        {
                            if (lastValueDesc == null || !lastValueDesc.Type.Equals(value.GetType()))
                            {
                                lastValueDesc = serializerFactory.getDescriptor(value.GetType());
                            }
                            lastValueDesc.Serializer.serializeObject(0, ((System.Collections.IDictionary)dictionary)[k], context);
                        }
                    }
                }


                //Now go back and update the position to the length of the serialized structure
                int totalLength = os.position();
                int total = totalLength - startPosition - 4;
                os.setPosition(startPosition);
                os.writeInt(total);
                os.setPosition(totalLength);
            }
        }

        private void serializeHashMapInKey(IDictionary dictionary, OutputContext context)
        {
            OutputContext mapOutputContext;
            XsDataOutputStream mapos;
            Object val;
            System.Type kType;
            System.Type vType;
            XsDataOutputStream mainOutputStream = context.getOutputStream();
            ByteArrayComparator tmpCompare;
            XsByteArrayInlineOutputStream memOutputStream = null;

            //Java version of the Hashmap had additional elements for the 
            //loadFactor (float) and threshold (int) variables (and COMPATIBLE_HASH_MAP_FLAG),
            //null out these fields here to preserve the structure of the stream.
            mainOutputStream.writeFloat(0); //loadFactor not applicable to .net because we're serializing in sorted order
            mainOutputStream.writeVarInt(0); //threshold not applicable to .NET


            //We need to write the keys into a separate stream and sort before we 
            //go any further..
            tmpCompare = comparator;
            if (comparator == null)
            {
                tmpCompare = new ByteArrayComparator();
                comparator = tmpCompare;
            }
            SortedList<ByteArrayNodeKey, Object> s = new SortedList<ByteArrayNodeKey, Object>(tmpCompare);


            try
            {
                //Set up an temp InputContext so we can add the keys to a view to sort.

                memOutputStream = new XsByteArrayInlineOutputStream();


                OutputContext newContext = XDFContextHelper.getOutputContext(memOutputStream, context.getSerializerPlugin());
                newContext.copyReferencesFrom(context);

                try
                {

                    //Fill in the sorted RangeList
                    foreach (Object o in dictionary.Keys)
                    {
                        int byteStart = memOutputStream.position();
                        if (o == null)
                        {
                            memOutputStream.writeVarInt(NULL_VALUE);

                        }
                        else
                        {
                            kType = o.GetType();
                            XDFDescriptor kDesc = serializerFactory.getDescriptor(kType);
                            kDesc.Serializer.serializeObject(0, o, newContext);
                        }
                        int byteEnd = memOutputStream.position() - byteStart;
                        s.Add(new ByteArrayNodeKey(memOutputStream.getUnsafeBytes(), byteStart, byteEnd), o);
                        newContext.reset();
                        newContext.setOutputStream(memOutputStream);
                        newContext.setPlugin(context.getSerializerPlugin());
                        newContext.copyReferencesFrom(context);
                    }
                }
                finally
                {
                    XDFContextHelper.returnOutputContext(newContext);
                }

                //Sorted, now loop through, copy the keys, and write the serialized values from the original context.

                foreach (ByteArrayNodeKey sKey in s.Keys)
                {

                    //Need to move the data from the RangeList into the main OutputStream
                    Object keyObject = null;
                    s.TryGetValue(sKey, out keyObject);
                    if (keyObject == null)
                    {
                        mainOutputStream.writeVarInt(NULL_VALUE);
                    }
                    else
                    {
                        kType = keyObject.GetType();
                        XDFDescriptor kDesc = serializerFactory.getDescriptor(kType);
                        kDesc.Serializer.serializeObject(0, keyObject, context);
                    }

                    val = dictionary[keyObject];
                    if (val == null)
                    {
                        mainOutputStream.writeVarInt(NULL_VALUE);
                    }
                    else
                    {
                        vType = val.GetType();
                        XDFDescriptor vDesc = serializerFactory.getDescriptor(vType);
                        vDesc.Serializer.serializeObject(0, val, context);
                    }
                }

            }
            finally
            {
                if (memOutputStream != null) memOutputStream.close();
            }
        }

        public override object deserializeObject<TValue>(InputContext context)
        {
            Type dictType = typeof(Dictionary<,>);
            Type valueAsType = typeof(TValue);
            Type[] genericParams = valueAsType.GetGenericArguments();
            Type tempType;
            if (genericParams.Length > 0)
            {
                Type keyType = valueAsType.GetGenericArguments()[0];
                Type valType = valueAsType.GetGenericArguments()[1];
                Type[] paramList = { keyType, valType };
                tempType = dictType.MakeGenericType(paramList); ;
            }
            else
            {
                tempType = xdfDesc.Type;
            }

            return deserializeObjectHelper(context, tempType);
        }

        public object deserializeObjectHelper(InputContext context, Type elemType)
        {

            XsDataInputStream xis = context.InputStream;

            //Check for the cyclic reference
            int referenceId = xis.readVarintAsInt(); //if refId == 0

            if (!objectFollowsRefId(referenceId))
            {
                return context.getReferencedObject<object>(referenceId);
            }

            int totalDataLength = xis.readInt();
            int currentPos = xis.position();
            //Num elements (of key value pairs in Dictionary).
            int dictionarySize = xis.readVarintAsInt(); //dictSize
            float loadFactor = xis.readFloat();
            int threshold = xis.readVarintAsInt(); //threshold

            object dValue = null;

            if (threshold == 0 || loadFactor == 0 || float.IsNaN(loadFactor)) //optimize to create smaller Objects
            {
                dValue = Activator.CreateInstance(elemType);
            }
            else
            {
                //The capacity is only a sizing hint; it never needs to exceed the entries held in the stream.
                double maxCapacity = Math.Max(0, Math.Min(dictionarySize, totalDataLength));
                int capacity = (int)Math.Max(0.0, Math.Min((double)threshold / loadFactor, maxCapacity));
                if (elemType.Equals(typeof(System.Collections.Hashtable)))
                {
                    //Hashtables have two default arguments...more params in now cleaner C# constructor...
                    if (loadFactor < 0.1)
                    {
                        loadFactor = 0.1f;
                    }
                    else if (loadFactor > 1.0)
                    {
                        loadFactor = 1.0f;
                    }
                    dValue = Activator.CreateInstance(elemType, new object[]{ capacity, loadFactor });
                }
                else
                {
                    //C# Dictionary has default parameters to the constructor and you won't see the same signature
                    dValue = Activator.CreateInstance(elemType, new object[]{ capacity });
                }
            }


            //Save the reference in the context to return later if cyclic reference found...
            context.addReferencedObject(referenceId, dValue);

            //Again we reduce the lookup by caching last looked up XDF Descriptors
            XDFDescriptor lastKeyDesc = null;
            XDFDescriptor lastValueDesc = null;
            //Now loop through the collection and check if we find 
            for (int i = 0; i < dictionarySize; i++)
            {
                Object key = null;
                Object wrapper = null;

                context.readTypeId();
                if (context.typeId == NULL_VALUE)
                {
                    throw new IOException("Key returned is a null value which is not supported by Dictionary");
                }

                if (lastKeyDesc == null || !lastKeyDesc.ClassKey.Equals(context.typeId, context.domainHashCode))
                {
                    lastKeyDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                }
                key = lastKeyDesc.Serializer.deserializeObject<object>(context);


                context.readTypeId();
                if (context.typeId == NULL_VALUE)
                {
                    wrapper = null;
                }
                else
                {
                    if (lastValueDesc == null || !lastValueDesc.ClassKey.Equals(context.typeId, context.domainHashCode))
                    {
                        lastValueDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
                    }
                    wrapper = lastValueDesc.Serializer.deserializeObject<object>(context);
                }

                ////Simple put of key and wrapped value in Dictionary.
                addMethod.Invoke(dValue, new object[]{ key , wrapper });
            }
            return dValue;
        }

        public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
			field.setFieldValue(targetObject, deserializeObjectHelper(context, xdfDesc.Type));
        }

		public override void skip(InputContext context)
		{

			//Read the reference id
			int referenceId = context.InputStream.readVarintAsInt();
			if (objectFollowsRefId(referenceId))
			{
				//Otherwise, read the size and skip to the end of the serialized
				//map.
				int length = context.InputStream.readInt();
				context.InputStream.skip(length);
			}
		}

		///
		// Performs a partial XDF deserialization to create a hash code based on
		// the serialized pieces of the object.  The input stream is positioned at
		// The start of the object or simple type, following the object header in
		// the XDF stream.
		//
		// @param context
		//            the context containing the InputStream.
		// @return the hash code of the element deserialized from the InputStream.
		//
		public override int hashCode(PartitionContext context)
		{
            int result = 1;

			// check for null refId and processing replacements
			int? refNbr = processReferenceForHashCode(context);
            if (refNbr != null)
			{
                result = (int)refNbr;
                return result;
			}

			XsDataInputStream xis = context.InputStream;
			int totalDataLength = xis.readInt(); //total length
            int endPos = xis.position() + totalDataLength;
			int dictionarySize = xis.readVarintAsInt(); //dictSize
            float loadFactor = xis.readFloat(); //loadFactor
            int threshold = xis.readVarintAsInt(); //threshold
			XDFDescriptor lastKeyDesc = null;
			XDFDescriptor lastValueDesc = null;
			//Now loop through the collection and check if we find 
			for (int i = 0; i < dictionarySize; i++)
			{
				context.readTypeId();
                if (context.typeId != NULL_VALUE)
				{
					if (lastKeyDesc == null || !lastKeyDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
					{
						lastKeyDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
					}
					result = (result * 31) + lastKeyDesc.Serializer.hashCode(context);
				}
				context.readTypeId();
                if (context.typeId != NULL_VALUE)
				{
					if (lastValueDesc == null || !lastValueDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
					{
						lastValueDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
					}
					result = (result * 31) + lastValueDesc.Serializer.hashCode(context);
				}
			}
            xis.position(endPos); //move to end
            return result;
		}

		public override bool supportsReferences()
		{
			return true;
		}

		public override int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
		{

			XsDataInputStream zis = context.InputStream;
			int offset = zis.position();
			int returnValue = REFERENCE_NOT_FOUND;

			int refId = zis.readVarintAsInt();

			//A zero is always followed by another reference.
			if (!objectFollowsRefId(refId))
			{
				return REFERENCE_NOT_FOUND;
			}

			if (refId == referenceId)
			{
				returnValue = offset;
			}
			//Now loop through the collection and check if we find 
			int byteLength = zis.readInt();
			int ending = zis.position() + byteLength;

			int dictionarySize = zis.readVarintAsInt();
			float loadFactor = zis.readFloat(); //loadFactor
			int threshold = zis.readVarintAsInt(); //threshold
			XDFDescriptor lastKeyDesc = null;
			XDFDescriptor lastValueDesc = null;
			for (int i = 0; i < dictionarySize && returnValue == REFERENCE_NOT_FOUND; i++)
			{
				context.readTypeId();
				if (context.typeId != NULL_VALUE)
				{
					if (lastKeyDesc == null || !lastKeyDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
					{
						lastKeyDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
					}
					if (lastKeyDesc == null || lastKeyDesc.Serializer == null)
					{
						break;
					}
					returnValue = lastKeyDesc.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
				}
				if (returnValue != REFERENCE_NOT_FOUND)
				{
					break;
				}
				context.readTypeId();
					if (context.typeId != NULL_VALUE)
				{
					if (lastValueDesc == null || !lastValueDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
					{
						lastValueDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
					}
					if (lastValueDesc == null || lastValueDesc.Serializer == null)
					{
						break;
					}
					returnValue = lastValueDesc.Serializer.getReferencedObjectPositionForQuery(context, referenceId);
				}
			}
			zis.position(ending);

			return returnValue;
		}

		public override void toString(InputContext context, StringBuilder stringBuilder)
		{
			context.incrementLevel();
			try
			{
				XsDataInputStream xsDataInputStream = context.InputStream;
				int referenceId = xsDataInputStream.readVarintAsInt();

				//A zero is always followed by another reference.
				if (!objectFollowsRefId(referenceId))
				{
					context.indent(stringBuilder);
					stringBuilder.Append("{ Cyclic reference to List type found.  Id=").Append(referenceId).Append(" }");
					return;
				}

				//The total byte length is just used for querying......
				int totalDataLength = xsDataInputStream.readInt();

				int mapSize = xsDataInputStream.readVarintAsInt();
				float loadFactor = xsDataInputStream.readFloat(); //loadFactor
                int threshold = xsDataInputStream.readVarintAsInt(); //threshold

				//Again we reduce the lookup by caching last looked up XDF Descriptors
				XDFDescriptor lastKeyDesc = null;
				XDFDescriptor lastValueDesc = null;
                stringBuilder.Append("{");
				for (int i = 0; i < mapSize; i++)
				{
					//Get the Type & Key for the object in the list
					context.readTypeId();
					if (context.typeId != NULL_VALUE)
					{
						if (lastKeyDesc == null || !lastKeyDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
						{
							lastKeyDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
						}
						if (lastKeyDesc != null && lastKeyDesc.Serializer != null)
						{
							lastKeyDesc.Serializer.toString(context, stringBuilder);
						}
					}
					else
					{
						stringBuilder.Append("null");
					}
					stringBuilder.Append("=");

					//Get the value
					context.readTypeId();
					if (context.typeId != NULL_VALUE)
					{
						if (lastValueDesc == null || !lastValueDesc.getClassKey().Equals(context.typeId, context.domainHashCode))
						{
							lastValueDesc = serializerFactory.getDescriptorFromID(context.typeId, context.domainHashCode);
						}
						if (lastValueDesc != null && lastValueDesc.Serializer != null)
						{
							lastValueDesc.Serializer.toString(context, stringBuilder);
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

	}

}
