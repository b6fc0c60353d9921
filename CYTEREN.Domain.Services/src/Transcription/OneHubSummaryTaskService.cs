/*
 * Wraps a gRPC summary-task client, called through the base class's ExecuteWithRetryAsync, to list
 * the summary tasks of a transcription and to set one task's completion state. String IDs from
 * callers are turned into gRPC ID types by OneHubUtils, and replies are mapped back to
 * OneHubSummaryTask models. Both operations log and swallow the exceptions raised inside their try
 * blocks, so callers get an empty list or null instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.Ai.Transcription;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Transcription.Models;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Transcription;

public class OneHubSummaryTaskService : OneHubService<SummaryTaskService.SummaryTaskServiceClient>, IOneHubSummaryTaskService
{
    public OneHubSummaryTaskService(IOneHubConnectionService? oneHubConnectionService = null) : base(oneHubConnectionService) { }

    /// <summary>
    /// The ID conversion runs before the private overload's try block, so anything it throws is not
    /// caught here.
    /// </summary>
    public async Task<List<OneHubSummaryTask>> GetSummaryTasks(string transcriptionId)
    {
        return await GetSummaryTasks(OneHubUtils.ConvertToGrpcTranscriptionId(transcriptionId));
    }

    private async Task<List<OneHubSummaryTask>> GetSummaryTasks(Jalvotro.Onehub.Api.V1.Types.TranscriptionId transcriptionId)
    {
        // Created before the try so that the catch path still returns an empty list; an empty
        // result therefore means either no tasks or a failed call.
        List<OneHubSummaryTask> summaryTasks = new List<OneHubSummaryTask>();
        try
        {
            ListByTranscriptionRequest request = new ListByTranscriptionRequest { TranscriptionId = transcriptionId };
            ListTaskResponse? response = await this.ExecuteWithRetryAsync(
                (service, cancelToken) => service.ListByTranscriptionAsync(request, cancellationToken: cancelToken).ResponseAsync);

            // A null reply and a reply with zero items are handled the same way.
            if (response == null || response.Items.Count <= 0)
            {
                Logger.Debug("No summary tasks returned");
                return summaryTasks;
            }

            summaryTasks.AddRange(response.Items.Select(OneHubUtils.ConvertFromGrpcTask));
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        return summaryTasks;
    }

    /// <summary>
    /// Returns the converted updated task, or null when the call yields no task or throws; the ID
    /// conversions sit inside the try, so their exceptions are logged as well.
    /// </summary>
    public async Task<OneHubSummaryTask?> UpdateSummaryTask(string transcriptionId, string taskId, bool isCompleted)
    {
        try
        {
            Logger.Debug($"Updating summary task for transcription {transcriptionId} and task {taskId} with completion status {isCompleted}");

            UpdateTaskStateRequest request = new UpdateTaskStateRequest
            {
                TranscriptionId = OneHubUtils.ConvertToGrpcTranscriptionId(transcriptionId),
                TaskId = OneHubUtils.ConvertToGrpcTaskId(taskId),
                IsCompleted = isCompleted
            };

            Jalvotro.Onehub.Api.V1.Ai.Transcription.Task? updatedTaskResult = await this.ExecuteWithRetryAsync(
                (service, cancelToken) => service.UpdateStateAsync(request, cancellationToken: cancelToken).ResponseAsync);

            if (updatedTaskResult != null)
            {
                return OneHubUtils.ConvertFromGrpcTask(updatedTaskResult);
            }
            Logger.Debug($"No summary tasks returned");
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
        return null;
    }
}
