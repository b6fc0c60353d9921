/*
 * One internal number block with its prefix, first and last number, and whether it came from the
 * federation list.
 */
namespace CYTEREN.Domain.Services.System.Models;
public record OneHubNumberRange(
    string Prefix,
    uint FirstNumber,
    uint LastNumber,
    bool IsFederation);
