/*
 * Builds descriptor, attribute, association and embedded-type objects through one shared instance.
 * Every kind has a no-argument create method that returns a bare, uninitialized object, and an
 * overload that fills it through setters and then calls initialize(). In these overloads
 * initialize() always runs after all setters, so it sees the complete configuration. A null
 * addressableKeyName or pathSeparator skips that setter, leaving whatever the new object already
 * holds.
 */
using System;
using System.Collections.Generic;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class DataDescriptorFactory
    {
        /// <summary>
        /// Created once when the class is initialized and returned by instance() on every call.
        /// </summary>
        private static DataDescriptorFactory _instance = new DataDescriptorFactory();

        public static DataDescriptorFactory instance()
        {
            return _instance;
        }

        /// <summary>
        /// Returns the object without setting anything and without calling initialize(); the caller
        /// must configure it.
        /// </summary>
        public MapDataDescriptor createMapDataDescriptor()
        {
            return new MapDataDescriptorImpl();
        }

        public MapDataDescriptor createMapDataDescriptor(IDictionary<String, Association> associations, String addressableKeyName)
        {
            MapDataDescriptorImpl ret;

            ret = new MapDataDescriptorImpl();

            // A null name skips the setter; associations, by contrast, are always passed on, even
            // when null.
            if (addressableKeyName != null)
            {
                ret.setAddressableKeyName(addressableKeyName);
            }

            ret.setAssociations(associations);

            // Runs last, after the key name and associations are set.
            ret.initialize();

            return ret;
        }

        public KeyDataDescriptor createKeyDataDescriptor()
        {
            return new KeyDataDescriptorImpl();
        }

        public KeyDataDescriptor createKeyDataDescriptor(IDictionary<String, Attribute> attributes, String pathSeparator)
        {
            KeyDataDescriptorImpl ret;

            ret = new KeyDataDescriptorImpl();

            ret.setAttributes(attributes);

            // Same null rule as the addressable key name: the default separator stays in place.
            if (pathSeparator != null)
            {
                ret.setPathSeparator(pathSeparator);
            }

            // Called only after attributes and the optional separator are set.
            ret.initialize();

            return ret;
        }

        public ValueDataDescriptor createValueDataDescriptor()
        {
            return new ValueDataDescriptorImpl();
        }

        public ValueDataDescriptor createValueDataDescriptor(IDictionary<String, Attribute> attributes, String pathSeparator)
        {
            ValueDataDescriptorImpl ret;

            ret = new ValueDataDescriptorImpl();

            ret.setAttributes(attributes);

            if (pathSeparator != null)
            {
                ret.setPathSeparator(pathSeparator);
            }

            // Same order as the key descriptor: attributes, optional separator, then initialize().
            ret.initialize();

            return ret;
        }

        public Attribute createAttribute()
        {
            return new AttributeImpl();
        }

        public Attribute createAttribute(String attributeName, AttributeType attributeType, EmbeddedType embeddedType, bool isCollection)
        {
            AttributeImpl ret;

            ret = new AttributeImpl();

            // All four properties are set unconditionally, nulls included, before initialize()
            // runs.
            ret.setAttributeName(attributeName);
            ret.setAttributeType(attributeType);
            ret.setEmbeddedType(embeddedType);
            ret.setCollection(isCollection);

            ret.initialize();

            return ret;
        }

        public Association createAssociation()
        {
            return new AssociationImpl();
        }

        public Association createAssociation(String attributeName, String targetMap)
        {
            AssociationImpl ret;

            ret = new AssociationImpl();

            ret.setAttributeName(attributeName);
            ret.setTargetMapName(targetMap);

            // Runs after both the attribute name and the target map name are set.
            ret.initialize();

            return ret;
        }

        public EmbeddedType createEmbeddedType()
        {
            return new EmbeddedTypeImpl();
        }

        public EmbeddedType createEmbeddedType(IDictionary<String, Attribute> attributes)
        {
            EmbeddedTypeImpl ret;

            ret = new EmbeddedTypeImpl();

            ret.setAttributes(attributes);

            // Runs once the attribute map has been set.
            ret.initialize();

            return ret;
        }
    }   
}
