using System;
using System.IO;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Serializer
{
    /// <summary>
    /// A shared stateless factory. The streams it returns are not copies and wrap the caller's
    /// arrays directly.
    /// </summary>
    internal class XsDataStreamManagerImpl : XsDataStreamManagerExtensions, XsDataStreamManager
    {
        public XsDataInputStream createInputStream(byte[] bytes)
        {
            try
            {
                return new XsByteArrayInputStream(bytes);
            }
            catch (IOException ex)
            {
                // Turns IOException into a plain Exception that keeps only the message. Argument
                // exceptions from the constructor pass through unchanged.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Creates a byte array input stream for the passed in XsByteBuffer.
        /// 
        /// Note: the new byte array input stream will share the same byte array as
        ///       the passed in XsByteBuffer does. That is, no copy will be made. This
        ///       means that any changes done to the data of the byte array will be
        ///       visible to both the byte array input stream and the XsByteBuffer
        /// </summary>
        /// <param name="bb">The byte buffer.</param>
        /// <returns></returns>
        public XsDataInputStream createInputStream(XsByteBuffer bb)
        {
            try
            {
                return new XsByteArrayInputStream(bb);
            }
            catch (IOException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// If availableBytes is larger than the array, the constructor throws ArgumentException,
        /// which this catch does not cover.
        /// </summary>
        public XsDataInputStream createInputStream(byte[] bytes, int availableBytes)
        {
            try
            {
                return new XsByteArrayInputStream(bytes, availableBytes);
            }
            catch (IOException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public XsDataOutputStream createOutputStream()
        {
            return new XsByteArrayInlineOutputStream();
        }

        public static readonly XsDataStreamManagerImpl instance = new XsDataStreamManagerImpl();
    }
}
