/*
 * Describes one serializable member of a class for XDF descriptors: its id, name, wire alias, type
 * key and protobuf type id. It also binds that description to a local FieldInfo or PropertyInfo so
 * that values can be read and written. One constructor builds the field from a local FieldInfo
 * during descriptor generation and resolves its type through the DescriptorGenerationContext. The
 * other rebuilds the field from a received XDFDescriptorFieldProto and tries to resolve the owning
 * type by alias or class name. finalizeField then finds a local target for fields that have an
 * owner but no target, and refreshes the type data from generated descriptors. After that,
 * getFieldValue and setFieldValue go through whichever target was bound, and the remaining members
 * expose the metadata and compare fields by id, key, name, owner or type alias.
 */
using System;

using IBM.Ws.Caching.Xio;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class XDFField
    {
        private XDFFieldSerializer _serializer;
        private int fieldId; // fieldId based on classKey and ordering in descriptor.
        /// <summary>
        /// Wire type id, taken from the built-in type map, from the field type's descriptor, or
        /// from the descriptor key. The proto constructor replaces an unknown value of 0 with
        /// USER_TYPE, and finalizeField may overwrite it from a generated descriptor.
        /// </summary>
        private com.ibm.ws.xs.xio.protobuf.TypeId protoTypeId;
        private String fieldName;
        /// <summary>
        /// Descriptor key of the field's type. Equals dereferences it, so it must be set before
        /// fields are compared, and finalizeField may replace it with the key of a generated
        /// descriptor.
        /// </summary>
        private XDFDescriptorKey classKey;
        String className;
        /// <summary>
        /// Set from FieldType.IsArray in the local constructor only; the proto constructor leaves
        /// it false unless the setter is used. Equals and isCompatibleWith both compare it.
        /// </summary>
        bool isArrayField;

        /// <summary>
        /// Stays null when the proto constructor cannot resolve the owner, and setFieldValue then
        /// throws instead of writing.
        /// </summary>
        private Type _owningClass; // Locally resolved
        /// <summary>
        /// Together with _propertyInfo this is the local read and write target; getFieldValue and
        /// setFieldValue prefer _fieldInfo when both are set.
        /// </summary>
        private System.Reflection.FieldInfo _fieldInfo;
        private System.Reflection.PropertyInfo _propertyInfo;
        XDFDescriptor _parentDesc;
        String typeAlias;
        /// <summary>
        /// Fetched from the parent's serializer factory by classKey, in the local constructor only.
        /// </summary>
        XDFFieldSerializer[] _deserializers;
        String _owningClassName;
        String _owningClassAlias;
        /// <summary>
        /// Name that identifies the member on the wire. It falls back to fieldName when there is no
        /// FieldAlias attribute and the proto carries no alias.
        /// </summary>
        String _fieldNameAlias;

        /// <summary>
        /// Declared type of the bound member. The proto constructor leaves it null until
        /// finalizeField finds a field or property, and both IsNullable and the
        /// generated-descriptor lookup depend on it.
        /// </summary>
        private Type definedClass;
        /// <summary>
        /// Keeps the raw backing-field name, such as "&lt;Age&gt;k__BackingField", when the local
        /// constructor renames the field to its property name.
        /// </summary>
        private String propertyInfoOrigFieldName;

        /// <summary>
        /// Holds NOT_PARTITION_KEY (-1) until setPartitionKeyField gives an order;
        /// isPartitionKeyField tests against that sentinel.
        /// </summary>
        private short partitionKeyOrder = NOT_PARTITION_KEY;
        public static short NOT_PARTITION_KEY = -1;

        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "XDFField");

        /// <summary>
        /// Builds the field from a local FieldInfo. The alias check runs before the name can be
        /// rewritten, and deserializers are fetched only once classKey is known.
        /// </summary>
        public XDFField(DescriptorGenerationContext context, XDFDescriptor parentDesc, int fieldId, Type owningClass,
                        String owningClassAlias, System.Reflection.FieldInfo fieldInfo)
        {
            this.fieldId = fieldId;
            this.fieldName = fieldInfo.Name;
            this.isArrayField = fieldInfo.FieldType.IsArray;
            this._parentDesc = parentDesc;
            this._owningClass = owningClass;
            this._fieldInfo = fieldInfo;
            this._owningClassName = owningClass.FullName;
            this.definedClass = fieldInfo.FieldType;
            this._owningClassAlias = owningClassAlias;

            // Only the first FieldAlias attribute counts. An alias that is null, empty or only
            // whitespace is logged and raised as a GridException.
            Object[] fieldAliasAttributes = fieldInfo.GetCustomAttributes(typeof(IBM.VeltaNor.Caching.Map.FieldAliasAttribute), false);
            if (fieldAliasAttributes.Length > 0)
            {
                this._fieldNameAlias = ((IBM.VeltaNor.Caching.Map.FieldAliasAttribute)fieldAliasAttributes[0]).Alias;
                if ((_fieldNameAlias == null) || (this._fieldNameAlias.Length == 0) || "".Equals(_fieldNameAlias.Trim()))
                {
                    String msg = Messages.getMsg("XDF_FIELD_ALIAS_EMPTY_STRING_CWOBJ6326", fieldName, _owningClassName);
                    logger.Error(msg);
                    throw new GridException(msg);
                }
            }

            this.className = fieldInfo.FieldType.FullName;
            // A type found in the built-in type map gets a key from its type id with 0 as the
            // second argument, plus any descriptor already generated for that key. Any other type
            // gets its descriptor from the context, which supplies both the key and the proto type
            // id.
            XDFType.typeMap mappedType = XDFType.getTypeMap(fieldInfo.FieldType);
            XDFDescriptor classDesc;
            if (mappedType != null)
            {
                classKey = SerializerFactory.createXDFDescriptorKey(mappedType.typeID, 0);
                this.protoTypeId = (com.ibm.ws.xs.xio.protobuf.TypeId)mappedType.typeID;
                classDesc = context.getGeneratedDescriptor(this.classKey);
            }
            else
            {
                classDesc = context.getDescriptor(fieldInfo.FieldType);
                this.classKey = classDesc.ClassKey;
                this.protoTypeId = classDesc.getProtoTypeId();
            }

            // For a mapped type no descriptor may have been generated yet; typeAlias then stays
            // null until finalizeField or the setter fills it.
            if (classDesc != null)
            {
                typeAlias = classDesc.ClassAlias;
            }
            _deserializers = parentDesc.SerializerFactory.getDeserializers(classKey);

            // Check for properties instead of fields.
            if (fieldName.StartsWith("<"))
            {
                // The backing field of an automatic property is named like "<Age>k__BackingField":
                // closeBrace is 4, so Substring(1, 3) gives "Age". The closeBrace > 1 test rejects
                // "<>" with nothing between the brackets. The rename happens only if the owner has
                // a property of that name under the same binding flags.
                int closeBrace = fieldName.IndexOf(">");
                if (closeBrace > 1)
                {
                    String fieldNameOnly = fieldName.Substring(1, closeBrace - 1);
                    System.Reflection.PropertyInfo p = owningClass.GetProperty(fieldNameOnly, (System.Reflection.BindingFlags)DescriptorGenerationContext.fieldBindingFlags);
                    if (p != null)
                    {
                        this.propertyInfoOrigFieldName = fieldName;
                        fieldName = fieldNameOnly;
                    }
                }
            }
            // Defaults the alias to the possibly renamed name, so a backing field is aliased by
            // its property name.
            if (_fieldNameAlias == null)
                _fieldNameAlias = fieldName;
        }

        /// <summary>
        /// Rebuilds a field from a received descriptor proto. Exceptions raised while resolving the
        /// owner are caught and logged at debug level, leaving _owningClass null. definedClass and
        /// isArrayField are not set here.
        /// </summary>
        public XDFField(XDFDescriptor parentDesc, com.ibm.ws.xs.xio.protobuf.XDFDescriptorFieldProto fieldProto,
                        XDFDescriptorKey key, XDFDescriptor fieldTypeDesc)
        {
            this._parentDesc = parentDesc;
            this.fieldId = fieldProto.FieldId;
            this.classKey = key;
            this.fieldName = fieldProto.Name;
            if (fieldProto.HasFieldNameAlias == true)
            {
                _fieldNameAlias = fieldProto.FieldNameAlias;
            }
            else
            {
                _fieldNameAlias = fieldName;
            }

            // With a type descriptor, the class name and the normalized alias come from it.
            // Without one, className stays null and the proto type id is read from the key.
            if (fieldTypeDesc != null)
            {
                this.className = fieldTypeDesc.ClassName;
                this.typeAlias = SerializerFactory.getNormalizedTypeName(classKey, this.className);
                this.protoTypeId = fieldTypeDesc.getProtoTypeId();
            }
            else
            {
                this.protoTypeId = (com.ibm.ws.xs.xio.protobuf.TypeId)classKey.getTypeId();
                if ((int)protoTypeId == 0) // Unknown
                {
                    protoTypeId = com.ibm.ws.xs.xio.protobuf.TypeId.USER_TYPE;
                }
            }

            if (fieldProto.HasOwningClassName == true)
            {
                _owningClassName = fieldProto.OwningClassName;
                _owningClassAlias = fieldProto.OwningClassAlias;

                try
                {
                    // An empty alias means the owner was sent by class name. In either case the
                    // parent's own type is reused when its class name matches, which skips the
                    // factory lookup.
                    if ((_owningClassAlias == null) || _owningClassAlias.Equals(""))
                    {
                        _owningClass = (parentDesc.getClassName().Equals(_owningClassName))? parentDesc.Type : parentDesc.SerializerFactory.resolveClassByName(_owningClassName, parentDesc.Type);
                    }
                    else
                    {
                        _owningClass = (parentDesc.getClassName().Equals(_owningClassAlias))? parentDesc.Type : parentDesc.SerializerFactory.resolveClassByAlias(_owningClassAlias, parentDesc.Type);
                    }
                    // When the owner is still unknown, the member is searched on the parent type
                    // itself, first as a field and then as a property, and its declaring type
                    // becomes the owner. A hit also binds the target, so finalizeField skips its
                    // own search.
                    if ((_owningClass == null) && (parentDesc.Type != null))
                    {
                        this._fieldInfo = parentDesc.Type.GetField(_fieldNameAlias, (System.Reflection.BindingFlags)DescriptorGenerationContext.fieldBindingFlags);
                        if (_fieldInfo != null)
                        {
                            _owningClass = _fieldInfo.DeclaringType;
                        }
                        else
                        {
                            this._propertyInfo = parentDesc.Type.GetProperty(_fieldNameAlias, (System.Reflection.BindingFlags)DescriptorGenerationContext.fieldBindingFlags);
                            if (_propertyInfo != null)
                            {
                                _owningClass = _propertyInfo.DeclaringType;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Debug("Unexpected exception resolving owning class " + _owningClassName + ". Exception=" + e.Message);
                }
            }
        }

        /// <summary>
        /// Binds a target for fields that have an owner but no FieldInfo or PropertyInfo. It then
        /// refreshes typeAlias, classKey and protoTypeId from the context's generated descriptor
        /// for definedClass, if one exists. An exception at any step is swallowed, so the field
        /// keeps whatever state it had reached.
        /// </summary>
        public void finalizeField(DescriptorGenerationContext context)
        {
            try
            {
                if ((_owningClass != null) && (_fieldInfo == null) && (_propertyInfo == null))
                {
                    // First try to see if there is a field with the given alias.
                    if (!(_fieldNameAlias.Equals(fieldName)))
                    {
                        // When the alias differs from the name, the first field whose FieldAlias
                        // attribute equals that alias is taken.
                        System.Reflection.FieldInfo[] fields = _owningClass.GetFields((System.Reflection.BindingFlags)DescriptorGenerationContext.fieldBindingFlags);
                        foreach (System.Reflection.FieldInfo f in fields)
                        {
                            Object[] fieldAliasAttributes = f.GetCustomAttributes(typeof(IBM.VeltaNor.Caching.Map.FieldAliasAttribute), false);
                            if ((fieldAliasAttributes.Length > 0) &&
                                (((IBM.VeltaNor.Caching.Map.FieldAliasAttribute)fieldAliasAttributes[0]).Alias.Equals(_fieldNameAlias)))
                            {
                                _fieldInfo = f;
                                break;
                            }
                        }
                    }

                    // See if we can read the field by the defined name.
                    if (_fieldInfo == null)
                    {
                        // A field found under the alias name is dropped if it has its own
                        // FieldAlias attribute, because its wire name is that attribute's alias
                        // and not its own name.
                        this._fieldInfo = _owningClass.GetField(_fieldNameAlias, (System.Reflection.BindingFlags)DescriptorGenerationContext.fieldBindingFlags);
                        if (_fieldInfo != null)
                        {
                            Object[] fieldAliasAttributes = _fieldInfo.GetCustomAttributes(typeof(IBM.VeltaNor.Caching.Map.FieldAliasAttribute), false);
                            if (fieldAliasAttributes.Length > 0)//Dont use Field Info . This is for field alias not matching the actual field name 
                            {
                                _fieldInfo = null;

                            }
                        }
                    }

                    //Assigning the Field info and property info

                    if (_fieldInfo != null)
                    {
                        definedClass = _fieldInfo.FieldType;
                    }
                    else
                    {
                        // Falls back to a property named fieldName. A property that can be both
                        // read and written becomes the target. Otherwise the first field whose
                        // name starts with "<Name>", the property's backing field, is used, and if
                        // there is none both targets stay null while definedClass is still set.
                        System.Reflection.PropertyInfo p = _owningClass.GetProperty(this.fieldName,
                            (System.Reflection.BindingFlags)DescriptorGenerationContext.fieldBindingFlags);
                        if (p != null)
                        {
                            this.definedClass = p.PropertyType;

                            // If this property is read only and there is a corresponding field
                            // then use the corresponding field; otherwise, use the property.
                            if ((p.CanRead == true) && (p.CanWrite == true))
                            {
                                this._propertyInfo = p;
                            }
                            else
                            {
                                String compilerFieldName = "<" + fieldName + ">";
                                foreach (System.Reflection.FieldInfo fieldInfo in _owningClass.GetFields(DescriptorGenerationContext.fieldBindingFlags))
                                {
                                    if (fieldInfo.Name.StartsWith(compilerFieldName))
                                    {
                                        _fieldInfo = fieldInfo;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When nothing matched and debug logging is on, the owner's fields and
                            // properties are dumped with their types to help diagnose the
                            // mismatch.
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("Could not find the field named " + this.fieldName + " in the class definition for " + _owningClass.FullName + "Dumping Field details : ");

                            }

                            foreach (System.Reflection.FieldInfo fieldInfo in _owningClass.GetFields((System.Reflection.BindingFlags)DescriptorGenerationContext.fieldBindingFlags))
                            {
                                if (logger.IsDebugEnabled)
                                    logger.Debug("Name=" + fieldInfo.Name + ", Type=" + fieldInfo.FieldType.FullName);
                            }
                            foreach (System.Reflection.PropertyInfo prop in _owningClass.GetProperties(
                                (System.Reflection.BindingFlags)DescriptorGenerationContext.fieldBindingFlags))
                            {
                                if (logger.IsDebugEnabled)
                                    logger.Debug("Name=" + prop.Name + ", Type=" + prop.PropertyType.FullName
                                            + ", " + prop.Attributes.ToString());
                            }
                        }
                    }
                }

                // For a proto-built field with no match, definedClass is still null here, so the
                // type data from the proto is kept as is.
                if (definedClass != null)
                {
                    // If the class is able to be serialized, then update that information.
                    XDFDescriptor generatedDesc = context.getGeneratedDescriptor(definedClass);
                    if (generatedDesc != null)
                    {
                        typeAlias = generatedDesc.ClassAlias;
                        classKey = generatedDesc.getClassKey();
                        protoTypeId = generatedDesc.getProtoTypeId();
                    }
                }
            }
            catch (Exception)
            {
                // This could fail for multiple reasons
            }
        }

        /// <summary>
        /// This method will be returning false always, generic function to return false if non nullable , 
        /// Cannot put any specific constraint in the avobe one because of the runtime type discovery issue.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        private bool IsNullable<T>(T t)
        {
            return false;
        }


        /// <summary>
        /// This method will be returning true always, for nullable types.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        private bool IsNullable<T>(Nullable<T> t) where T : struct
        {
            return true;
        }

        /// <summary>
        /// True only when definedClass is a Nullable&lt;T&gt;. For example, int? gives true, while
        /// int, string and a null definedClass give false.
        /// </summary>
        public bool IsNullable()
        {
            return (definedClass != null) && (Nullable.GetUnderlyingType(definedClass) != null);
        }

        public int FieldId
        {
            get { return fieldId; }
            set { fieldId = value; }
        }

        public int getFieldId()
        {
            return fieldId;
        }

        public String Name
        {
            get { return fieldName; }
        }

        public String getName()
        {
            return fieldName;
        }

        public XDFDescriptorKey ClassKey
        {
            get { return classKey; }
        }

        public String ClassName
        {
            get { return className; }
        }

        public String getClassName()
        {
            return className;
        }

        public bool IsArrayField
        {
            get
            {
                return isArrayField;
            }
            set
            {
                isArrayField = value;
            }
        }

        internal XDFDescriptor parentDescriptor
        {
            get
            {
                return _parentDesc;
            }
        }

        internal XDFDescriptor getParentDesc()
        {
            return _parentDesc;
        }

        /// <summary>
        /// True once either a FieldInfo or a PropertyInfo is bound, whether by a constructor or by
        /// finalizeField.
        /// </summary>
        public bool hasLocalTarget()
        {
            return (_fieldInfo != null) || (_propertyInfo != null);
        }

        /// <summary>
        /// Returns null for a null object; otherwise reads through _fieldInfo, else through
        /// _propertyInfo. A failed read logs the object and property details at first failure and
        /// rethrows the original exception.
        /// </summary>
        public Object getFieldValue(Object obj)
        {
            if (obj != null)
            {
                try
                {
                    if (_fieldInfo != null)
                        return _fieldInfo.GetValue(obj);
                    else
                        return _propertyInfo.GetValue(obj, null);
                }
                catch (Exception e)
                {
                    logger.FirstFail("Object = " + obj.ToString() + "  type=" + obj.GetType());
                    if (_propertyInfo != null)
                    {
                        logger.FirstFail("propertyInfo = " + _propertyInfo + " type=" + _propertyInfo.PropertyType + " name=" + _propertyInfo.Name);
                    }
                    logger.Debug(e.Message);
                    throw;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Writes through the field, else through the property. With no target and no owner it
        /// throws GridServerRuntimeException naming getOwner(). With an owner but no target it only
        /// writes a debug log and the value is not stored.
        /// </summary>
        public void setFieldValue(Object targetObject, Object value)
        {
            if (_fieldInfo != null)
                _fieldInfo.SetValue(targetObject, value);
            else if (_propertyInfo != null)
                _propertyInfo.SetValue(targetObject, value, null);
            else if (_owningClass == null)
            {

                String msg = Messages.getMsg("XDF_CLASS_NOT_FOUND_IN_CONTAINER_CWOBJ6301", getOwner());
                throw new GridServerRuntimeException(msg);
            }
            else if (_fieldInfo == null)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("The fieldInfo was not initialized for the field" + _fieldNameAlias + "for class" + _owningClass.Name);
                }
            }
        }

        internal System.Type DefinedClass
        {
            get { return definedClass; }
        }

        /// <summary>
        /// Gets/sets the serializer for this field.
        /// </summary>
        internal XDFFieldSerializer Serializer
        {
            get { return this._serializer; }
            set { this._serializer = value; }
        }

        internal XDFFieldSerializer[] Deserializers
        {
            get { return this._deserializers; }
            set { this._deserializers = value; }
        }

        public String TypeAlias
        {
            get { return typeAlias; }
            set { typeAlias = value; }
        }

        public String OwningClassName
        {
            get { return this._owningClassName; }
            set { this._owningClassName = value; }
        }

        public String FieldNameAlias
        {
            get { return this._fieldNameAlias; }
            set { this._fieldNameAlias = value; }
        }

        public com.ibm.ws.xs.xio.protobuf.TypeId getProtoTypeId()
        {
            return protoTypeId;
        }

        public String getOwningClassAlias()
        {
            return _owningClassAlias;
        }

        /// <summary>
        /// Compares fieldId, classKey, className, fieldName and isArrayField, while aliases, owner
        /// and serializers are ignored. Two null class names count as equal, but one null does not.
        /// classKey and fieldName must be non-null on this instance.
        /// </summary>
        public override bool Equals(Object o)
        {
            XDFField other = o as XDFField;
            if (other == null)
                return false;
            if (this == other)
                return true;
            if (fieldId != other.fieldId)
                return false;
            if (!classKey.Equals(other.classKey))
                return false;
            if ((className != null) && !className.Equals(other.className))
                return false;
            if (!((className == null) && (other.className == null)))
            {
                if ((className == null) || !className.Equals(other.className))
                    return false;
            }
            if (!fieldName.Equals(other.fieldName))
                return false;
            if (isArrayField != other.isArrayField)
                return false;
            return true;
        }

        /// <summary>
        /// Builds a one-line diagnostic. It flags a missing serializer and lists the assembly and
        /// target details only when the owner is resolved.
        /// </summary>
        public override System.String ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("fieldId=").Append(fieldId).Append("; name=").Append(fieldName).
                Append("; fieldNameAlias=").Append(this._fieldNameAlias).
                Append("; owningClassName=").Append(this._owningClassName).
                Append("; owningClassNameAlias").Append(this._owningClassAlias).
                Append("; class=").Append(className).
                Append("(" + (_owningClass != null ? _owningClass.Assembly.ToString() : "") + ", ").
                Append(classKey.ToString()).Append(");");

            if (this.Serializer == null) sb.Append("; No Serializer;");

            if (_owningClass != null)
            {
                if (_fieldInfo == null)
                    sb.Append("fieldInfo is null");
                else
                    sb.Append("fieldInfo (").Append(_fieldInfo.FieldType + ":" + _fieldInfo.Name).Append(")");
                if (_propertyInfo == null)
                    sb.Append(" propertyInfo is null");
                else
                    sb.Append(" propertyInfo (").Append(_propertyInfo.PropertyType + ":" + _propertyInfo.Name).Append(")");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns true if the other field is compatible with this descriptor.  Two fields are compatible
        /// if the typeAlias and array state is the same.  
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool isCompatibleWith(XDFField o)
        {
            // A null argument gives false. typeAlias must be set on this instance, since it is
            // dereferenced for the comparison.
            if (o != null)
            {
                XDFField other = o as XDFField;
                if (!typeAlias.Equals(other.typeAlias))
                    return false;
                if (isArrayField != other.isArrayField)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passing NOT_PARTITION_KEY (-1) clears the partition-key mark again.
        /// </summary>
        public void setPartitionKeyField(short order)
        {
            this.partitionKeyOrder = order;
        }

        public bool isPartitionKeyField()
        {
            return this.partitionKeyOrder != NOT_PARTITION_KEY;
        }

        public Int16 getPartitionKeyOrder()
        {
            return this.partitionKeyOrder;
        }
        /// <summary>
        /// Reads PartitionKeyAttribute instances declared directly on the bound field, or else on
        /// the bound property, without inherited ones.
        /// </summary>
        public Object[] getPartitionAttributes()
        {
            if (this._fieldInfo != null)
            {
                return this._fieldInfo.GetCustomAttributes(typeof(IBM.VeltaNor.Caching.Map.PartitionKeyAttribute), false);
            }
            else
            {
                return this._propertyInfo.GetCustomAttributes(typeof(IBM.VeltaNor.Caching.Map.PartitionKeyAttribute), false);
            }
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Prefers the alias over the class name, each used only when non-null and non-empty. For
        /// example, alias "" and name "A.B" give "A.B", and both empty give null.
        /// </summary>
        public String getOwner()
        {
            if (!isNullOrEmpty(_owningClassAlias))
            {
                return _owningClassAlias;
            }
            else if (!isNullOrEmpty(_owningClassName))
            {
                return _owningClassName;
            }
            else
            {
                return null;
            }


        }

        /// <summary>
        /// Matches case-insensitively on any pairing of alias and class name between the two
        /// fields. For example, this field's alias "order" matches the other field's class name
        /// "Order". A null field, or no matching non-null pair, gives false.
        /// </summary>
        public bool isSameOwner(XDFField field)
        {
            if (field != null)
            {
                if (this._owningClassAlias != null && field._owningClassAlias != null &&
                    this._owningClassAlias.ToLowerInvariant().Equals(field._owningClassAlias.ToLowerInvariant()))
                {
                    return true;
                }
                else if (this._owningClassName != null && field._owningClassName != null &&
                     this._owningClassName.ToLowerInvariant().Equals(field._owningClassName.ToLowerInvariant()))
                {
                    return true;
                }
                else if ((this._owningClassAlias != null && field._owningClassName != null) &&
                     this._owningClassAlias.ToLowerInvariant().Equals(field._owningClassName.ToLowerInvariant()))
                {
                    return true;
                }
                else if (this._owningClassName != null && field._owningClassAlias != null &&
                     this._owningClassName.ToLowerInvariant().Equals(field._owningClassAlias.ToLowerInvariant()))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Same test as string.IsNullOrEmpty, so a string of only whitespace counts as non-empty.
        /// </summary>
        public static bool isNullOrEmpty(string obj)
        {
            if (obj == null)
            {
                return true;
            }
            else if (obj.Equals(""))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
