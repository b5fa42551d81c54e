using System;
using System.Collections.Generic;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Logging;
using Google.ProtocolBuffers.Collections;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This implementation of DataDescriptor provides a common superclass for all such implementations.  The fields of this
    /// class represent the properties of the object for which this descriptor is generated for.
    /// </summary>
    internal abstract class AbstractDataDescriptor : DataDescriptor, Initializable
    {

        /// <summary>
        /// whether the descriptor has been initialized.
        /// 
        /// </summary>
        protected internal bool initialized;

        /// <summary>
        /// the attributes defined in this descriptor.
        /// </summary>
        protected internal IDictionary<string, Attribute> attributes = new Dictionary<string, Attribute>();

        /// <summary>
        /// attribute name separator.
        /// 
        /// </summary>
        protected internal string pathSep = ".";

        /// <summary>
        /// Constructs a new DataDescriptor for assigning fields.  Note: This class is abstract.  However,
        /// none of the abstract methods are actually defined here because they should be obtained from the
        /// subclasses.
        /// </summary>
        protected AbstractDataDescriptor() : base()
        {
        }

        /// <summary>
        /// Returns the attributes defined in this descriptor.  Because the descriptor must also indicate the purpose of and relationships
        /// between different attributes, this method enables users to obtain a reference to attributes along with their type information.
        /// </summary>
        /// <returns>The attribute map for all attributes defined in this descriptor.</returns>
        public IDictionary<string, Attribute> getAttributes()
        {
            return this.attributes;
        }

        /// <summary>
        /// Sets the attributes for this descriptor.  Generally the order in which attributes are assigned will define
        /// the serialized byte-level order in which the attribute bytes appear. and "a_compound.sub_field1", where
        /// the separator is the "." character, but it can be any custom string.  This string separator is used for
        /// access and generation of attribute names.
        /// </summary>
        /// <remarks>
        /// Once this object has been initialized (either by being used as an argument to the <see cref="Type.Serialize"></see>
        /// or <see cref="Type.Inflate"></see> methods, this method will throw a <see cref="InvalidOperationException"></see>.
        /// </remarks>
        /// <param name="attributes"></param>
        public void setAttributes(IDictionary<string, Attribute> attributes)
        {
            checkWritableState();

            this.attributes = attributes;
        }

        /// <summary>
        /// Returns the current default attribute name path separator string.  However, each <see cref="Attribute"></see>
        /// may also specify a custom <see cref="Attribute.getPathSeparator()"></see> instance.  If that instance is not specified
        /// (null), then the path separator for this descriptor should be used.
        /// </summary>
        /// <remarks>
        /// At the fundamental level, the path separators can be any string character or string.  In general, most
        /// applications will benefit from using a single character.  For example "." would be produce typical
        /// fully qualified names such as "obj.field1" and "person.name.first" whereas "_" would produce a much
        /// flatter style of naming such as "person_name_first".
        /// <p/>
        /// When deciding which path separator is best to use for your application, just pick one that will not regularly
        /// appear in the middle of your attribute names.  If for some reason you do need to use a separator that does
        /// appear in the middle of your attribute names, there are no restrictions at all but all users of the
        /// descriptors must at least be aware of this fact or risk producing unintended <see cref="MalformedNameException"/>s
        /// when parsing attribute names.  The path separator is included as a string in the descriptor itself so every
        /// effort is made to be consistent and proper whenever names are parsed.
        /// </remarks>
        /// <returns>A string value.</returns>
        public string getPathSeparator()
        {
            return pathSep;
        }

        /// <summary>
        /// Sets the default attribute name path separator string.  However, each <see cref="Attribute"></see>
        /// may also specify a custom <see cref="Attribute.getPathSeparator()"></see> instance.  If that instance is not specified
        /// (null), then the path separator for this descriptor should be used.
        /// </summary>
        /// <remarks>
        /// Once this object has been initialized (either by being used as an argument to the <see cref="Type.Serialize()"></see>
        /// or <see cref="Type.Inflate()"></see> methods, this method will throw a <see cref="InvalidOperationException"></see>.
        /// </remarks>
        /// <param name="pathSep">The path separator specified.</param>
        public void setPathSeparator(string pathSep)
        {
            checkWritableState();
            this.pathSep = pathSep;
        }

        /// <summary>
        /// Initializes the descriptor for serialization and deserialization.  This method should initialize any internal state needed
        /// for later use.  One representative member to initialize is the AttributeList which contains the definitions of all
        /// attributes.  Those attributes have not been initialized to work with this descriptor until after this method is called.
        /// </summary>
        /// <exception cref="DataDescriptorException">
        /// If the descriptor has not been fully configured and is not ready for serialization, then this exception
        /// will be thrown.  For example, it is valid to construct a descriptor and never set any attributes, whereas such an
        /// instance is not valid until setting some attributes.  Additionally, it is valid to construct a descriptor with
        /// <see cref="AttributeConstants#ATTRIB_DIFF"/> atributes, but not valid to attempt to validate without a null attribute instance.
        /// </exception>
        public void initialize()
        {

            // Initialization wraps the map read only, so later mutation through this descriptor
            // fails.
            if (attributes == null)
            {
                attributes = new Dictionary<string, Attribute>();
            }
            else
            {
                attributes = new Google.ProtocolBuffers.Collections.ReadOnlyDictionary<string, Attribute>(attributes);
            }

            this.validate();

            // Attributes not built by the descriptor factory are rejected; those not yet
            // initialized are initialized here.
            foreach (Attribute a in this.attributes.Values)
            {
                AttributeImpl attrib = a as AttributeImpl;

                if (attrib == null)
                {
                    throw new DataDescriptorException("Invalid attribute type in descriptor.  Attributes must be created with the DataDescriptorFactory.");
                }
                if (!(attrib.isInitialized()))
                {
                    attrib.initialize();
                }
            }
            // From here on setAttributes and setPathSeparator throw.
            this.initialized = true;
        }

        /// <summary>
        /// Validates the descriptor for serialization and deserialization.  This method can be used instead of <see cref="#initialize"/> 
        /// to determine if the descriptor is valid for use.
        /// </summary>
        /// <exception cref="DataDescriptorException">
        /// If the descriptor has not been fully configured and is not ready for serialization, then this exception
        /// will be thrown.  For example, it is valid to construct a descriptor and never set any attributes, whereas such an
        /// instance is not valid until setting some attributes.  Additionally, it is valid to construct a descriptor with
        /// <see cref="AttributeConstants#ATTRIB_DIFF"/> atributes, but not valid to attempt to validate without a null attribute instance.
        /// </exception>
        public void validate()
        {
            if (this.pathSep == null)
            {
                throw new DataDescriptorException("Missing required path separator.");
            }

            // Only the exact separator "_" is rejected; longer separators containing "_" pass this
            // check.
            if ("_" .Equals(this.pathSep))
            {
                throw new DataDescriptorException("Invalid attribute path separator string: " + pathSep
                    + ".  The path separator must not be an underscore or include any of the attribute names.");
            }

            foreach (Attribute attribute in this.attributes.Values)
            {
                AttributeImpl a = attribute as AttributeImpl;
                if (a == null)
                {
                    throw new DataDescriptorException("Invalid attribute type in descriptor.  Attributes must be created with the DataDescriptorFactory.");
                }

                a.validate();

                // The test is whether the separator contains the attribute name, not the reverse;
                // for example separator "ab" is rejected for an attribute named "a".
                if (pathSep.Contains(attribute.getAttributeName()))
                {
                    throw new DataDescriptorException("Invalid attribute path separator string: " + pathSep
                        + ".  The path separator must not be an underscore or include any of the attribute names.");
                }
            }
        }

        /// <summary>
        /// Indicates whether the descriptor has previously been initialized.
        /// </summary>
        /// <returns>
        /// True if the descriptor is already initialized and can be used for serializing and deserializing
        /// or false if the descriptor is not yet initialized and cannot yet be used.
        /// </returns>
        public bool isInitialized()
        {
            return this.initialized;
        }

        /// <summary>
        /// Private method for checking whether this object should be writable based on whether the initialize()
        /// method has been called or not. If the initialize() method has not yet been called, this method has no effect.  If the initialize()
        /// method has been called, any attempt to modify the state of this object will result in throwing an exception.
        /// </summary>
        /// <remarks>
        /// This method is currently limited to only examining whether one of three serialization methods has been called to
        /// indicate that the class was previously initialized.
        /// </remarks>
        /// <exception cref="InvalidOperationException"> If this object is no longer writable because it has previously been used for either serializing,
        /// inflating, or hashing data, then this exception will be thrown for any attempt to change the configuration of this object.</exception>
        public void checkWritableState()
        {
            if (this.initialized)
            {
                throw new InvalidOperationException("The descriptor cannot be changed once it has been initialized.");
            }
        }

        
    }
}
