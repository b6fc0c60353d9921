/*
 * Update release channels; Public is the zero default.
 */
namespace CYTEREN.Domain.Models.Various.Update;

public enum ReleaseChannel
{
    Public,
    Beta,
    Development,
    Internal
}
