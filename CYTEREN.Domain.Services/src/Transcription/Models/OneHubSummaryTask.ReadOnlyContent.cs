/*
 * A summary task whose id and content are fixed after construction; only its completion flag can
 * change.
 */
namespace CYTEREN.Domain.Services.Transcription.Models;

public class OneHubSummaryTask(string id, string content, bool isCompleted)
{
    public string Id { get; } = id;

    public string Content { get; } = content;

    public bool IsCompleted { get; set; } = isCompleted;
}
