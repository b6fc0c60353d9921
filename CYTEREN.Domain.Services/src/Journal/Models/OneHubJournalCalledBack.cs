/*
 * Immutable value record holding an entry's called-back flag with its author and modification
 * time.
 */
namespace CYTEREN.Domain.Services.Journal.Models;

public record OneHubJournalCalledBack(string Id, bool IsCalledBack, string Author, DateTime Modified);
