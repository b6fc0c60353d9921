/*
 * OAuth client settings read from the server's response, including its disabled flag.
 */
namespace CYTEREN.Domain.Services.System.Models;

public record OneHubOAuthConfig(
    string? ClientId,
    string? AuthFlow,
    string? Issuer,
    bool Disabled);
