/*
 * Gives Smack one TLS context, built once in the constructor around the given trust manager, so
 * server certificates are judged by that trust manager; every createSslContext call returns the
 * same instance.
 */
using java.security;
using javax.net.ssl;
using org.jivesoftware.smack.util;

namespace CYTEREN.Domain.Services.Chat
{
    public class CustomSslContextFactory : SslContextFactory
    {
        private readonly javax.net.ssl.SSLContext _sslContext;

        public CustomSslContextFactory(TrustManager trustManager)
        {
            _sslContext = javax.net.ssl.SSLContext.getInstance("TLS");
            _sslContext.init(null, [trustManager], new SecureRandom());
        }

        public javax.net.ssl.SSLContext createSslContext()
        {
            return _sslContext;
        }
    }
}
