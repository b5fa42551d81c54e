namespace IBM.Ws.Caching.Xio
{
    using System;
    using System.Collections.Generic;
    using Google.ProtocolBuffers.Collections;
    using IBM.Ws.Caching.Serializer;

    /// <summary>
    /// Data descriptor that describes the schema of a map entry consisting of a Map.Entry with a string key.
    /// </summary>
    internal sealed class MapDataDescriptorImpl : MapDataDescriptor, Initializable, Destroyable
    {
        /// <summary>
        /// Flag that is true if the data descriptor is initialized.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Flag that is true if the data descriptor is destroyed. Destroyed data descriptors cannot
        /// be used.
        /// </summary>
        private bool destroyed = false;

        /// <summary>
        /// string key name
        /// </summary>
        private string addressableKeyName = "key";

        /// <summary>
        /// Map of key-value pairs for this attribute. The name of the attribute is the key,
        /// and the association of the attribute defines the serialization/deserialization method
        /// that the attribute value uses.
        /// </summary>
        private IDictionary<string, Association> associations = new Dictionary<string, Association>();

        /// <summary>
        /// Answers the list of associations that describe additional attributes.        
        /// </summary>
        /// <returns> a list of associations</returns>
        public IDictionary<string, Association> getAssociations()
        {
            return this.associations;
        }

        public void setAssociations(IDictionary<string, Association> associations)
        {
            checkWritableState();
            // The dictionary is stored as given, not copied, until initialize wraps it.
            this.associations = associations;
        }

        /// <summary>
        /// Initialize all aspects of the data descriptor.
        /// </summary>
        public void initialize()
        {
            // Make associations read-only and initialize them
            if (associations == null)
            {
                associations = new Dictionary<string, Association>(0);
            }
            else
            {
                associations = new ReadOnlyDictionary<string, Association>(associations);
            }

            // Validation runs after the null replacement, so an empty descriptor passes. It runs
            // before the association type checks, so a name mismatch is reported first.
            validate();

            foreach (Association association in associations.Values)
            {
                // Only AssociationImpl instances can be initialized here; any other Association
                // implementation makes initialization fail.
                if (!(association is AssociationImpl))
                {
                    throw new DataDescriptorException("Invalid association type in descriptor.  Associations must be created with the DataDescriptorFactory.");
                }

                AssociationImpl impl = (AssociationImpl)association;
                if (!impl.isInitialized())
                {
                    impl.initialize();
                }
            }

            // The flag is set last, so a descriptor whose initialization threw stays writable.
            initialized = true;
        }

        /// <summary>
        /// Checks to see if the client has been initialized.
        /// </summary>
        /// <returns> true if it is initialized; false if it is not.</returns>
        public bool isInitialized()
        {
            return initialized;
        }

        /// <summary>
        /// Destroy the class.
        /// </summary>
        public void destroy()
        {
            // Only the flag is set; nothing shown here checks it before use.
            destroyed = true;
        }

        /// <summary>
        /// Checks to see if the client has been destroyed.
        /// </summary>
        /// <returns> true if it is destroyed; false if it is not. </returns>
        public bool isDestroyed()
        {
            return destroyed;
        }

        /// <summary>
        /// Throws <code>InvalidOperationException</code> if the data descriptor state is
        /// not mutable.  The state is mutable prior to initialization.
        /// </summary>
        public void checkWritableState()
        {
            // Writability depends only on initialization; a destroyed descriptor that was never
            // initialized still accepts changes.
            if (isInitialized())
            {
                throw new InvalidOperationException("The descriptor cannot be changed once it has been initialized.");
            }
        }

        public string getAddressableKeyName()
        {
            return this.addressableKeyName;
        }

        public void setAddressableKeyName(string addressableKeyName)
        {
            checkWritableState();
            this.addressableKeyName = addressableKeyName;
        }

        /// <summary>
        /// Every map key must be non-null and equal to its association's attribute name. A null
        /// association is rejected before its name is read.
        /// </summary>
        public void validate()
        {
            foreach (KeyValuePair<string, Association> entry in associations)
            {
                string attributeName = entry.Key;
                Association association = entry.Value;
                if (attributeName == null)
                {
                    throw new DataDescriptorException("Association name is null in assosciation map for association: " + association);
                }
                if (association == null)
                {
                    throw new DataDescriptorException("Association is null association: " + attributeName);
                }
                if (!attributeName.Equals(association.getAttributeName()))
                {
                    throw new DataDescriptorException("Association.getAttributeName(): " + association.getAttributeName() + " does not match association name in map: " + attributeName);
                }
            }
        }

        public MapDataDescriptorImpl()
            : base()
        {
        }
    }
}
