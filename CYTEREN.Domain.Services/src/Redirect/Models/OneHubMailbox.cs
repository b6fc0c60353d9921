/*
 * Value record holding the id and name of a mailbox used as a redirect target.
 */
namespace CYTEREN.Domain.Services.Redirect.Models;

public record OneHubMailbox(string Id, string Name);
