/*
 * Keeps a local, paged list of conferences in step with the OneHub conference service and
 * publishes it as a DynamicData change stream. LoadAsync fetches pages newest start time first,
 * while server events add, remove or update cached entries as they arrive. Connection status and
 * the "conference" permission drive the list: becoming connected or being granted the permission
 * triggers a full reload, and losing either clears and disposes the cached entries. A single-slot
 * semaphore serialises reads and writes of the list so loads, clears and event lookups do not
 * interleave. Updates to an entry already found run after the lock is released.
 */
using System.Reactive.Linq;
using DynamicData;
using Jalvotro.Onehub.Api.V1.Conference;
using Jalvotro.Onehub.Api.V1.Types;
using Splat;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Conference.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.Conference;

public class ConferencesService : AsyncQueue<Func<Task>>, IConferencesService
{
    /// <summary>
    /// Page size for each fetch; CanInsertListEntryAsync also uses it as the limit for accepting
    /// newly created conferences.
    /// </summary>
    private const int RequestCount = 25;
    /// <summary>
    /// Size above which DiscardOldestListEntryWhenCramped drops the last entry.
    /// </summary>
    private const int MaxEntriesBeforeDiscard = 50;

    /// <summary>
    /// The paging offset is the number of entries held, so a reload, which clears first, always
    /// starts at 0.
    /// </summary>
    private int Offset => _conferences.Count;

    private readonly IOneHubConferenceService _oneHubConferenceService;
    private readonly IOneHubMeService _oneHubMeService;

    private readonly NLog.Logger _logger = NLogConfigurator.GetLogger4CurrentClass();
    private readonly SourceList<OneHubConference> _conferences = new();
    /// <summary>
    /// Initial and maximum count of 1, so only one caller at a time touches _conferences.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    private bool _disposed;
    private readonly IDisposable _cleanUp;
    /// <summary>
    /// Null until the first status arrives; it lets OnConnectionStateChanged drop repeated statuses
    /// and lets LoadAsync skip work while disconnected.
    /// </summary>
    private Connection.Models.OneHubServicesConnectionStatus? _servicesConnectionStatus;

    public ConferencesService(
        IOneHubConnectionService? oneHubConnectionService = null,
        IOneHubConferenceService? oneHubConferenceService = null,
        IOneHubMeService? oneHubMeService = null) : base(MaxEntriesBeforeDiscard)
    {
        // A missing argument is resolved from the Splat service locator.
        _oneHubConferenceService = oneHubConferenceService ?? Locator.Current.GetService<IOneHubConferenceService>()!;
        _oneHubMeService = oneHubMeService.EnsureService();

        oneHubConnectionService ??= Locator.Current.GetService<IOneHubConnectionService>()!;
        var connectionStateChangedSubscribe = oneHubConnectionService.ServicesConnectionStatusChanged.Subscribe(OnConnectionStateChanged);

        var conferenceEventsSubscribe = _oneHubConferenceService.Events.Subscribe(OnConferenceEvent);
        // Only changes to the "conference" permission pass, reduced to its granted flag.
        var permissionChangedSubscribe = _oneHubMeService.PermissionChanged
            .Where(permission => permission.Name == "conference" && permission.IsChanged)
            .Select(permission => permission.Granted)
            .Subscribe(OnPermissionChanged);

        // Bundles all three subscriptions so Dispose can end them in one call.
        _cleanUp = global::System.Reactive.Disposables.Disposable.Create(() =>
        {
            conferenceEventsSubscribe.Dispose();
            permissionChangedSubscribe.Dispose();
            connectionStateChangedSubscribe.Dispose();
        });
    }

    /// <summary>
    /// Subscribers receive the current contents first and then every later change to the list.
    /// </summary>
    public IObservable<IChangeSet<OneHubConference>> Connect()
    {
        return _conferences.Connect();
    }

    public async Task LoadAsync(bool reload)
    {
        // Only the exact Disconnected state skips the load; any other state continues to the
        // fetch.
        if (_servicesConnectionStatus!.Disconnected)
        {
            return;
        }

        _logger.Trace(reload ? "Enqueue reload list" : "Enqueue load list");

        await _semaphore.WaitAsync();
        try
        {
            _logger.Trace(reload ? "Execute reload list" : "Execute load list");

            // A reload empties the list first, so the next fetch starts again at offset 0.
            if (reload)
            {
                CleanUpData();
            }

            var offset = Offset;
            // Each call asks for RequestCount items by descending start time. With RequestCount
            // items held, the next call uses offset RequestCount.
            var conferences = await _oneHubConferenceService.GetConferencesAsync(offset, OneHubConferenceOrderBy.StartTime, Common.OneHubOrderDirection.Descending, RequestCount);

            // The new page is appended after entries already held, extending the list in fetch
            // order.
            _conferences.AddRange(conferences);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        // Each queued item is an async delegate that runs to completion before the handler
        // returns.
        await queuedObject();
    }

    private void OnPermissionChanged(bool isGranted)
    {
        if (isGranted)
        {
            // Fire-and-forget: a failed reload is logged.
            LoadAsync(true).Await();
        }
        else
        {
            _ = CleanUpDataAsync();
        }
    }

    private void OnConnectionStateChanged(Connection.Models.OneHubServicesConnectionStatus servicesConnectionStatus)
    {
        // Record equality compares connection id, state and error code, so only a status that
        // differs in one of them gets through.
        if (servicesConnectionStatus == _servicesConnectionStatus)
        {
            return;
        }

        _servicesConnectionStatus = servicesConnectionStatus;

        // Any state other than Connected clears the list.
        if (servicesConnectionStatus.Connected)
        {
            LoadAsync(true).Await();
        }
        else
        {
            _ = CleanUpDataAsync();
        }
    }

    private void OnConferenceEvent(ConferenceEventResponse e)
    {
        // Each handler is started without being awaited; cases not listed here are ignored.
        switch (e.ConferenceEventsCase)
        {
            case ConferenceEventResponse.ConferenceEventsOneofCase.ConferenceCreated:
                _ = OnConferenceCreatedAsync(e.ConferenceCreated);
                break;
            case ConferenceEventResponse.ConferenceEventsOneofCase.ConferenceDeleted:
                _ = OnConferenceDeletedAsync(e.ConferenceDeleted);
                break;
            case ConferenceEventResponse.ConferenceEventsOneofCase.ConferenceNameChanged:
                _ = OnConferenceNameChangedAsync(e.ConferenceNameChanged);
                break;
            case ConferenceEventResponse.ConferenceEventsOneofCase.ConferenceScheduleChanged:
                _ = OnConferenceScheduleChangedAsync(e.ConferenceScheduleChanged);
                break;
            case ConferenceEventResponse.ConferenceEventsOneofCase.ConferenceParticipantsChanged:
                _ = OnConferenceParticipantsChangedAsync(e.ConferenceParticipantsChanged);
                break;
            case ConferenceEventResponse.ConferenceEventsOneofCase.ConferenceCallStarted:
                _ = OnConferenceStartedAsync(e.ConferenceCallStarted);
                break;
            case ConferenceEventResponse.ConferenceEventsOneofCase.ConferenceCallEnded:
                _ = OnConferenceEndedAsync(e.ConferenceCallEnded);
                break;
        }
    }

    private async Task OnConferenceCreatedAsync(ConferenceCreatedEvent e)
    {
        var conferenceId = e.Conference.ConferenceId.Id;
        _logger.Debug("Conference of id " + e.Conference.ConferenceId.Id + " was created");

        // This check runs before the lock is taken, so the id is tested again under the lock.
        if (!await CanInsertListEntryAsync(conferenceId))
        {
            return;
        }

        await _semaphore.WaitAsync();
        try
        {
            // Another created event for the same id may have been inserted between the first check
            // and taking the lock.
            if (_conferences.Items.Any(cached => cached.Id == conferenceId))
            {
                return;
            }

            var conference = new OneHubConference(e.Conference);
            _conferences.Edit(innerList =>
            {
                // New conferences go to the front of the list.
                innerList.Insert(0, conference);
                DiscardOldestListEntryWhenCramped(innerList);
            }); 
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private async Task OnConferenceDeletedAsync(ConferenceDeletedEvent e)
    {
        var conferenceId = e.ConferenceId.Id;
        _logger.Debug("Conference of id " + conferenceId + " was deleted");

        // Lookup and removal take the lock separately.
        var conference = await GetCachedConferenceAsync(conferenceId);
        if (conference == null)
        {
            _logger.Warn("Failed to delete conference of id " + conferenceId);
            return;
        }

        await _semaphore.WaitAsync();
        try
        {
            _conferences.Remove(conference);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private async Task OnConferenceNameChangedAsync(ConferenceNameChangedEvent e)
    {
        var conferenceId = e.ConferenceId.Id;
        _logger.Debug("Name of conference of id " + conferenceId + " changed");

        var conference = await GetCachedConferenceAsync(conferenceId);
        if (conference == null)
        {
            _logger.Warn("Failed to change name of conference of id " + conferenceId);
            return;
        }

        // The entry is changed in place, outside the lock.
        conference.SetName(e.Name);
    }

    private async Task OnConferenceScheduleChangedAsync(ConferenceScheduleChangedEvent e)
    {
        var conferenceId = e.ConferenceId.Id;
        _logger.Debug("Schedules of conference of id " + conferenceId + " changed");

        var conference = await GetCachedConferenceAsync(conferenceId);
        if (conference == null)
        {
            _logger.Warn("Failed to change name of conference of id " + conferenceId);
            return;
        }

        conference.SetStartTime(e.StartTime.ConvertFromGrpcTimestamp());
        // None becomes Once; every other value is cast by number, so the two enums' values must
        // line up.
        conference.Recurrence = e.Recurrence == Recurrence.None ? OneHubRecurrence.Once : (OneHubRecurrence)e.Recurrence;
    }

    private async Task OnConferenceParticipantsChangedAsync(ConferenceParticipantsChangedEvent e)
    {
        var conferenceId = e.ConferenceId.Id;
        _logger.Debug("Participants of conference of id " + conferenceId + " changed");

        var conference = await GetCachedConferenceAsync(conferenceId);
        if (conference == null)
        {
            _logger.Warn("Failed to change participants of conference of id " + conferenceId);
            return;
        }

        var conferenceParticipants = e.ConferenceParticipants
            .Select(OneHubUtils.ConvertFromGrpcConferenceParticipant).ToList();
        // Finds the current user's own entry among the new participants.
        var conferenceParticipant = conferenceParticipants.FirstOrDefault(conferenceParticipant => conferenceParticipant.UserId == _oneHubMeService.User?.Id);
        // If the user is not among them, the moderator and can-start flags keep their previous
        // values.
        if (conferenceParticipant != null)
        {
            conference.SetIsModerator(conferenceParticipant.IsModerator);
            conference.SetCanStart(conferenceParticipant.IsModerator, conference.ConferenceState);
        }
        conference.SetConferenceParticipants(conferenceParticipants);
    }

    private async Task OnConferenceStartedAsync(ConferenceStartedEvent e)
    {
        var conferenceId = e.ConferenceId.Id;
        _logger.Debug("Conference of id " + conferenceId + " started");

        var conference = await GetCachedConferenceAsync(conferenceId);
        if (conference == null)
        {
            _logger.Warn("Failed to start of conference of id " + conferenceId);
            return;
        }

        // CanStart is worked out from the new state passed explicitly, before the stored state
        // changes.
        conference.SetCanStart(conference.IsModerator, OneHubConferenceState.Active);
        conference.SetConferenceState(OneHubConferenceState.Active);
    }

    private async Task OnConferenceEndedAsync(ConferenceEndedEvent e)
    {
        var conferenceId = e.ConferenceId.Id;
        _logger.Debug("Conference of id " + conferenceId + " ended");

        var conference = await GetCachedConferenceAsync(conferenceId);
        if (conference == null)
        {
            _logger.Warn("Failed to end of conference of id " + conferenceId);
            return;
        }

        conference.SetCanStart(conference.IsModerator, OneHubConferenceState.Concluded);
        conference.SetConferenceState(OneHubConferenceState.Concluded);
    }

    private async Task<OneHubConference?> GetCachedConferenceAsync(string conferenceId)
    {
        OneHubConference? oneHubConference = null;
        await _semaphore.WaitAsync();
        try
        {
            // More than one entry with the id throws; the exception is logged and the method
            // returns null.
            oneHubConference = _conferences.Items.SingleOrDefault(conference => conference.Id.Equals(conferenceId));
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
        finally
        {
            _semaphore.Release();
        }

        return oneHubConference;
    }

    private async Task<bool> IsConferenceCachedAsync(string conferenceId)
    {
        var isCached = false;
        await _semaphore.WaitAsync();
        try
        {
            isCached = _conferences.Items.Any(conference => conference.Id == conferenceId);
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
        finally
        {
            _semaphore.Release();
        }

        return isCached;
    }

    private async Task<bool> CanInsertListEntryAsync(string conferenceId)
    {
        // id of conference is empty
        if (string.IsNullOrEmpty(conferenceId))
        {
            return false;
        }

        // conference id known
        if (await IsConferenceCachedAsync(conferenceId))
        {
            return false;
        }

        // conference list is already complete
        if (RequestCount <= _conferences.Count)
        {
            // Creation events are only accepted while fewer than RequestCount entries are held;
            // with 25 or more, the insert is skipped.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Expects to run inside _conferences.Edit under the semaphore.
    /// </summary>
    private void DiscardOldestListEntryWhenCramped(IList<OneHubConference> conferences)
    {
        var count = conferences.Count;

        // For example, 50 entries are kept as they are, while at 51 the entry at index 50 is
        // removed and disposed, leaving 50.
        if (count <= MaxEntriesBeforeDiscard)
        {
            return;
        }

        try
        {
            // The last entry, the one furthest from the front, is discarded.
            var entry = conferences[(count - 1)];
            conferences.Remove(entry);
            entry.Dispose();
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Does not take the semaphore itself, so callers must already hold it.
    /// </summary>
    private void CleanUpData()
    {
        // The entries are captured before Clear so they can still be disposed once they are out of
        // the list.
        var databaseEntries = _conferences.Items;
        // Callers hold the semaphore, so it does not interleave with a load or insert in progress.
        _conferences.Clear();

        foreach (var databaseEntry in databaseEntries)
        {
            databaseEntry.Dispose();
        }
    }

    private async Task CleanUpDataAsync()
    {
        await _semaphore.WaitAsync();
        try
        {
            CleanUpData();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Repeated calls release resources only once, but base.Dispose runs on every call.
        if (!_disposed)
        {
            if (disposing)
            {
                // The subscriptions are removed before the semaphore is disposed, so no new event
                // reaches a disposed semaphore.
                _cleanUp?.Dispose();
                _semaphore?.Dispose();
            }

            _disposed = true;
        }
        base.Dispose(disposing);
    }
}
