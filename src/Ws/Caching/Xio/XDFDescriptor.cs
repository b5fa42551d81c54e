using System;
using System.Collections.Generic;
using System.Text;
using IBM.Ws.Caching.Serializer;
using System.Runtime.Serialization;
using System.Reflection;
using IBM.VeltaNor.Caching.Map;
using System.Collections;
using System.IO;

using IBM.Ws.Caching.Logging;
using IO = IBM.Ws.Caching.Xio.Plugins.Io;

using com.ibm.ws.xs.xio.protobuf;


namespace IBM.Ws.Caching.Xio
{
    /**
* Descriptor for the fields that make up a particular class. It is a holder object.  
* <p>Only serializers use this class to access data.
*
* <p> A descriptor is always identified by a <code>DescriptorKey</code>. 
* Each class is defined by a descriptor.  Even though various classes in the same hierarchy 
* will reference one for another, the descriptor of a descriptor has its own descriptor.  
* The base type descriptors are built by hand, while the rest of the descriptors are built
* dynamically.  Once a descriptor is defined, it cannot be changed.
*/
    internal class XDFDescriptor
    {
        private XDFDescriptorKey _classKey;
        private XDFField[] _fields = new XDFField[0];
        private String _className;
        private String _assemblyName;
        private String _classAlias = null;
        /// <summary>
        /// Holds the first field seen under each name. Later fields with the same name go into
        /// duplicateFieldsByName, so field slots are never merged.
        /// </summary>
        private Dictionary<string, XDFField> _fieldsByName = new Dictionary<string, XDFField>();
        private bool _useDotNetSerialization = false;
        private bool _isBaseType;
        private int _numDimensions;
        private TypeId protoTypeId;
        private String arrayBaseClassName = null;
        private XDFDescriptor baseArrayDesc = null;
    
        // Type of of the class this descriptor describes
        private Type _type;
    
        // Serializer for this class. Called by the aggregation Serializer.
        private XDFFieldSerializer _serializer;
    
        // Collection Serializer for this class. Called by the aggregation Serializer.
        private XDFFieldSerializer _collectionSerializer = null;
    
        // Deserializers for this class for each possible class id in the translation table
        private XDFFieldSerializer[] _deserializers;

        // Base type for primitives - only set when isArray is true
        private Type _baseType;
        
        // Serializer factory.
        private SerializerFactory _serializerFactory;

        // Partition Information
        private PartitionInfo _partitionInfo;

        // We need to know if we're going to dive into references when we calculate the 
        // partition key hashcode. This is used to cache that calculation.
        private PartitionContext.PartitionCalculationType partitionCalcType = PartitionContext.PartitionCalculationType.UNKNOWN;

        // When we merge fields having the same name, we don't want to change the structure of the
        // field array. IOW: we don't want only to have one field descriptor per name - and
        // replace the duplicate with the original. This would change the offsets for fixed length attributes
        // and therefore corrupt the data. The current code matches fields based on attribute id. So, when
        // receiving a set of fields with duplicate names, we we actually have to retain data for all of the
        // fields, and try to make sure we read the data for the correct field when we get data that was
        // written by a later version of the software. The set of fields with names that match other fields, will
        // be stored here.
        private XDFField[] duplicateFieldsByName;

        // Have we been registered with the global factory map - for serialization only ?
        private bool _registeredWithGlobalMap = false;

        // Does this class implement ToString()
        private bool implementsToStringMethod = false;
        private byte[] protoBytes;

	    private SerializationFormat serializationFormat;
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "XDFDescriptor");

        private static BindingFlags constructorBindingFlags =
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private static BindingFlags methodBindingFlags =
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private bool implementsIDeserializableMethod = false;
        private SerializationFormat? serializationFormatFromProtoMetadata = null;

        /**
         * Constructor used to build the descriptor from the class.  This
         * constructor should only be called from the factory.
         */
        public XDFDescriptor(DescriptorGenerationContext descriptorGenerationContext, SerializerFactory serializerFactory, XDFDescriptorKey classKey, Type describedClass, Type serializerClass, bool internalType)
        {
            // Used for local types. Serializer creation comes before setProtoFromClass, and the
            // array base descriptor is fetched before the alias and deserializers are set up.
            _classKey = classKey;
            _className = describedClass.FullName;
            _assemblyName = describedClass.AssemblyQualifiedName;
            this._type = describedClass;
            _isBaseType = internalType;
            this._serializerFactory = serializerFactory;
            if (serializerClass != null)
            {
                _serializer = serializerFactory.createSerializer(serializerClass, this);
            }
		    setProtoFromClass(describedClass);
		    Type baseType;
		    // Strips array levels to reach the element type. For example, int[][] gives
		    // _numDimensions 2 and a base type of Int32.
		    if (protoTypeId == TypeId.ARRAY)
            {
			    baseType = _type;
			    while (baseType.IsArray)
                {
				    baseType = baseType.GetElementType();
				    _numDimensions++;
			    }
			    this._baseType = baseType;
			    arrayBaseClassName = _baseType.FullName;
			    // For arrays, the element type's descriptor is obtained through the generation
			    // context.
			    baseArrayDesc = descriptorGenerationContext.getDescriptor(_baseType);
		    }
            setDefaultAlias();

    	    // A ClassAlias attribute overrides the default alias. A null, empty or whitespace-only
    	    // alias falls back to the default name.
    	    Object[] aliases = _type.GetCustomAttributes(typeof(ClassAliasAttribute), false);
            if (aliases.Length > 0)
            {
                _classAlias = ((ClassAliasAttribute)aliases[0]).Alias;
                if (_classAlias == null || _classAlias.Length == 0 || "".Equals(_classAlias.Trim()))
                {
                    setDefaultAlias();
                }
            }

            // Run here so the format is known right away. finalizeDescriptor runs it again once
            // the type is complete.
            checkUseDotNetSerializer();
		    _deserializers = this._serializerFactory.getDeserializers(classKey);
        }

        /**
        * Construct the Quick descriptor using a prototype descriptor.
        */
        public XDFDescriptor(SerializerFactory factory, XDFDescriptorKey classKey, XDFDescriptorProto proto, DescriptorGenerationContext descriptorGenerationContext)
        {
            this._classKey = classKey;
            this._className = proto.ClassName;
            this._serializerFactory = factory;

            if (proto.HasClassAlias)
            {
                _classAlias = proto.ClassAlias;
            }
            else
            {
                setDefaultAlias();
            }

            if (proto.HasAssemblyQualifiedName)
            {
                _assemblyName = proto.AssemblyQualifiedName;
            }

            if (proto.HasNumArrayDimensions && proto.Type == TypeId.ARRAY)
            {
                // The element's own domain hash is preferred. The array's domain hash is used when
                // the element has none.
                int domainHashCode = 0;
                if (proto.HasArrayElementDomainHashCode)
                {
                    domainHashCode = proto.ArrayElementDomainHashCode;
                }
                else
                {
                    domainHashCode = proto.DomainHashCode;
                }

                XDFDescriptorKey baseArrayKey = SerializerFactory.createXDFDescriptorKey(proto.ArrayElementDescriptorId, domainHashCode);

                try
                {
                    this._numDimensions = proto.NumArrayDimensions;
                    this.baseArrayDesc = descriptorGenerationContext.getDescriptorFromGlobalMap(baseArrayKey);
                    // If the element descriptor is not registered yet, the class name and alias
                    // stay as the proto gave them.
                    if (baseArrayDesc != null)
                    {
                        arrayBaseClassName = baseArrayDesc._className;
                        this._className = arrayBaseClassName;
                        this._numDimensions = proto.NumArrayDimensions;
                        // Rebuilds the name from the element name plus one [] per dimension, for
                        // example Foo with 2 dimensions gives Foo[][]. The alias is set to the
                        // same string.
                        StringBuilder sb = new StringBuilder(_className);
                        for (int i = 0; i < _numDimensions; i++)
                        {
                            sb.Append("[]");
                        }
                        this._className = sb.ToString();
                        _classAlias = _className;
                    }
                }
                catch (IOException)
                {
                    logger.Error("Exceotion getting the base descriptor for the array type's root type" + baseArrayKey.ToString());
                }
            }

            protoTypeId = proto.Type;

            // An explicit format from the metadata is remembered separately so the class
            // definition key reports it even if serializationFormat changes later.
            if (proto.HasSerializationFormat)
            {
                this.serializationFormat = proto.SerializationFormat;
                this.serializationFormatFromProtoMetadata = this.SerializationFormat;
            }
            else
            {
                // With no format in the metadata, the format comes from the standard type map, and
                // CUSTOM is used for types not in the map.
                XDFType.typeMap typeMap = XDFType.getTypeMap((int)protoTypeId);
                if (typeMap != null)
                {
                    serializationFormat = typeMap.serializationFormat;
                }
                else
                {
                    serializationFormat = SerializationFormat.FORMAT_CUSTOM;
                }
            }

            this._type = null;
        }

        /// <summary>
        /// Known types come from the type map. Otherwise the type is matched by its simple Name
        /// only, so any type with the same generic name, such as List`1, maps the same way whatever
        /// its namespace.
        /// </summary>
        private void setProtoFromClass(Type t)
        {
            XDFType.typeMap typeMap = XDFType.getTypeMap(t);

            if (typeMap != null)
            {
                this.protoTypeId = (TypeId)typeMap.typeID;
            }
            else
            {
                protoTypeId = TypeId.USER_TYPE;
                if (t.IsArray)
                {
                    protoTypeId = TypeId.ARRAY;
                }
                else if (t.IsEnum)
                {
                    protoTypeId = TypeId.ENUM;
                }
                else if (t.Name.Equals(typeof(System.Collections.ArrayList).Name))
                {
                    protoTypeId = TypeId.ARRAYLIST;
                }
                else if (t.Name.Equals(typeof(LinkedList<>).Name))
                {
                    protoTypeId = TypeId.LINKEDLIST;
                }
                else if (t.Name.Equals(typeof(Stack<>).Name))
                {
                    protoTypeId = TypeId.STACK;
                }
                else if (t.Name.Equals(typeof(Dictionary<,>).Name))
                {
                    protoTypeId = TypeId.HASHMAP;
                }
                else if (t.Name.Equals(typeof(HashSet<>).Name))
                {
                    protoTypeId = TypeId.HASHSET;
                }
                else if (t.Name.Equals(typeof(List<>).Name))
                {
                    this.protoTypeId = TypeId.LIST;
                }
                else if (t.Name.Equals(typeof(IList<>).Name))
                {
                    protoTypeId = TypeId.LIST_INTERFACE;
                }
            }

            // A standard type id fixes the format. Enums use the varint layout and all other types
            // use CUSTOM.
            XDFType.typeMap typeMapStandardType = XDFType.getTypeMap((int)protoTypeId);

            if (typeMapStandardType != null)
            {
                serializationFormat = typeMapStandardType.serializationFormat;

            }
            else if (protoTypeId == TypeId.ENUM)
            {
                serializationFormat = SerializationFormat.FORMAT_VARLEN_DATA;  // Enum serialized same as varint32
            }
            else
            {
                serializationFormat = SerializationFormat.FORMAT_CUSTOM;  // other custom serialization format
            }
        }

        /**
         * <b>Must</b> be called after construction to assuage Descriptor recursion issues.
         * @param context
         * @param serializerFactory
         */
        public void finalizeDescriptor(DescriptorGenerationContext context, SerializerFactory serializerFactory)
        {
            if (_type != null)
            {
                if (isImplementsToString(_type))
                {
                    implementsToStringMethod = true;
                }

                checkUseDotNetSerializer();
            }

            foreach (XDFField field in _fields)
            {
                if (field != null)
                {
                    field.finalizeField(context);
                }
            }

            if ( _type != null)
            {
                // Create list of pairs
                List<PartitionKeyPair> pairs = new List<PartitionKeyPair>();

                int count = 0;  // The partition keys are indexed in the order in which the annotations are encountered
                // Entries whose order is -1 get their index in encounter order. Attributes with no
                // AttributeName are skipped and do not advance count.
                foreach (System.Attribute attribute in this._type.GetCustomAttributes(typeof(PartitionKeyAttribute), false))
                {
                    _type.GetCustomAttributes(typeof(PartitionKeyAttribute), false);
                    PartitionKeyAttribute fieldAnnotation = (PartitionKeyAttribute)attribute;

                    if (fieldAnnotation.AttributeName != null)
                    {
                        short order = fieldAnnotation.Order;

                        if (order == -1)
                        {
                            order = (short)count;
                        }

                        count++;

                        pairs.Add(new PartitionKeyPair(fieldAnnotation.AttributeName, order));
                    }
                }

                // Partition info is created only when class-level annotations exist, but
                // field-level pairs added earlier are still finalized below.
                if (pairs.Count > 0)    // Only do if annotation(s) present
                {
                    setPartitionKeyClassLevelPairs(pairs);
                }

                finalizePartitionKeyInfo();
            }
        }

        public TypeId getProtoTypeId()
        {
            return protoTypeId;
        }

        public String getArrayBaseTypeName()
        {
            return arrayBaseClassName;
        }

        public XDFDescriptorKey getArrayBaseClassKey()
        {
            // Valid only for array descriptors whose base descriptor was resolved. Otherwise
            // baseArrayDesc is null and this throws.
            return baseArrayDesc._classKey;
        }

        public XDFDescriptorKey ClassKey
        {
            get { return _classKey; }
            set { this._classKey = value; }
        }

        public String ClassName
        {
            get { return _className; }
            set { this._className = value; }
        }

        public String getClassName()
        {
            return _className;
        }

        public String AssemblyName
        {
            get { return _assemblyName; }
            set { this._assemblyName = value; }
        }

        /**
* @return Get the array of fields in this descriptor
*/
        internal XDFField[] Fields
        {
            get { return _fields; }
            set { this._fields = value; }
        }

        /**
    * This method returns the SerializerFactory associated with this XDFDescriptor
    */
        internal SerializerFactory SerializerFactory
        {
            get
            {
                return this._serializerFactory;
            }
        }

        /**
         * This method returns the SerializerFactory associated with this XDFDescriptor. 
         * The descriptors are created by the serialier factor and query may need this.
         */
        public SerializerFactory getSerializerFactory()
        {
            return _serializerFactory;
        }

        internal SerializationFormat SerializationFormat
        {
            get { return serializationFormat; }
        }

        internal bool registeredWithGlobalMap
        {
            get { return _registeredWithGlobalMap; }
            set { this._registeredWithGlobalMap = value; }
        }

        private void setDefaultAlias()
        {
            // The default alias is derived from the key and the class name, so _classKey and
            // _className must be set first.
            _classAlias = SerializerFactory.getNormalizedTypeName(_classKey, _className);
        }

        /**
         * @return Get the class alias for external serialization
         */
        public String ClassAlias
        {
            get
            {
                return _classAlias;
            }
            set { this._classAlias = value; }
        }

        /**
 * Computes a hascode for this descriptor by adding the hash codes of
 * the class key, the class name and the fields array.
 */
        public override int GetHashCode()
        {
            // The fields array adds reference-based hashing, so equal descriptors with different
            // field arrays may hash differently.
            return _classKey.GetHashCode() + _className.GetHashCode() + _fields.GetHashCode();
        }

        public bool HasDeserializableCallback
        {
            get { return implementsIDeserializableMethod; }
        }


        /**
       * Tests for object equivalence.  Two descriptors'
       * are considered equal if:
       * <br>1.  They are for the same class (Class Id).
       * <br>2.  They have the same number of fields, and that all fields are the same between the two of them.
       * 
       * return true if the specified object is equal to this XDF descriptor
       * 
       */
        public override bool Equals(object o)
        {
            XDFDescriptor xdfCandidate = (XDFDescriptor)(o as XDFDescriptor);
            if (xdfCandidate == null)
                return false;

            // Fields are compared slot by slot. A null slot matches only another null slot.
            if (_classKey.Equals(xdfCandidate._classKey) &&
                    ((_className == null && xdfCandidate.ClassName == null) ||
                     (_className != null && (xdfCandidate.ClassName != null && _className.Equals(xdfCandidate.ClassName)))))
            {
                if ((Fields.Length == xdfCandidate.Fields.Length) && (_isBaseType == xdfCandidate.isBaseType()))
                {
                    for (int loc = 0; loc < _fields.Length; loc++)
                    {
                        XDFField thisField = _fields[loc];
                        XDFField thatField = xdfCandidate.Fields[loc];

                        if (thisField != null && thatField != null)
                        {
                            if (!thisField.Equals(thatField))
                                return false;
                        }
                        else if ((thisField != null) || (thatField != null))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }

            return false;
        }

        /**
             * Returns true iff this descriptor matches the given descriptor. Two descriptors
             * are matching if the class keys and class aliases of the two descriptors are
             * equivalent, and every field of this descriptor that has a field of the same
             * alias in the other descriptor is compatible with it.
             * @param o the XDF descriptor to check for compatibility
             * @return true iff this descriptor is matching with the given descriptor.
             */
        public bool isCompatibleWith(object o)
        {
            XDFDescriptor otherDescriptor = o as XDFDescriptor;

            if (otherDescriptor == null)
            {
                return false;
            }

            // Aliases are compared ignoring case. Fields with no same-named counterpart on the
            // other side do not affect the result.
            if (_classKey.Equals(otherDescriptor._classKey) && (string.Compare(_classAlias, otherDescriptor._classAlias, true) == 0))  // two descriptors represent the same class
            {
                for (int i = 0; i < _fields.Length; i++)
                {
                    XDFField thisField = this._fields[i];

                    if (thisField != null)
                    {
                        XDFField thatField = otherDescriptor.getFieldByName(thisField.FieldNameAlias);

                        if (thatField != null && !thisField.isCompatibleWith(thatField))
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /**
 * @return Number of fields in descriptor.
 */
        public int getNumFields()
        {
            return _fields.Length;
        }

        // If same class, override old field with new one.
        // If different class, add both separately.
        public void addField(int fieldIndex, XDFField xdfField)
        {
            // Move the orignal fields to the larger field array
            if (fieldIndex >= this.Fields.Length)
            {
                XDFField[] oldFields = this._fields;
                this._fields = new XDFField[fieldIndex + 1];

                if (oldFields != null && oldFields.Length > 0)
                {
                    copyFields(oldFields, _fields);
                }
            }

            // Put the new field into the new place in the array
            _fields[fieldIndex] = xdfField;

            // Maintain a lookup table for field alias

            if (!_fieldsByName.ContainsKey(xdfField.Name))
            {
                _fieldsByName.Add(xdfField.Name, xdfField);
            }
            else
            {
                if (duplicateFieldsByName == null)
                {
                    duplicateFieldsByName = new XDFField[1];
                    duplicateFieldsByName[0] = xdfField;
                }
                else
                {
                    XDFField[] oldDuplicateFields = duplicateFieldsByName;
                    duplicateFieldsByName = new XDFField[oldDuplicateFields.Length + 1];
                    Array.Copy(oldDuplicateFields, duplicateFieldsByName, oldDuplicateFields.Length);
                    duplicateFieldsByName[oldDuplicateFields.Length] = xdfField;
                }
            }
        }

        private void copyFields(XDFField[] orig, XDFField[] target)
        {
            for (int i = 0; i < orig.Length; i++)
            {
                target[i] = orig[i];
            }
        }

        // See if we're going to create this type using Microsoft's built-in serialization facilities.
        // There are 3 conditions for this:
        // 1) The type must be marked with the Serializable attribute
        // 2) The type must support the "ISerializable" interface
        // 3) the type must support the constructor and GetObjectData methods needed by the interface
        private void checkUseDotNetSerializer()
        {
            // All three checks must pass: the ISerializable interface, the Serializable attribute,
            // and both the special constructor and GetObjectData. If any is missing, the code
            // falls back to checking for a deserialization callback.
            _useDotNetSerialization = false;
            System.Type ser = _type.GetInterface("ISerializable");

            Object[] attrs = _type.GetCustomAttributes(typeof(System.SerializableAttribute), true);

            ConstructorInfo ctor = _type.GetConstructor(constructorBindingFlags,
                                                      null,
                                                      new[] { typeof(SerializationInfo), typeof(StreamingContext) },
                                                      null);

            MethodInfo getObjData = _type.GetMethod("GetObjectData",
                                                      methodBindingFlags,
                                                      null,
                                                      new[] { typeof(SerializationInfo), typeof(StreamingContext) },
                                                      null);

            // If class implements ISerializable explicitly, the name of the method is not GetObjectData but
            // System.Runtime.Serialization.ISerializable.GetObjectData
            if (getObjData == null)
            {
                getObjData = _type.GetMethod("System.Runtime.Serialization.ISerializable.GetObjectData",
                                                      methodBindingFlags,
                                                      null,
                                                      new[] { typeof(SerializationInfo), typeof(StreamingContext) },
                                                      null);
            }

            // If it doesn't implement ISerialization then...
            if (ser == null || attrs.Length == 0 || ctor == null || getObjData == null)
            {
                // Doesn't implement ISerializable - so see if it implements IDeserializationCallback
                if (_type.GetInterface("System.Runtime.Serialization.IDeserializationCallback") != null)
                {
                    implementsIDeserializableMethod = true;
                }
            }
            else
            {
                logger.Debug("The class " + _className + " implemented the SerializationInfo constructor and GetObjectData methods - the default Binary Serializer will be used to serialize this data");
                _useDotNetSerialization = true;
                // Native serialization replaces whatever format setProtoFromClass chose.
                serializationFormat = SerializationFormat.FORMAT_CSHARP_NATIVE;
            }
        }

        /**
         * Retrieve a specific field.
         * @param index the position in the field table for the field
         * @return the field
         */
        public XDFField getField(int index)
        {
            if ((index >= 0) && (index < _fields.Length))
                return _fields[index];
            else
                return null;
        }

        /**
         * Retrieve a specific field
         * @param fieldName the alias of the field
         * @return the field
         */
        public XDFField getFieldByName(String fieldName)
        {
            if (_fieldsByName.ContainsKey(fieldName))
            {
                return _fieldsByName[fieldName];
            }
            else
            {
                return null;
            }
        }

        /** Retrieve a specific field. If there are duplicate fields with the same name
         *  search for a match on the provided field - and for better accuracy - the declaring
         *  class
         * @param fieldName
         * @param newField
         * @return
         */
        public XDFField getFieldByName(String fieldName, XDFField newField)
        {
            // With no duplicates, or when the new field has no owner, only the primary entry is
            // tried. Otherwise a duplicate with the same name and owner may match.
            if (_fieldsByName.ContainsKey(fieldName))
            {
                XDFField existingField = _fieldsByName[fieldName];
                if (duplicateFieldsByName == null || newField.getOwner() == null)
                {
                    if (newField.isSameOwner(existingField))
                    {
                        return existingField;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (newField.isSameOwner(existingField))
                    {
                        return existingField;
                    }

                    foreach (XDFField dupField in duplicateFieldsByName)
                    {
                        if (dupField.getName().Equals(fieldName) && dupField.isSameOwner(newField))
                        {
                            return dupField;
                        }
                    }
                }
            }
            return null;
        }

        /**
         * This functions pretty prints the descriptor.
         * 
         * @return print string for the descriptor
         */
        public override String ToString()
        {
            StringBuilder str = new StringBuilder();
            str.Append("Class Type=").Append(ClassKey.ToString());
            str.Append(" ;Object Type=").Append(ClassName);
            if (_type != null)
                str.Append("(" + _type.Assembly.ToString() + ")");
            str.Append(" ;proto assemblyName=").Append(AssemblyName);

            if (Serializer == null)
            {
                str.Append("; No Serializer Configured");
            }
            else
            {
                str.Append("; Serializer is instance of ").Append(Serializer.GetType().Name);
            }

            if (useDotNetSerialization())
                str.Append(";UseDotNetSerialization=true\n");
            else
                str.Append("\n");

            // Slot 0 is skipped because field ids start at 1.
            for (int loc = 1; loc < _fields.Length; loc++)
            {
                XDFField fieldDescr = _fields[loc];
                if (fieldDescr != null)
                    str.Append(fieldDescr.ToString()).Append("\n");
            }
            return str.ToString();
        }

        /**
    * Determine if this descriptor describes a base type.
    */
        public bool isBaseType()
        {
            return _isBaseType;
        }

        /**
    * Determine if this descriptor describes an array.
    */
        public bool isArray()
        {
            return this.protoTypeId == TypeId.ARRAY;
        }

        /**
    * Determine if this descriptor describes an Enum.
    */
        public bool isEnum()
        {
            return this.protoTypeId == TypeId.ENUM;
        }

        public int getNumArrayDimensions()
        {
            return this._numDimensions;
        }

        /**
    * Determine if this descriptor type should use .Net native serialization.
    */
        public bool useDotNetSerialization()
        {
            return _useDotNetSerialization;
        }

        /**
* @return Serializer associated with an instance of this type.
*/
        internal XDFFieldSerializer Serializer
        {
            get { return _serializer; }
            set { this._serializer = value; }
        }

        /**
* @return Optimized Serializer associated with an an instance that represents
* a Collection or a map for example an ArrayList, Hashtable.
*/
        internal XDFFieldSerializer CollectionSerializer
        {
            get { return _collectionSerializer; }
            set { this._collectionSerializer = value; }
        }

        /**
* @return array of deserializers. An instance of this class is present for
* each class alias.
*/
        internal XDFFieldSerializer[] Deserializers
        {
            get { return _deserializers; }
            set { this._deserializers = value; }
        }

        public Type Type
        {
            get { return _type; }
            set { this._type = value; }
        }

        public void updateClassKey(XDFDescriptorKey key)
        {

            if (_classKey != null)
            {
                _classKey.update(key);
            }
            else
            {
                _classKey = key;
            }
        }

        public XDFDescriptorKey getClassKey()
        {
            return _classKey;
        }

        /**
         * This should be called to create the dest object. It can also be
         * called to create new instances of the array based on size.
         * @return a new instance of the object
         */
        public Object createNewObjectForSerialization()
        {
            Object newObj = null;
            try
            {
                // Creates the instance without running any constructor. Argument errors are
                // swallowed, so the caller gets null in that case.
                newObj = FormatterServices.GetUninitializedObject(_type);
            }
            catch (ArgumentNullException argE)
            {
                // FormatterServices.GetUninitializedObject (type) : Can't instantiate an unitialized array.
                // Type passed in can't be converted to a runtime type.
                argE.ToString();
            }
            catch (ArgumentException argE)
            {
                // FormatterServices.GetUninitializedObject (type) : Type passed in is not a RuntimeType.
                argE.ToString();
            }
            return newObj;
        }

        public Object createNewObjectArrayForSerialization(int arraySize)
        {
            Array newObj = null;
            // For multi-dimensional jagged types this creates only the outer level, whose elements
            // start as null.
            newObj = System.Array.CreateInstance(_type.GetElementType(), arraySize);
            return newObj;
        }

        /**
         * Moves a field to a new index in the field array, growing the array if needed
         * and clearing the field's old slot.
         * @param field - The field descriptor.
         * @param newIndex - The new agregation array index.
         */
        public void reAssignFieldToIndex(XDFField field, int newIndex)
        {
            // Nothing changes when the field is already at newIndex. The old slot is cleared only
            // if it still holds this field, so it never erases a field that has since taken that
            // slot.
            if (field.getFieldId() == newIndex)
            {
                return;
            }

            if (newIndex >= _fields.Length)
            {
                XDFField[] fieldArray = new XDFField[newIndex + 1];
                Array.Copy(_fields, fieldArray, _fields.Length);
                _fields = fieldArray;
            }

            int oldFieldId = field.getFieldId();
            if (_fields[oldFieldId] == field)
            {
                _fields[oldFieldId] = null;
            }

            field.FieldId = newIndex;
            _fields[newIndex] = field;
        }

        public void storeProtoBytes(byte[] bytes)
        {
            this.protoBytes = bytes;
        }

        public byte[] getProtoBytes()
        {
            return this.protoBytes;
        }

        public bool hasPartitionKeyAnnotation()
        {
            if (_partitionInfo != null)
            {
                return true;
            }
            return false;
        }

        public PartitionInfo getPartitionInfo()
        {
            return _partitionInfo;
        }

        public PartitionContext.PartitionCalculationType getPartitionCalculationType()
        {
            // The result is computed once and cached. The default is the cheaper no-reference
            // path, and it changes if the type's serializer or any field's serializer supports
            // references.
            if (partitionCalcType == PartitionContext.PartitionCalculationType.UNKNOWN)
            {
                partitionCalcType = PartitionContext.PartitionCalculationType.NO_REFERENCE_OPTIMIZATION;

                if (Serializer.supportsReferences())
                {
                    if (getNumFields() > 0)
                    {
                        foreach (XDFField field in this.Fields)
                        {
                            if (field != null)
                            {
                                if (field.Serializer.supportsReferences())
                                {
                                    partitionCalcType = PartitionContext.PartitionCalculationType.CLASS_WITH_REFERENCES;
                                }
                            }
                        }
                    }
                    else
                    {
                        // We don't know what the serializer does when it serializes - pessimistic calc will have to do for now
                        partitionCalcType = PartitionContext.PartitionCalculationType.CLASS_WITH_REFERENCES;
                    }
                }
            }

            return partitionCalcType;
        }

        public void addPartitionKeyPair(PartitionKeyPair partitionKeyPair)
        {
            if (_partitionInfo == null)
            {
                _partitionInfo = new PartitionInfo(this);
            }
            _partitionInfo.addPatitionKeyPair(partitionKeyPair);
        }

        public void setPartitionKeyClassLevelPairs(List<PartitionKeyPair> classLevelPartitionKeyPairs)
        {
            if (_partitionInfo == null)
            {
                _partitionInfo = new PartitionInfo(this);
            }
            _partitionInfo.addTypeAnnotation(classLevelPartitionKeyPairs);
        }

        public void finalizePartitionKeyInfo()
        {
            if (_partitionInfo != null)
            {
                _partitionInfo.finalize();
            }
        }

        public bool implementsToString()
        {
            return implementsToStringMethod;
        }

        public void disableToStringMethodFormatting()
        {
            implementsToStringMethod = false;
        }

        /// <summary>
        /// This requires a public parameterless ToString declared by a type with the same simple
        /// Name. An override inherited from a base class does not count.
        /// </summary>
        static private bool isImplementsToString(Type aType)
        {
            if (aType != null) {
                if (aType.IsClass)
                {
                    MethodInfo toStringMethod = aType.GetMethod("ToString", Type.EmptyTypes);

                    if (toStringMethod != null)
                    {
                        if (toStringMethod.GetParameters().Length == 0)
                        {
                            System.Type method_class = toStringMethod.DeclaringType;
                            if (aType.Name.Equals(method_class.Name))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        
        internal XDFClassDefinitionKey getClassDefinitionKey()
        {
            XDFClassDefinitionKey retVal;

            // A format read from the metadata takes precedence over the locally computed one.
            if (!this.serializationFormatFromProtoMetadata.HasValue)
            {
                retVal = new XDFClassDefinitionKey(_classAlias, (int)this.serializationFormat);
            }
            else
            {
                retVal = new XDFClassDefinitionKey(_classAlias, (int)this.serializationFormatFromProtoMetadata.Value);
            }

            int count = 0;
            if (this.getNumFields() > 0)
            {
                int arraySize = this.getNumFields();

                // Slot 0 is unused, so the arrays hold one fewer entry. Null field slots leave
                // trailing nulls in both arrays.
                string[] fieldNames = new string[arraySize - 1]; // no need for the not-initialized field slot at [0]
                string[] fieldTypes = new string[arraySize - 1];

                // We're not going to need the field slot that's not used in [0]
                for (int i = 1; i < arraySize; i++)
                {
                    XDFField field = getField(i);

                    if (field != null)
                    {
                        fieldNames[count] = field.FieldNameAlias;
                        fieldTypes[count] = field.TypeAlias;
                        count++;
                    }
                }

                retVal.addFields(fieldNames, fieldTypes);
            }

            return retVal;
        }
    }
}
