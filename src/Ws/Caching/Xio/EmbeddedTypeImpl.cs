/*
 * Holds the attribute map of an embedded type and freezes it on initialization. Until initialize
 * runs, setAttributes may replace the map. initialize then wraps the map read-only, or substitutes
 * an empty map for null, validates every entry and initializes attributes not yet initialized.
 * Last, it sets the flag that makes checkWritableState, and so setAttributes, throw.
 */
namespace IBM.Ws.Caching.Xio
{
    using System;
    using System.Collections.Generic;
    using Google.ProtocolBuffers.Collections;
    using Initializable = IBM.Ws.Caching.Serializer.Initializable;

    /// <summary>
    /// Default immutable implementation of a DOL EmbeddedType.
    /// </summary>
    internal sealed class EmbeddedTypeImpl : EmbeddedType, Initializable
    {
        /// <summary>
        /// Starts empty so getAttributes and validate work before any setAttributes call;
        /// setAttributes can still set it to null, which initialize later replaces.
        /// </summary>
        private IDictionary<string, Attribute> attributes = new Dictionary<string, Attribute>();
        private bool initialized = false;
        public EmbeddedTypeImpl()
        {
        }

        public IDictionary<string, Attribute> getAttributes()
        {
            return attributes;
        }

        public void setAttributes(IDictionary<string, Attribute> attributes)
        {
            checkWritableState();
            this.attributes = attributes;
        }

        public void initialize()
        {
            // Validation runs after wrapping but before the flag is set, so a validation failure
            // leaves the object writable.
            if(attributes == null)
            {
                attributes = new Dictionary<string, Attribute>();
            }
            else
            {
                attributes = new ReadOnlyDictionary<string, Attribute>(attributes);
            }
            validate();
            foreach(Attribute attr in attributes.Values)
            {
                if(attr is AttributeImpl && !((AttributeImpl) attr).isInitialized())
                {
                    ((AttributeImpl) attr).initialize();
                }
            }
            initialized = true;
        }

        /// <summary>
        /// Rejects any value that is not an AttributeImpl, then lets each AttributeImpl validate
        /// itself; the first failure stops the loop by throwing, after earlier entries were already
        /// checked.
        /// </summary>
        public void validate()
        {
            foreach(Attribute attr in attributes.Values)
            {
                if(!(attr is AttributeImpl))
                {
                    throw new DataDescriptorException("Invalid EmbeddedType attribute.  Attributes must be created with the DataDescriptorFactory.");
                }
                ((AttributeImpl) attr).validate();
            }
        }
        
        public bool isInitialized()
        {
            return initialized;
        }

        // Check that we are not immutable.
        public void checkWritableState()
        {
            if(initialized)
            {
                throw new InvalidOperationException("The descriptor cannot be changed once it has been initialized.");
            }
        }

        public override string ToString()
        {
            return "EmbeddedTypeImpl [attributes=" + attributes + ", initialized=" + initialized + "]";
        }
        public override int GetHashCode()
        {
            int result = 1;
            // With a null map the hash is 31*1+0 = 31; otherwise it is 31 plus the map's own hash
            // code.
            result = 31 * result + ((attributes == null) ? 0 : attributes.GetHashCode());
            return result;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
                return true;

            if (obj == null)
                return false;

            if (! GetType().Equals(obj.GetType()))
                return false;

            EmbeddedTypeImpl other = (EmbeddedTypeImpl)obj;

            if (this.attributes == null)
            {
                if (other.attributes != null)
                    return false;
            }
            else if (! attributes.Equals(other.attributes))
                return false;

            return true;
        }
    }
}
