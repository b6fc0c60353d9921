using System.Security.Cryptography.X509Certificates;
using Microsoft.Web.WebView2.Core;

namespace CYTEREN.Domain.Services.Common;

/// <summary>
/// One validation hook for each TLS stack the client uses: WebView2, .NET, Java through IKVM, and
/// SIP.
/// </summary>
public interface ICertificateValidationService
{
    public bool WebViewCertValidate(CoreWebView2ServerCertificateErrorDetectedEventArgs eventArgs);

    /// <summary>
    /// Matches the signature of the .NET RemoteCertificateValidationCallback.
    /// </summary>
    public bool RestCertValidate(object sender, X509Certificate certificate, X509Chain chain, global::System.Net.Security.SslPolicyErrors sslPolicyErrors);

    /// <summary>
    /// The chain arrives as a Java certificate array.
    /// </summary>
    public bool JavaCertValidate(java.security.cert.X509Certificate[] chain, string authType);

    /// <summary>
    /// Checks the leaf of the chain against the host name the connection was opened with.
    /// </summary>
    public bool JavaHostnameValidate(java.security.cert.X509Certificate[] chain, string host);

    public bool SipCertValidate(string rawPem, string host);
}
