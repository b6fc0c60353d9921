namespace CYTEREN.Domain.Services.Outlook.Models

{
    /// <summary>

    /// CachedContact.

    /// </summary>

    /// <param name="ContactId">ContactId.</param>

    /// <param name="DisplayName">DisplayName.</param>

    public record CachedContact(string ContactId, string DisplayName);

}
