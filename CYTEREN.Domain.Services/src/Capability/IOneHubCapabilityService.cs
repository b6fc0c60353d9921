/*
 * Maps each OneHub service to an array of its feature enum values in a concurrent dictionary, with
 * helpers that test for a service or one of its features.
 */
using System.Collections.Concurrent;
using CYTEREN.Domain.Services.Capability.Models;

namespace CYTEREN.Domain.Services.Capability;

public interface IOneHubCapabilityService
{
    ConcurrentDictionary<OneHubServiceCapability, Enum[]> Capabilities { get; }

    bool HasServiceCapability(OneHubServiceCapability service);

    bool HasFeatureCapability<TFeatureCapability>(OneHubServiceCapability service, TFeatureCapability featureCapability)
        where TFeatureCapability : Enum;
}
