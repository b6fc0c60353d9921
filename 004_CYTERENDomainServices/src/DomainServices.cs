using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.AutoProv;
using CYTEREN.Domain.Services.Capability;
using CYTEREN.Domain.Services.Chat;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Fax;
using CYTEREN.Domain.Services.Neon;
using CYTEREN.Domain.Services.SipDevice;
using CYTEREN.Domain.Services.System;
using Splat;

namespace CYTEREN.Domain.Services;

/// <summary>
/// The program's start calls <see cref="Register"/> once: it creates the domain services, each after
/// the services it needs, and registers them in Splat, where the services find each other
/// (Locator.Current.GetService, ValidateUtils.EnsureService).
/// </summary>
public static class DomainServices
{
    /// <param name="trustAnyCertificate">Accept server certificates that don't verify (e.g. a server with
    /// a self-signed certificate).</param>
    /// <param name="agentName">Name of the agent when several sign in from one process: it names the
    /// log events and the stored token file.</param>
    public static void Register(bool trustAnyCertificate = false, string? agentName = null)
    {
        Register<ICertificateValidationService>(new CertificateValidationService(trustAnyCertificate));
        Register<IHttpClientFactoryService>(new HttpClientFactoryService());
        Register<IAuthenticationService>(new AuthenticationService(agentName: agentName));
        Register<IOneHubSystemProbeService>(new OneHubSystemProbeService());
        Register<IOneHubConnectionService>(new OneHubConnectionService());

        Register<IOneHubSystemService>(new OneHubSystemService());
        Register<IOneHubCapabilityService>(new OneHubCapabilityService());
        Register<IOneHubSipDeviceService>(new OneHubSipDeviceService());
        Register<IOneHubNeonService>(new OneHubNeonService());
        Register<IWebViewUriBuilder>(new WebViewUriBuilder());

        Register<IAutoProvService>(new AutoProvService());
        Register<IChatStatusPresetsService>(new ChatStatusPresetsService());
        Register<IFaxReporterService>(new FaxReporterService());
    }

    private static void Register<T>(T service) => Locator.CurrentMutable.RegisterConstant(service);
}
