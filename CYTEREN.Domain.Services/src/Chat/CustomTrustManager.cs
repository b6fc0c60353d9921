/*
 * Java X.509 trust manager that passes server certificate chains and the auth type to the
 * certificate validation service and throws CertificateException when the service rejects the
 * chain, which makes the TLS handshake fail. checkClientTrusted does nothing, and
 * getAcceptedIssuers returns null.
 */
using java.security.cert;
using javax.net.ssl;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Chat
{
    public class CustomTrustManager : X509TrustManager
    {
        private readonly ICertificateValidationService _certificateValidationService;

        public CustomTrustManager(ICertificateValidationService certificateValidationService)
        {
            _certificateValidationService = certificateValidationService;
        }

        public void checkClientTrusted(X509Certificate[] chain, string authType)
        {
        }

        public void checkServerTrusted(X509Certificate[] chain, string authType)
        {
            if (_certificateValidationService.JavaCertValidate(chain, authType))
            {
                return;
            }

            throw new CertificateException();
        }

        public X509Certificate[] getAcceptedIssuers()
        {
            return null;
        }
    }
}
