/*
 * Checks for updates through NetSparkleUpdater, streams the newest update and the update state,
 * and handles auto-check settings and skipped versions.
 */
using NetSparkleUpdater;
using CYTEREN.Domain.Models.Various.Update;

namespace CYTEREN.Domain.Services.Update
{
    public interface IUpdateService
    {
        bool CanUpdate { get; }

        IObservable<AppCastItem?> NewestUpdateChanged { get; }

        IObservable<UpdateState> UpdateStateChanged { get; }

        /// <summary>
        /// Skipped versions are ignored unless the caller passes false.
        /// </summary>
        Task CheckUpdateAsync(bool ignoreSkippedVersions = true);

        /// <summary>
        /// Returns whether the updater setup worked.
        /// </summary>
        bool TryInitializeUpdater(string appChannel, string updaterChannel);

        bool IsUpdateInitialized();

        void SkipAutoUpdateCheckVersion(string skipVersion);

        void ToggleAutoUpdateCheck(bool isEnabled);

        bool IsAutoUpdateCheckSkipVersionObsolete();
    }
}
