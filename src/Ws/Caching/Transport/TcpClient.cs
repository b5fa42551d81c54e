/*
 * Opens and manages one socket connection to a remote cache server, either blocking or
 * asynchronously with a timer-enforced connect timeout, then applies the configured I/O timeouts,
 * disables Nagle and, for non-TCP transport types, performs an SSL client handshake before
 * exposing the stream as a TcpClientStream. On the async path, Connect(callback) starts
 * BeginConnect and a one-shot timer, and ConnectComplete and ConnectTimeout race under lock(this)
 * to clear connectActive; a timeout closes the socket, so the pending EndConnect fails and is
 * reported as a timed-out SocketException. The returned TransportResult carries the outcome in
 * AsyncState: this client on success, an exception on failure. Release hands the connection back
 * to the factory, while Close shuts the stream and socket.
 */
using System;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;

using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.Transport
{

    internal class TcpClient
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "TcpClient");

        private ConnectionFactory Factory;
        private System.Net.Sockets.TcpClient Client;

        /// <summary>
        /// The callback, timer and connectActive are shared by the async connect path;
        /// connectActive is only changed under lock(this) and is true from BeginConnect until
        /// completion or timeout claims the attempt.
        /// </summary>
        private AsyncCallback connectCallback = null;
        private Timer connectTimer = null;
        private bool connectActive = false;

        private SSLCallback sslCallback = null;



        internal string Host
        {
            get { return RemoteEndPoint.Host; }
            // The setter ignores its value; Host and Port always come from RemoteEndPoint.
            private set { }
        }

        internal int Port
        {
            get { return RemoteEndPoint.Port; }
            private set { }
        }

        /// <summary>
        /// Reports false before any Connect call, since Client is still null then.
        /// </summary>
        internal bool Connected
        {
            get
            {
                if (Client == null) return false;
                return Client.Connected;
            }
            private set { }
        }


        /// <summary>
        /// Only stores its arguments; no socket exists until one of the Connect methods runs.
        /// </summary>
        internal TcpClient(ConnectionFactory creator, XIOTargetServer endPoint, PooledLockEntry lockEntry , SSLCallback sslcb)
        {
            Factory = creator;
            RemoteEndPoint = endPoint;
            connectionPoolEntryReference = lockEntry;
            sslCallback = sslcb;
        }

        internal IAsyncResult Connect(AsyncCallback callback)
        {
            if (logger.IsTraceEnabled) logger.Trace("Connecting async {0}", this);

            // Only a live connection blocks reconnecting; a disconnected Client is simply replaced
            // by a new socket.
            if (Connected) throw new InvalidOperationException("Already connected");

            IPAddress endPoint = RemoteEndPoint.Address;
            Client = new System.Net.Sockets.TcpClient(endPoint.AddressFamily);

            connectCallback = callback;
            connectActive = true;


            TransportResult ca = new TransportResult();
            // ca is passed as the state so ConnectComplete can recover the same result object that
            // is returned to the caller.
            IAsyncResult result = Client.BeginConnect(endPoint, Port, ConnectComplete, ca);

            // When the connect finishes synchronously, errors from EndConnect or FinishConnect
            // propagate out of this method, and callback is not invoked because ConnectComplete
            // returns early for such results, so the caller must check ca.CompletedSynchronously.
            if (result.CompletedSynchronously)
            {
                if (logger.IsTraceEnabled) logger.Trace("Connect finished immediately");

                connectActive = false;

                Client.EndConnect(result);
                FinishConnect();

                ca.AsyncState = this;
                ca.CompletedSynchronously = true;

            }
            else
            {
                lock (this)
                {
                    // ConnectComplete may already have run on another thread before this point; in
                    // that case connectActive is false and no timer is started.
                    if (connectActive)
                    {
                        int connectTimeout = Factory.Config.XioTimeout;
                        if (logger.IsTraceEnabled) logger.Trace("Starting a timeout of " + connectTimeout);

                        // The setting is in seconds and fires once (period Infinite): for example,
                        // an XioTimeout of 30 gives a 30000 ms timer.
                        connectTimer = new Timer(ConnectTimeout, ca, connectTimeout * 1000, Timeout.Infinite);
                    }
                }
            }
            return ca;
        }

        internal void ConnectComplete(IAsyncResult result)
        {
            // Synchronous completion is finished inside Connect itself, so it must not be finished
            // twice here.
            if (result.CompletedSynchronously) return;

            if (logger.IsTraceEnabled) logger.Trace("Async connect has finished; {0}, {1}", this, result.AsyncState);

            // If this completion wins the race it cancels the timer; if the timeout won,
            // connectActive is already false and the socket has been closed.
            lock (this)
            {
                if (connectActive)
                {
                    connectActive = false;
                    if (connectTimer != null)
                    {
                        connectTimer.Dispose();
                        connectTimer = null;
                    }
                }
            }

            TransportResult ca = (TransportResult)result.AsyncState;
            try
            {
                Client.EndConnect(result);
                FinishConnect();

                ca.AsyncState = this;
            }
            catch (ObjectDisposedException)
            {
                // EndConnect throws ObjectDisposedException after ConnectTimeout has closed the
                // client, so this case is reported as SocketError.TimedOut.
                if (logger.IsDebugEnabled) logger.Debug("Connect failed due to a timeout");

                ca.AsyncState = new SocketException((int)(SocketError.TimedOut));
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled) logger.Debug("Connect failed, {0} '{1}'", ex.GetType(), ex.Message);

                ca.AsyncState = ex;
            }

            // Reached on every asynchronous outcome, with AsyncState holding either this client or
            // the failure.
            connectCallback(ca);
        }

        /// <summary>
        /// Timer callback; it does nothing if completion already claimed the attempt, otherwise it
        /// closes the socket to abort the pending BeginConnect.
        /// </summary>
        internal void ConnectTimeout(object state)
        {
            lock (this)
            {
                if (!connectActive) return;

                connectActive = false;

                if (logger.IsDebugEnabled) logger.Debug("Connection attempt has timed out, closing {0}", this);

                if (Client != null) Client.Close();
            }
        }

        /// <summary>
        /// Blocking variant that does not use XioTimeout; any connect or handshake failure
        /// propagates to the caller.
        /// </summary>
        internal void Connect()
        {
            if (logger.IsTraceEnabled) logger.Trace("Connecting {0}", this);

            if (Connected) throw new InvalidOperationException("Already connected");

            IPAddress endPoint = RemoteEndPoint.Address;
            Client = new System.Net.Sockets.TcpClient(endPoint.AddressFamily);

            Client.Connect(endPoint, Port);
            FinishConnect();
        }

        /// <summary>
        /// Runs on both connect paths once the socket is connected, and builds Stream from the
        /// connected socket.
        /// </summary>
        private void FinishConnect()
        {
            ClientProperties properties = Factory.Config;

            // Settings are in seconds and converted to milliseconds; the setters clamp negative
            // values to 0, which Socket treats as no timeout.
            ReadTimeout = properties.XioReadTimeout * 1000;
            WriteTimeout = properties.XioWriteTimeout * 1000;
            // Disables Nagle's algorithm so small writes are sent without coalescing delay.
            Client.NoDelay = true;

            System.IO.Stream underlyingStream = (System.IO.Stream) Client.GetStream();

            // Any transport type other than plain TCP is wrapped in SSL.
            if (TransportType.TCP != RemoteEndPoint.transportType)
            {
               if (logger.IsTraceEnabled) if ( sslCallback == null ) logger.Trace("FinishConnect: sslcallback is NULL !");

               // leaveInnerStreamOpen is false, so closing the SslStream also closes the network
               // stream; without an sslCallback, both callbacks are null and default certificate
               // validation applies.
               SslStream sslStream = new SslStream(underlyingStream, false, sslCallback == null?null: new RemoteCertificateValidationCallback(sslCallback.ValidateServerCertificate), sslCallback == null ? null: new LocalCertificateSelectionCallback(sslCallback.LocalCertificateSelection));
               // Blocking handshake using Host as the target name, no client certificate
               // collection, the configured protocol and no revocation check; a failure throws out
               // of FinishConnect.
               sslStream.AuthenticateAsClient(Host, null, properties.Protocol, false);

               if (logger.IsTraceEnabled)
               {
                  logger.Trace("Negotiated SSL Protocol: '{0}'", sslStream.SslProtocol);
                  logger.Trace("Authentication success: {0}  Mutual authentication: {1}", sslStream.IsAuthenticated, sslStream.IsMutuallyAuthenticated);
                  logger.Trace("Signed: {0}  Encrypted: {1}", sslStream.IsSigned, sslStream.IsEncrypted);

                  logger.Trace("Cipher algorithm: '{0}', strength: '{1}'", sslStream.CipherAlgorithm, sslStream.CipherStrength);
                  logger.Trace("Hash algorithm: '{0}', strength: '{1}'", sslStream.HashAlgorithm, sslStream.HashStrength);
                  logger.Trace("Key exchange algorithm: '{0}', strength '{1}'", sslStream.KeyExchangeAlgorithm, sslStream.KeyExchangeStrength);

      	          X509Certificate serverCert = sslStream.RemoteCertificate;
                  if (serverCert != null)
                  {
	                  logger.Trace("Remote certificate subject: '{0}'", serverCert.Subject);
	                  logger.Trace("Remote certificate format: '{0}'", serverCert.GetFormat());
	                  logger.Trace("Remote certificate key alg: '{0}'", serverCert.GetKeyAlgorithm());
	                  logger.Trace("Remote certificate key alg parms: '{0}'", serverCert.GetKeyAlgorithmParametersString());
	                  logger.Trace("Remote certificate effective date: '{0}'", serverCert.GetEffectiveDateString());
	                  logger.Trace("Remote certificate expiration date: '{0}'", serverCert.GetExpirationDateString());
                  }
               }

               // From here on, all reads and writes go through the encrypted stream.
               underlyingStream = sslStream;

            }


            Stream = new TcpClientStream(this, underlyingStream);

        }

        internal int ReadTimeout
        {
            get { return Client.Client.ReceiveTimeout; }
            set
            {
                // Negative values become 0, for example -5 becomes 0, because Socket rejects
                // timeouts below 0 other than -1.
                int val = Math.Max(0, value);

                if (logger.IsTraceEnabled) logger.Trace("Setting read timeout to {0}", val);

                Client.Client.ReceiveTimeout = val;
            }
        }

        internal int WriteTimeout
        {
            get { return Client.Client.SendTimeout; }
            set
            {
                int val = Math.Max(0, value);

                if (logger.IsTraceEnabled) logger.Trace("Setting write timeout to {0}", val);

                Client.Client.SendTimeout = val;
            }
        }

        internal bool Released = false;

        internal bool ShouldClose = false;

        /// <summary>
        /// Hands the connection back to the factory without closing it.
        /// </summary>
        internal void Release()
        {
            if (logger.IsTraceEnabled) logger.Trace("Releasing {0}", this);
            Factory.Release(this);
        }

        internal void Close()
        {
            if (logger.IsTraceEnabled) logger.Trace("Closing {0}", this);

            // When the socket reports it is not connected, the method returns without closing
            // Stream.
            if (!Connected)
            {
                if (logger.IsTraceEnabled) logger.Trace("Connection already closed");
                return;
            }

            // The stream is closed first, then the socket itself.
            if (Stream != null) Stream.Close();
            Client.Close();
        }



        /// <summary>
        /// Produces "[Client &lt;local endpoint&gt;/&lt;remote&gt;]" when connected, or "[Client
        /// null/&lt;remote&gt;]" otherwise.
        /// </summary>
        public override string ToString()
        {
            StringBuilder rc = new StringBuilder();

            if (Connected)
            {
                rc.Append("[Client ");
                rc.Append(((IPEndPoint)Client.Client.LocalEndPoint));
                rc.Append('/');
            }
            else rc.Append("[Client null/");
            rc.Append(RemoteEndPoint);
            rc.Append(']');

            return rc.ToString();
        }

        /// <summary>
        /// Set by the constructor; supplies the address, port, host name and transport type used
        /// when connecting.
        /// </summary>
        internal XIOTargetServer RemoteEndPoint;
        internal TcpClientStream Stream;

        internal PooledLockEntry connectionPoolEntryReference;
    }
}
