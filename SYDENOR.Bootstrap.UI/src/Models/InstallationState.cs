namespace SYDENOR.Bootstrap.UI.Models;

/// <summary>
/// Where the engine is in its detect, plan and apply run.
/// </summary>
public enum InstallationState
{
    Detecting,
    Detected,
    Planning,
    Applying,
    Applied,
    Failed,
    FailedRollbackCompleted
}
