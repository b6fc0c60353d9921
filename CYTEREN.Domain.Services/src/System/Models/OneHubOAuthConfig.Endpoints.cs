/*
 * OAuth settings with a parameterless constructor. Every property is a nullable string, so callers
 * must check each before use.
 */
namespace CYTEREN.Domain.Services.System.Models
{
    public class OneHubOAuthConfig
    {
        public string? AutoDiscoveryUri { get; set; }

        public string? ApiEndpoint { get; set; }

        public string? TokenEndpoint { get; set; }

        public string? RequestEndpointAvailability { get; set; }

        public string? ClientId { get; set; }

        public string? ClientSecret { get; set; }
    }
}
