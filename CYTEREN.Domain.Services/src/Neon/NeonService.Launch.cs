using CYTEREN.Domain.Models.Various.Neon;

namespace CYTEREN.Domain.Services.Neon;

public partial class NeonService
{
    /// <summary>
    /// Starts the NEON launcher installed with the client with the meeting's address and follows it until it
    /// ends (Launching, Active, Inactive). Without the launcher, or when it does not start, the status stays
    /// Inactive.
    /// </summary>
    private void LaunchNeon(string token, string meetingId, string displayName, string joinPassword,
                            bool skipLobby, bool muteMicrophone, bool muteCamera)
    {
        if (!IsNeonLauncherInstalledWithClient())
        {
            _logger.Warn("NEON launcher not found at " + GetNeonLauncherPath());
            return;
        }

        var meetingUrl = GetMeetingUrl(token, meetingId, displayName, joinPassword, skipLobby, muteMicrophone, muteCamera);
        SetLauncherStatus(NeonLauncherStatus.Launching);
        if (TryStartProcess(GetMeetingParameter(meetingUrl), GetNeonLauncherPath(), out var process))
        {
            WaitForProcessClosed(process);
            return;
        }

        SetLauncherStatus(NeonLauncherStatus.Inactive);
    }
}
