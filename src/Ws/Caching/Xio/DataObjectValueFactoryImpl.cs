/*
 * Builds serialized cache values for one data object context. Each one is a ValueDataImpl holding
 * either a byte buffer or a plain object, with the other slot passed as null. All three creators
 * cast the stored context to DataObjectContextExtensions before handing it over.
 */
namespace IBM.Ws.Caching.Xio
{
    using System;
    using XsByteBuffer = IBM.Ws.Caching.Utils.XsByteBuffer;


    /// <summary>
    /// An implementation of the <code>DataObjectValueFactory</code> interface.
    /// <p>
    /// All the DataObject serialized type values are created using this factory.
    /// </p>
    /// 
    /// </summary>
    /// <seealso cref="ValueDataImpl"/>
    internal class DataObjectValueFactoryImpl : DataObjectValueFactoryExtensions
    {
        public readonly DataObjectContextImpl dataObjectCtx;

        public DataObjectValueFactoryImpl(DataObjectContextImpl dataObjectCtx)
        {
            this.dataObjectCtx = dataObjectCtx;
        }

        public SerializedValue createValue(XsByteBuffer buffer)
        {
            return new ValueDataImpl((DataObjectContextExtensions)dataObjectCtx, buffer, null);
        }

        public SerializedValue createValue(byte[] data)
        {
            // Raw bytes are first wrapped into an XsByteBuffer by the context's own byte buffer
            // manager, so this path ends in the same ValueDataImpl form as
            // createValue(XsByteBuffer).
            XsByteBuffer buffer = dataObjectCtx.getByteBufferManager().wrap(data);
            return new ValueDataImpl((DataObjectContextExtensions)dataObjectCtx, buffer, null);
        }

        public SerializedValue createValueFromObject(Object pojo)
        {
            return new ValueDataImpl((DataObjectContextExtensions)dataObjectCtx, null, pojo);
        }
    }
}
