/*
 * Probes catalog service endpoints to learn which wire protocol answers on each host and port.
 * retrieveProbeInfo parses each endpoint, queues one ProbeEvent per endpoint on the thread pool,
 * and blocks until every probe has set its ManualResetEvent. Each probe calls checkSSL, which
 * writes chello on a plain socket and lets interpretStream sort the first reply bytes into flags
 * on that endpoint's ProbeInfo. When the reply marks SSL as supported, probeSSL reconnects over
 * SslStream and sorts the reply again. The caller then takes the first connected endpoint in list
 * order and fails on an ORB or HTTP reply.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;
using System.Security.Authentication;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


using IBM.VeltaNor.Caching;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.Xio
{
    using SysComp = System.ComponentModel;
    using SysConfig = System.Configuration;
    using SysDraw = System.Drawing;
    using SysColl = System.Collections;
    using SysData = System.Data;
    using SysLink = System.Web.UI.WebControls;

    /**
     * Attempt to determine the transport on the catalog service for the given host:port combinations
     */

    internal class DetermineTransport
    {
        private static readonly ClientLogger Log = ClientLogger.GetClientLogger("Client.Xio", "DetermineTransport");

        /// <summary>
        /// chello is written unchanged as the first bytes of every checkSSL connection; the
        /// classification depends only on the server's reply, not on anything read back from this
        /// array.
        /// </summary>
        private static byte[] chello = new byte[] { 
            0x16, 0x03, 0x03, 0x00, 0xc7, 0x01, 0x00, 0x00, 0xc3, 0x03, 0x03, // [11]
            0x51, 0xc9, 0xaf, 0x54, 0x32, 0x4a, 0x14, 0xae, 0x24, 0x21, 0xbc, // [22]
            0x9a, 0xf2, 0x47, 0x55, 0x5a, 0x1a, 0xed, 0x00, 0x95, 0x1b, 0xb9, // [33]
            0x8c, 0x1e, 0xc5, 0xde, 0x16, 0x06, 0xad, 0x35, 0x30, 0x01, 0x00, 
            0x00, 0x58, 0x00, 0xff, 0xc0, 0x2c, 0xc0, 0x2b, 0xc0, 0x24, 0xc0, 
            0x28, 0x00, 0x3d, 0xc0, 0x26, 0xc0, 0x2a, 0x00, 0x6b, 0x00, 0x6a, 
            0xc0, 0x0a, 0xc0, 0x14, 0x00, 0x35, 0xc0, 0x05, 0xc0, 0x0f, 0x00, 
            0x39, 0x00, 0x38, 0xc0, 0x23, 0xc0, 0x27, 0x00, 0x3c, 0xc0, 0x25, 
            0xc0, 0x29, 0x00, 0x67, 0x00, 0x40, 0xc0, 0x09, 0xc0, 0x13, 0x00, 
            0x2f, 0xc0, 0x04, 0xc0, 0x0e, 0x00, 0x33, 0x00, 0x32, 0xc0, 0x07, 
            0xc0, 0x11, 0x00, 0x05, 0xc0, 0x02, 0xc0, 0x0c, 0xc0, 0x08, 0xc0, 
            0x12, 0x00, 0x0a, 0xc0, 0x03, 0xc0, 0x0d, 0x00, 0x16, 0x00, 0x13, 
            0x00, 0x04, 0x01, 0x00, 0x00, 0x42, 0x00, 0x0a, 0x00, 0x18, 0x00, 
            0x16, 0x00, 0x17, 0x00, 0x13, 0x00, 0x15, 0x00, 0x18, 0x00, 0x19, 
            0x00, 0x0f, 0x00, 0x10, 0x00, 0x11, 0x00, 0x12, 0x00, 0x14, 0x00, 
            0x16, 0x00, 0x0b, 0x00, 0x02, 0x01, 0x00, 0x00, 0x0d, 0x00, 0x1c, 
            0x00, 0x1a, 0x06, 0x03, 0x06, 0x01, 0x05, 0x03, 0x05, 0x01, 0x04, 
            0x03, 0x04, 0x01, 0x03, 0x03, 0x03, 0x01, 0x02, 0x03, 0x02, 0x01, 
            0x04, 0x02, 0x02, 0x02, 0x01, 0x01
        };

        /// <summary>
        /// simpleXIOHello is written after the SslStream handshake in probeSSL, and a decrypted
        /// reply whose first two bytes are 0x02 and 0x08 is then marked as XIO by interpretStream.
        /// </summary>
        private static Byte[] simpleXIOHello = { 0x02, 0x08, 0, 10 };


        /// <summary>
        /// ProbeInfo holds one endpoint's input and results. It is created on the caller thread,
        /// filled in by a single pool thread, and read by the caller only after that thread's event
        /// is set, which is why it has no locking.
        /// </summary>
        internal class ProbeInfo
        {
            public string Host { get; set; }
            public int Port { get; set; }
            public int TransportType { get; set; }
            public bool IsXIO { get; set; }
            public bool IsORB { get; set; }
            public bool IsHTTP { get; set; }
            public bool IsConnected { get; set; }
            public ClientProperties ClientProps { get; set; }

            /// <summary>
            /// Holds the last caught failure. checkSSL, probeSSL and EventCallback each overwrite
            /// it, and a value here can sit beside IsConnected being true when checkSSL succeeded
            /// but probeSSL failed.
            /// </summary>
            public Exception ConnectionException = null;
            public ProbeInfo(string host, int port, ClientProperties props)
            {
                Host = host;
                Port = port;
                ClientProps = props;
                // getTransportTypeString reports any value other than the two SSL constants as
                // TCP/IP, and interpretStream may add the third byte of an XIO reply to this base
                // of 20.
                TransportType = 20;       // Just assume TCP/IP
            }

            /// <summary>
            /// Only the first true flag in the order XIO, ORB, HTTP is shown. UNKNOWN appears when
            /// none is set, which also happens for a connected endpoint whose reply matched no
            /// known prefix.
            /// </summary>
            public override string ToString()
            {
                StringBuilder _sb = new StringBuilder(128);
                _sb.Append(Host).Append(':').Append(Port);
                _sb.Append(' ').Append(getTransportTypeString());
                if (IsXIO)
                {
                    _sb.Append(" XIO");
                }
                else if (IsORB)
                {
                    _sb.Append(" ORB");
                }
                else if (IsHTTP)
                {
                    _sb.Append(" HTTP");
                }
                else
                {
                    _sb.Append(" UNKNOWN");
                }
                _sb.Append(" connected=").Append(IsConnected);

                return _sb.ToString();
            }
            public string getTransportTypeString()
            {
                if (ConstantsInternal.TCPSSLSUPPORTED == TransportType)
                {
                    return "SSL-Supported";
                }
                else if (ConstantsInternal.TCPSSLREQUIRED == TransportType)
                {
                    return "SSL-Required";
                }
                else
                {
                    return "TCP/IP";
                }
            }
        }

        /// <summary>
        /// Ties one ProbeInfo to the event its caller waits on, so the pool thread can report that
        /// it has finished.
        /// </summary>
        internal class ProbeEvent
        {
            public ProbeInfo _pi;
            private ManualResetEvent _doneEvent;

            public ProbeEvent(ProbeInfo pi, ManualResetEvent doneEvent)
            {
                _pi = pi;
                _doneEvent = doneEvent;
            }

            /// <summary>
            /// Runs on a pool thread. contextData is ignored because all the probe's state lives in
            /// the fields.
            /// </summary>
            public void EventCallback(object contextData) {
                try
                {
                    if (Log.IsTraceEnabled)
                    {
                        Log.Trace("Running probe on " + _pi.Host + ":" + _pi.Port);
                    }
                    DetermineTransport.probe(_pi);
                    if (Log.IsDebugEnabled) {
                        Log.Debug("Results for probe: " + _pi);
                    }
                }
                catch (Exception e)
                {
                    Log.FirstFail("DetermineTransport.EventCallback unexpected error pinging {0}:{1} - {2}", _pi.Host, _pi.Port, e);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug("unexpected error contacting one of the provided catalog server endpoints, " + _pi.Host + ":" + _pi.Port + " - " + e);
                    }
                    // Exceptions that probe does not catch itself end up here, so none escape the
                    // pool thread, and the ProbeInfo keeps whatever flags were set before the
                    // failure.
                    _pi.ConnectionException = e;
                }
                finally
                {
                    // Set in finally so the WaitOne loop in retrieveProbeInfo cannot block forever
                    // when a probe throws.
                    _doneEvent.Set();
                }
            }
        }

        /**
         * Helper method to find one of the endpoints that successfully connects and give us some info about that endpoint.
         * 
         * @param hostPortList A list of endpoint host[:port] combinations (comma separated)
         * @param props The client properties
         * @return An instance of ProbeInfo containing data about the underlying transport, or null if no transports could be determined
         */
        public static ProbeInfo retrieveProbeInfo(string[] hostPortList, ClientProperties props)
        {
            // One event and one ProbeEvent per endpoint, sharing an index so results can be read
            // back in input order. An empty list gives empty arrays, no probes run, and the method
            // returns null.
            ManualResetEvent[] doneEvents = new ManualResetEvent[hostPortList.Length];
            ProbeEvent[] probeArr = new ProbeEvent[hostPortList.Length];

            //the callbacks for the worker threads are executed
            //in parallel to speed up the probing for multiple ips
            for (int currEndpointNumber=0; currEndpointNumber<hostPortList.Length; currEndpointNumber++)
            {
                string endpoint = hostPortList[currEndpointNumber];

                string[] hp = XioDotNetUtils.getHostPort(endpoint);
                string host = hp[0];
                // When there is no port part, or it is null, the default catalog service port is
                // used. A non-numeric port makes int.Parse throw on this thread after the earlier
                // endpoints have already been queued.
                int port = Constants.defaultCSPort;
                if (hp.Length > 1 && hp[1] != null)
                {
                    port = int.Parse(hp[1]);
                }
                else if (Log.IsTraceEnabled)
                {
                    Log.Trace("No port was provided, the default catalog service port of " +  port + " will be used instead.");
                }

                ProbeInfo pi = new ProbeInfo(host, port, props);
                doneEvents[currEndpointNumber] = new ManualResetEvent(false);
                ProbeEvent probe = new ProbeEvent(pi, doneEvents[currEndpointNumber]);
                probeArr[currEndpointNumber] = probe;

                // Every probe is queued before any wait begins, so probes overlap and the total
                // wait is about that of the slowest probe rather than the sum of all of them.
                ThreadPool.QueueUserWorkItem(new WaitCallback(probe.EventCallback));
            }

            //wait until all worker threads are finished
            foreach (ManualResetEvent doneEvent in doneEvents)
            {
                // WaitOne has no timeout, so each wait lasts as long as that probe's connect
                // attempt and its configured read timeout allow.
                doneEvent.WaitOne();
            }

            // Results are scanned in input order, not completion order, so the first connected
            // endpoint in the list wins even if a later one finished sooner. An ORB or HTTP reply
            // from that endpoint throws even when a later endpoint answered as XIO.
            foreach (ProbeEvent pe in probeArr)
            {
                if (pe._pi != null)
                {
                    if (!pe._pi.IsConnected)
                    {
                        if (Log.IsTraceEnabled)
                        {
                            Log.Trace("Did not connect on {0}:{1}", pe._pi.Host, pe._pi.Port);
                        }
                    }
                    else
                    {
                        string hostport = pe._pi.Host + ":" + pe._pi.Port;
                        if (pe._pi.IsORB)
                        {
                            if (Log.IsTraceEnabled)
                            {
                                Log.Trace("Throwing MixedTransportException. Remote is ORB, local is XIO");
                            }
                            throw new MixedTransportException(
                                Messages.getMsg("MIXED_TRANSPORT", hostport, "ORB", "eXtremeIO"));
                        }
                        else if (pe._pi.IsHTTP)
                        {
                            string msg = Messages.getMsg("HTTP_TRANSPORT_CWOBJ0203", hostport, "eXtremeIO");
                            Log.Error(msg);
                            throw new GridException(msg);
                        }
                        // A connected endpoint is returned even when no protocol flag is set,
                        // because only ORB and HTTP replies are rejected.
                        return pe._pi;
                    }
                }
            }
            // Reached when the list is empty or no endpoint connected. The per-endpoint
            // ConnectionException values are not passed back to the caller.
            return null;
        }

        /**
         * Quickly check to see if the endpoint supports SSL on the same host:port
         * as the Xio native transport.
         * 
         * @param pi The probe information
         */
        public static void checkSSL(ProbeInfo pi)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("Testing for SSL enabled port, {0}:{1}", pi.Host, pi.Port);
            }
            TcpClient sock = null;
            NetworkStream outS = null;
            try
            {
                // The TcpClient constructor connects at once, so a refused or unresolvable host
                // throws SocketException here and IsConnected stays false.
                sock = new TcpClient(pi.Host, pi.Port);
                if (Log.IsTraceEnabled)
                {
                    Log.Trace("Connected, local=" + (IPEndPoint)sock.Client.LocalEndPoint);
                }
                // SendTimeout bounds the write of chello and ReadTimeout bounds the read in
                // interpretStream. A timed-out read surfaces as IOException and is recorded below
                // without marking the probe connected.
                sock.SendTimeout = pi.ClientProps.TransportProbeSocketSendTimeout;

                // Issue the TLS handshake
                outS = sock.GetStream();
                outS.ReadTimeout = pi.ClientProps.TransportProbeStreamReadTimeout;

                outS.Write(chello, 0, chello.Length);
                outS.Flush();
                interpretStream(pi, outS);
                // Reached when the write and the read both return without an exception, even if
                // interpretStream matched no prefix.
                pi.IsConnected = true;
            }
            catch (SocketException e)
            {
                if (Log.IsTraceEnabled)
                {
                    Log.Trace("checkSSL: unexpected: {0} '{1}'", e.GetType(), e.Message);
                }
                pi.ConnectionException = e;
            }
            catch (IOException e)
            {
                if (Log.IsTraceEnabled)
                {
                    Log.Trace("checkSSL: unexpected: {0} '{1}'", e.GetType(), e.Message);
                }
                pi.ConnectionException = e;
            }
            finally
            {
                if (outS != null)
                {
                    outS.Close();
                }
                if (sock != null && sock.Connected)
                {
                    sock.Close();
                }
            }
        }
		
        /// <summary>
        /// The full SSL probe runs only when the plain probe connected and its reply began with
        /// 0x16 0x03, the case that sets TCPSSLSUPPORTED. Otherwise the plain result stands.
        /// </summary>
        public static void probe(ProbeInfo pi)
        {
            checkSSL(pi);
            if (pi.IsConnected && ConstantsInternal.TCPSSLSUPPORTED == pi.TransportType)
            {
                probeSSL(pi);
            }
        }
        /// <summary>
        /// Reads and discards data until Read returns 0 at end of stream. An IOException, such as a
        /// read timeout, also ends the drain silently.
        /// </summary>
        private static void readFully(Stream s)
        {
            byte[] buffer = new byte[1024];
            try
            {
                do
                {
                } while (s.Read(buffer, 0, buffer.Length) != 0);
            }
            catch (IOException)
            {
                //Ignore since we are just trying to read to a FIN message
            }
        }

        /// <summary>
        /// Makes a single Read of at most four bytes, so a reply split across packets can arrive
        /// short and only the shorter-length checks can match. The checks run in order and the
        /// first match wins. For example, a reply of 0x02 0x08 0x00 sets IsXIO and leaves
        /// TransportType at 20, while four bytes spelling GIOP set only IsORB.
        /// </summary>
        private static void interpretStream(ProbeInfo pi, Stream s)
        {
            Byte[] bytes = new Byte[4];
            int count = s.Read(bytes, 0, bytes.Length);

            if (Log.IsTraceEnabled)
            {
                Log.Trace("Received {0} bytes: {1} {2} {3} {4}", count, 
                    ((count >= 1) ? bytes[0].ToString() : ""),
                    ((count >= 2) ? bytes[1].ToString() : ""),
                    ((count >= 3) ? bytes[2].ToString() : ""),
                    ((count >= 4) ? bytes[3].ToString() : ""));
            }

            if (0 == count) {
				// A FIN was received and nothing else
                pi.IsXIO = true;
            } else if (2 <= count && bytes[0] == 0x16 && bytes[1] == 0x03) {
                // TLS handshake record
                pi.TransportType = ConstantsInternal.TCPSSLSUPPORTED;
            } else if (4 <= count && bytes[0] == 'G' && bytes[1] == 'I' && bytes[2] == 'O' && bytes[3] == 'P') {
                pi.IsORB = true;
            } else if (4 <= count && bytes[0] == 'H' && bytes[1] == 'T' && bytes[2] == 'T' && bytes[3] == 'P') {
                pi.IsHTTP = true;
            } else if (3 <= count && bytes[0] == 0x02 && bytes[1] == 0x08) {
                pi.IsXIO = true;
                // The third reply byte is added to the base of 20, so a third byte of 0 leaves the
                // plain value. Any byte after the third is ignored.
                pi.TransportType = 20 + bytes[2];
            }
        }
        /// <summary>
        /// Opens a second connection instead of reusing the one from checkSSL, wraps it in an
        /// SslStream, and after authentication sends simpleXIOHello so interpretStream can sort the
        /// decrypted reply. It never changes IsConnected, which stays true from checkSSL.
        /// </summary>
        private static void probeSSL(ProbeInfo pi)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("Probing over full SSL connection");
            }
            TcpClient sock = null;
            try
            {
                sock = new TcpClient(pi.Host, pi.Port);
                if (Log.IsTraceEnabled) {
                    Log.Trace("Connected, local=" + (IPEndPoint)sock.Client.LocalEndPoint);
                }
                sock.SendTimeout = pi.ClientProps.TransportProbeSocketSendTimeout;

                // Issue the TLS handshake
                SslStream outS = new SslStream(sock.GetStream(), false, // don't leave open
                    new RemoteCertificateValidationCallback(TrustAllCertificates), null);
                outS.ReadTimeout = pi.ClientProps.TransportProbeStreamReadTimeout;
				
                // Uses the protocol from ClientProps, no client certificates and no revocation
                // check. A failed handshake throws AuthenticationException, which only records the
                // error and leaves TransportType at TCPSSLSUPPORTED.
                outS.AuthenticateAsClient(pi.Host, null, pi.ClientProps.Protocol, false);
                if (Log.IsTraceEnabled) {
                    Log.Trace("SSL Authenticated: protocol=" + outS.SslProtocol);
                }
                outS.Write(simpleXIOHello, 0, simpleXIOHello.Length);
                outS.Flush();
                interpretStream(pi, outS);
                
                // Drains the stream until the server closes its side, before Close is called.
                readFully(outS);
                outS.Close();
            }
            catch (SocketException e)
            {
                if (Log.IsTraceEnabled)
                {
                    Log.Trace("probeSSL: unexpected: {0} '{1}'", e.GetType(), e.Message);
                }
                pi.ConnectionException = e;
            }
            catch (AuthenticationException e)
            {
                if (Log.IsTraceEnabled)
                {
                    Log.Trace("probeSSL: unexpected: {0} '{1}'", e.GetType(), e.Message);
                }
                pi.ConnectionException = e;
            }
            catch (IOException e)
            {
                /* If we catch an IO exception, the connection was broken because
                 * the handshake has been compeleted and we closed the connection.
                 * This means that we did connect to the XIO SSL port.
                 */
                pi.IsXIO = true;
                if (Log.IsTraceEnabled)
                {
                    Log.Trace("probeSSL: unexpected: {0} '{1}'", e.GetType(), e.Message);
                }
            }
            finally
            {
                if (sock != null && sock.Connected)
                {
                    sock.Close();
                }
            }
        }

        /// <summary>
        /// A generic certificate validation callback method to allow the client to connect to server that is 
        /// using self-signed or dev certificates. This is not intended to be used for production.   Users should 
        /// write their own validation (e.g. ClientBase.InsertUserRegistrySSLCertificate)
        /// </summary>
        internal static bool TrustAllCertificates(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }
    }
}
