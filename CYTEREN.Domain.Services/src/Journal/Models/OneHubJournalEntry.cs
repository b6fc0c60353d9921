/*
 * Represents one call-journal entry. The call details are fixed at construction, while the
 * comment, called-back state and display name can change. Changes to those three values are pushed
 * to subscribers through subjects created in the constructor. Because change methods skip values
 * equal to the current one, observers see only real changes. Dispose releases all three subjects
 * once.
 */
using System;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Utils;

namespace CYTEREN.Domain.Services.Journal.Models;

public sealed class OneHubJournalEntry : IListEntry, IDisposable
{
    private bool _disposed;
    private readonly SafeReplaySubject<OneHubJournalComment> _commentChangedSubject;
    private readonly SafeReplaySubject<OneHubJournalCalledBack> _calledBackChangedSubject;
    private readonly SafeReplaySubject<string> _nameChangedSubject;
    private string _name;

    public OneHubJournalEntry(string id, string groupId, string voiceMailId, OneHubCallDirection callDirection, OneHubJournalEntryAnswerType answerType, OneHubParticipant localParticipant, OneHubParticipant remoteParticipant, string groupName, string groupCallAnsweredBy, DateTime startTimestamp, DateTime endTimestamp, TimeSpan duration)
    {
        _commentChangedSubject = new SafeReplaySubject<OneHubJournalComment>(1);
        _calledBackChangedSubject = new SafeReplaySubject<OneHubJournalCalledBack>(1);
        _nameChangedSubject = new SafeReplaySubject<string>(1);
        Id = id;
        GroupId = groupId;
        VoiceMailId = voiceMailId;
        CallDirection = callDirection;
        AnswerType = answerType;
        LocalParticipant = localParticipant;
        RemoteParticipant = remoteParticipant;
        // Name starts as the remote participant's name and emits nothing. A null remoteParticipant
        // makes this line throw.
        _name = remoteParticipant.Name;
        GroupName = groupName;
        GroupCallAnsweredBy = groupCallAnsweredBy;
        StartTimestamp = startTimestamp;
        EndTimestamp = endTimestamp;
        Duration = duration;
    }

    /// <summary>
    /// AsObservable exposes only the observable side, so subscribers cannot push values into the
    /// subject.
    /// </summary>
    public IObservable<OneHubJournalComment> CommentChanged => _commentChangedSubject.AsObservable();

    public IObservable<OneHubJournalCalledBack> CalledBackChanged => _calledBackChangedSubject.AsObservable();

    public IObservable<string> NameChanged => _nameChangedSubject.AsObservable();

    public string Id { get; }
    public string GroupId { get; }
    public string VoiceMailId { get; }
    public OneHubCallDirection CallDirection { get; }
    public OneHubJournalEntryAnswerType AnswerType { get; }
    public OneHubParticipant LocalParticipant { get; }
    public OneHubParticipant RemoteParticipant { get; }

    public string Name
    {
        get => _name;
        set
        {
            // Assigning the current name again is ignored, so NameChanged fires only on a real
            // change.
            if (_name == value)
            {
                return;
            }
            _name = value;
            _nameChangedSubject.OnNext(value);
        }
    }

    public string GroupName { get; }
    public string GroupCallAnsweredBy { get; }
    public DateTime StartTimestamp { get; }
    public DateTime EndTimestamp { get; }
    public TimeSpan Duration { get; }
    /// <summary>
    /// Assigning Comment or CalledBack through these setters raises no notification. SetComment and
    /// SetCalledBack are the paths that notify.
    /// </summary>
    public OneHubJournalComment Comment { get; set; }
    public OneHubJournalCalledBack CalledBack { get; set; }
    public string TranscriptionId { get; set; }
    public string ChatId { get; set; }

    internal void SetComment(OneHubJournalComment comment)
    {
        // Records compare by value, so a comment with identical id, text, author and time counts
        // as unchanged and is not re-emitted.
        if (comment == Comment)
        {
            return;
        }
        Comment = comment;
        _commentChangedSubject.OnNext(comment);
    }

    internal void SetCalledBack(OneHubJournalCalledBack calledBack)
    {
        // Same value-equality check as SetComment: an identical called-back record emits nothing.
        if (calledBack == CalledBack)
        {
            return;
        }
        CalledBack = calledBack;
        _calledBackChangedSubject.OnNext(calledBack);
    }

    public void Dispose()
    {
        // Repeated Dispose calls return here, so the subjects are disposed only once.
        if (_disposed)
        {
            return;
        }
        _commentChangedSubject.Dispose();
        _calledBackChangedSubject.Dispose();
        _nameChangedSubject.Dispose();
        _disposed = true;
    }
}
