/*
 * Keeps a local, observable cache of fmc phones in step with a remote gRPC service and forwards
 * create, update, enable, disable and delete requests to it. The cache is filled by a full fetch
 * when the "ifmc" permission becomes granted and emptied when it is revoked. Once the service is
 * activated, a server event stream adds, changes, enables, disables or removes cached entries. The
 * request methods never edit the cache themselves, so a request shows up locally only when its
 * event arrives. List access goes through ExecuteLockedAsync and remote calls through
 * ExecuteWithRetryAsync.
 */
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using Jalvotro.Onehub.Api.V1.Fmcphone;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.FmcPhone;

public class OneHubFmcPhoneService : OneHubService<FmcPhoneService.FmcPhoneServiceClient>,
    IOneHubFmcPhoneService
{
    /// <summary>
    /// Source of permission updates; only its PermissionChanged stream is used, to decide when to
    /// fetch or drop the cache.
    /// </summary>
    private readonly IOneHubMeService _oneHubMeService;

#region Fields

    /// <summary>
    /// Local cache of phones. It is modified only inside ExecuteLockedAsync, and Connect exposes
    /// its change sets to subscribers.
    /// </summary>
    private readonly SourceList<Models.OneHubFmcPhone> _fmcPhones = new();

#endregion

    public OneHubFmcPhoneService(IOneHubConnectionService? oneHubConnectionService = null,
        IOneHubMeService? oneHubMeService = null) : base(oneHubConnectionService)
    {
        // Falls back to the Splat locator when no service is injected. The ! only silences the
        // nullable warning, so a null result would fail on the subscription just below.
        _oneHubMeService = oneHubMeService ?? Splat.Locator.Current.GetService<IOneHubMeService>()!;
        // Only changes to the "ifmc" permission flagged as changed reach OnPermissionChanged;
        // other permissions and unchanged repeats are filtered out.
        _oneHubMeService.PermissionChanged
            .Where(permission => permission.Name == "ifmc" && permission.IsChanged)
            .Subscribe(OnPermissionChanged);
    }

    /// <summary>
    ///     Connect to the changing set of fmc phones
    /// </summary>
    public IObservable<IChangeSet<Models.OneHubFmcPhone>> Connect()
    {
        // Subscribers first receive the items already cached and then every later add, remove or
        // clear as DynamicData change sets.
        return _fmcPhones.Connect();
    }

    /// <summary>
    ///     Gets fmc phones
    /// </summary>
    public async Task<List<Models.OneHubFmcPhone>?> GetFmcPhonesAsync()
    {
        // Copies the items under the lock, so the caller gets a snapshot it can enumerate while
        // events keep editing the cache.
        return await ExecuteLockedAsync(() => _fmcPhones.Items.ToList());
    }

    /// <summary>
    ///     Creates a new fmc phone
    /// </summary>
    public async Task CreateFmcPhoneAsync(string number, int delay, bool confirmByKeypress, bool enabled,
        List<Models.OneHubFmcPhoneSchedule> fmcPhoneSchedules)
    {
        // This check sits outside the try, so a null number throws without being logged. An empty
        // string is passed through.
        if (number == null) throw new ArgumentNullException(nameof(number));
        try
        {
            // A null schedule list would make Select throw inside the try, so that error is logged
            // and rethrown.
            var request = new CreateFmcPhoneRequest
            {
                FmcPhone = new Jalvotro.Onehub.Api.V1.Fmcphone.FmcPhone
                {
                    Number = number,
                    Delay = delay,
                    ConfirmByKeypress = confirmByKeypress,
                    Enabled = enabled,
                    FmcPhoneSchedules =
                    {
                        fmcPhoneSchedules
                            .Select(OneHubUtils.ConvertToGrpcFmcPhoneSchedule)
                    }
                }
            };

            // The cache is not touched here; the new phone is added when the server's
            // FmcPhoneCreated event arrives.
            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.CreateFmcPhoneAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch (Exception e)
        {
            // The error is logged and then rethrown with its original stack, so callers still see
            // failures from create.
            Logger.Error(e);
            throw;
        }
    }

    /// <summary>
    ///     Updates a existing fmc phone
    /// </summary>
    public async Task UpdateFmcPhoneAsync(string fmcPhoneId, string number, int delay, bool confirmByKeypress,
        List<Models.OneHubFmcPhoneSchedule> fmcPhoneSchedules)
    {
        // An empty id is rejected here too, with ArgumentNullException rather than
        // ArgumentException.
        if (string.IsNullOrEmpty(fmcPhoneId)) throw new ArgumentNullException(nameof(fmcPhoneId));

        try
        {
            // The request carries no enabled flag, so enabled state is changed only through
            // EnableFmcPhoneAsync and DisableFmcPhoneAsync.
            var request = new UpdateFmcPhoneRequest
            {
                FmcPhoneId = new FmcPhoneId { Id = fmcPhoneId },
                Number = number,
                Delay = delay,
                ConfirmByKeypress = confirmByKeypress,
                FmcPhoneSchedules =
                {
                    fmcPhoneSchedules
                        .Select(OneHubUtils.ConvertToGrpcFmcPhoneSchedule)
                }
            };

            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.UpdateFmcPhoneAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
            throw;
        }
    }

    /// <summary>
    ///     Enables a existing fmc phone
    /// </summary>
    public async Task EnableFmcPhoneAsync(string fmcPhoneId)
    {
        if (string.IsNullOrEmpty(fmcPhoneId)) throw new ArgumentNullException(nameof(fmcPhoneId));

        try
        {
            var request = new EnableFmcPhoneRequest
            {
                FmcPhoneId = new FmcPhoneId { Id = fmcPhoneId }
            };

            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.EnableFmcPhoneAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch (Exception e)
        {
            // Unlike create and update, the exception is only logged, so the returned task
            // completes normally even when the call failed.
            Logger.Error(e);
        }
    }

    /// <summary>
    ///     Disables a existing fmc phone
    /// </summary>
    public async Task DisableFmcPhoneAsync(string fmcPhoneId)
    {
        if (string.IsNullOrEmpty(fmcPhoneId)) throw new ArgumentNullException(nameof(fmcPhoneId));

        try
        {
            var request = new DisableFmcPhoneRequest
            {
                FmcPhoneId = new FmcPhoneId { Id = fmcPhoneId }
            };

            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.DisableFmcPhoneAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch (Exception e)
        {
            // As in enable, a failed call is logged and not rethrown.
            Logger.Error(e);
        }
    }

    /// <summary>
    ///     Deletes a existing fmc phone
    /// </summary>
    public async Task DeleteFmcPhoneAsync(string fmcPhoneId)
    {
        if (string.IsNullOrEmpty(fmcPhoneId)) throw new ArgumentNullException(nameof(fmcPhoneId));

        try
        {
            var request = new DeleteFmcPhoneRequest
            {
                FmcPhoneId = new FmcPhoneId { Id = fmcPhoneId }
            };

            await ExecuteWithRetryAsync(
                (service, cancelToken) => service.DeleteFmcPhoneAsync(request, cancellationToken: cancelToken)
                    .ResponseAsync);
        }
        catch (Exception e)
        {
            // As in enable, a failed call is logged and not rethrown. The cached entry stays in
            // place until a FmcPhoneDeleted event arrives.
            Logger.Error(e);
        }
    }

#region Service

    protected override async Task ActivateServiceAsync()
    {
        await base.ActivateServiceAsync();

        // The delegate reads the server stream, awaiting each handler before reading the next
        // event, so events are applied in the order received.
        SubscribeEvents(async (service, cancellationToken) =>
        {
            // The using disposes the streaming call when the loop ends, whether the stream
            // completes, the token is cancelled or reading throws.
            using var stream = service.SubscribeFmcPhoneEvents(new Empty(), cancellationToken: cancellationToken);
            // Event kinds not matched below, including an unset oneof, fall through the switch and
            // are ignored.
            await foreach (var e in stream.ResponseStream.ReadAllAsync(cancellationToken))
                switch (e.FmcPhoneEventsCase)
                {
                    case FmcPhoneEventResponse.FmcPhoneEventsOneofCase.FmcPhoneCreated:
                        await OnFmcPhoneCreatedAsync(e.FmcPhoneCreated);
                        break;
                    case FmcPhoneEventResponse.FmcPhoneEventsOneofCase.FmcPhoneChanged:
                        await OnFmcPhoneChangedAsync(e.FmcPhoneChanged);
                        break;
                    case FmcPhoneEventResponse.FmcPhoneEventsOneofCase.FmcPhoneEnabled:
                        await OnFmcPhoneEnabledAsync(e.FmcPhoneEnabled);
                        break;
                    case FmcPhoneEventResponse.FmcPhoneEventsOneofCase.FmcPhoneDisabled:
                        await OnFmcPhoneDisabledAsync(e.FmcPhoneDisabled);
                        break;
                    case FmcPhoneEventResponse.FmcPhoneEventsOneofCase.FmcPhoneDeleted:
                        await OnFmcPhoneDeletedAsync(e.FmcPhoneDeleted);
                        break;
                }
        });
    }

    /// <summary>
    /// Adds nothing to the base teardown, so the cached phones are kept.
    /// </summary>
    protected override async Task CompleteTeardownAsync()
    {
        await base.CompleteTeardownAsync();
    }

#endregion

#region Private

    /// <summary>
    /// This is async void because Subscribe takes an Action. CacheFmcPhonesAsync catches its own
    /// errors, but an exception from the clear branch has no handler here.
    /// </summary>
    private async void OnPermissionChanged(Me.Models.OneHubPermission e)
    {
        if (e.Granted)
        {
            await CacheFmcPhonesAsync();
        }
        else
        {
            // On revocation the whole cache is emptied, so subscribers receive a clear change set.
            await ExecuteLockedAsync(() => { _fmcPhones.Clear(); });
        }
    }

    private async Task CacheFmcPhonesAsync()
    {
        try
        {
            Logger.Trace("Try get fmc phones");
            // One unary call returns the full list of phones, with retries left to the base class.
            var getFmcPhones = await ExecuteWithRetryAsync(
                (service, cancelToken) => service.GetFmcPhonesAsync(new Empty(), cancellationToken: cancelToken)
                    .ResponseAsync);
            if (getFmcPhones == null)
            {
                Logger.Debug("No fmc phones returned");
                return;
            }

            Logger.Debug($"Cache fmc phones, count {getFmcPhones.FmcPhones.Count}");
            // Select is lazy, so the models are built inside Edit while the lock is held.
            var fmcPhones = getFmcPhones.FmcPhones.Select(fmcPhone => new Models.OneHubFmcPhone(fmcPhone));
            // Edit batches Clear and AddRange into a single change set. For example, with 3 cached
            // phones and 2 returned, subscribers get one notification that ends with exactly the 2
            // new entries.
            await ExecuteLockedAsync(() => { _fmcPhones.Edit(list => { list.Clear(); list.AddRange(fmcPhones); }); });
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// A single created event can carry several phones, and each one is checked and added on its
    /// own.
    /// </summary>
    private async Task OnFmcPhoneCreatedAsync(FmcPhoneCreatedEvent e)
    {
        foreach (var fmcPhone in e.FmcPhones)
        {
            var fmcPhoneId = fmcPhone.FmcPhoneId.Id;
            Logger.Debug("Fmc phone created with id " + fmcPhoneId);
            // Duplicate check by id. The lookup and the Add below take the lock separately.
            if (await GetCachedFmcPhoneAsync(fmcPhoneId) != null)
            {
                Logger.Warn("Fmc phone " + fmcPhoneId + " already cached");
                // Skips only this already cached id; the remaining phones in this same created
                // event are still added.
                continue;
            }

            var oHFmcPhone = new Models.OneHubFmcPhone(fmcPhone);
            await ExecuteLockedAsync(() => { _fmcPhones.Add(oHFmcPhone); });
        }
    }

    private async Task OnFmcPhoneChangedAsync(FmcPhoneChangedEvent e)
    {
        var fmcPhoneId = e.FmcPhoneId.Id;
        Logger.Debug("Fmc phone of id " + fmcPhoneId + " changed");
        var fmcPhone = await GetCachedFmcPhoneAsync(fmcPhoneId);
        if (fmcPhone == null)
        {
            Logger.Warn("Change of fmc phone of id " + fmcPhoneId + " could not be applied");
            return;
        }

        // Updates the cached object in place; the list itself emits no change set, so only the
        // object's own state changes.
        fmcPhone.SetNumber(e.Number);
        fmcPhone.Delay = e.Delay;
        fmcPhone.ConfirmByKeypress = e.ConfirmByKeypress;
        fmcPhone.FmcPhoneSchedules =
            e.FmcPhoneSchedules.Select(fmcPhoneSchedule => new Models.OneHubFmcPhoneSchedule(fmcPhoneSchedule))
                .ToList();
    }

    private async Task OnFmcPhoneEnabledAsync(FmcPhoneEnabledEvent e)
    {
        var fmcPhoneId = e.FmcPhoneId.Id;
        Logger.Debug("Fmc phone of id " + fmcPhoneId + " enabled");
        var fmcPhone = await GetCachedFmcPhoneAsync(fmcPhoneId);
        if (fmcPhone == null)
        {
            Logger.Warn("Enable of fmc phone of id " + fmcPhoneId + " could not be applied");
            return;
        }

        // Flips the cached object's enabled state in place, with no list change set.
        fmcPhone.SetEnabled(true);
    }

    private async Task OnFmcPhoneDisabledAsync(FmcPhoneDisabledEvent e)
    {
        var fmcPhoneId = e.FmcPhoneId.Id;
        Logger.Debug("Fmc phone of id " + fmcPhoneId + " disabled");
        var fmcPhone = await GetCachedFmcPhoneAsync(fmcPhoneId);
        if (fmcPhone == null)
        {
            Logger.Warn("Disable of fmc phone of id " + fmcPhoneId + " could not be applied");
            return;
        }

        // Same in-place change as enable, setting the flag to false.
        fmcPhone.SetEnabled(false);
    }

    private async Task OnFmcPhoneDeletedAsync(FmcPhoneDeletedEvent e)
    {
        var fmcPhoneId = e.FmcPhoneId.Id;
        Logger.Debug("Fmc phone of id " + fmcPhoneId + " deleted");
        var fmcPhone = await GetCachedFmcPhoneAsync(fmcPhoneId);
        if (fmcPhone == null)
        {
            Logger.Warn("The removeal of fmc phone of id " + fmcPhoneId + " could not be applied");
            return;
        }

        // Removes the exact instance found by the lookup, which yields a remove change set for
        // subscribers.
        await ExecuteLockedAsync(() => { _fmcPhones.Remove(fmcPhone); });
    }

    /// <summary>
    /// Returns the first cached phone whose Id equals the given id, or null when none matches or
    /// the lookup throws. Callers use null to skip the event with a warning.
    /// </summary>
    private async Task<Models.OneHubFmcPhone?> GetCachedFmcPhoneAsync(string fmcPhoneId)
    {
        Models.OneHubFmcPhone? oHFmcPhone = null;
        await ExecuteLockedAsync(() =>
        {
            try
            {
                // The lookup runs under the lock so it cannot overlap an Edit, Add, Remove or
                // Clear on the list.
                oHFmcPhone = _fmcPhones.Items.FirstOrDefault(fmcPhone => fmcPhone.Id.Equals(fmcPhoneId));
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        });

        return oHFmcPhone;
    }

#endregion
}
