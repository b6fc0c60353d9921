/*
 * Holds one conference's data and publishes a change stream for six of its fields. Each Set method
 * compares against the current value, updates the property and only then emits, so subscribers
 * hear of a value only when it differs from the stored one. The internal constructor builds the
 * object from a gRPC conference message without emitting anything. Dispose releases all six
 * subjects, and a second call does nothing.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.Services.OneHub.Types;
using CYTEREN.Domain.Utils;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Conference.Models;

public class OneHubConference : IDisposable
{
  /// <summary>
  /// Each subject replays only its latest value, so a late subscriber gets the last change, but
  /// nothing arrives until a Set method has emitted once.
  /// </summary>
  private readonly ReplaySubject<string> _nameChangedSubject = new(1);
  private readonly ReplaySubject<bool> _isModeratorChangedSubject = new(1);
  private readonly ReplaySubject<bool> _canStartChangedSubject = new(1);
  private readonly ReplaySubject<OneHubConferenceState> _conferenceStateChangedSubject = new(1);
  private readonly ReplaySubject<DateTime> _startTimeChangedSubject = new(1);
  private readonly ReplaySubject<List<OneHubConferenceParticipant>> _conferenceParticipantsChangedSubject = new(1);
  private bool _disposed;

  /// <summary>
  /// Public setters change values without emitting; only the Set methods notify subscribers.
  /// </summary>
  public string Id { get; set; }
  public string Name { get; set; } = LocalizationResource.ConferencesDefaultConferenceName;
  public OneHubConferenceState ConferenceState { get; set; } = OneHubConferenceState.Planned;
  /// <summary>
  /// Defaults to five minutes after construction, in local time.
  /// </summary>
  public DateTime StartTime { get; set; } = DateTime.Now.AddMinutes(5);
  public OneHubRecurrence Recurrence { get; set; } = OneHubRecurrence.Once;
  public bool IsModerator { get; set; }
  public bool CanStart { get; set; }

  public List<OneHubConferenceParticipant> ConferenceParticipants { get; set; } = [];

  public OneHubConference()
  {
  }

  public IObservable<string> NameChanged => _nameChangedSubject.AsObservable();
  public IObservable<bool> IsModeratorChanged => _isModeratorChangedSubject.AsObservable();
  public IObservable<bool> CanStartChanged => _canStartChangedSubject.AsObservable();
  public IObservable<OneHubConferenceState> ConferenceStateChanged => _conferenceStateChangedSubject.AsObservable();
  public IObservable<DateTime> StartTimeChanged => _startTimeChangedSubject.AsObservable();
  public IObservable<List<OneHubConferenceParticipant>> ConferenceParticipantsChanged => _conferenceParticipantsChangedSubject.AsObservable();

  internal OneHubConference(Jalvotro.Onehub.Api.V1.Types.Conference conference) : this()
  {
    Id = conference.ConferenceId.Id;
    Name = conference.Name;
    IsModerator = conference.IsModerator;
    // Enum values are cast by number, so the gRPC and domain enums need matching numeric values.
    ConferenceState = (OneHubConferenceState)conference.ConferenceState;
    // Derived with the same rule as SetCanStart: the user is a moderator of a conference that is
    // still Planned.
    CanStart = IsModerator && ConferenceState == OneHubConferenceState.Planned;
    StartTime = TimeUtils.ConvertFromGrpcTimestamp(conference.StartTime);
    // An unset (default) gRPC recurrence becomes Once; other values are cast by number.
    Recurrence = conference.Recurrence == default(Jalvotro.Onehub.Api.V1.Types.Recurrence) ? OneHubRecurrence.Once : (OneHubRecurrence)conference.Recurrence;
    ConferenceParticipants.AddRange(conference.Participants.Select(OneHubUtils.ConvertFromGrpcConferenceParticipant));
  }

  public void SetName(string name)
  {
    if (Name == name)
    {
      return;
    }

    Name = name;
    _nameChangedSubject.OnNext(name);
  }

  public void SetIsModerator(bool isModerator)
  {
    if (IsModerator == isModerator)
    {
      return;
    }

    IsModerator = isModerator;
    _isModeratorChangedSubject.OnNext(isModerator);
  }

  /// <summary>
  /// Uses the passed values rather than the IsModerator and ConferenceState properties; for
  /// example, isModerator true with state Planned gives true, and any other state gives false.
  /// </summary>
  public void SetCanStart(bool isModerator, OneHubConferenceState conferenceState)
  {
    var canStart = isModerator && conferenceState == OneHubConferenceState.Planned;
    if (CanStart == canStart)
    {
      return;
    }

    CanStart = canStart;
    _canStartChangedSubject.OnNext(canStart);
  }

  public void SetConferenceState(OneHubConferenceState conferenceState)
  {
    if (ConferenceState == conferenceState)
    {
      return;
    }

    ConferenceState = conferenceState;
    _conferenceStateChangedSubject.OnNext(conferenceState);
  }

  public void SetStartTime(DateTime startTime)
  {
    if (StartTime == startTime)
    {
      return;
    }

    StartTime = startTime;
    _startTimeChangedSubject.OnNext(startTime);
  }

  public void SetConferenceParticipants(List<OneHubConferenceParticipant> conferenceParticipants)
  {
    // Reference comparison: passing the same list again after changing its contents emits nothing.
    if (ConferenceParticipants == conferenceParticipants)
    {
      return;
    }

    ConferenceParticipants = conferenceParticipants;
    _conferenceParticipantsChangedSubject.OnNext(conferenceParticipants);
  }

  public void Dispose()
  {
    // A second Dispose call returns here.
    if (_disposed)
    {
      return;
    }

    _nameChangedSubject.Dispose();
    _isModeratorChangedSubject.Dispose();
    _canStartChangedSubject.Dispose();
    _conferenceStateChangedSubject.Dispose();
    _startTimeChangedSubject.Dispose();
    _conferenceParticipantsChangedSubject.Dispose();

    _disposed = true;
  }
}
