/*
 * Keeps a map of the remote OneHub services the server reports. The map is filled once when the
 * service activates and emptied on teardown. Activation runs the base activation first, then asks
 * the capability client for the server's capabilities and stores one entry per reported service
 * type. Callers then query the map through HasServiceCapability and HasFeatureCapability.
 */
using System;
using System.Collections.Concurrent;
using Enum = System.Enum;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Google.Protobuf.WellKnownTypes;
using NLog;
using CYTEREN.Domain.Services.Capability.Models;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Capability;

public class OneHubCapabilityService : OneHubService<Jalvotro.Onehub.Api.V1.Capability.CapabilityService.CapabilityServiceClient>, IOneHubCapabilityService
{
    private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(MethodBase.GetCurrentMethod()?.DeclaringType);

    public OneHubCapabilityService() : base(null)
    {
    }

    public ConcurrentDictionary<OneHubServiceCapability, Enum[]> Capabilities { get; } = new ConcurrentDictionary<OneHubServiceCapability, Enum[]>();

    public bool HasServiceCapability(OneHubServiceCapability service)
    {
        return Capabilities.ContainsKey(service);
    }

    public bool HasFeatureCapability<TFeatureCapability>(OneHubServiceCapability service, TFeatureCapability featureCapability)
        where TFeatureCapability : Enum
    {
        if (!Capabilities.TryGetValue(service, out var capabilities))
        {
            return false;
        }

        // An empty feature array counts as "every feature". Entries stored by
        // CacheCapabilitiesAsync always hold an empty array, so for those services any feature
        // query returns true.
        return capabilities.Length == 0 || capabilities.Contains(featureCapability);
    }

    protected override async Task ActivateServiceAsync()
    {
        await base.ActivateServiceAsync();
        await CacheCapabilitiesAsync();
    }

    protected override async Task CompleteTeardownAsync()
    {
        // The map is emptied first, so after teardown HasServiceCapability returns false for every
        // service until the next activation refills it.
        Capabilities.Clear();
        await base.CompleteTeardownAsync();
    }

    private async Task CacheCapabilitiesAsync()
    {
        try
        {
            Logger.Trace("Try cache capabilities");
            var response = await ExecuteWithRetryAsync((service, cancelToken) =>
                service.GetCapabilitiesAsync(new Empty(), cancellationToken: cancelToken).ResponseAsync);
            // A null response, or one with no service capabilities, leaves the map untouched.
            if (response is not { ServiceCapabilities.Count: > 0 })
            {
                Logger.Debug("Capabilities");
                return;
            }

            foreach (var serviceCapability in response.ServiceCapabilities)
            {
                var key = serviceCapability.ServiceType;
                var value = Array.Empty<Enum>();
                // The server's service type is cast straight to OneHubServiceCapability. TryAdd
                // keeps the first entry when a type is reported twice.
                Capabilities.TryAdd((OneHubServiceCapability)key, value);
            }
        }
        catch (Exception ex)
        {
            // Any failure, including one from the request, is only logged, so activation still
            // completes with whatever entries were added before it.
            Logger.Error(ex);
        }
    }
}
