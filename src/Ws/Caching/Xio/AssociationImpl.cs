/*
 * Describes an attribute that points at another map: it keeps every field inherited from
 * AttributeImpl and adds a target map name. initFromAttribute copies the descriptive fields from
 * an existing attribute. setTargetMapName goes through the inherited writable-state check, so it
 * fails once the attribute is initialized. validate replaces the base checks with name and
 * target-map checks, and Equals and GetHashCode extend the base versions with the target map name.
 */
using System;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    sealed class AssociationImpl : AttributeImpl, Association
    {
        private String targetMap = null;

        /// <summary>
        /// Copies the key flag, type, embedded type and collection flag but not the name or the
        /// initialized flag, so the name still has to be set separately; this copy does not call
        /// checkWritableState.
        /// </summary>
        public void initFromAttribute(AttributeImpl attr)
        {
            this.isKey = attr.isKey;
            this.type = attr.type;
            this.embType = attr.embType;
            this._isCollection = attr._isCollection;
        }

        public String getTargetMapName()
        {
            return targetMap;
        }

        public void setTargetMapName(String targetMap)
        {
            checkWritableState();
            this.targetMap = targetMap;
            return;
        }

        /// <summary>
        /// Replaces the base rules: only the name's presence, its characters and a non-null target
        /// map are checked, so the type and embedded-type checks in AttributeImpl.validate do not
        /// run for an association.
        /// </summary>
        public override void validate()
        {
            if (name == null)
            {
                throw new DataDescriptorException("Invalid attribute.  Name is null.");
            }
            if (!AttributeImpl.ATTRNAME_PATTERN.Match(name).Success)
            {
                throw new DataDescriptorException("Invalid attribute name: " + name + ".  Attribute name contains"
                        + " invalid characters.");
            }
            if (targetMap == null)
            {
                throw new DataDescriptorException("Invalid association: " + getAttributeName()
                        + ".  Target map not specified.");
            }
        }

        public override int GetHashCode() 
        {
            int result = base.GetHashCode();
		    // Folds the target map into the base hash with the same 31-multiplier scheme, so
		    // associations that are Equals also hash alike; a null target map contributes 0.
		    result = 31 * result + ((targetMap == null) ? 0 : targetMap.GetHashCode());
            return result;
        }

        public override bool Equals(object obj) 
        {
            if (this == obj)
            {
                return true;
            }
            // The base Equals already rejects null and a different runtime type, so by the cast
            // below obj is known to be an AssociationImpl.
            if (!base.Equals(obj))
            {
                return false;
            }
            // this should be overridden for Attribute - don't pass local reference to Attribute...
            if (!this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            AssociationImpl other = (AssociationImpl)obj;
            if (targetMap == null)
            {
                if (other.targetMap != null)
                {
                    return false;
                }
            }
            else if (!targetMap.Equals(other.targetMap))
            {
                return false;
            }
            return true;
        }

        public override String ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("AssociationImpl [name=").Append(name);
            builder.Append(", targetMap=").Append(targetMap);
            // The flag is shown so debug output tells a descriptor still being built from one that
            // is fixed.
            if (!initialized)
            {
                builder.Append(", NOT INITIALIZED");
            }
            builder.Append("]");
            return builder.ToString();
        }
    }
}
