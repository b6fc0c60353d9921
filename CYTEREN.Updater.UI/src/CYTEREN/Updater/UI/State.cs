/*
 * The steps of the update workflow. None is the enum's default value before any step is set.
 */
namespace CYTEREN.Updater.UI
{
    public enum State
    {
        None,
        SearchingUpdate,
        SelfUpdating,
        NoUpdateAvailable,
        UpdateAvailable,
        Downloading,
        DownloadCompleted,
        Installing,
        Successful,
        Error
    }
}
