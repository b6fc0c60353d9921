using System.Reactive.Linq;
using DynamicData;

namespace CYTEREN.Domain.Services.Tests;

public static class Waits
{
    /// <summary>
    /// A list's current items, then its items after each change (a list connected while empty sends nothing until
    /// it changes): for <see cref="DomainServicesFixture.WaitForAsync{T}"/>.
    /// </summary>
    public static IObservable<IReadOnlyCollection<T>> Live<T>(IObservable<IChangeSet<T>> changes) where T : notnull =>
        changes.StartWithEmpty().ToCollection().Replay(1).AutoConnect(0);

    /// <summary>Waits for a condition on a model that reports its change by no observable.</summary>
    public static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }
}
