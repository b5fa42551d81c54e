using IBM.Ws.Caching;
using IBM.Ws.Caching.Logging;
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This is a wrapper class that can handle secure communication
    /// </summary>
    class XIOServiceMessageHandler
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIOServiceMessageHandler");

        private ClientSecurityContext context; // can be null when security is not enabled
        private ClientProperties props; // can be null when there are no client properties.

        private XIOSSLConfig sslConfig;

        internal XIOServiceMessageHandler(ClientSecurityContext csc, ClientProperties properties)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("<init> {0}", csc);

            this.props = properties;
            // Security state is kept only when security is enabled. Otherwise context and
            // sslConfig stay null.
            if (csc != null && csc.isSecurityEnabled())
            {
                this.context = csc;
                if (properties == null)
                {
                    // With no explicit properties, the handler takes them from the security
                    // configuration.
                    this.props = csc.getCsConfig().getClientProperties();
                }

                sslConfig = new XIOSSLConfig(this.props);


            }

            if (logger.IsExitEnabled)
                logger.Exit("<init> " + this);
        }

        public MessageInfo createMessageInfo(IMessage m)
        {
            MessageInfo info = MessageInfoFactory.GetInstance().CreateMessageInfo(m);

            if (context != null)
            {
                info.SetClientSecurityContext(context);

                ((MessageInfoImpl)info).setSSLConfig(sslConfig);

            }

            if (props != null)
            {
                // XioTimeout is in seconds and MessageInfo takes milliseconds. Example: 30 becomes
                // 30000.
                info.SetTimeout(props.XioTimeout * 1000);
            }

            return info;

        }
        /// <summary>
        /// Same setup as the other overload, but no message is attached yet.
        /// </summary>
        public MessageInfo createMessageInfo()
        {
            MessageInfo info = MessageInfoFactory.GetInstance().CreateMessageInfo();

            if (context != null)
            {
                info.SetClientSecurityContext(context);

                ((MessageInfoImpl)info).setSSLConfig(sslConfig);

            }

            if (props != null)
            {
                info.SetTimeout(props.XioTimeout * 1000);
            }

            return info;

        }
        /// <summary>
        /// This method blocks until the message is returned.
        /// The responseMsg is updated with the response message to the request when it is returned.
        /// </summary>
        /// <param name="f">The future object holding the response message.</param>
        /// <returns>The message returned by the future, could be null if the future was called with no timeout.</returns>
        public IMessage getMessage(Future f)
        {
            // Get blocks until the future completes.
            MessageInfo info = f.Get();
            IMessage retVal = info.GetMessage();

            ClientSecurityContext updatedCsc = info.GetClientSecurityContext();

            // The SSO token from the reply replaces the one held here. This dereferences context,
            // so it assumes security was enabled when the handler was built.
            if (updatedCsc != null && updatedCsc.isSSOEnabled())
            {
                context.setSSOToken(updatedCsc.getSSOToken());
            }
            return retVal;
        }

        public ClientSecurityContext getClientSecurityContext()
        {
            return this.context;
        }


        public override string ToString()
        {
            return GetType().Name + '@' + GetHashCode();
        }
    }
}
