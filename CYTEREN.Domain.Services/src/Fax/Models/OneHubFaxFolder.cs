/*
 * Server-side fax folders; Unspecified is zero, so it is the default.
 */
namespace CYTEREN.Domain.Services.Fax.Models;

public enum OneHubFaxFolder
{
    Unspecified = 0,
    New = 1,
    Old = 2,
    Private = 3,
    Sent = 4,
}
