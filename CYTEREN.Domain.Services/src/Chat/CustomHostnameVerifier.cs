/*
 * Hostname check for Java TLS sessions: takes the peer's certificate chain from the session, keeps
 * only the X.509 certificates, and leaves the match against the hostname to the certificate
 * validation service.
 */
using CYTEREN.Domain.Services.Common;
using java.security.cert;
using javax.net.ssl;

namespace CYTEREN.Domain.Services.Chat;

public class CustomHostnameVerifier : HostnameVerifier
{
    private readonly ICertificateValidationService _certificateValidationService;

    public CustomHostnameVerifier(ICertificateValidationService certificateValidationService)
    {
        _certificateValidationService = certificateValidationService;
    }

    public bool verify(string hostname, SSLSession session)
    {
        return _certificateValidationService.JavaHostnameValidate(session.getPeerCertificates().OfType<X509Certificate>().ToArray(), hostname);
    }
}
