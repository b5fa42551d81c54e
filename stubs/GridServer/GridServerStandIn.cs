// Stand-in for the grid's catalog and container servers: one process on a loopback TCP port that
// speaks the client's XIO protocol with the library's own message classes (stubs/, see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using com.ibm.veltanor.objectgrid.security.plugins.builtins;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;

namespace IBM.VeltaNor.Caching.Stubs
{
    /// <summary>What the stand-in deploys and where it listens.</summary>
    public class GridServerOptions
    {
        public string Host = "127.0.0.1";
        public int Port;                         // 0 = any free port
        public string Grid = "Grid";
        public string[] Maps = { "Map1" };
        public int Partitions = 1;
        public string Domain = "DefaultDomain";
        public int LockTimeout = 10;             // seconds, the maps' default lock timeout
        // The client's XDF metadata maps.
        public string ClassDefinitionMap = IBM.Ws.Caching.Xio.Constants.XDF_CLASS_DEFINITION_CACHE_MAP;
        public string DescriptorMap = IBM.Ws.Caching.Xio.Constants.XDF_DESCRIPTOR_CACHE_MAP;
        public string User, Password;           // set: requests must carry this user's credential
        public string Certificate, CertificatePassword;   // a PFX file: every connection is TLS (SSL-Required)
    }

    public class GridServerStandIn
    {
        const int Version = 55;
        const string MapSetName = "MapSet";
        readonly ByteString EndpointId = ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
        readonly XIORef Location, Catalog, Routing, Placement;
        readonly GridServerOptions options;
        readonly ShardStore store;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        X509Certificate2 certificate;
        Endpoint self;
        long messageId;

        public GridServerStandIn(GridServerOptions options)
        {
            this.options = options;
            store = new ShardStore(options);
            Location = Ref(3, 1);
            Catalog = Ref(5, 2);
            Routing = Ref(7, 3);
            Placement = Ref(9, 4);
        }

        public int Port { get; private set; }

        /// <summary>Entries a partition holds for a map (committed data).</summary>
        public int Count(string map, int partition) { return store.Count(map, partition); }

        public int Start()
        {
            if (options.Certificate != null) certificate = new X509Certificate2(options.Certificate, options.CertificatePassword);
            listener = new TcpListener(IPAddress.Parse(options.Host), options.Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            self = Endpoint.CreateBuilder().SetHost(options.Host).SetPort(Port).Build();
            new Thread(Accept) { IsBackground = true, Name = "GridServer accept" }.Start();
            return Port;
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient c in clients) c.Close();
                clients.Clear();
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    lock (clients) clients.Add(c);
                    new Thread(() => Serve(c)) { IsBackground = true, Name = "GridServer connection" }.Start();
                }
            }
            catch (Exception) { }   // listener stopped
        }

        void Serve(TcpClient c)
        {
            try
            {
                c.NoDelay = true;
                Stream s = c.GetStream();
                if (certificate != null)
                {
                    // SSL-Required: only TLS is served; the transport probe's ClientHello gets a real ServerHello.
                    byte[] peek = new byte[1];
                    if (c.Client.Receive(peek, SocketFlags.Peek) < 1 || peek[0] != 0x16) return;
                    SslStream ssl = new SslStream(s);
                    ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                    s = ssl;
                }
                int first = s.ReadByte();
                if (first == 0x16)
                {
                    // Transport probe (a TLS ClientHello record) on plain TCP: read it whole, answer "XIO over TCP" and close.
                    byte[] rec = ReadExactly(s, 4);
                    ReadExactly(s, rec[2] << 8 | rec[3]);
                    s.Write(new byte[] { 2, 8, 0 }, 0, 3);
                    return;
                }
                if (first < 0) return;
                // Handshake: delimited messages without a header; the first byte read begins the length.
                if (ClientHelloRequest.ParseFrom(ReadExactly(s, ReadVarint(s, first))).Version == 0)
                {
                    // The probe's hello after its TLS handshake: answer the transport type (20 + 2 = SSL-Required).
                    s.Write(new byte[] { 2, 8, (byte)(certificate == null ? 0 : 2) }, 0, 3);
                    s.Flush();
                    return;
                }
                WriteDelimited(s, ServerHelloRequest.CreateBuilder().SetVersion(Version).Build());
                EndpointHelloRequest.ParseFrom(ReadExactly(s, ReadVarint(s, s.ReadByte())));
                WriteDelimited(s, EndpointHelloResponse.CreateBuilder().SetEndpointId(EndpointId).AddEndpoints(self).Build());
                while (true)
                {
                    int b = s.ReadByte();
                    if (b < 0) return;
                    XIOMessageHdr hdr = XIOMessageHdr.ParseFrom(ReadExactly(s, ReadVarint(s, b)));
                    byte[] body = ReadExactly(s, ReadVarint(s, s.ReadByte()));
                    List<byte[]> chunks = hdr.ChunkSizesList.Select(n => ReadExactly(s, n)).ToList();
                    // Each request on its own thread, so one waiting for a lock does not hold up the others.
                    new Thread(() => Dispatch(s, hdr, body, chunks)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }   // connection closed or broken
            finally
            {
                c.Close();
                lock (clients) clients.Remove(c);
            }
        }

        void Dispatch(Stream s, XIOMessageHdr hdr, byte[] body, List<byte[]> chunks)
        {
            if (!hdr.HasSenderRefId) return;   // a one-way message: nothing to answer
            List<byte[]> outChunks = new List<byte[]>();
            int type;
            IMessage reply;
            try
            {
                ExceptionMessage refused = Authenticate(hdr);
                reply = refused == null ? Handle(hdr.MessageType, body, hdr.TargetRefId, chunks, outChunks, out type)
                    : Refuse(hdr.MessageType, body, refused, out type);
            }
            catch (Exception e)
            {
                type = 8;
                reply = Fault(ExceptionMessage.Types.ExceptionType.INTERNAL, e.ToString());
            }
            XIOMessageHdr.Builder h = XIOMessageHdr.CreateBuilder().SetMessageId(Interlocked.Increment(ref messageId))
                .SetTargetRefId(hdr.SenderRefId).SetMessageType(type);
            foreach (byte[] c in outChunks) h.AddChunkSizes(c.Length);
            MemoryStream m = new MemoryStream();
            WriteDelimited(m, h.Build());
            WriteDelimited(m, reply);
            foreach (byte[] c in outChunks) m.Write(c, 0, c.Length);
            try
            {
                lock (s)
                {
                    m.WriteTo(s);
                    s.Flush();
                }
            }
            catch (Exception) { }   // the client went away
        }

        /// <summary>Answers one request; type is the reply's id in the client's XIOMessageTypes table.</summary>
        IMessage Handle(int id, byte[] body, XIORef target, List<byte[]> chunks, List<byte[]> outChunks, out int type)
        {
            switch (id)
            {
                case 0:     // BootStrapRequest, to the catalog actor
                    type = 1;
                    return BootStrapResponse.CreateBuilder().SetEndpointId(EndpointId).SetDomain(options.Domain).Build();
                case 2:     // XIORefLookupRequest, to the registry
                    string name = XIORefLookupRequest.ParseFrom(body).XioRefName;
                    XIORef r = name == "/LocationServiceActor" ? Location : name == "/XIOCatalogActor" ? Catalog : null;
                    type = r == null ? 8 : 3;
                    return r == null ? (IMessage)Fault(ExceptionMessage.Types.ExceptionType.ACTOR_NOT_FOUND, name)
                        : XIORefLookupResponse.CreateBuilder().SetXioRef(r).Build();
                case 6:     // EndpointLookupRequest: one list per asked id, in order
                    type = 7;
                    EndpointLookupResponse.Builder el = EndpointLookupResponse.CreateBuilder();
                    foreach (ByteString e in EndpointLookupRequest.ParseFrom(body).EndpointIdList)
                    {
                        EndpointList.Builder l = EndpointList.CreateBuilder();
                        if (e.ToByteArray().SequenceEqual(EndpointId.ToByteArray())) l.AddEndpoints(self);
                        el.AddEndpointLists(l.Build());
                    }
                    return el.Build();
                case 21:    // CurrentVersion (location or routing actor)
                    type = 21;
                    return CurrentVersion.CreateBuilder().SetVersion(IBM.Ws.Caching.Xio.ConstantsAPI.OBJECTGRID_BOOTSTRAP_API_VERSION_VALUE).Build();
                case 26:    // GetDomainIdentifierRequest
                    type = 27;
                    return GetDomainIdentifierResponse.CreateBuilder().SetDomainName(options.Domain).Build();
                case 34:    // GetObjectGridRouteInfoRequest: "55" + token + grid name
                    string grid = GetObjectGridRouteInfoRequest.ParseFrom(body).GridName;
                    bool known = grid == options.Grid || grid == Version + IBM.Ws.Caching.Xio.Constants.CLIENT_VERSION_ROUTE_REQUEST_TOKEN + options.Grid;
                    type = known ? 35 : 9;
                    return known ? (IMessage)RouteInfo() : EmptyMessage.DefaultInstance;
                case 36:    // CheckEpochForObjectGridRouteInfoRequest: the route never changes
                    type = 9;
                    return EmptyMessage.DefaultInstance;
                case 61:    // ReadWriteRequestMessage, to a shard
                    type = 63;
                    return ReadWriteResponseMessage.CreateBuilder()
                        .SetResponseEventData(store.ReadWrite(ReadWriteRequestMessage.ParseFrom(body), Partition(target), chunks)).Build();
                case 62:    // GetRequestMessage, to a shard
                    type = 64;
                    return store.Get(GetRequestMessage.ParseFrom(body), Partition(target), chunks, outChunks);
                case 127:   // GetOGDeploymentRequest
                    type = 128;
                    return GetOGDeploymentRequest.ParseFrom(body).OgName == options.Grid ? Deployment() : ObjectGridDeployment.DefaultInstance;
                case 131:   // NonExistentRequest, to any actor
                    type = 132;
                    return NonExistentResponse.CreateBuilder().SetNonExistent(false).Build();
                case 139:   // CatalogServerBootstrapsMessage: empty, so the client keeps its own list
                    type = 139;
                    return CatalogServerBootstrapsMessage.DefaultInstance;
                case 165:   // DomainName, to the placement actor
                    type = 165;
                    return DomainName.CreateBuilder().SetDomainName_(options.Domain).Build();
                case 172:   // GetPlacementServiceMessage
                    type = 172;
                    return GetPlacementServiceMessage.CreateBuilder().SetPlacementRef(Ior(Placement)).Build();
                case 238:   // GetRoutingServiceMessage
                    type = 238;
                    return GetRoutingServiceMessage.CreateBuilder().SetRoutingRef(Ior(Routing)).Build();
                case 251:   // DynamicMapRequestMessage: every map name is served, nothing to create
                    type = 252;
                    return DynamicMapResponseMessage.CreateBuilder()
                        .SetResponseEventData(ShardStore.Response(DynamicMapRequestMessage.ParseFrom(body).RequestEventData, 9001)).Build();
                default:
                    type = 8;
                    return Fault(ExceptionMessage.Types.ExceptionType.UNKNOWN_MESSAGE_TYPE, "message type " + id);
            }
        }

        /// <summary>Null when the request may pass: no user is set, or it carries the user's credential (session one first).</summary>
        ExceptionMessage Authenticate(XIOMessageHdr hdr)
        {
            if (options.User == null) return null;
            SessionSecurityContextMessage session = hdr.SessionSecurityContextMessage;
            ClientSecurityContextMessage client = hdr.ClientSecurityContextMsg;
            UserPasswordCredential credential = null;
            if (session.HasIvCredential) credential = Credential(session.IvCredential, session.CredentialSerializedDescriptor);
            else if (client.HasIvCredential) credential = Credential(client.IvCredential, client.CredentialSerializedDescriptor);
            else if (!IsData(hdr.MessageType)) return null;
            if (credential != null && credential.GetUserName() == options.User && credential.GetPassword() == options.Password) return null;
            ExceptionMessage.Builder b = ExceptionMessage.CreateBuilder();
            b.ClassName = "com.ibm.veltanor.objectgrid.security.InvalidCredentialException";
            b.ExceptionMessage_ = "Authentication failed for " + (credential == null ? "a request without credential" : credential.ToString());
            return b.Build();
        }

        /// <summary>The credential as the client's XDF serializer wrote it (UserPasswordCredential is type 130).</summary>
        static UserPasswordCredential Credential(ByteString bytes, ByteString descriptor)
        {
            return IBM.Ws.Caching.Xio.SerializerFactory.createStandaloneXDFSerializer().deserializeObject(bytes.ToByteArray(),
                descriptor.IsEmpty ? null : descriptor.ToByteArray()).getObject() as UserPasswordCredential;
        }

        static bool IsData(int id) { return id == 61 || id == 62 || id == 251; }

        /// <summary>A refusal: data requests get it in their response's event data, the others as the reply.</summary>
        static IMessage Refuse(int id, byte[] body, ExceptionMessage fault, out int type)
        {
            switch (id)
            {
                case 61:
                    type = 63;
                    return ReadWriteResponseMessage.CreateBuilder()
                        .SetResponseEventData(ShardStore.Response(ReadWriteRequestMessage.ParseFrom(body).RequestEventData, 1011, fault)).Build();
                case 62:
                    type = 64;
                    return GetResponseMessage.CreateBuilder()
                        .SetResponseEventData(ShardStore.Response(GetRequestMessage.ParseFrom(body).RequestEventData, 1001, fault)).Build();
                case 251:
                    type = 252;
                    return DynamicMapResponseMessage.CreateBuilder()
                        .SetResponseEventData(ShardStore.Response(DynamicMapRequestMessage.ParseFrom(body).RequestEventData, 9001, fault)).Build();
                default:
                    type = 8;
                    return fault;
            }
        }

        ObjectGridDeployment Deployment()
        {
            ObjectGridConfiguration.Builder og = ObjectGridConfiguration.CreateBuilder().SetName(options.Grid)
                .SetTxTimeout(IBM.Ws.Caching.Xio.ObjectGridConstants.DEFAULT_TX_TIMEOUT_VALUE);
            MapSet.Builder ms = MapSet.CreateBuilder().SetName(MapSetName).SetNumberOfPartitions(options.Partitions)
                .SetNumInitialContainers(1).SetPlacementStrategy(0).SetPlacementScope(2).SetPlacementScopeTopology(0);
            foreach (string map in options.Maps.Concat(new[] { options.ClassDefinitionMap, options.DescriptorMap }))
            {
                // Pessimistic, copy-to-bytes, last-access TTL evictor: what both map APIs accept.
                BackingMapConfiguration bmc = BackingMapConfiguration.CreateBuilder().SetName(map)
                    .SetInternalMap(!options.Maps.Contains(map)).SetCopyMode(35).SetLockStrategy(52)
                    .SetLockTimeout(options.LockTimeout).SetTtlEvictorType(2).SetNullValueSupported(false)
                    .SetConfigMetadata(ConfigMetadata.DefaultInstance).Build();
                og.AddBackingMapConfiguration(bmc);
                ms.AddBackingMapConfiguration(bmc);
            }
            return ObjectGridDeployment.CreateBuilder().SetObjectGridConfiguration(og.Build()).AddMapSet(ms.Build()).Build();
        }

        ObjectGridRouteInfo RouteInfo()
        {
            MapSetRouteInfo.Builder ms = MapSetRouteInfo.CreateBuilder().SetEpoch(1).SetDomainName(options.Domain)
                .SetObjectGridName(options.Grid).SetMapSetName(MapSetName);
            for (int p = 0; p < options.Partitions; p++)
            {
                RoutingTags tags = RoutingTags.CreateBuilder().SetVersion(Version).SetContainerName("c" + p)
                    .SetZoneName("DefaultZone").SetIpAddress(options.Host).SetDomainName(options.Domain).Build();
                ms.AddPartitions(ReplicationGroupInfo.CreateBuilder().SetEpoch(1).SetDomainName(options.Domain)
                    .SetZoneName("DefaultZone").SetObjectGridName(options.Grid).SetMapSetName(MapSetName).SetPartitionName(p.ToString())
                    .SetPrimary(ShardRouteInfo.CreateBuilder().SetShard(Ref(11 + 2 * p, 20 + p)).SetRepresentation("c" + p).SetTags(tags).Build())
                    .Build());
            }
            return ObjectGridRouteInfo.CreateBuilder().SetEpoch(1).SetDomainName(options.Domain).SetZoneName("DefaultZone")
                .SetObjectGridName(options.Grid).AddMapSets(ms.Build()).Build();
        }

        /// <summary>The partition of the shard a data request was sent to (shard refs are {11+2p, 20+p}).</summary>
        int Partition(XIORef shard)
        {
            int p = shard.Index - 20;
            if (p < 0 || p >= options.Partitions || shard.Id != 11 + 2 * p) throw new InvalidOperationException("not a shard: " + shard);
            return p;
        }

        XIORefIOR Ior(XIORef r) { return XIORefIOR.CreateBuilder().SetTargetRefId(r).AddEndpoints(self).Build(); }

        XIORef Ref(int id, int index) { return XIORef.CreateBuilder().SetId(id).SetIndex(index).SetEndpointId(EndpointId).Build(); }

        internal static ExceptionMessage Fault(ExceptionMessage.Types.ExceptionType t, string message)
        {
            ExceptionMessage.Builder b = ExceptionMessage.CreateBuilder().SetExceptionType(t);
            b.ExceptionMessage_ = message;
            return b.Build();
        }

        static int ReadVarint(Stream s, int b)
        {
            int value = 0;
            for (int shift = 0; ; shift += 7, b = s.ReadByte())
            {
                if (b < 0) throw new EndOfStreamException();
                value |= (b & 0x7f) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }

        static byte[] ReadExactly(Stream s, int n)
        {
            byte[] buf = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = s.Read(buf, got, n - got)) <= 0) throw new EndOfStreamException();
            return buf;
        }

        static void WriteDelimited(Stream s, IMessage m)
        {
            byte[] bytes = m.ToByteArray();
            for (uint v = (uint)bytes.Length; ; v >>= 7)
            {
                if (v < 0x80) { s.WriteByte((byte)v); break; }
                s.WriteByte((byte)(v | 0x80));
            }
            s.Write(bytes, 0, bytes.Length);
        }
    }
}
