namespace CYTEREN.Domain.Services.Chat.Models;

/// <summary>
/// What sending a chat message returns: 0 when it went out, else an error code (503 when it could not be sent).
/// </summary>
public static class ChatResultCode
{
    public const int NoError = 0;
}
