using System;
using System.Collections.Generic;
using System.Text;

using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /**
 * The OutputContext is used to encapsulate the output stream and other state objects which may need to be
 * passed around when serializing an object.
 *
 * A serializer instance could encapsulate these objects, but since Serializers are immutable the objects would have to be passed as parameters.
 * The more normal pattern is to create a context object to hold the output stream and new Serializer objects can then be written to hold
 * additional context specific information.
 */
    internal class OutputContext
    {

        /// <summary>
        /// Reference ids are always even, so setting this low bit on a stored id marks a
        /// back-reference with no object data following it.
        /// </summary>
        public static readonly int REFID_MASK_NO_OBJECT_FOLLOWS  = 1;// over-writes object - or NULL bit;
        private static String NEWLINE = XDFDiagnosticModule.NEWLINE;
        public bool checkReferences = false;
        private volatile XDFSerializerPlugin serializerPlugin = null;
        private XsDataOutputStream _os = null;
        /// <summary>
        /// Ids start at 2 and step by 2 so that the low bit stays free for the no-object-follows
        /// flag, and 0 can mean "not yet seen".
        /// </summary>
        private int currentRefId = 2;
        private Dictionary<Object, int> referencedObjects = new Dictionary<Object, int>();

        public OutputContext()
        {
        }

        public XsDataOutputStream OutputStream
        {
            get { return _os; }
            set { _os = value; }
        }


        [Obsolete("Use empty constructor and set")]
        public OutputContext(XsDataOutputStream os)
        {
            OutputStream = os;
        }


        /// <summary>
        /// Clears all per-write state so the context can be reused. The next id handed out is 2
        /// again, and the plugin and stream must be set afresh.
        /// </summary>
        public void reset()
        {
            referencedObjects.Clear();
            currentRefId = 2;
            OutputStream = null;
            serializerPlugin = null;
        }

        public void setOutputStream(XsDataOutputStream outputStream)
        {
            OutputStream = outputStream;
        }

        public XsDataOutputStream getOutputStream()
        {
            return OutputStream;
        }

        /// <summary>
        /// Assigns the next even id, for example 2, then 4, then 6. Adding an object that is
        /// already present overwrites its entry with a new id rather than throwing.
        /// </summary>
        public int addReferencedObject(Object obj)
        {
            int answer = currentRefId;
            currentRefId += 2;
            referencedObjects[obj] = answer;
            return answer;
        }

        /*
          * Return 0 if object has never been serialized before.
          * Otherwise return the reference id that was assigned to the object
          * when it was first serialized.
          */
        public int getReferencedObjectIndex(Object obj)
        {
            // The lookup uses the dictionary's default comparer, so two objects that are Equals
            // share one id even when they are different instances.
            if (referencedObjects.ContainsKey(obj))
            {
                return referencedObjects[obj];
            }
            return 0;
        }

        /**
          * Write out the Key which identifies the type for the Object being serialized.
          *
          * @param key
          */
        public void writeClassKey(XDFDescriptorKey key)
        {
            // A negative type id cannot be written as a valid class key, so it is rejected before
            // anything reaches the stream.
            if (key.getTypeId() < 0)
            {
                throw new Exception("XDF Internal : typeId < 0 : " + key.getTypeId());
            }
            OutputStream.writeVarInt(key.getTypeId());
            // The domain hash code is written only for type ids that the factory says carry one. A
            // reader must apply the same test to stay aligned with the stream.
            if (SerializerFactory.typeHasDomainHashCode(key.getTypeId()))
            {
                // The long hash is narrowed to int here, so its high bits are dropped.
                OutputStream.writeVarInt((int)key.getDomainHashCode());
            }
        }

        /**
          * Write out the Key which identifies the type for the Object being serialized.
          *
          * @param typeId
          * @param domainHashCode
          */
        public void writeClassKey(int typeId, int domainHashCode)
        {
            if (typeId < 0)
            {
                throw new XDFError("XDF Implementation error typeId < 0 : value is " + typeId);
            }
            OutputStream.writeVarInt(typeId);
            if (SerializerFactory.typeHasDomainHashCode(typeId))
            {
                OutputStream.writeVarInt(domainHashCode);
            }
        }

        /// <summary>
        /// Returns true when only a back-reference was written and the caller must not write the
        /// object body. Returns false when a fresh id was written and the body must follow.
        /// </summary>
        public bool serializeReference(Object input)
        {
            // Write reference
            int index = 0;
            // On the first call no lookup is done, because nothing can have been recorded yet.
            // Later calls switch to checking for earlier occurrences.
            if (!checkReferences)
            {
                index = addReferencedObject(input);
                OutputStream.writeVarInt(index);
                // No need to look for references in owned objects
                checkReferences = true;
            }
            else
            {
                index = getReferencedObjectIndex(input);
                if (index == 0)
                {
                    // It wasn't a referenced - so remember it
                    index = addReferencedObject(input);
                    OutputStream.writeVarInt(index);
                }
                else
                {
                    // This object was previously serialized - write the current index out
                    // shifted up by 1  - object flag indicates "NO OBJECT FOLLOWS"
                    OutputStream.writeVarInt(index + REFID_MASK_NO_OBJECT_FOLLOWS);
                    return true;
                }
            }
            return false;
        }

        /**
          * Pretty print the buffer being written.
          * @return string representation of all buffers written.
          */
        public String getFFDCDumpData()
        {
            StringBuilder buf = new StringBuilder();
            // Without a stream, only a null marker is returned, so this dump stays usable while
            // the context is being reset.
            if (_os != null)
            {
                buf.Append(SerializerFactory.OUTPUT_BUFFER_TAG + ByteArray.ToString(_os.toByteArray())).Append(NEWLINE);
                buf.Append("; Position: ").Append(_os.position()).Append(NEWLINE);
            }
            else
            {
                buf.Append("OutputStream is null");
            }
            return buf.ToString();
        }

        /**
          * This method is used to set the XDFSerializerPlugin that is currently using this OutputContext
          * @param xdfSerializerPlugin the XDFSerializerPlugin
          */
        public void setPlugin(XDFSerializerPlugin xdfSerializerPlugin)
        {
            this.serializerPlugin = xdfSerializerPlugin;
        }

        /**
          * Returns a boolean value indicating if the output context is used by XDFKeySerializerPlugin
          * This is being be used in the XDFSerializerCollectionStrategy, 
          * writeTypeKeyOrSerializedKey method to determine if writeTypeKeyOrSerializedKey will be used in the code path or not.
          */
        public bool isKeySerializerPlugin()
        {
            // Returns false when no plugin is set, because the is test fails on null.
            return serializerPlugin is XDFKeySerializerPlugin;
        }

        /**
          * Returns the XDFSerializerPlugin instance
          */
        public XDFSerializerPlugin getSerializerPlugin()
        {
            return this.serializerPlugin;
        }


        /// <summary>
        /// Add throws if a key already exists here, so this is meant for a context with no
        /// references yet. Copying currentRefId keeps new ids from clashing with the copied ones.
        /// </summary>
        public void copyReferencesFrom(OutputContext context)
        {
            foreach (Object key in context.referencedObjects.Keys)
            {
                this.referencedObjects.Add(key, context.referencedObjects[key]);
            }
            this.currentRefId = context.currentRefId;
        }
    }
}
