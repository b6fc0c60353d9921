/*
 * Immutable value record holding an entry's comment text with its author and modification time.
 */
namespace CYTEREN.Domain.Services.Journal.Models;

public record OneHubJournalComment(string Id, string Text, string Author, DateTime Modified);
