/*
 * Identifies a class definition by its alias name, optionally with field alias names, field types,
 * a serialization format and a version. Equality and hashing use only the name and the field
 * arrays. Names match ignoring case, while field names and types must match exactly and in order;
 * format and version play no part. isValid checks that the name and every field entry are present.
 */
using System;
using IBM.Ws.Caching.Logging;
using System.Text;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// XDFClassDefinitionKey is used to reference a Class definition from within the XDFClassDefinition CachingDomain.
    /// It always contains a classAliasName giving the name of the class aliased.  If field alias names and field types
    /// are given as well, they describe the format of the object together with the serialization format and version.
    /// </summary>
    internal sealed class XDFClassDefinitionKey
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "XDFClassDefinitionKey");

        private String _classAliasName;

        private String[] fieldAliasNames;

        private String[] fieldTypes;

        private int serializationFormat;

        private int version;

        public string classAliasName
        {
            get
            {
                return this._classAliasName;
            }
        }

        public int getVersion()
        {
            return version;
        }

        public void setVersion(int version)
        {
            this.version = version;
        }

        public int getSerializationFormat()
        {
            return serializationFormat;
        }

        public XDFClassDefinitionKey(String classAliasName, int serializationFormat)
        {
            this._classAliasName = classAliasName;
            this.serializationFormat = serializationFormat;
        }

        /// <summary>
        /// Copies the field arrays through addFields, so later changes to the caller's arrays do
        /// not affect the key.
        /// </summary>
        public XDFClassDefinitionKey(String classAliasName, String[] fieldAliasNamesIn, String[] fieldTypesIn,
                int serializatonFormat, int version)
        {
            this._classAliasName = classAliasName;
            this.serializationFormat = serializatonFormat;
            this.version = version;
            addFields(fieldAliasNamesIn, fieldTypesIn);
        }

        /// <summary>
        /// Both arrays are copied using the length of fieldAliasNamesIn, so the two inputs are
        /// expected to have the same length. Neither input may be null.
        /// </summary>
        public void addFields(String[] fieldAliasNamesIn, String[] fieldTypesIn)
        {
            this.fieldAliasNames = new String[fieldAliasNamesIn.Length];
            this.fieldTypes = new String[fieldTypesIn.Length];
            Array.Copy(fieldAliasNamesIn, this.fieldAliasNames, this.fieldAliasNames.Length);
            Array.Copy(fieldTypesIn, fieldTypes, this.fieldAliasNames.Length);
        }

        /// <summary>
        /// A key without field names prints only its class. Otherwise it prints the name, then the
        /// format and version, then one name : type line per field.
        /// </summary>
        public override String ToString()
        {
            if (fieldAliasNames == null)
            {
                return "Class=" + classAliasName;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("Class=").Append(classAliasName).Append("\n");
            sb.Append("Class=").Append(classAliasName).Append("; format=").Append(serializationFormat).Append("; version=").Append(version).Append("\n");
            for (int i = 0; i < fieldAliasNames.Length; i++)
            {
                sb.Append(fieldAliasNames[i]).Append(" : ").Append(fieldTypes[i]).Append("\n");
            }
            return sb.ToString();
        }

        public override bool Equals(Object o)
        {
            if (o is XDFClassDefinitionKey)
            {
                XDFClassDefinitionKey key = (XDFClassDefinitionKey)o;
                // A null class alias name on either side makes the keys unequal, even when a key
                // is compared with itself.
                if (this.classAliasName != null && key.classAliasName != null
                        && this.classAliasName.Equals(key.classAliasName, StringComparison.InvariantCultureIgnoreCase)) {
                    // Field arrays are compared element by element. Two null entries count as
                    // equal, but a null against a non-null does not. Example: names {a, null}
                    // equal {a, null} but not {a, b}.
                    if (fieldAliasNames != null && key.fieldAliasNames != null
                        && fieldAliasNames.Length == key.fieldAliasNames.Length && fieldTypes.Length == key.fieldTypes.Length)
                    {
                        for (int i = 0; i < fieldAliasNames.Length; i++)
                        {
                            if (fieldAliasNames[i] != null || key.fieldAliasNames[i] != null)
                            {
                                if (fieldAliasNames[i] == null || key.fieldAliasNames[i] == null)
                                {
                                    return false;
                                }
                                else if (!fieldAliasNames[i].Equals(key.fieldAliasNames[i]))
                                {
                                    return false;
                                }
                            }
                        }

                        for (int i = 0; i < fieldTypes.Length; i++)
                        {
                            if (fieldTypes[i] != null || key.fieldTypes[i] != null)
                            {
                                if (fieldTypes[i] == null || key.fieldTypes[i] == null)
                                {
                                    return false;
                                }
                                else if (!fieldTypes[i].Equals(key.fieldTypes[i]))
                                {
                                    return false;
                                }
                            }
                        }
                        return true;
                    }
                    else if (fieldAliasNames == null && key.fieldAliasNames == null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Lowercasing the name keeps keys that differ only in case on the same hash, which
            // matches Equals. Adding the field count separates keys that share a name, so two
            // fields add 2 to the name hash. A null name throws here.
            return this.classAliasName.ToLower().GetHashCode() + (this.fieldAliasNames != null ? this.fieldAliasNames.Length : 0);
        }

        /// <summary>
        /// Returns false with a debug message at the first null it finds. It checks the class name
        /// first, then each field name, then each field type.
        /// </summary>
        public bool isValid()
        {
            if (this.classAliasName == null)
            {
                logger.Debug("classAliasName is null");
                return false;
            }
            if (fieldAliasNames != null)
            {
                foreach (String s in fieldAliasNames)
                {
                    if (s == null)
                    {                        
                        logger.Debug("A field alias name in " + classAliasName + " is null " + ToString());
                        return false;
                    }
                }
            }
            if (fieldTypes != null)
            {
                foreach (String s in fieldTypes)
                {
                    if (s == null)
                    {
                        logger.Debug("A field type in " + classAliasName + " is null " + ToString());
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
