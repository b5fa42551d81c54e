using System.IO;
using System.Linq;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Descriptors;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class ProtobufRuntimeTests
    {
        [Fact]
        public void HeaderWithPackedChunkSizesAndXIORefRoundTrips()
        {
            XIORef target = XIORef.CreateBuilder().SetId(1).SetIndex(2).SetEndpointId(ByteString.CopyFrom(new byte[] { 0xAB })).Build();
            Assert.Equal(new byte[] { 0x08, 0x01, 0x10, 0x02, 0x1A, 0x01, 0xAB }, target.ToByteArray());
            XIOMessageHdr hdr = XIOMessageHdr.CreateBuilder().SetMessageId(7).SetTargetRefId(target)
                .AddRangeChunkSizes(new[] { 1, 300 }).SetMessageType(4).Build();

            // Framed as the transport does it: varint size, then the message.
            MemoryStream stream = new MemoryStream();
            CodedOutputStream output = CodedOutputStream.CreateInstance(stream);
            output.WriteRawVarint32((uint)hdr.SerializedSize);
            hdr.WriteTo(output);
            output.Flush();
            byte[] wire = stream.ToArray();
            Assert.Equal(new byte[] { 0x2A, 0x03, 0x01, 0xAC, 0x02 }, wire.Skip(wire.Length - 5));

            stream.Position = 0;
            uint size = CodedInputStream.ReadRawVarint32(stream);
            Assert.Equal(1, stream.Position);
            IBuilder builder = XIOMessageHdr.DefaultInstance.WeakCreateBuilderForType();
            builder.WeakMergeFrom(CodedInputStream.CreateInstance(wire, 1, (int)size));
            XIOMessageHdr back = (XIOMessageHdr)builder.WeakBuild();
            Assert.Equal(hdr, back);
            Assert.Equal(new[] { 1, 300 }, back.ChunkSizesList);
            Assert.True(back.TargetRefId.EndpointId == ByteString.CopyFrom(new byte[] { 0xAB }));
            Assert.Equal(hdr.ToByteArray(), back.ToByteArray());
        }

        [Fact]
        public void EmbeddedDescriptorsDecodeAndLink()
        {
            Assert.Equal(25, Xio.Descriptor.MessageTypes.Count);
            Assert.Same(Xio.Descriptor, Xdf.Descriptor.Dependencies[0]);
            FieldDescriptor targetRef = XIOMessageHdr.Descriptor.FindFieldByName("targetRefId");
            Assert.Equal(FieldType.Message, targetRef.FieldType);
            Assert.Same(XIORef.Descriptor, targetRef.MessageType);
            Assert.Equal("com.ibm.ws.xs.xio.protobuf.XIORef", XIORef.Descriptor.FullName);
            Assert.Equal(ExceptionMessage.Types.ExceptionType.UNDEFINED, ExceptionMessage.DefaultInstance.ExceptionType);
            Assert.Throws<UninitializedMessageException>(() => XDFDescriptorFieldProto.CreateBuilder().SetFieldId(1).Build());
        }
    }
}
