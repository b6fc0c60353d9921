/*
 * Checks, with no server, how the list filter types derive their query values from constructor
 * arguments. A TimeFilter becomes a date range made of whole local days, a CallFolder becomes a
 * call direction and answer type, a GroupFilter becomes a group id unless it is a mailbox, and
 * ListSort or SortBy becomes an order direction.
 */
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Contact.Models;
using CYTEREN.Domain.Services.Fax.Models;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Journal.Models;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>The rules of the list filters: time bounds, folders, order.</summary>
public class ListFilterTests
{
    /// <summary>
    /// Worked example: LastSeven starts at local midnight seven days ago and ends at tomorrow's
    /// midnight, eight whole days. Today spans only from this midnight to the next one.
    /// </summary>
    [Theory]
    [InlineData(TimeFilter.Today, 0)]
    [InlineData(TimeFilter.LastSeven, 7)]
    [InlineData(TimeFilter.LastThirty, 30)]
    public void TimeFilterSpansWholeLocalDaysUpToTomorrow(TimeFilter timeFilter, int daysBack)
    {
        var filter = new FaxListFilter(FaxFolder.All, timeFilter, null, ListSort.Newest);
        Assert.Equal((DateTime.Today.AddDays(-daysBack), DateTime.Today.AddDays(1)), (filter.StartDate, filter.EndDate));
    }

    /// <summary>
    /// Missed and Answered both mean inbound calls and differ only in answer type; All leaves both
    /// values unspecified.
    /// </summary>
    [Theory]
    [InlineData(CallFolder.All, OneHubCallDirection.Unspecified, OneHubJournalEntryAnswerType.Unspecified)]
    [InlineData(CallFolder.Incoming, OneHubCallDirection.Inbound, OneHubJournalEntryAnswerType.Unspecified)]
    [InlineData(CallFolder.Outgoing, OneHubCallDirection.Outbound, OneHubJournalEntryAnswerType.Unspecified)]
    [InlineData(CallFolder.Missed, OneHubCallDirection.Inbound, OneHubJournalEntryAnswerType.Missed)]
    [InlineData(CallFolder.Answered, OneHubCallDirection.Inbound, OneHubJournalEntryAnswerType.Answered)]
    public void CallFolderAsksForItsDirectionAndAnswer(CallFolder folder, OneHubCallDirection direction, OneHubJournalEntryAnswerType answerType)
    {
        var filter = new CallListFilter(folder, TimeFilter.All, new GroupFilter("g-support", "Support"), ListSort.Newest, "");
        Assert.Equal((direction, answerType, "g-support"), (filter.Direction, filter.AnswerType, filter.GroupId));
        // A mailbox is no group of calls.
        Assert.Null(new CallListFilter(folder, TimeFilter.All, new GroupFilter("mb-alice", "Alice", isMailbox: true), ListSort.Newest, "").GroupId);
    }

    [Fact]
    public void FiltersOrderAsTheirSortSays()
    {
        // Oldest asks for ascending order, Newest for descending.
        Assert.Equal(OneHubOrderDirection.Ascending, new CallListFilter(CallFolder.All, TimeFilter.All, GroupFilter.All, ListSort.Oldest, "").OrderDirection);
        Assert.Equal(OneHubOrderDirection.Descending, new FaxListFilter(FaxFolder.All, TimeFilter.All, null, ListSort.Newest).OrderDirection);

        // Passing false to SortBy gives descending order, as the assertion shows.
        var byCompanyDescending = new AddressBookFilter(OneHubContactFolder.All, "", new SortBy(SortByProperty.Company, false));
        Assert.Equal((SortByProperty.Company, OneHubOrderDirection.Descending), (byCompanyDescending.SortByProperty, byCompanyDescending.OrderDirection));
        // Contacts have no time: the whole time line.
        Assert.Equal((DateTime.MinValue, DateTime.MaxValue), (byCompanyDescending.StartDate, byCompanyDescending.EndDate));
    }
}
