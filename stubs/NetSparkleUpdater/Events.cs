// Stand-in for NetSparkleUpdater (not served here): the event shapes that 002 and 004 handle.
namespace NetSparkleUpdater.Events;

public delegate void DownloadEvent(AppCastItem item, string path);

public delegate void DownloadErrorEvent(AppCastItem item, string path, Exception exception);

public delegate void DownloadProgressEvent(object sender, AppCastItem item, ItemDownloadProgressEventArgs args);

public class ItemDownloadProgressEventArgs(int progressPercentage, long bytesReceived, long totalBytesToReceive) : EventArgs
{
    public int ProgressPercentage { get; } = progressPercentage;

    public long BytesReceived { get; } = bytesReceived;

    public long TotalBytesToReceive { get; } = totalBytesToReceive;
}

public class UpdateDetectedEventArgs(List<AppCastItem> appCastItems) : EventArgs
{
    /// <summary>The updates found, newest first.</summary>
    public List<AppCastItem> AppCastItems { get; } = appCastItems;
}
