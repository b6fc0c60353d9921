/*
 * Decides whether a server certificate from a WebView, a REST client, an XMPP connection or a SIP
 * connection is accepted. The public entry points convert their certificate form into an
 * X509Certificate2 and pass it to Validate with a host and a source label used only in log text. A
 * failed conversion is logged and yields null, which Validate rejects. Validate checks the chain,
 * then the hostname when one is given, and the trustAny flag turns each of those failures into a
 * logged acceptance. Hashes of certificates already seen are kept so that repeat checks log at
 * Trace instead of Info or Warn.
 */
using System.Security.Cryptography.X509Certificates;
using Microsoft.Web.WebView2.Core;
using NLog;
using SolvaRia.Utils.Utils;
using X509Certificate = java.security.cert.X509Certificate;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace CYTEREN.Domain.Services.Common;

public class CertificateValidationService : ICertificateValidationService
{
  /// <summary>
  /// When true, chain and hostname failures are logged and accepted instead of rejected; in this
  /// class it is set only in the constructor.
  /// </summary>
  private bool _trustAny;
  private readonly Logger _logger;
  /// <summary>
  /// Grows for the service's lifetime, because a hash is added after every Validate call on a
  /// non-null certificate, whatever the outcome.
  /// </summary>
  private readonly HashSet<string> _handledCertificateHashStrings;

  public CertificateValidationService(bool trustAny)
  {
    _trustAny = trustAny;
    _logger = NLogConfigurator.GetLogger4CurrentClass();
    _handledCertificateHashStrings = new HashSet<string>();
  }

  /// <summary>
  /// see https://learn.microsoft.com/en-us/microsoft-edge/webview2/reference/dotnet/microsoft_web_webview2_core/corewebview2#-corewebview2serversslerrordetected
  /// </summary>
  /// <param name="eventArgs">Event arguments for the ServerCertificate</param>
  public bool WebViewCertValidate(CoreWebView2ServerCertificateErrorDetectedEventArgs eventArgs)
  {
    using var converted = Convert(eventArgs.ServerCertificate!);
    // Only the host part of the request URI is matched, so the port and path play no part in the
    // check.
    return Validate(converted, new Uri(eventArgs.RequestUri).Host, "webview");
  }

  public bool RestCertValidate(object sender, global::System.Security.Cryptography.X509Certificates.X509Certificate? certificate, X509Chain? chain, global::System.Net.Security.SslPolicyErrors sslPolicyErrors)
  {
    // Platform policy errors reject the certificate outright unless trustAny is set; an empty host
    // is passed below, so REST checks never compare host names.
    if (!_trustAny && sslPolicyErrors != global::System.Net.Security.SslPolicyErrors.None)
    {
      _logger.Error($"Rejected cert (rest): {sslPolicyErrors}");
      return false;
    }

    using var converted = Convert(certificate!);
    return Validate(converted, string.Empty, "rest");
  }

  public bool JavaCertValidate(X509Certificate[] chain, string authType)
  {
    // Only the first certificate of the chain is checked and no host is given, so no hostname
    // comparison happens; authType is used only in the log.
    if (JavaHostnameValidate(chain, string.Empty))
      return true;

    _logger.Error("Cert not validated for auth type " + authType);
    return false;
  }

  public bool JavaHostnameValidate(X509Certificate[] chain, string host)
  {
    // Null or empty chains are rejected before chain[0] is indexed.
    if (chain is not { Length: > 0 })
      return false;

    using var converted = Convert(chain[0]);
    return Validate(converted, host, "xmpp");
  }

  public bool SipCertValidate(string? rawPem, string host)
  {
    using var converted = Convert(rawPem!);
    return Validate(converted, host, "sip");
  }

  private X509Certificate2? Convert(CoreWebView2Certificate coreWebView2Certificate)
  {
    try
    {
      return coreWebView2Certificate.ToX509Certificate2();
    }
    catch (Exception exception)
    {
      _logger.Error(exception, "Could not convert CoreWebView2Certificate to X509Certificate2");
      return null;
    }
  }

  private X509Certificate2? Convert(global::System.Security.Cryptography.X509Certificates.X509Certificate certificate)
  {
    try
    {
      return new X509Certificate2(certificate);
    }
    catch (Exception exception)
    {
      _logger.Error(exception, "Could not convert X509Certificate to X509Certificate2");
      return null;
    }
  }

  private X509Certificate2? Convert(string rawPem)
  {
    try
    {
      return X509Certificate2.CreateFromPem(rawPem);
    }
    catch (Exception exception)
    {
      _logger.Error(exception, "Could not convert raw PEM to X509Certificate2: " + rawPem);
      return null;
    }
  }

  private X509Certificate2? Convert(X509Certificate certificate)
  {
    try
    {
      // Passes the Java certificate to .NET through its encoded bytes.
      return new X509Certificate2(certificate.getEncoded());
    }
    catch (Exception exception)
    {
      _logger.Error(exception, "Could not convert java.security.cert.X509Certificate to X509Certificate2");
      return null;
    }
  }

  private bool Validate(X509Certificate2? certificate, string uri, string source)
  {
    if (certificate == null)
    {
      _logger.Error("No certificate");
      return false;
    }

    try
    {
      // Example: the first time a certificate is validated, detail lines log at Info and failures
      // at Warn; every later check of the same certificate hash logs both at Trace.
      var isHandled = _handledCertificateHashStrings.Contains(certificate.GetCertHashString());
      var levelDetail = isHandled ? LogLevel.Trace : LogLevel.Info;
      var levelError = isHandled ? LogLevel.Trace : LogLevel.Warn;
      var details =
        $"\r\n  Version    : v{certificate.Version} " +
        $"\r\n  Serial     : {certificate.GetSerialNumberString()}" +
        $"\r\n  Subject    : {certificate.Subject}" +
        $"\r\n  Issuer     : {certificate.Issuer}" +
        $"\r\n  Valid from : {certificate.GetEffectiveDateString()}" +
        $"\r\n  Valid to   : {certificate.GetExpirationDateString()}" +
        $"\r\n  Hash       : {certificate.GetCertHashString()}" +
        "\r\n  ";
      // A chain failure rejects the certificate unless trustAny is set, in which case it is only
      // logged.
      if (!certificate.Verify())
      {
        if (!_trustAny)
        {
          _logger.Error($"Rejected invalid cert ({source}): {details}");
          return false;
        }

        _logger.Log(levelError, $"Failed validiation for certificate ({source}): {details}");
        // Once the chain check has failed, the later acceptance messages are logged at the failure
        // level too.
        levelDetail = levelError;
      }
      else
      {
        _logger.Log(levelDetail, $"Verified certificate ({source}): {details}");
      }

      // An empty host, as from the REST and Java trust checks, accepts the certificate after the
      // chain step with no name comparison.
      if (string.IsNullOrEmpty(uri))
      {
        _logger.Log(levelDetail, $"Accepted cert ({source}): {certificate.Subject}");
        return true;
      }

      try
      {
        // The two flags allow wildcard names and a fallback to the subject common name.
        if (certificate.MatchesHostname(uri, true, true))
        {
          _logger.Log(levelDetail, $"Accepted cert ({source}): {certificate.Subject}, URI {uri}");
          return true;
        }
      }
      catch (Exception)
      {
        // MatchesHostname could throw an exception for IPs
      }

      // Reached on a name mismatch and also when MatchesHostname threw.
      if (!_trustAny)
      {
        _logger.Error($"Rejected cert due to hostname mismatch ({source}): {certificate.Subject}, URI: {uri}");
        return false;
      }

      _logger.Log(levelError, $"Accepted cert despite hostname mismatch ({source}): {certificate.Subject}, URI: {uri}");
      return true;
    }
    catch (Exception exception)
    {
      _logger.Error(exception, "Could not verify certificate");
      return false;
    }
    finally
    {
      // Runs on every exit from the try block, so rejected certificates also count as handled when
      // later log levels are chosen.
      _handledCertificateHashStrings.Add(certificate.GetCertHashString());
    }
  }
}
