using System.Reactive.Linq;
using System.Reflection;
using CYTEREN.Domain.Models.Various.Update;
using CYTEREN.Domain.Services.System;
using CYTEREN.Domain.Services.Update;
using CYTEREN.Domain.Services.Update.Models;
using CYTEREN.Updater.Service.Tests;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// The client's update check against the local update feed (stubs/UpdateFeed, its appcast addresses pointed there by
/// the UpdateServer setting), for the stand-in server's version 6.4.2.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public sealed class UpdateTests : IDisposable
{
    private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    private static readonly FieldInfo IsUpdaterServiceInstalled = typeof(UpdateService).GetField("_isUpdaterServiceInstalled", Private)!;

    private readonly UpdateFeedServer _feed = new();
    private readonly List<UpdateService> _services = [];

    public UpdateTests() => Environment.SetEnvironmentVariable("UpdateServer", _feed.Url);

    public void Dispose()
    {
        // Gone again, so that a later reconnect of the shared connection does not check the feed.
        _services.ForEach(service => IsUpdaterServiceInstalled.SetValue(service, false));
        Environment.SetEnvironmentVariable("UpdateServer", null);
        _feed.Dispose();
    }

    [Fact]
    public async Task UpdateForTheServerVersionAndChannelIsFoundAndHandedToTheUpdater()
    {
        var service = StartWithUpdaterService(autoCheck: true, skipVersion: string.Empty, channel: "Beta");

        var update = Assert.IsType<UpdateItem>(await WaitForAsync(service.NewestUpdateChanged, item => item != null));
        // The beta appcast's 10.1.1 is for servers 3.x.
        Assert.Equal(("10.4.0", "6.0", "6.9"), (update.Version, update.MinServerVersion, update.MaxServerVersion));
        Assert.Equal(UpdateState.Available, await service.UpdateStateChanged.FirstAsync());
        Assert.Contains("/clients/Windows/beta/appcast.xml", _feed.Requests);

        // The updater UI (008) is started from Program Files, which is "" here: a file of that name in the working
        // folder stands for it and writes down its arguments.
        var updater = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"CYTEREN\Updater\CYTEREN.Updater.UI.exe");
        var arguments = Path.GetTempFileName();
        File.WriteAllText(updater, $"#!/bin/sh\necho \"$@\" > '{arguments}'\n");
        File.SetUnixFileMode(updater, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        try
        {
            Assert.True(service.TryInitializeUpdater("Beta", "Development"));
            Assert.True(service.IsUpdateInitialized());
            for (var i = 0; i < 100 && new FileInfo(arguments).Length == 0; i++) await Task.Delay(50);
            Assert.Equal("-s6.4.2 -h127.0.0.1 -aBeta -uDevelopment", File.ReadAllText(arguments).Trim());
        }
        finally
        {
            File.Delete(updater);
            File.Delete(arguments);
        }
    }

    [Fact]
    public async Task NoUpdateIsOfferedOutsideTheServerVersionsOrWhenSkipped()
    {
        // The updater service is a Windows service: here there is none, so the registered service checks nothing.
        Assert.False(Get<IUpdateService>().CanUpdate);

        // The public appcast has updates for servers 3.x to 5.x only.
        var publicChannel = StartWithUpdaterService(autoCheck: false, skipVersion: string.Empty, channel: string.Empty);
        await publicChannel.CheckUpdateAsync();
        Assert.Equal(UpdateState.Unavailable, await publicChannel.UpdateStateChanged.FirstAsync());

        // The skipped version: the automatic check ends quietly (None), a check by hand finds nothing else.
        var skipped = StartWithUpdaterService(autoCheck: true, skipVersion: "10.4.0", channel: "Beta");
        await WaitForAsync(skipped.UpdateStateChanged, state => state == UpdateState.None);
        await skipped.CheckUpdateAsync();
        Assert.Equal(UpdateState.Unavailable, await skipped.UpdateStateChanged.FirstAsync());
        Assert.Null(await skipped.NewestUpdateChanged.FirstAsync());
    }

    /// <summary>
    /// The service builds its updater once it finds the updater service (ServiceController, Windows only) and the
    /// connection is up: both are done here by name, the found service and the step the connection starts.
    /// </summary>
    private UpdateService StartWithUpdaterService(bool autoCheck, string skipVersion, string channel)
    {
        var service = new UpdateService(autoCheck, skipVersion, channel);
        _services.Add(service);
        IsUpdaterServiceInstalled.SetValue(service, true);
        typeof(UpdateService).GetMethod("InitializeSparkle", Private)!.Invoke(service, [Get<IOneHubSystemService>().ServerVersion, channel]);
        return service;
    }
}
