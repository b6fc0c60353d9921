/*
 * Launches Neon with optional meeting details, reports launcher status, and gets tokens in async
 * and sync forms.
 */
using CYTEREN.Domain.Models.Various.Neon;
using Task = System.Threading.Tasks.Task;

namespace CYTEREN.Domain.Services.Neon
{
    public interface INeonService
    {
        IObservable<NeonLauncherStatus> NeonLauncherStatusChanged { get; }

        /// <summary>
        /// Every parameter is optional, so a bare call passes nulls and false flags.
        /// </summary>
        Task TryLaunchNeonAsync(
            string? meetingId = null,
            string? token = null,
            string? displayName = null,
            string? joinPassword = null,
            bool skipLobby = false,
            bool muteMicrophone = false,
            bool muteCamera = false);

        Task<string?> GetTokenAsync(string? token);

        string? GetToken(string? token);
    }
}
