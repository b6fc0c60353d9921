/*
 * Holds one search hit, which is a user, a group or a resolved contact.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Search.Models;

/// <summary>
/// Each constructor sets one property and leaves the other two null, so a default instance has all
/// three null.
/// </summary>
public struct SearchResult
{
  public UserDetails?     UserDetails     { get; }
  public GroupDetails?    GroupDetails    { get; }
  public ResolvedContact? ResolvedContact { get; }

  public SearchResult(UserDetails userDetails)
  {
    UserDetails = userDetails;
  }

  public SearchResult(GroupDetails groupDetails)
  {
    GroupDetails = groupDetails;
  }

  public SearchResult(ResolvedContact resolvedContact)
  {
    ResolvedContact = resolvedContact;
  }
}
