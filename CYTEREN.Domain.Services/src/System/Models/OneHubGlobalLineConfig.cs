/*
 * Dialing settings built from the server's global line configuration: country and area codes,
 * access prefix, internal number length, service numbers and number ranges.
 */
using System.Collections.Generic;

namespace CYTEREN.Domain.Services.System.Models;

public record OneHubGlobalLineConfig(
    string? CountryCode,
    string? AreaCode,
    string? PublicAccessPrefix,
    int InternalNumberLength,
    List<string> ServiceNumbers,
    List<OneHubNumberRange> NumberRanges);
