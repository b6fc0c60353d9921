/*
 * Record of a prefixed number range given as strings, flagged as federated or not.
 */
namespace CYTEREN.Domain.Services.Call.Phone.Models
{
    public record NumberRange(string Prefix, string FirstNumber, string LastNumber, bool IsFederation);
}
