namespace CYTEREN.Domain.Services.System.Models;

/// <summary>
/// How the server's web pages are reached: protocol ("https:" or "http:") and port.
/// </summary>
public record OneHubWebServerConfig(string Protocol, int Port);
