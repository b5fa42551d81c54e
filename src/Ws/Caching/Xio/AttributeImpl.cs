/*
 * Holds the description of one attribute of a data descriptor: its name, type, optional embedded
 * type, collection flag and key flag. The setters only work until initialize succeeds. initialize
 * runs validate, initializes an embedded type that is not yet initialized, then sets initialized,
 * after which checkWritableState makes the guarded setters throw InvalidOperationException. Equals
 * and GetHashCode compare the five descriptive fields but not the initialized flag, and
 * AssociationImpl extends them.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace IBM.Ws.Caching.Xio
{

    class AttributeImpl : Attribute
    {
        /// <summary>
        /// Accepts one or more ASCII letters, digits or underscores spanning the whole name; \z
        /// anchors at the true end so a trailing newline fails, and the + makes an empty name fail.
        /// </summary>
        protected internal static readonly Regex ATTRNAME_PATTERN = new Regex("^([a-zA-Z0-9_])+\\z");

        /// <summary>
        /// Set only by initialize after validation passes; once true, checkWritableState blocks the
        /// guarded setters.
        /// </summary>
        protected internal bool initialized = false;

        protected internal string name = null;

        /// <summary>
        /// Nullable so validate can detect that no type was ever set.
        /// </summary>
        protected internal AttributeType? type = null;

        protected internal EmbeddedType embType = null;

        protected internal bool _isCollection = false;

        protected internal bool isKey = false;

        /// <summary>
        /// Accumulates with a multiplier of 31 over the same fields Equals compares, so equal
        /// attributes hash alike; booleans contribute 1231 for true and 1237 for false, and null
        /// references contribute 0.
        /// </summary>
        public override int GetHashCode() 
        {
            int result = 1;
		    result = 31 * result + ((embType == null) ? 0 : embType.GetHashCode());
		    result = 31 * result + (_isCollection ? 1231 : 1237);
		    result = 31 * result + ((name == null) ? 0 : name.GetHashCode());
		    result = 31 * result + ((!type.HasValue) ? 0 : type.GetHashCode());
		    result = 31 * result + (isKey ? 1231 : 1237);
            return result;
        }

        public override bool Equals(object obj) 
        {
            if (this == obj)
            {
                return true;
            }
            if (obj == null)
            {
                return false;
            }
            // this should be overridden for Attribute - don't pass local reference to Attribute...
            if (!this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            // Runtime types match at this point, so an AttributeImpl never equals an
            // AssociationImpl with the same fields, which keeps Equals symmetric with the subclass
            // override.
            AttributeImpl other = (AttributeImpl)obj;
            if (embType == null)
            {
                if (other.embType != null)
                {
                    return false;
                }
            }
            else if (!embType.Equals(other.embType))
            {
                return false;
            }
            if (_isCollection != other._isCollection)
            {
                return false;
            }
            if (name == null)
            {
                if (other.name != null)
                {
                    return false;
                }
            }
            else if (!name.Equals(other.name))
            {
                return false;
            }
            // Lifted nullable comparison: two unset types are equal, while an unset type and a set
            // type differ.
            if (type != other.type)
            {
                return false;
            }
            if (isKey != other.isKey)
            {
                return false;
            }
            return true;
        }

        public String getAttributeName()
        {
            return name;
        }

        public AttributeType? getAttributeType()
        {
            return type;
        }

        public EmbeddedType getEmbeddedType()
        {
            return embType;
        }

        public bool isCollection()
        {
            return _isCollection;
        }

        public void setAttributeName(String attributeName)
        {
            checkWritableState();
            this.name = attributeName;
            return;
        }

        public void setAttributeType(AttributeType attributeType)
        {
            checkWritableState();
            this.type = attributeType;
        }

        public void setEmbeddedType(EmbeddedType embeddedType)
        {            
            checkWritableState();
            this.embType = embeddedType;
        }

        public void setCollection(bool collection)
        {
            checkWritableState();
            this._isCollection = collection;
        }

        public bool isKeyAttribute()
        {
            return isKey;
        }

        public void setKeyAttribute(bool key)
        {
            isKey = key;
        }

        /// <summary>
        /// validate throws DataDescriptorException before any state changes, so a failed call
        /// leaves the attribute writable; an embedded type that is already initialized is not
        /// initialized again.
        /// </summary>
        public void initialize()
        {
            validate();
            if (embType != null && !embType.isInitialized())
            {
                embType.initialize();
            }
            initialized = true;
        }

        /// <summary>
        /// Checks run in order and the first failure throws: name set, name matching
        /// ATTRNAME_PATTERN, type set, EMBEDDED exactly when an embedded type is present, and the
        /// embedded type being an EmbeddedTypeImpl. For example, type EMBEDDED with no embedded
        /// type passes the first three checks and fails the fourth.
        /// </summary>
        public virtual void validate()
        {
            if (name == null)
            {
	            throw new DataDescriptorException("Invalid attribute.  Name is null.");
            }
            if (!ATTRNAME_PATTERN.Match(name).Success)
            {
                throw new DataDescriptorException("Invalid attribute name: " + name + ".  Attribute name contains"
                        + " invalid characters.");
            }
            if (type == null)
            {
                throw new DataDescriptorException("Invalid attribute: " + name + ".  Attribute type not specified.");
            }
            if (type == AttributeType.EMBEDDED && embType == null)
            {
                throw new DataDescriptorException("Invalid attribute: " + name + ".  EMBEDDED type specified but"
                        + " EmbeddedType not specified.");
            }
            if (type != AttributeType.EMBEDDED && embType != null)
            {
                throw new DataDescriptorException("Invalid attribute: " + name + ".  EmbeddedType type specified but"
                        + " AttributeType is: " + type);
            }
            if (embType != null && !(embType is EmbeddedTypeImpl))
            {
                throw new DataDescriptorException("Invalid attribute: " + name + ".  EmbeddedType attributes must"
                        + " be created with the DataDescriptorFactory");
            }
        }

        public bool isInitialized()
        {
            return initialized;
        }

        /// <summary>
        /// Called first by the guarded setters; it throws only after initialize has completed.
        /// </summary>
        public void checkWritableState()
        {
            if (initialized)
            {
                throw new System.InvalidOperationException(
               "The descriptor cannot be changed once it has been initialized.");
            }
        }

        /// <summary>
        /// The collection, embedded type and key parts appear only when set, and NOT INITIALIZED
        /// marks a descriptor still being built.
        /// </summary>
        public override String ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("AttributeImpl [name=").Append(name).Append(", type=").Append(type);
            if (_isCollection)
            {
                builder.Append(", isCollection");
            }
            if (embType != null)
            {
                builder.Append(", embType=" + embType);
            }
            if (isKey)
            {
                builder.Append(", isKey");
            }
            if(!initialized)
            {
                builder.Append(", NOT INITIALIZED");
            }
            builder.Append("]");
            return builder.ToString();
        }
    }
}
