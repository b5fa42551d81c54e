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
            XsByteBufferManager.Initialize(new ClientProperties());
            XIORef target = XIORef.CreateBuilder().SetId(1).SetIndex(19).SetEndpointId(ByteString.CopyFrom(new byte[] { 0xAB })).Build();
            XIOMessageHdr hdr = XIOMessageHdr.CreateBuilder().SetMessageId(7).SetTargetRefId(target)
                .AddRangeChunkSizes(new[] { 1, 300 }).SetMessageType(2).Build();
            MemoryStream stream = new MemoryStream();
            // Each message goes out with a varint length prefix, so three can be read back one
            // after another from one stream.
            XIOProtobufCommonMsgUtil.writeDelimitedToStreamFromMessage(hdr, stream);
            XIOProtobufCommonMsgUtil.writeDelimitedToStreamFromMessage(XIORefLookupRequest.CreateBuilder().SetXioRefName("/LocationServiceActor").Build(), stream);
            // BuildPartial skips the required-field check, so this message is written but fails to
            // parse at the end.
            XIOProtobufCommonMsgUtil.writeDelimitedToStreamFromMessage(XDFDescriptorFieldProto.CreateBuilder().SetFieldId(1).BuildPartial(), stream);

            byte[] wire = stream.ToArray();
            // The header's length fits one byte, wire[0], so its body fills indexes 1..wire[0] and
            // the last five bytes start at wire[0]-4: tag 0x2A (field 5, length-delimited), length
            // 3, then 1 and 300 as varints 0x01 and 0xAC 0x02.
            Assert.Equal(new byte[] { 0x2A, 0x03, 0x01, 0xAC, 0x02 }, wire.Skip(wire[0] - 4).Take(5));   // chunk_sizes, packed
            stream.Position = 0;
            XIOMessageHdr back = XIOProtobufCommonMsgUtil.parseDelimitedFrom(XIOMessageHdr.DefaultInstance, stream);
            Assert.Equal(hdr, back);
            Assert.True(back.TargetRefId.EndpointId == ByteString.CopyFrom(new byte[] { 0xAB }));
            Assert.Equal("/LocationServiceActor", XIOProtobufCommonMsgUtil.parseDelimitedFrom(XIORefLookupRequest.DefaultInstance, stream).XioRefName);
            Assert.Throws<InvalidProtocolBufferException>(() => XIOProtobufCommonMsgUtil.parseDelimitedFrom(XDFDescriptorFieldProto.DefaultInstance, stream));
        }
    }
}
