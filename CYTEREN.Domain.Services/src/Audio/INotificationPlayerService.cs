/*
 * Contract for playing one notification sound from a file path.
 */
namespace CYTEREN.Domain.Services.Audio;

public interface INotificationPlayerService
{
    Task PlayAsync(string filePath);
}
