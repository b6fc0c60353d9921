using CoreWCF;
using CYTEREN.Domain.WCF.Wcf.Interfaces;
using NLog;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.WCF.Wcf;

/// <summary>
/// The contact resolution part of the local API: connected programs register their callback channel
/// (<see cref="IContactResolverCallback"/>, taken from the calling program's operation context) as a resolver
/// under a name, report when it is ready, and are asked in the order they registered.
/// </summary>
public abstract class ContactResolverApi
{
    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();
    private readonly List<Resolver> _resolvers = [];

    public void RegisterResolverCallback(string resolverName)
    {
        var callback = CallerCallback();
        lock (_resolvers)
        {
            _resolvers.RemoveAll(resolver => resolver.Callback == callback);
            _resolvers.Add(new Resolver(resolverName, callback));
        }
    }

    public void ResolverReady(bool isReady)
    {
        var callback = CallerCallback();
        lock (_resolvers)
        {
            _resolvers.Where(resolver => resolver.Callback == callback).ToList().ForEach(resolver => resolver.IsReady = isReady);
        }
    }

    public void UnRegisterResolverCallback()
    {
        var callback = CallerCallback();
        lock (_resolvers)
        {
            _resolvers.RemoveAll(resolver => resolver.Callback == callback);
        }
    }

    public bool IsResolverCallbackRegistered()
    {
        var callback = CallerCallback();
        lock (_resolvers)
        {
            return _resolvers.Any(resolver => resolver.Callback == callback);
        }
    }

    /// <summary>
    /// Hands each registered resolver (with <paramref name="onlyReady"/>, each that reported ready) to the action;
    /// a resolver that fails (its program gone) is logged and the next one asked.
    /// </summary>
    protected void InvokeCallbacks(Action<IContactResolverCallback> action, bool onlyReady)
    {
        List<Resolver> resolvers;
        lock (_resolvers)
        {
            resolvers = _resolvers.Where(resolver => resolver.IsReady || !onlyReady).ToList();
        }
        foreach (var resolver in resolvers)
        {
            try
            {
                action(resolver.Callback);
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, $"Resolver {resolver.Name} failed");
            }
        }
    }

    private static IContactResolverCallback CallerCallback() => OperationContext.Current!.GetCallbackChannel<IContactResolverCallback>();

    private sealed class Resolver(string name, IContactResolverCallback callback)
    {
        public string Name { get; } = name;
        public IContactResolverCallback Callback { get; } = callback;
        public bool IsReady { get; set; }
    }
}
