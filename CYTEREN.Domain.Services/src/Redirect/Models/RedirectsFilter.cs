namespace CYTEREN.Domain.Services.Redirect.Models;

/// <summary>
/// Ways to filter <see cref="OneHubRedirect"/>s.
/// </summary>
public class RedirectsFilter
{
    /// <summary>
    /// The filter keeps only redirects of this type; it cannot be changed from outside after
    /// creation.
    /// </summary>
    public RedirectsFilter(OneHubRedirectType redirectType)
    {
        RedirectType = redirectType;
    }

    /// <summary>
    /// The <see cref="OneHubRedirectType"/> to filter for.
    /// </summary>
    public OneHubRedirectType RedirectType { get; private set; }
}
