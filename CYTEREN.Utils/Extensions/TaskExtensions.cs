using NLog;

namespace CYTEREN.Utils.Extensions;

public static class TaskExtensions
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Lets the task run on without waiting for it; its failure is logged instead of lost.
    /// </summary>
    public static async void Await(this Task task)
    {
        try
        {
            await task.ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }
}
