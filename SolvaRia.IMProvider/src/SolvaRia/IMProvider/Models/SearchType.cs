namespace SolvaRia.IMProvider.Models;

/// <summary>
/// What the search value of SubscribeOfficeUserAsync holds.
/// </summary>
public enum SearchType
{
    JabberId,
    Email
}
