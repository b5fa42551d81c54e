/*
 * Checks that a TLS connection succeeds only when the client's publicKeyFile matches the server's
 * certificate. MakeCertificate calls openssl to make a self-signed key pair, a PFX for the server
 * and a DER .cer for the client. Two servers share the first certificate. The client connects to
 * one with the matching .cer and to the other with an unrelated certificate's .cer, expecting an
 * AuthenticationException somewhere in the cause chain. The finally block stops both servers and
 * shuts down the connection controller factory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Stubs;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class TlsTests
    {
        /// <summary>A self-signed certificate made with openssl: the server's PFX (legacy PBE, which Mono reads) and its .cer.</summary>
        static string MakeCertificate(string name)
        {
            // The returned base path has .key, .pem, .pfx and .cer appended by the callers.
            string b = Path.Combine(TestLog.Dir, name);
            // -nodes leaves the private key unencrypted so the next step can read it. CN=localhost
            // names the host, and the certificate is valid for 2 days.
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -keyout " + b + ".key -out " + b + ".pem");
            OpenSsl("pkcs12 -export -in " + b + ".pem -inkey " + b + ".key -out " + b + ".pfx -passout pass:pw"
                    + " -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            // DER output gives the .cer that the client's publicKeyFile property points at.
            OpenSsl("x509 -in " + b + ".pem -outform der -out " + b + ".cer");
            return b;
        }

        static void OpenSsl(string args)
        {
            // UseShellExecute must be false to redirect stderr.
            Process p = Process.Start(new ProcessStartInfo("openssl", args) { UseShellExecute = false, RedirectStandardError = true });
            // Reading stderr to the end before WaitForExit keeps openssl from blocking on a full
            // pipe.
            p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        [Fact]
        public void ClientConnectsOverTlsOnlyWithTheMatchingPublicKeyFile()
        {
            string server = MakeCertificate("server"), other = MakeCertificate("other");
            GridServerStandIn s = new GridServerStandIn(new GridServerOptions { Certificate = server + ".pfx", CertificatePassword = "pw", Domain = "TlsDomain" });
            // A second server in its own domain gives the failing connect a separate target from
            // the one already connected.
            GridServerStandIn s2 = new GridServerStandIn(new GridServerOptions { Certificate = server + ".pfx", CertificatePassword = "pw", Domain = "TlsDomain2" });
            s.Start();
            s2.Start();
            try
            {
                string[] tls = { "logPruningEnabled=false", "securityEnabled=true", "transportType=SSL-Required", "protocol=Tls12",
                    "credentialAuthentication=Never" };
                IGrid grid = SecurityTests.Open(s, tls.Concat(new[] { "publicKeyFile=" + server + ".cer" }).ToArray());
                IGridMapPessimisticAutoTx<string, string> map = grid.GetGridMapPessimisticAutoTx<string, string>("Map1");
                map.Put("k", "v");
                Assert.Equal("v", map.Get("k"));
                // The other certificate's .cer does not match the server's key, so the handshake
                // is expected to fail.
                Exception e = Record.Exception(() => SecurityTests.Open(s2, tls.Concat(new[] { "publicKeyFile=" + other + ".cer" }).ToArray()));
                Assert.IsType<ConnectException>(e);
                while (e != null && !(e is System.Security.Authentication.AuthenticationException)) e = e.InnerException;
                Assert.NotNull(e);
            }
            finally
            {
                s.Stop();
                s2.Stop();
                // The first Connect's properties stay the process's transport default: let later clients start afresh.
                IBM.Ws.Caching.Xio.XIOConnectionControllerFactory.Shutdown();
            }
        }
    }
}
