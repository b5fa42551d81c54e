using System;
using System.Linq;
using System.Text;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    abstract class XDFFieldSerializer
    {
        public static readonly int ROOT_CLASS_FIELD = 0;
        public static readonly int REFERENCE_NOT_FOUND = -1;
        public static readonly int NULL_VALUE = 0;

        /// <summary>
        /// Serialize an identified field.
        /// </summary>
        /// <param name="fieldId"></param>
        /// <param name="input"></param>
        /// <param name="context"></param>
        public abstract void serializeObject(int fieldId, object input, OutputContext context);

        /// <typeparam name="TValue"></typeparam>
        /// <param name="context"></param>
        /// <returns></returns>
        public abstract object deserializeObject<TValue>(InputContext context);

        /// <param name="field"></param>
        /// <param name="targetObject"></param>
        /// <param name="context"></param>
        public abstract void deserializeFieldToObject(XDFField field, object targetObject, InputContext context);

        public abstract void skip(InputContext context);

        /// <summary>
        /// COS has 2 kinds of references. Those who do not have an object following (reference to null for example) and those that do.
        /// This method determines whether or not an object follows a reference based on the no-object-follows bit of the reference ID.
        /// 
        /// </summary>
        /// <param name="refId"></param>
        /// <returns></returns>
        protected bool objectFollowsRefId(int refId)
        {
            // A reference ID with the no-object-follows bit clear has its object serialized right
            // after it.
            return ((refId & (OutputContext.REFID_MASK_NO_OBJECT_FOLLOWS)) == 0);
        }

        /// <param name="context"></param>
        public virtual void getSerializedColumnsForQuery(QueryContext context)
        {
            context.addObjectToResult(this);
        }

        /// <summary>
        /// By default this serializer uses the custom serialization format.
        /// 
        /// </summary>
        /// <returns></returns>
        virtual public SerializationFormat getSerializationFormat()
        {
            return SerializationFormat.FORMAT_CUSTOM;
        }

        virtual public int hashCode(PartitionContext context)
        {
            // The hash covers the raw serialized bytes of exactly one field, from its start
            // position to where skip leaves the stream; the stream is left after the field.
            int fieldStartPosition = context.InputStream.position();
            skip(context);
            int fieldEndPosition = context.InputStream.position();
            int hash = 1;
            // retrieve the data in the stream indirectly.
            byte[] streamData = context.InputStream.toByteArray();
            for (int index = fieldStartPosition; index < fieldEndPosition; index++)
            {
                // Each byte is widened as signed, so 0xFF adds -1, not 255; for bytes 01 02 the
                // hash is 31*(31*1+1)+2 = 994.
                sbyte b = (sbyte)streamData[index];
                // The arithmetic is unchecked by default, so overflow wraps instead of throwing.
                hash = 31 * hash + b;
            }

            return hash;
        }

        /// <summary>
        /// Returns the hash code of the referenced object in the stream if it can be determined. Otherwise it returns null.
        /// </summary>
        /// <param name="context"></param>
        /// <returns>Return the hash code of the object at the position refered to the stream. If the reference has not been processed yet 
        /// this method will return null.</returns>
        virtual public System.Nullable<int> processReferenceForHashCode(PartitionContext context)
        {
            int fieldStartPosition = context.InputStream.position();
            System.Nullable<int> hash = null;

            int fieldValueStartPosition;

            int referenceId = context.InputStream.readVarintAsInt();
            // The object follows here, so only its position is recorded for later back references
            // and the hash stays null.
            if (objectFollowsRefId(referenceId))
            {
                context.addReferencedObjectPosition(referenceId, fieldStartPosition);
                // We got a reference whom we have not been processed yet... 
                // We don't know what object it points to, so for now let's say it's a NULL
            }
            else
            {
                // if we have already processed that back reference, return a fixed hash code

                if (context.hasReferenceBeenProcessed(referenceId))
                {
                    // A reference already processed returns the fixed hash 1 instead of rehashing
                    // the object.
                    return 1;
                }

                // We know the object, let's return its hashcode
                fieldValueStartPosition = context.InputStream.position();
                // The stream jumps to the referenced object to hash it and is then restored, so
                // the caller continues just after the reference ID.
                context.InputStream.position(context.getPositionOfObject(referenceId));
                hash = hashCode(context);
                context.InputStream.position(fieldValueStartPosition);
            }

            return hash;
        }

        virtual public bool supportsReferences()
        {
            return false;
        }

        virtual public int getReferencedObjectPositionForQuery(QueryContext context, int referenceId)
        {
            // This is a catch all. Subclasses specialized in references will overwrite this method...            
            skip(context);
            // Skipping first keeps the stream aligned on the next field even when no reference is
            // found.
            return REFERENCE_NOT_FOUND;
        }

        virtual public void toString(InputContext context, StringBuilder stringBuilder)
        {
            stringBuilder.Append(deserializeObject<object>(context));
        }
    }
}
