/*
 * Builds the authenticated web-view address from values held by the authentication and system
 * services.
 */
using System;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.System;
using CYTEREN.Utils;
using Splat;

namespace CYTEREN.Domain.Services.Common;

public class WebViewUriBuilder : IWebViewUriBuilder
{
    private readonly IAuthenticationService _authenticationService;
    private readonly IOneHubSystemService _oneHubSystemService;
    public WebViewUriBuilder(IAuthenticationService? authenticationService = null, IOneHubSystemService? oneHubSystemService = null)
    {
        // Services passed in are used; otherwise they are taken from the Splat service locator.
        _authenticationService = authenticationService ?? Locator.Current.GetService<IAuthenticationService>();
        _oneHubSystemService = oneHubSystemService ?? Locator.Current.GetService<IOneHubSystemService>();
    }

    /// <summary>
    /// Returns null when no base URL is known. Otherwise it appends the resource and a query
    /// carrying the refresh token, edge node ID, theme, language and server version, and passes the
    /// result to CommonUtils.CreateValidUri.
    /// </summary>
    public Uri? GetAuthenticatedWebViewUri(string resource, string theme = "dark", string language = "en")
    {
        string? webViewBaseUrl = _authenticationService?.WebViewBaseUrl;
        Version? serverVersion = _oneHubSystemService?.ServerVersion;

        if (!string.IsNullOrEmpty(webViewBaseUrl))
        {
            return CommonUtils.CreateValidUri($"{webViewBaseUrl}/{resource}?token={_authenticationService?.RefreshToken}&edgeNode={_authenticationService?.EdgeNodeId}&colorMode={theme}&language={language}&edgeNodeVersion={serverVersion}");
        }
        return null;
    }
}
