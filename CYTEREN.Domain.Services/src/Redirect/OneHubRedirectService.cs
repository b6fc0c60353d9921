/*
 * Keeps a local, observable cache of call redirects in step with the server and sends redirect
 * commands over gRPC. A change to one of three redirect permissions reloads the whole list into
 * the SourceList. The event stream opened on activation applies smaller changes: assignment events
 * add and remove entries, and the other events update single cached redirects in place. Consumers
 * read the cache through Connect or GetRedirects. The update, enable and disable commands go
 * through the base retry helper and never write to the cache themselves.
 */
using System.Reactive.Linq;
using DynamicData;
using Jalvotro.Onehub.Api.V1.Redirect;
using Jalvotro.Onehub.Api.V1.Types;
using Grpc.Core;
using Splat;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Domain.Services.Redirect.Models;
using TimeSpan = System.TimeSpan;

namespace CYTEREN.Domain.Services.Redirect;

public class OneHubRedirectService
    : OneHubService<RedirectService.RedirectServiceClient>,
        IOneHubRedirectService
{
    /// <summary>
    /// Cache of redirects; in this class each write to it and each lookup by id runs inside
    /// ExecuteLockedAsync.
    /// </summary>
    private readonly SourceList<OneHubRedirect> _redirects = new();

    private readonly IOneHubMeService _oneHubMeService;

    public OneHubRedirectService(
        IOneHubConnectionService? oneHubConnectionService = null,
        IOneHubMeService? oneHubMeService = null
    )
        : base(oneHubConnectionService)
    {
        // When no service is passed in, it is taken from the Splat locator; it must be registered
        // there, because the next statement uses it without a null check.
        _oneHubMeService =
            oneHubMeService ?? Splat.Locator.Current.GetService<IOneHubMeService>()!;
        // Only these three permission names trigger a reload, and within this class this is the
        // only path that loads the full list.
        _oneHubMeService.PermissionChanged
            .Where(e => e.Name is "redirection" or "group_redirection" or "synchronize_with_function_keys")
            .Subscribe(OnPermissionChanged);
    }

    public IObservable<IChangeSet<OneHubRedirect>> Connect()
    {
        // Subscribers get the current items as a first change set and then every later edit.
        return _redirects.Connect();
    }

    public List<OneHubRedirect> GetRedirects()
    {
        // Returns a copy taken now; later cache changes do not show in it.
        return _redirects.Items.ToList();
    }

    public async Task UpdateRedirectAsync(string redirectId, string phoneNumber, TimeSpan timeout)
    {
        // Argument checks sit before the try block, so they reach the caller; an empty id also
        // raises ArgumentNullException.
        if (string.IsNullOrEmpty(redirectId))
            throw new ArgumentNullException(nameof(redirectId));

        try
        {
            // The timeout goes over the wire as a protobuf Duration, so 30 s becomes 30 seconds
            // and 0 nanos; phoneNumber is sent as given, unchecked.
            var request = new UpdateRedirectRequest
            {
                RedirectId = new RedirectId { Id = redirectId },
                RedirectTarget = new RedirectTarget { PhoneNumber = phoneNumber },
                Timeout = Google.Protobuf.WellKnownTypes.Duration.FromTimeSpan(timeout)
            };

            // Any failure of the call that ExecuteWithRetryAsync does not absorb is logged and
            // swallowed, so the returned task completes normally and the caller cannot tell
            // success from failure.
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.UpdateRedirectAsync(request, cancellationToken: cancelToken).ResponseAsync
            );
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    public async Task UpdateRedirectAsync(string redirectId, OneHubMailbox mailbox, TimeSpan timeout)
    {
        if (string.IsNullOrEmpty(redirectId))
            throw new ArgumentNullException(nameof(redirectId));

        // A mailbox without an id is rejected like a null one; its name is sent as given.
        if (mailbox == null || string.IsNullOrEmpty(mailbox.Id))
            throw new ArgumentNullException(nameof(mailbox));

        try
        {
            // Same request shape as the phone overload, but the target carries the mailbox instead
            // of a phone number.
            var request = new UpdateRedirectRequest
            {
                RedirectId = new RedirectId { Id = redirectId },
                RedirectTarget = new RedirectTarget
                {
                    Mailbox = new Mailbox
                    {
                        MailboxId = new MailboxId { Id = mailbox.Id },
                        Name = mailbox.Name
                    }
                },
                Timeout = Google.Protobuf.WellKnownTypes.Duration.FromTimeSpan(timeout)
            };

            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.UpdateRedirectAsync(request, cancellationToken: cancelToken).ResponseAsync
            );
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Only sends the command; this method leaves the cache alone, which changes only through the
    /// event handlers below.
    /// </summary>
    public async Task EnableRedirectAsync(string redirectId)
    {
        if (string.IsNullOrEmpty(redirectId))
            throw new ArgumentNullException(nameof(redirectId));

        try
        {
            var request = new EnableRedirectRequest
            {
                RedirectId = new RedirectId { Id = redirectId }
            };

            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.EnableRedirectAsync(request, cancellationToken: cancelToken).ResponseAsync
            );
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Mirrors EnableRedirectAsync; errors after the argument check are logged, not thrown.
    /// </summary>
    public async Task DisableRedirectAsync(string redirectId)
    {
        if (string.IsNullOrEmpty(redirectId))
            throw new ArgumentNullException(nameof(redirectId));

        try
        {
            var request = new DisableRedirectRequest
            {
                RedirectId = new RedirectId { Id = redirectId }
            };

            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.DisableRedirectAsync(request, cancellationToken: cancelToken).ResponseAsync
            );
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    protected override async Task ActivateServiceAsync()
    {
        // Base activation runs first, then the redirect event stream is registered through
        // SubscribeEvents.
        await base.ActivateServiceAsync();

        SubscribeEvents(
            async (service, cancellationToken) =>
            {
                // The call is disposed by using when the loop ends, whether the stream finishes,
                // is cancelled or fails.
                using var stream = service.SubscribeRedirectEvents(new Google.Protobuf.WellKnownTypes.Empty(),
                    cancellationToken: cancellationToken);
                // Each handler is awaited before the next message is read, so events apply one at
                // a time in stream order; cases not listed, such as an empty oneof, are skipped.
                await foreach (var e in stream.ResponseStream.ReadAllAsync(cancellationToken))
                    switch (e.RedirectEventsCase)
                    {
                        case RedirectEventResponse.RedirectEventsOneofCase.RedirectAssignmentsChanged:
                            await OnRedirectAssignmentsChangedAsync(e.RedirectAssignmentsChanged);
                            break;
                        case RedirectEventResponse.RedirectEventsOneofCase.RedirectChanged:
                            await OnRedirectChangedAsync(e.RedirectChanged);
                            break;
                        case RedirectEventResponse.RedirectEventsOneofCase.VisibilityChanged:
                            await OnRedirectVisibilityChangedAsync(e.VisibilityChanged);
                            break;
                        case RedirectEventResponse.RedirectEventsOneofCase.RedirectEnabled:
                            await OnRedirectEnabledAsync(e.RedirectEnabled);
                            break;
                        case RedirectEventResponse.RedirectEventsOneofCase.RedirectDisabled:
                            await OnRedirectDisabledAsync(e.RedirectDisabled);
                            break;
                    }
            }
        );
    }

    protected override async Task CompleteTeardownAsync()
    {
        // Adds nothing to the base teardown; the cache keeps its items.
        await base.CompleteTeardownAsync();
    }

    /// <summary>
    /// Runs as an Rx callback that nothing awaits; CacheRedirectsAsync catches its own exceptions,
    /// so none escape here.
    /// </summary>
    private async void OnPermissionChanged(OneHubPermission permission)
    {
        await CacheRedirectsAsync();
    }

    private async Task CacheRedirectsAsync()
    {
        try
        {
            Logger.Trace("Try get redirects");
            var response = await ExecuteWithRetryAsync(
                (service, cancelToken) => service.GetRedirectsAsync(new GetRedirectsRequest(),
                    cancellationToken: cancelToken).ResponseAsync
            );
            // A null answer returns early and leaves the old cache in place; an empty answer
            // clears it.
            if (response is null)
            {
                Logger.Debug("No redirects returned");
                return;
            }

            Logger.Debug($"Cache redirect assignments, count {response.Redirects.Count}");
            //Erstelle die Liste der OneHubRedirects
            var redirects =
                response.Redirects.Select(redirect => new OneHubRedirect(redirect));

            // redirects is a lazy query, so the OneHubRedirect objects are built inside the lock
            // when AddRange runs; Clear and AddRange in one Edit reach subscribers as a single
            // change set.
            await ExecuteLockedAsync(() =>
            {
                //Alle aus der Liste entfernen, ohne _redirects neu zu erstellen
                _redirects.Edit(list =>
                {
                    list.Clear();
                    list.AddRange(redirects);
                });
            });
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Treats the event as the full new set of assignments and applies only the difference: cache
    /// {A, B} and event {B, C} remove A, add C and keep the existing B object with its state. An
    /// empty event clears the cache. What counts as the same redirect is decided by
    /// OneHubRedirect's equality.
    /// </summary>
    private async Task OnRedirectAssignmentsChangedAsync(RedirectAssignmentsChangedEvent e)
    {
        //Erstelle die Liste der OneHubRedirects
        var redirectAssignments =
            e.Redirects.Select(redirect =>
                new OneHubRedirect(redirect)).ToList();

        Logger.Debug($"Change redirect assignments, count {redirectAssignments.Count}");

        await ExecuteLockedAsync(() =>
        {
            // deletedEntries is materialized before the edit starts; newEntries stays lazy and is
            // enumerated by AddRange.
            var deletedEntries = _redirects.Items.Except(redirectAssignments).ToList();
            var newEntries = redirectAssignments.Except(_redirects.Items);

            _redirects.Edit(list =>
            {
                list.Remove(deletedEntries);
                list.AddRange(newEntries);
            });
        });
    }

    /// <summary>
    /// Looks the redirect up under the lock, then updates it outside the lock; an unknown id is
    /// logged and the event dropped.
    /// </summary>
    private async Task OnRedirectChangedAsync(RedirectChangedEvent e)
    {
        var redirectId = e.RedirectId.Id;
        Logger.Debug($"Change redirect of id {redirectId}");

        var redirect = await GetCachedRedirectAsync(redirectId);
        if (redirect == null)
        {
            Logger.Warn($"Failed to change redirect of id {redirectId}");
            return;
        }

        redirect.SetProperties(e.RedirectTarget, e.Timeout, e.LastDestinationNumber, e.LastDestinationMailbox);
    }

    private async Task OnRedirectVisibilityChangedAsync(RedirectVisibilityChangedEvent e)
    {
        var redirectId = e.RedirectId.Id;
        Logger.Debug($"Change redirect of id {redirectId}");

        var redirect = await GetCachedRedirectAsync(redirectId);
        if (redirect == null)
        {
            // Unlike the other handlers, a missing entry here is logged only at debug level.
            Logger.Debug($"Failed to apply visibility of redirect id {redirectId}");
            return;
        }

        redirect.SetVisible(e.IsVisible);
    }

    private async Task OnRedirectEnabledAsync(RedirectEnabledEvent e)
    {
        var redirectId = e.RedirectId.Id;
        Logger.Debug($"Enable redirect of id {redirectId}");

        var redirect = await GetCachedRedirectAsync(redirectId);
        if (redirect == null)
        {
            Logger.Warn($"Failed to enable redirect of id {redirectId}");
            return;
        }

        redirect.SetEnable(true);
    }

    private async Task OnRedirectDisabledAsync(RedirectDisabledEvent e)
    {
        var redirectId = e.RedirectId.Id;
        Logger.Debug($"Disable redirect of id {redirectId}");

        var redirect = await GetCachedRedirectAsync(redirectId);
        if (redirect == null)
        {
            Logger.Warn($"Failed to disable redirect of id {redirectId}");
            return;
        }

        redirect.SetEnable(false);
    }

    /// <summary>
    /// Returns null when no entry has the id; SingleOrDefault throws when more than one matches,
    /// which is caught and logged, so duplicates also yield null.
    /// </summary>
    private async Task<OneHubRedirect?> GetCachedRedirectAsync(string redirectId)
    {
        OneHubRedirect? redirect = default;
        await ExecuteLockedAsync(() =>
        {
            try
            {
                redirect = _redirects.Items.SingleOrDefault(redirect => redirect.RedirectId == redirectId);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        });
        return redirect;
    }
}
