/*
 * Ties a device wrapper type to the vendor ID and product IDs that select it.
 */
using System;
using System.Collections.Generic;

namespace SolvaRia.Headsets.Headsets;

public record struct SupportedDeviceInfo
{
    public Type deviceWrapperType { get; init; }
    public ushort vendorId { get; init; }
    public HashSet<ushort> productIds { get; init; }
}
