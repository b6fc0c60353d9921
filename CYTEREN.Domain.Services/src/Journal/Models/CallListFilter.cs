/*
 * Turns the call-list choices (folder, time, group, sort, search text) into a filter for querying
 * the call journal. The folder is translated into a call direction and an answer type. A group is
 * applied only when it is not a mailbox. Results are always ordered by start time.
 */
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Group.Models;

namespace CYTEREN.Domain.Services.Journal.Models;

public record CallListFilter : ListFilter
{
    public OneHubJournalEntryAnswerType AnswerType { get; private set; }
    public CallFolder CallFolder { get; private set; }
    public OneHubJournalOrderBy OrderBy { get; private set; }
    public OneHubCallDirection Direction { get; private set; }
    public string SearchTerm { get; private set; }
    public string GroupId { get; private set; }
    public string GroupName { get; private set; }

    /// <summary>
    /// The base class receives true only when listSort is ListSort.Oldest; every other sort value
    /// passes false.
    /// </summary>
    public CallListFilter(CallFolder callFolder, TimeFilter timeFilter, GroupFilter groupFilter, ListSort listSort, string searchTerm) : base(timeFilter, listSort == ListSort.Oldest)
    {
        SetFolder(callFolder);
        SetGroup(groupFilter);
        OrderBy = OneHubJournalOrderBy.StartTime;
        SearchTerm = searchTerm;
    }

    /// <summary>
    /// Missed and Answered both imply inbound calls: for example, Missed yields Inbound plus
    /// Missed. A folder value outside these five cases leaves Direction and AnswerType at their
    /// default values.
    /// </summary>
    private void SetFolder(CallFolder callFolder)
    {
        CallFolder = callFolder;

        switch (callFolder)
        {
            case CallFolder.All:
                Direction = OneHubCallDirection.Unspecified;
                AnswerType = OneHubJournalEntryAnswerType.Unspecified;
                break;

            case CallFolder.Incoming:
                Direction = OneHubCallDirection.Inbound;
                AnswerType = OneHubJournalEntryAnswerType.Unspecified;
                break;

            case CallFolder.Outgoing:
                Direction = OneHubCallDirection.Outbound;
                AnswerType = OneHubJournalEntryAnswerType.Unspecified;
                break;

            case CallFolder.Missed:
                Direction = OneHubCallDirection.Inbound;
                AnswerType = OneHubJournalEntryAnswerType.Missed;
                break;

            case CallFolder.Answered:
                Direction = OneHubCallDirection.Inbound;
                AnswerType = OneHubJournalEntryAnswerType.Answered;
                break;
        }
    }

    /// <summary>
    /// A null filter or a mailbox filter leaves GroupId and GroupName null, so no group restriction
    /// is set.
    /// </summary>
    private void SetGroup(GroupFilter groupFilter)
    {
        if (groupFilter is null)
        {
            return;
        }

        if (groupFilter.IsMailbox)
        {
            return;
        }
        else
        {
            GroupId = groupFilter.GroupId;
            GroupName = groupFilter.GroupName;
        }
    }
}
