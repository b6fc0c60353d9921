/*
 * Keeps a local, observable picture of the signed-in account on top of a gRPC client: its user
 * record, registered phones, primary phone, signalling phone numbers and permissions. On
 * activation it fills each cache in turn with a retried unary call, then keeps them current from a
 * server event stream. Cache reads and writes go through ExecuteLockedAsync, and changes are
 * pushed to callers through replay subjects and DynamicData source lists. The remaining public
 * methods are thin wrappers that send one setting to the server. Most of them log failures instead
 * of throwing. On teardown the caches are emptied and null is published to the user, primary-phone
 * and signal-number streams.
 */
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using DynamicData.Binding;
using Jalvotro.Onehub.Api.V1.Me;
using static Jalvotro.Onehub.Api.V1.Me.MeService;
using Jalvotro.Onehub.Api.V1.Types;
using Google.Protobuf;
using Grpc.Core;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.User;
using CYTEREN.Domain.Services.User.Models;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Me;

public class OneHubMeService : OneHubService<MeServiceClient>, IOneHubMeService
{
  private readonly IOneHubUserService _oneHubUserService;

  /// <summary>
  /// Each subject is created with a buffer of one, so a subscriber that attaches late still
  /// receives the most recent value at once.
  /// </summary>
  private readonly ReplaySubject<OneHubUser> _userChangedSubject;
  private readonly ReplaySubject<OneHubPhone> _primaryPhoneChangedSubject;
  private readonly ReplaySubject<OneHubSignalPhoneNumber> _signalPhoneNumberChangedSubject;
  private readonly ReplaySubject<Unit> _avatarChangedSubject;
  private readonly ReplaySubject<OneHubPermission> _permissionChangedSubject;

  /// <summary>
  /// Phones and signal numbers are held in DynamicData source lists, so consumers can bind to
  /// change sets instead of polling the Get methods.
  /// </summary>
  private readonly SourceList<OneHubPhone> _phones;
  private readonly SourceList<OneHubSignalPhoneNumber> _signalPhoneNumbers;
  /// <summary>
  /// Maps a permission name to its last known grant state. A name that is absent counts as not
  /// granted in IsPermissionGranted.
  /// </summary>
  private readonly ConcurrentDictionary<string, bool> _permissions;

  public OneHubMeService(IOneHubConnectionService? oneHubConnectionService = null,
                         IOneHubUserService? oneHubUserService = null)
    : base(oneHubConnectionService)
  {
    // The user service is needed later to share the fetched user instance with the rest of the
    // application.
    _oneHubUserService = ValidateUtils.EnsureService(oneHubUserService);

    _userChangedSubject = new ReplaySubject<OneHubUser>(1);
    _primaryPhoneChangedSubject = new ReplaySubject<OneHubPhone>(1);
    _signalPhoneNumberChangedSubject = new ReplaySubject<OneHubSignalPhoneNumber>(1);
    _avatarChangedSubject = new ReplaySubject<Unit>(1);
    _permissionChangedSubject = new ReplaySubject<OneHubPermission>(1);

    _phones = new SourceList<OneHubPhone>();
    _signalPhoneNumbers = new SourceList<OneHubSignalPhoneNumber>();
    _permissions = new ConcurrentDictionary<string, bool>();
  }

  #region IOneHubMeService

  /// <summary>
  /// These streams only expose the subjects; pushing values stays private to this class.
  /// </summary>
  public IObservable<OneHubUser?> UserChanged => _userChangedSubject.AsObservable();
  public IObservable<OneHubPhone?> PrimaryPhoneChanged => _primaryPhoneChangedSubject.AsObservable();
  public IObservable<OneHubSignalPhoneNumber?> SignalPhoneNumberChanged => _signalPhoneNumberChangedSubject.AsObservable();
  public IObservable<Unit> AvatarChanged => _avatarChangedSubject.AsObservable();
  public IObservable<OneHubPermission> PermissionChanged => _permissionChangedSubject.AsObservable();
  public OneHubUser? User { get; private set; }
  public OneHubPhone? PrimaryPhone { get; private set; }

  public IObservable<IChangeSet<OneHubPhone>> ConnectPhones()
  {
    // Connect emits the current contents as an initial change set and then every later add or
    // remove. Events and caching feed that list.
    return _phones.Connect();
  }

  public IObservable<IChangeSet<OneHubSignalPhoneNumber>> ConnectSignalPhoneNumbers()
  {
    return _signalPhoneNumbers.Connect();
  }

  public async Task<List<OneHubPhone>> GetPhonesAsync()
  {
    // ToList returns a new list, so callers can enumerate it while the source list keeps changing.
    return await ExecuteLockedAsync(() => _phones.Items.ToList());
  }

  public async Task<List<OneHubSignalPhoneNumber>> GetSignalPhoneNumbersAsync()
  {
    return await ExecuteLockedAsync(() => _signalPhoneNumbers.Items.ToList());
  }

  public async Task<OneHubPhoneNumbersConfig?> GetPhoneNumbersConfigAsync()
  {
    try
    {
      // The retry helper receives the call's response task rather than the awaited result, so only
      // a failing call is retried.
      var response = await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception 
        return service.GetPhoneNumbersConfigAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancelToken).ResponseAsync;
      });

      if (response is null)
      {
        Logger.Debug("Response was null");
        return null;
      }

      // Each of the three numbers is optional in the response and stays null when absent. The
      // config object is built from whatever is present.
      var internalPhoneNumber = response.InternalPhoneNumber is null ? null : OneHubUtils.ConvertFromGrpcPhoneNumber(response.InternalPhoneNumber);
      var externalPhoneNumber = response.ExternalPhoneNumber is null ? null : OneHubUtils.ConvertFromGrpcPhoneNumber(response.ExternalPhoneNumber);
      var signalPhoneNumber = response.SignalingPhoneNumber is null ? null : OneHubUtils.ConvertFromGrpcSignalingPhoneNumber(response.SignalingPhoneNumber);

      return new OneHubPhoneNumbersConfig(internalPhoneNumber, externalPhoneNumber, signalPhoneNumber);
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }

    // Both a null response and any exception end here as null. CacheSignalPhoneNumbersAsync must
    // cope with that.
    return null;
  }

  public async Task SetPrimaryPhoneAsync(string phoneId)
  {
    if (string.IsNullOrEmpty(phoneId)) throw new ArgumentNullException(nameof(phoneId));

    // Asking for the phone that is already primary sends nothing. The cached PrimaryPhone only
    // changes later, through the PrimaryPhoneChanged event, not here.
    if (PrimaryPhone?.Id == phoneId) return;

    try
    {
      var request = new SetPrimaryPhoneRequest
      {
        PhoneId = new PhoneId
        {
          Id = phoneId
        }
      };

      await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.SetPrimaryPhoneAsync(request, null, null, cancelToken).ResponseAsync;
      });
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  public async Task SetSignalPhoneNumberAsync(string phoneNumberId)
  {
    // A null id throws, but an empty id is allowed and produces a request with no PhoneNumberId
    // set.
    if (phoneNumberId is null) throw new ArgumentNullException(nameof(phoneNumberId));

    try
    {
      var request = new SetSignalingPhoneNumberRequest();
      // An empty id leaves the field unset in the request.
      if (!string.IsNullOrEmpty(phoneNumberId))
      {
        request.PhoneNumberId = new PhoneNumberId
        {
          Id = phoneNumberId
        };
      }

      await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.SetSignalingPhoneNumberAsync(request, null, null, cancelToken).ResponseAsync;
      });
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  public async Task<OneHubPhone?> GetPhoneByNameAsync(string phoneName)
  {
    // The name comparison is ordinal and case-sensitive, and the first match wins. A null name
    // matches nothing and yields null.
    return await ExecuteLockedAsync(() => _phones.Items.FirstOrDefault(phone => phone.Name.Equals(phoneName)));
  }

  public async Task<OneHubPhone?> GetPhoneByIdAsync(string? phoneId)
  {
    if (string.IsNullOrEmpty(phoneId)) return null;

    // An id that is not cached yields null rather than throwing.
    return await ExecuteLockedAsync(() => _phones.Items.FirstOrDefault(phone => phone.Id.Equals(phoneId)));
  }

  public async Task UpdateAvatarAsync(byte[] avatarData)
  {
    // Avatar upload is a client stream opened directly on Service, outside the retry helper, so
    // nothing is sent when no client is available.
    if (Service is null) return;

    const int Size = 1024;
    try
    {
      using var stream = Service.UpdateAvatar();
      // The data is split into 1024-byte chunks. For example, 2500 bytes are sent as 1024, 1024
      // and 452. An empty array writes no chunk but still completes the stream.
      for (var chunkOffset = 0; chunkOffset < avatarData.Length; chunkOffset += Size)
      {
        var chunkSize = Math.Min(Size, avatarData.Length - chunkOffset);
        await stream.RequestStream.WriteAsync(new UpdateAvatarRequest()
        {
          AvatarChunk = new FileChunk
          {
            Data = ByteString.CopyFrom(avatarData, chunkOffset, chunkSize)
          }
        });
      }

      // The response of the client stream is awaited, so server-side rejection is logged here.
      await stream.RequestStream.CompleteAsync();
      // The local avatar is not changed here; subscribers learn of the new avatar through the
      // AvatarChanged event from the server stream.
      await stream.ResponseAsync;
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  public async Task DeleteAvatarAsync()
  {
    try
    {
      await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.DeleteAvatarAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancelToken).ResponseAsync;
      });
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  public async Task SetDoNotDisturbAsync(bool enabled)
  {
    try
    {
      // Only the requested flag is logged; no local state is kept for do-not-disturb.
      Logger.Debug($"{enabled}");
      var request = new SetDoNotDisturbRequest
      {
        Enabled = enabled
      };

      await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.SetDoNotDisturbAsync(request, null, null, cancelToken).ResponseAsync;
      });
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  public async Task SetChatPresenceMessageAsync(string message)
  {
    try
    {
      var request = new SetChatPresenceMessageRequest
      {
        Message = message ?? string.Empty
      };

      await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.SetChatPresenceMessageAsync(request, null, null, cancelToken).ResponseAsync;
      });
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  public async Task<bool> HasLoginPermissionAsync()
  {
    try
    {
      Logger.Debug("Check login permission");
      // NOTE: Let's set a deadline for the high priority login calls
      var deadline = DateTime.UtcNow.AddSeconds(5);
      var response = await ExecuteWithRetryAsync(
        (service, cancelToken) =>
        {
          // NOTE: Don't await response here only retry the exception
          return service.CheckLoginPermissionAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, deadline, cancelToken).ResponseAsync;
        });

      if (response is null)
      {
        Logger.Warn("Empty response");
        // A missing response is treated as permitted, so login is not blocked by it.
        return true; // NOTE: ignore empty intern server responses
      }

      Logger.Debug($"Has login permission -> {response.HasPermission}");
      return response.HasPermission;
    }
    catch (Exception e)
    {
      Logger.Error(e);
      // Unlike the other calls here, failures are rethrown, so the login flow sees the error
      // instead of a default answer.
      throw;
    }
  }

  public async Task<bool> RequestPermissionAsync(string permission)
  {
    ValidateUtils.EnsureNotNullOrEmpty(permission);

    // Returns false without contacting the server when no client is available.
    if (Service is null) return false;

    try
    {
      var request = new RequestPermissionRequest
      {
        Permission = permission
      };
      // This call does not go through the retry helper. A refused permission arrives as an
      // RpcException and makes the method return false.
      await Service.RequestPermissionAsync(request).ResponseAsync;
      Logger.Debug("Got " + permission);

      // NOTE: Update the cache here as well.
      CacheAndPublishPermission(permission, true, false);
      return true;
    }
    catch (RpcException e)
    {
      Logger.Error($"Permission {permission} not granted, {e.StatusCode}, {e.Message}");
    }
    catch (Exception ex)
    {
      Logger.Error(ex, "Could not request permission " + permission);
    }

    return false;
  }

  public async Task<bool> GetCallWaitingIndicationAsync()
  {
    try
    {
      var response = await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.GetCallWaitingIndicationAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancelToken).ResponseAsync;
      });

      if (response is null)
      {
        Logger.Debug("Response was null");
        // When the server returns nothing, or the call fails, the indication is reported as
        // disabled.
        return false; 
      }

      return response.Enabled;
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }

    return false;
  }

  public async Task SetCallWaitingIndicationAsync(bool enabled)
  {
    try
    {
      var request = new SetCallWaitingIndicationRequest
      {
        Enabled = enabled
      };

      await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.SetCallWaitingIndicationAsync(request, null, null, cancelToken).ResponseAsync;
      });
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  public bool IsPermissionGranted(string permission)
  {
    // A missing entry and an entry stored as false both give false.
    return _permissions.TryGetValue(permission, out var isGranted) && isGranted;
  }

  public async Task<bool> EnsurePermissionGrantedAsync(string permission)
  {
    // The server is contacted only when the cache does not already show the permission as granted.
    // A successful request also updates the cache.
    return IsPermissionGranted(permission) || await RequestPermissionAsync(permission);
  }

  public bool IsUserMe(string userId)
  {
    if (string.IsNullOrEmpty(userId)) return false;

    // Returns false when no user is cached yet, and also for an empty id.
    return User?.Id == userId;
  }

  #endregion

  #region OneHubService

  protected override async Task ActivateServiceAsync()
  {
    // The base activation runs first, because the cache calls below use the client it prepares.
    await base.ActivateServiceAsync();

    // The caches are filled one after another. Each method catches its own exceptions, so one
    // failed fetch does not stop the others. The signal numbers step also fetches the
    // phone-numbers config internally.
    await CacheUserAsync();
    await CachePhonesAsync();
    await CachePrimaryPhoneAsync();
    await CacheSignalPhoneNumbersAsync();

    await CachePermissionsAsync();

    // Events are subscribed only after the initial caches are filled. Phone removals and
    // signal-number changes look up cached entries and would otherwise find nothing.
    SubscribeEvents(async (service, cancellationToken) =>
    {
      using var stream = service.SubscribeMeEvents(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancellationToken);
      await foreach (var e in stream.ResponseStream.ReadAllAsync(cancellationToken))
      {
        // Event kinds without a case here are read from the stream and ignored.
        switch (e.MeEventsCase)
        {
          case MeEventResponse.MeEventsOneofCase.AvatarChanged:
            OnAvatarChanged();
            break;
          case MeEventResponse.MeEventsOneofCase.PermissionChanged:
            OnPermissionChanged(e.PermissionChanged);
            break;
          case MeEventResponse.MeEventsOneofCase.PhoneAdded:
            await OnPhoneAddedAsync(e.PhoneAdded);
            break;
          case MeEventResponse.MeEventsOneofCase.PhoneRemoved:
            await OnPhoneRemovedAsync(e.PhoneRemoved);
            break;
          case MeEventResponse.MeEventsOneofCase.PrimaryPhoneChanged:
            await OnPrimaryPhoneChangedAsync(e.PrimaryPhoneChanged);
            break;
          case MeEventResponse.MeEventsOneofCase.SignalingPhoneNumberChanged:
            await OnSignalingPhoneNumberChangedAsync(e.SignalingPhoneNumberChanged);
            break;
        }
      }
    });
  }

  protected override async Task CompleteTeardownAsync()
  {
    // NOTE: Cleanup
    await ExecuteLockedAsync(() =>
    {
      // All cached account state is reset inside one locked call, so a reader never sees a partly
      // cleared cache.
      User = null;
      _phones.Clear();
      _signalPhoneNumbers.Clear();
      _permissions.Clear();
      PrimaryPhone = null;
    });

    // Publishing null makes the replay buffers hold null. Subscribers that attach after teardown
    // therefore no longer receive the old user, phone or number. The avatar and permission streams
    // are not reset.
    _userChangedSubject.OnNext(null);
    _primaryPhoneChangedSubject.OnNext(null);
    _signalPhoneNumberChangedSubject.OnNext(null);

    // Base teardown runs last, after the local state has been cleared and announced.
    await base.CompleteTeardownAsync();
  }

  #endregion

  #region Cache

  private async Task CacheUserAsync()
  {
    try
    {
      Logger.Trace("Try cache user");
      var response = await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.GetUserAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancelToken).ResponseAsync;
      });

      if (response?.User is null)
      {
        Logger.Debug("User");
        return;
      }

      var user = OneHubUtils.ConvertFromGrpcUser(response.User);

      // The user is passed through the user service's CacheUser, and whatever instance it returns
      // is the one stored in User and published.
      user = _oneHubUserService.CacheUser(user);
      Logger.Info($"Logged in user {user.Id}, {user.Name}, {user.EmailAddress}");
      await ExecuteLockedAsync(() => User = user);

      _userChangedSubject.OnNext(user);
    }
    catch (RpcException ex) when (ex is { StatusCode: StatusCode.NotFound })
    {
      Logger.Debug(ex.Message);
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  private async Task CachePhonesAsync()
  {
    try
    {
      Logger.Trace("Try cache phones");
      var response = await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.GetPhonesAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancelToken).ResponseAsync;
      });

      if (response?.Phones is null)
      {
        Logger.Debug("Phones");
        return;
      }

      // Each phone keeps only its id and name. The entries are added to whatever the list already
      // holds.
      var phones = response.Phones.Select(phone => new OneHubPhone(phone.PhoneId.Id, phone.Name));

      await ExecuteLockedAsync(() => _phones.AddRange(phones));
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  private async Task CachePrimaryPhoneAsync()
  {
    try
    {
      Logger.Trace("Try cache primary phone");
      var response = await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.GetPrimaryPhoneAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancelToken).ResponseAsync;
      });

      if (response?.Phone is null)
      {
        Logger.Debug("Primary phone");
        return;
      }

      // The primary phone is built straight from the response, not looked up in _phones.
      var primaryPhone = new OneHubPhone(response.Phone.PhoneId.Id, response.Phone.Name);
      await ExecuteLockedAsync(() => PrimaryPhone = primaryPhone);
      _primaryPhoneChangedSubject.OnNext(primaryPhone);
    }
    catch (RpcException e)
    {
      // RPC failures are logged at info level with just the status code. PrimaryPhone is left
      // unchanged.
      Logger.Info(e.StatusCode);
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  private async Task CacheSignalPhoneNumbersAsync()
  {
    try
    {
      Logger.Trace("Try cache signal phone numbers");
      var response = await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.GetSignalingPhoneNumbersAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancelToken).ResponseAsync;
      });

      if (response is null)
      {
        Logger.Debug("Response was null");
        return;
      }

      // The config is fetched to learn which signal number is currently selected. It may be null
      // if that call failed.
      var phoneNumbersConfig = await GetPhoneNumbersConfigAsync();

      var signalPhoneNumbers = response.SignalingPhoneNumbers
        .Select(x => OneHubUtils.ConvertFromGrpcSignalingPhoneNumber(x))
        .ToList();

      // Only server entries whose id equals the configured signal number's id are marked enabled.
      foreach (var number in signalPhoneNumbers
                 .Where(number => phoneNumbersConfig?.SignalPhoneNumber?.PhoneNumber.Id == number.PhoneNumber.Id))
      {
        number.SetEnable(true);
      }

      // The default entry is always appended. It is enabled only when no server number was
      // enabled. For example, with numbers A and B where the config points to B, the list becomes
      // A, B (enabled) and a disabled default. With no match it becomes A, B and an enabled
      // default.
      if (signalPhoneNumbers.All(x => !x.Enabled))
      {
        // NOTE: add an enabled default entry when no number is configured.
        var defaultSignalPhoneNumber = OneHubSignalPhoneNumber.Default();
        defaultSignalPhoneNumber.SetEnable(true);
        signalPhoneNumbers.Add(defaultSignalPhoneNumber);
      }
      else
      {
        signalPhoneNumbers.Add(OneHubSignalPhoneNumber.Default());
      }

      await ExecuteLockedAsync(() => _signalPhoneNumbers.AddRange(signalPhoneNumbers));
      // The first enabled entry is published. Because of the branch above, some entry is always
      // enabled at this point.
      _signalPhoneNumberChangedSubject.OnNext(signalPhoneNumbers.FirstOrDefault(x => x.Enabled));
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }
  
  private async Task CachePermissionsAsync()
  {
    try
    {
      Logger.Debug("Cache permissions");
      var response = await ExecuteWithRetryAsync((service, cancelToken) =>
      {
        // NOTE: Don't await response here only retry the exception
        return service.GetPermissionsAsync(new Google.Protobuf.WellKnownTypes.Empty(), null, null, cancelToken).ResponseAsync;
      });

      // A null or empty list returns early. In that case no permission is cached and no metric is
      // tracked.
      if (response?.Permissions is null || response.Permissions.Count == 0)
      {
        Logger.Debug("Permissions");
        return;
      }

      foreach (var permission in response.Permissions)
      {
        // Every permission the server lists is taken as granted. These initial entries are
        // published with isChanged false.
        CacheAndPublishPermission(permission, true, false);
      }

      LogPermissions(response.Permissions);
      // The metric records whether this particular permission is granted after the cache has been
      // filled.
      SolvaRia.Utils.Utils.Tracking.TrackMetrics("SynchronizeWithFunctionKeys", IsPermissionGranted("synchronize_with_function_keys"));
    }
    catch (Exception e)
    {
      Logger.Error(e);
    }
  }

  #endregion

  #region Events

  private async Task OnPhoneAddedAsync(PhoneAddedEvent e)
  {
    var phoneId = e.Phone.PhoneId.Id;
    Logger.Debug("Phone of id " + phoneId + " added");

    // An added phone is appended without checking for an entry with the same id.
    var phone = new OneHubPhone(phoneId, e.Phone.Name);
    await ExecuteLockedAsync(() => _phones.Add(phone));
  }

  private async Task OnPhoneRemovedAsync(PhoneRemovedEvent e)
  {
    var phoneId = e.PhoneId.Id;
    Logger.Debug("Phone of id " + phoneId + " removed");

    // The cached instance is looked up first, so the object that is removed is the one held in the
    // list.
    var phone = await GetCachedPhoneAsync(phoneId);
    if (phone is null)
    {
      Logger.Warn("The removal of phone of id " + phoneId + " could not be applied");
      return;
    }
    await ExecuteLockedAsync(() => _phones.Remove(phone));
  }

  private async Task OnPrimaryPhoneChangedAsync(PrimaryPhoneChangedEvent e)
  {
    var phoneId = e.Phone.PhoneId.Id;
    Logger.Debug("Primary phone changed to id " + phoneId);

    var phone = await GetCachedPhoneAsync(phoneId);
    // A primary phone not yet in the cache is added to _phones first. This keeps PrimaryPhone
    // among the listed phones.
    if (phone is null)
    {
      phone = new OneHubPhone(phoneId, e.Phone.Name);
      await ExecuteLockedAsync(() => _phones.Add(phone));
    }

    await ExecuteLockedAsync(() => PrimaryPhone = phone);
    _primaryPhoneChangedSubject.OnNext(phone);
  }

  private async Task OnSignalingPhoneNumberChangedAsync(SignalingPhoneNumberChangedEvent e)
  {
    var phoneNumberId = e.PhoneNumberId.Id;
    Logger.Debug("Signal phone number changed to id " + phoneNumberId);

    // An unknown number id is logged and ignored; the enabled flags stay as they were.
    var signalPhoneNumber = await GetCachedSignalPhoneNumberAsync(phoneNumberId);
    if (signalPhoneNumber is null)
    {
      Logger.Warn("Failed to enable signal phone number of id " + phoneNumberId);
      return;
    }
    
    await ExecuteLockedAsync(() =>
    {
      // Every entry is first disabled, then the chosen one is enabled within the same locked call.
      // Afterwards exactly one cached entry is enabled.
      _signalPhoneNumbers.Edit(list =>
      {
        foreach (var phoneNo in list)
        {
          phoneNo.SetEnable(false);
        }
      });
      signalPhoneNumber.SetEnable(true);
    });
    
    _signalPhoneNumberChangedSubject.OnNext(signalPhoneNumber);
  }

  private void OnAvatarChanged()
  {
    Logger.Debug("Avatar changed");
    // The avatar stream carries no data. Subscribers only learn that the avatar changed and must
    // fetch it themselves.
    _avatarChangedSubject.OnNext(Unit.Default);
  }

  private void OnPermissionChanged(PermissionChangedEvent e)
  {
    var permission = e.Permission;
    Logger.Debug($"Permission {permission} changed to {e.Granted}");

    // NOTE: Avoid permission propagation when the same event wasn't effective
    if (_permissions.TryGetValue(permission, out var isGranted) && e.Granted == isGranted) return;
    
    CacheAndPublishPermission(permission, e.Granted, true);
  }

  private void CacheAndPublishPermission(string permission, bool granted, bool isChanged)
  {
    // Writes or overwrites the entry before publishing, so a subscriber that calls
    // IsPermissionGranted already sees the new value.
    _permissions.AddOrUpdate(permission, granted, (_, _) => granted);
    _permissionChangedSubject.OnNext(new OneHubPermission(permission, granted, isChanged));
  }

  #endregion

  #region Cache Access

  private async Task<OneHubPhone?> GetCachedPhoneAsync(string phoneId)
  {
    // Matching uses exact ordinal equality on the id, and the first match is returned.
    return await ExecuteLockedAsync(() => _phones.Items.FirstOrDefault(phone => phone.Id.Equals(phoneId)));
  }

  private async Task<OneHubSignalPhoneNumber?> GetCachedSignalPhoneNumberAsync(string phoneNumberId)
  {
    return await ExecuteLockedAsync(() =>
      _signalPhoneNumbers.Items.FirstOrDefault(phone => phone.PhoneNumber.Id.Equals(phoneNumberId))
    );
  }

  #endregion

  #region Helpers

  private void LogPermissions(IEnumerable<string> permissions)
  {
    // Writes one permission per line in a single debug entry.
    Logger.Debug("Permissions:\n" + string.Join("\n", permissions.Select(p => $"- {p}")));
  }

  #endregion
}
