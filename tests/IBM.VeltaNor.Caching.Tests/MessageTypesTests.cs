/*
 * Checks the XIOMessageTypes registry in both directions and its lookup of XIO reference fields.
 * It expects 273 entries, and each id must map to a message type whose type maps back to the same
 * id. A type outside the table, the message header, must throw. getXIORefPositions returns null
 * for a type with no reference fields, and otherwise one list of field names per path.
 */
using System;
using System.Linq;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Xio;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class MessageTypesTests
    {
        [Fact]
        public void IdsMapBothWaysForEveryTypeAndXIORefPathsAreFound()
        {
            Assert.Equal(273, XIOMessageTypes.messageMetadataArray.Length);
            for (int id = 0; id < 273; id++)
            {
                // The round trip goes through a new instance's GetType(), so it would fail if two
                // ids shared one type.
                Assert.Equal(id, XIOMessageTypes.getIdForMessageType(XIOMessageTypes.getMessageTypeForID(id).GetType()));
            }
            Assert.Equal(2, XIOMessageTypes.getIdForMessageType(typeof(XIORefLookupRequest)));
            Assert.IsType<com.ibm.ws.xs.xio.protobuf.ObjectGridDeployment>(XIOMessageTypes.getMessageTypeForID(128));
            // XIOMessageHdr has no id of its own, and the lookup throws ArgumentException rather
            // than returning a sentinel.
            Assert.Throws<ArgumentException>(() => XIOMessageTypes.getIdForMessageType(typeof(XIOMessageHdr)));

            Assert.Null(XIOMessageTypes.getXIORefPositions(0));
            var lookup = XIOMessageTypes.getXIORefPositions(3);
            // Single() checks that id 3 has exactly one path, made of one field named xio_ref.
            Assert.Equal(new[] { "xio_ref" }, lookup.Single().Select(f => f.Name));
            var placement = XIOMessageTypes.getXIORefPositions(172);
            // For id 172 the single path goes through two fields: placement_ref, then targetRefId
            // inside it.
            Assert.Equal(new[] { "placement_ref", "targetRefId" }, placement.Single().Select(f => f.Name));
        }
    }
}
