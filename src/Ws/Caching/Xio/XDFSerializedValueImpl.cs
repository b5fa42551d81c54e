/*
 * Holds one XDF value either as a live object or as serialized bytes, optionally with serialized
 * descriptor metadata; the constructors set the fields and the getters return them as held.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    class XDFSerializedValueImpl : XDFSerializedValue
    {
        private Object objValue;
        private byte[] serializedObject;
        private byte[] serializedMetadata;

        public XDFSerializedValueImpl(Object objValue)
        {
            this.objValue = objValue;
        }

        public XDFSerializedValueImpl(Object objValue, byte[] serializedMetadata)
        {
            this.objValue = objValue;
            this.serializedMetadata = serializedMetadata;
        }

        public XDFSerializedValueImpl(byte[] serializedObject, byte[] serializedMetadata)
        {
            this.serializedObject = serializedObject;
            this.serializedMetadata = serializedMetadata;
        }

        public Object getObject()
        {
            return objValue;
        }

        public byte[] getSerializedBytes()
        {
            return serializedObject;
        }

        public byte[] getSerializedDescriptor()
        {
            return serializedMetadata;
        }

        /// <summary>
        /// True exactly when a non-null serializedMetadata was passed, which only the two
        /// constructors taking that argument can do.
        /// </summary>
        public bool wasDescriptorUpdated()
        {
            return (serializedMetadata == null)? false : true;
        }
    }
}
