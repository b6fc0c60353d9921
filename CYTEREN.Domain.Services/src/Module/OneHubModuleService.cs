/*
 * Keeps a local, observable list of modules in step with the server and lets callers switch
 * modules on or off. The list is filled by a full load whenever one of two permissions changes,
 * and kept current by a server event stream that is opened when the service activates. Every
 * change to the list runs inside ExecuteLockedAsync, and subscribers see those changes through
 * Connect. Activate and deactivate requests only send the command; the list itself changes only
 * when the server reports back through events or a reload.
 */
using System;

using System.Linq;

using System.Reactive.Linq;


using System.Threading.Tasks;

using Jalvotro.Onehub.Api.V1.Module;

using DynamicData;

using Google.Protobuf.Collections;

using Google.Protobuf.WellKnownTypes;

using Grpc.Core;

using CYTEREN.Domain.Services.Common;

using CYTEREN.Domain.Services.Connection;

using CYTEREN.Domain.Services.Me;

using CYTEREN.Domain.Services.Me.Models;

using CYTEREN.Domain.Services.Module.Models;

using CYTEREN.Domain.Utils;



namespace CYTEREN.Domain.Services.Module;



public class OneHubModuleService

    : OneHubService<ModuleService.ModuleServiceClient>,

      IOneHubModuleService

{

    #region FIELDS



    /// <summary>
    /// Only holder of cached modules; it is read and written only inside ExecuteLockedAsync so
    /// stream events and permission reloads cannot interleave their edits.
    /// </summary>
    private readonly SourceList<OneHubModule> _modules = new();



    #endregion



    #region CONSTRUCTORS



    /// <summary>
    /// Both services may be null; the connection service goes to the base class, and the result of
    /// ValidateUtils.EnsureService is what the permission subscription is made on.
    /// </summary>
    public OneHubModuleService(IOneHubConnectionService oneHubConnectionService = null,

                               IOneHubMeService oneHubMeService = null)

        : base(oneHubConnectionService)

    {

        oneHubMeService = ValidateUtils.EnsureService(oneHubMeService);

        // The same two permission names are matched again in OnPermissionChanged, so a new name
        // must be added in both places or it is filtered out here; the subscription is not stored
        // and stays for the life of the observable.
        oneHubMeService.PermissionChanged

                       .Where(permission => permission.Name is "fkey_module_key" or "synchronize_with_function_keys")

                       .Subscribe(OnPermissionChanged);

    }



    #endregion



    #region METHODS



    /// <summary>
    /// Hands out DynamicData change sets of the cache, so a late subscriber first receives the
    /// current items and then every later edit.
    /// </summary>
    public IObservable<IChangeSet<OneHubModule>> Connect() => _modules.Connect();



    public async Task ActivateModuleAsync(string moduleId)

    {

        // An empty string is rejected as well as null, and this is the only failure that reaches
        // the caller; request errors are logged below and swallowed.
        if (string.IsNullOrEmpty(moduleId))

        {

            throw new ArgumentNullException(nameof(moduleId));

        }



        try

        {

            var request = new ActivateModuleRequest

            {

                ModuleId = new ModuleId

                {

                    Id = moduleId

                }

            };



            // ExecuteWithRetryAsync supplies the client and cancellation token; the server reply
            // is discarded, so the cache changes only when the matching event arrives.
            await ExecuteWithRetryAsync(async (service, cancelToken) =>

            {

                return await service.ActivateModuleAsync(request, cancellationToken: cancelToken);

            });

        }

        catch (Exception e)

        {

            Logger.Error(e);

        }

    }



    public async Task DeactivateModuleAsync(string moduleId)

    {

        // Same contract as ActivateModuleAsync: null or empty throws, while server or transport
        // errors are only logged.
        if (string.IsNullOrEmpty(moduleId))

        {

            throw new ArgumentNullException(nameof(moduleId));

        }



        try

        {

            var request = new DeactivateModuleRequest

            {

                ModuleId = new ModuleId

                {

                    Id = moduleId

                }

            };



            await ExecuteWithRetryAsync(async (service, cancelToken) =>

            {

                return await service.DeactivateModuleAsync(request, cancellationToken: cancelToken);

            });

        }

        catch (Exception e)

        {

            Logger.Error(e);

        }

    }



    protected override async Task ActivateServiceAsync()

    {

        // The base activation runs first so the connection is ready before the event stream is
        // opened.
        await base.ActivateServiceAsync();



        SubscribeEvents(async (service, cancellationToken) =>

        {

            // Disposing the call on loop exit, whether by cancellation or error, releases the
            // streaming request.
            using var stream = service.SubscribeModuleEvents(new(), cancellationToken: cancellationToken);



            // Events are handled one at a time, and each handler is awaited before the next
            // response is read, so edits to the cache stay in server order.
            await foreach (var response in stream.ResponseStream.ReadAllAsync(cancellationToken))

            {

                // Any other oneof case, including an unset one, is skipped without logging.
                switch (response.ModuleEventCase)

                {

                    case ModuleEventResponse.ModuleEventOneofCase.ModuleChanged:

                        await OnModuleChangedAsync(response.ModuleChanged);

                        break;

                    case ModuleEventResponse.ModuleEventOneofCase.VisibilityChanged:

                        await OnModuleVisibilityChangedAsync(response.VisibilityChanged);

                        break;

                    case ModuleEventResponse.ModuleEventOneofCase.ModuleDeleted:

                        await OnModuleDeletedAsync(response.ModuleDeleted);

                        break;

                }

            }

        });

    }



    protected override async Task CompleteTeardownAsync()

    {

        await base.CompleteTeardownAsync();

    }



    /// <summary>
    /// Because this is async void, the caller cannot observe failures; CacheModulesAsync catches
    /// and logs its own exceptions so none escape here.
    /// </summary>
    private async void OnPermissionChanged(OneHubPermission permission)

    {

        switch (permission.Name)

        {

            case "fkey_module_key":

            case "synchronize_with_function_keys":

                Logger.Info("Permission to load and cache for OneHub modules changed");

                // every new permissions we cache again

                await CacheModulesAsync();

                break;

            default:

                // do nothing

                break;

        }

    }



    /// <summary>
    /// A null result returns without touching the cache, an empty list clears it, and anything else
    /// is merged. For example, with A and B cached and the server returning B and C, B is updated
    /// in place, C is added and A remains.
    /// </summary>
    private async Task CacheModulesAsync()

    {

        try

        {

            Logger.Trace("Try get modules");

            var result = await ExecuteWithRetryAsync(async (service, cancelToken) =>

            {

                return await service.GetModulesAsync(new(), cancellationToken: cancelToken);

            });



            // An empty result clears the cache. Otherwise modules that are no longer on the server
            // are not removed here.
            if (result is null || result.Modules.Count <= 0)

            {

                Logger.Debug("No modules returned");

                if (result is not null)

                {

                    await ExecuteLockedAsync(() => _modules.Clear());

                }

                return;

            }



            await ProcessAndCacheModulesAsync(result.Modules);

        }

        catch (Exception exception)

        {

            Logger.Error(exception);

        }

    }



    private async Task OnModuleChangedAsync(ModuleChangedEvent moduleChangedEvent)

    {

        await ProcessAndCacheModulesAsync(moduleChangedEvent.Modules);

    }



    /// <summary>
    /// All changes run in one locked Edit call, so subscribers receive a single change set per
    /// batch. Matching is by Id with a linear scan for each incoming module. If the same Id appears
    /// twice in one batch, the first is added and the second finds it and updates it.
    /// </summary>
    private async Task ProcessAndCacheModulesAsync(RepeatedField<Jalvotro.Onehub.Api.V1.Module.Module> changedModules)

    {

        Logger.Debug($"Cache changed modules, count {changedModules.Count}");



        await ExecuteLockedAsync(() =>

        {

            _modules.Edit(innerList =>

            {

                foreach (var changedModule in changedModules)

                {

                    var foundModule =

                        innerList.FirstOrDefault(m => m.Id.Equals(changedModule.ModuleId.Id));

                    if (foundModule is not null)

                    {

                        foundModule.Update(changedModule);

                    }

                    else

                    {

                        innerList.Add(new OneHubModule(changedModule));

                    }

                }

            });

        });

    }



    /// <summary>
    /// The lookup takes the lock, but SetVisible runs on the returned object after the lock is
    /// released.
    /// </summary>
    private async Task OnModuleVisibilityChangedAsync(ModuleVisibilityChangedEvent e)

    {

        var moduleId = e.ModuleId.Id;

        Logger.Debug($"Module visibility of id {moduleId} changed");



        var foundModule = await GetCachedModuleAsync(moduleId);

        // The cache has no module with this Id, so the visibility change is logged and dropped.
        if (foundModule is null)

        {

            Logger.Debug(

                $"The module visibility change of id {moduleId} could not be applied");

            return;

        }



        foundModule.SetVisible(e.IsVisible);

    }



    private async Task OnModuleDeletedAsync(ModuleDeletedEvent e)

    {

        await RemoveModuleAsync(e.ModuleId.Id);

    }



    private async Task RemoveModuleAsync(string moduleId)

    {

        // Lookup and removal run in two separate locked sections; an unknown Id returns without
        // any change.
        var cachedModule = await GetCachedModuleAsync(moduleId);

        if (cachedModule is null) return;

        await ExecuteLockedAsync(() => { return _modules.Remove(cachedModule); });

    }



    private async Task<OneHubModule> GetCachedModuleAsync(string moduleId)

    {

        OneHubModule result = null;

        await ExecuteLockedAsync(() =>

        {

            try

            {

                // SingleOrDefault throws if two cached entries share an Id; that exception is
                // logged and the method then returns null, the same as when nothing matches.
                result = _modules.Items.SingleOrDefault(m => m.Id.Equals(moduleId));

            }

            catch (Exception e)

            {

                Logger.Error(e);

            }

        });



        return result;

    }



    #endregion

}
