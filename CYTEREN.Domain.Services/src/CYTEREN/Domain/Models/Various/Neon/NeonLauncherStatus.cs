/*
 * Three launcher states: inactive, launching and active.
 */
namespace CYTEREN.Domain.Models.Various.Neon;

public enum NeonLauncherStatus
{
    Inactive,
    Launching,
    Active
}
