/*
 * Builds a web view URI from a resource, a theme and a language.
 */
namespace CYTEREN.Domain.Services.Common;

public interface IWebViewUriBuilder
{
    Uri GetAuthenticatedWebViewUri(string resource, string theme, string language);
}
