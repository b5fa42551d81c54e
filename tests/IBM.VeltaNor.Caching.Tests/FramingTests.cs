/*
 * Checks the wire format and buffer handling of the transport's message classes. The first test
 * writes three length-prefixed messages into one stream and reads them back in order. This relies
 * on each parse consuming exactly its own frame. The second test checks that a message's chunks
 * return to the buffer pool only once, and that an oversized chunk can be serialized repeatedly.
 */
using System.IO;
using System.Linq;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Xio;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class FramingTests
    {
        /// <summary>The transport's varint-delimited framing, through the generated classes and the protobuf runtime.</summary>
        [Fact]
        public void DelimitedMessagesRoundTripBackToBack()
        {
            // The buffer manager is set up before any message is built or written.
            XsByteBufferManager.Initialize(new ClientProperties());
            XIORef target = XIORef.CreateBuilder().SetId(1).SetIndex(19).SetEndpointId(ByteString.CopyFrom(new byte[] { 0xAB })).Build();
            XIOMessageHdr hdr = XIOMessageHdr.CreateBuilder().SetMessageId(7).SetTargetRefId(target)
                .AddRangeChunkSizes(new[] { 1, 300 }).SetMessageType(2).Build();
            MemoryStream stream = new MemoryStream();
            XIOProtobufCommonMsgUtil.writeDelimitedToStreamFromMessage(hdr, stream);
            XIOProtobufCommonMsgUtil.writeDelimitedToStreamFromMessage(XIORefLookupRequest.CreateBuilder().SetXioRefName("/LocationServiceActor").Build(), stream);
            XIOProtobufCommonMsgUtil.writeDelimitedToStreamFromMessage(XDFDescriptorFieldProto.CreateBuilder().SetFieldId(1).BuildPartial(), stream);

            byte[] wire = stream.ToArray();
            // wire[0] is the header's length prefix, so the header occupies bytes 1 through
            // wire[0], and these are its last five bytes. 0x2A is field 5 with wire type 2, 0x03
            // is the packed length, then 1, then 300 as the varint AC 02.
            Assert.Equal(new byte[] { 0x2A, 0x03, 0x01, 0xAC, 0x02 }, wire.Skip(wire[0] - 4).Take(5));   // chunk_sizes, packed
            stream.Position = 0;
            // Each parse leaves the stream at the start of the next frame.
            XIOMessageHdr back = XIOProtobufCommonMsgUtil.parseDelimitedFrom(XIOMessageHdr.DefaultInstance, stream);
            Assert.Equal(hdr, back);
            Assert.True(back.TargetRefId.EndpointId == ByteString.CopyFrom(new byte[] { 0xAB }));
            Assert.Equal("/LocationServiceActor", XIOProtobufCommonMsgUtil.parseDelimitedFrom(XIORefLookupRequest.DefaultInstance, stream).XioRefName);
            // BuildPartial let this message be written without the completeness check that parsing
            // applies, so reading it back throws.
            Assert.Throws<InvalidProtocolBufferException>(() => XIOProtobufCommonMsgUtil.parseDelimitedFrom(XDFDescriptorFieldProto.DefaultInstance, stream));
        }

        /// <summary>An outgoing message's chunks go back to the pool once, and a message larger than the largest pool serializes whole each time.</summary>
        [Fact]
        public void MessageChunksAreReleasedOnceAndSerializedWholeAgain()
        {
            XsByteBufferManager.Initialize(new ClientProperties());
            XsByteBufferManager buffers = XsByteBufferManager.getInstance();
            IMessage lookup = XIORefLookupRequest.CreateBuilder().SetXioRefName("/LocationServiceActor").Build();
            MessageInfoImpl small = new MessageInfoImpl(lookup);
            small.SetChunks(new[] { buffers.allocate(10) });
            // This serializes the message, taking the chunk into its buffer list before Cleanup
            // releases it.
            small.getMessageAndChunkByteBuffers();
            small.Cleanup();
            XsByteBuffer[] taken = { buffers.allocate(10), buffers.allocate(10), buffers.allocate(10) };
            // A chunk pooled twice could be handed out twice, and two of these buffers would then
            // share a backing array.
            Assert.Equal(3, taken.Select(b => b.array()).Distinct().Count());

            MessageInfoImpl large = new MessageInfoImpl(lookup);
            large.SetTarget(XIORef.CreateBuilder().SetId(1).SetIndex(19).Build());
            // The allocation exceeds every pool, so this chunk comes from outside the pools.
            XsByteBuffer chunk = buffers.allocate(buffers.getLargestPoolSize() + 100);
            chunk.put(new byte[chunk.limit()]);
            // Filling to the limit and then flipping makes the whole chunk readable for
            // serialization.
            chunk.flip();
            large.SetChunks(new[] { chunk });
            int first = large.Serialize(true).Sum(b => b.remaining());
            // An equal total shows the first Serialize left the chunk's contents in place for the
            // second.
            Assert.Equal(first, large.Serialize(true).Sum(b => b.remaining()));
        }
    }
}
