using CYTEREN.Domain.Services.Transcription.Models;

namespace CYTEREN.Domain.Services.Transcription;

/// <summary>
/// Tasks are scoped by transcription id; the update returns the task afterwards, or null when the
/// server gave none or the call failed.
/// </summary>
public interface IOneHubSummaryTaskService
{
    Task<List<OneHubSummaryTask>> GetSummaryTasks(string transcriptionId);

    Task<OneHubSummaryTask?> UpdateSummaryTask(string transcriptionId, string taskId, bool isCompleted);
}
