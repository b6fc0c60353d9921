/*
 * Checks the services for redirects, mobile phones and modules, plus the capability service. A
 * test starts a wait on a list or item stream, then acts through a service or an administrator's
 * grant on the server. Because the starting waits target a count reached only once items are
 * listed, any value asserted afterwards comes from the server's seeded data. Items are changed
 * through their service, and each change is seen on the item's own Changed stream. The timeout
 * redirect is set back to its seeded target and timeout at the end, so later runs in the
 * collection find it as seeded.
 */
using System.Reactive.Linq;
using Jalvotro.Onehub.Api.V1.Types;
using CYTEREN.Domain.Services.Capability;
using CYTEREN.Domain.Services.Capability.Models;
using CYTEREN.Domain.Services.FmcPhone;
using CYTEREN.Domain.Services.FmcPhone.Models;
using CYTEREN.Domain.Services.Module;
using CYTEREN.Domain.Services.Redirect;
using CYTEREN.Domain.Services.Redirect.Models;
using DynamicData;
using Jalvotro.Onehub.Api.V1.Fmcphone;
using Jalvotro.Onehub.Api.V1.Me;
using Jalvotro.Onehub.Api.V1.Module;
using Jalvotro.Onehub.Api.V1.Redirect;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>Alice's redirects, mobile (FMC) phones and modules, which her client lists once she is granted them, and the server's capabilities.</summary>
[Collection(DomainServicesCollection.Name)]
public class SettingsTests(DomainServicesFixture fixture) : IAsyncLifetime
{
    /// <summary>
    /// Each test waits until the client listens to these four event streams, because grants and
    /// changes arrive only as events.
    /// </summary>
    public async Task InitializeAsync()
    {
        await fixture.Server.ListeningAsync<MeEventResponse>();
        await fixture.Server.ListeningAsync<RedirectEventResponse>();
        await fixture.Server.ListeningAsync<FmcPhoneEventResponse>();
        await fixture.Server.ListeningAsync<ModuleEventResponse>();
    }

    public Task DisposeAsync() => Task.CompletedTask;

    [Fact]
    public async Task RedirectsAreListedRetargetedAndSwitched()
    {
        var redirects = Get<IOneHubRedirectService>();
        using var list = redirects.Connect().AsObservableList();
        // The wait for two redirects starts before the grant, so the listing it triggers is caught
        // even if it arrives at once.
        var listed = WaitForAsync(list.CountChanged, n => n == 2);
        fixture.Server.Grant("u-alice", "redirection");
        await listed;
        var timeout = redirects.GetRedirects().Single(r => r.RedirectType == OneHubRedirectType.Timeout);
        // The seeded timeout redirect goes to 202 after 20 seconds and is enabled.
        Assert.Equal(("r-alice-timeout", "202", TimeSpan.FromSeconds(20), true), (timeout.RedirectId, timeout.RedirectTarget.PhoneNumber, timeout.Timeout, timeout.Enabled));

        var retargeted = WaitForAsync(timeout.RedirectTargetChanged, t => t.PhoneNumber == "203");
        var longer = WaitForAsync(timeout.TimeoutChanged, t => t == TimeSpan.FromSeconds(30));
        await redirects.UpdateRedirectAsync(timeout.RedirectId, "203", TimeSpan.FromSeconds(30));
        // One update changes both the target and the timeout. Each change arrives on its own
        // stream, so both waits must finish.
        await Task.WhenAll(retargeted, longer);
        var always = redirects.GetRedirects().Single(r => r.RedirectType == OneHubRedirectType.Always);
        var toMailbox = WaitForAsync(always.RedirectTargetChanged, t => t.RedirectTargetType == OneHubRedirectTargetType.Mailbox);
        // A mailbox is passed as the target here, with a zero timeout.
        await redirects.UpdateRedirectAsync(always.RedirectId, new OneHubMailbox("mb-alice", "Alice"), TimeSpan.Zero);
        await toMailbox;

        var off = WaitForAsync(timeout.EnabledChanged, on => !on);
        await redirects.DisableRedirectAsync(timeout.RedirectId);
        await off;
        var on = WaitForAsync(timeout.EnabledChanged, on => on);
        await redirects.EnableRedirectAsync(timeout.RedirectId);
        await on;
        // The timeout redirect is set back to its seeded target 202 and its 20 second timeout.
        await redirects.UpdateRedirectAsync(timeout.RedirectId, "202", TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task FmcPhonesAreListedCreatedChangedSwitchedAndDeleted()
    {
        var fmcPhones = Get<IOneHubFmcPhoneService>();
        using var list = fmcPhones.Connect().AsObservableList();
        // ToCollection gives the whole list on each change, so the wait ends once the seeded phone
        // is in it.
        var seeded = (await WaitForAsync(list.Connect().ToCollection(), c => c.Any(p => p.Id == "fmc-alice"))).Single(p => p.Id == "fmc-alice");
        Assert.Equal([OneHubDayOfWeek.Monday, OneHubDayOfWeek.Friday], seeded.FmcPhoneSchedules.Single().Weekdays);
        // The seeded schedule runs from 8:00 to 17:30.
        Assert.Equal((TimeSpan.FromHours(8), new TimeSpan(17, 30, 0)), (seeded.FmcPhoneSchedules[0].From, seeded.FmcPhoneSchedules[0].To));

        var weekend = new OneHubFmcPhoneSchedule { Weekdays = [OneHubDayOfWeek.Saturday, OneHubDayOfWeek.Sunday], From = TimeSpan.FromHours(10), To = TimeSpan.FromHours(12) };
        var created = WaitForAsync(list.Connect().ToCollection(), c => c.Any(p => p.Number == "+491705550001"));
        // The new phone is created with a delay of 5, two flags set to false and one weekend
        // schedule.
        await fmcPhones.CreateFmcPhoneAsync("+491705550001", 5, false, false, [weekend]);
        var phone = (await created).Single(p => p.Number == "+491705550001");
        Assert.Equal([weekend], phone.FmcPhoneSchedules);

        var renumbered = WaitForAsync(phone.NumberChanged, n => n == "+491705550002");
        // The update also adds a default schedule, so two are expected afterwards.
        await fmcPhones.UpdateFmcPhoneAsync(phone.Id, "+491705550002", 10, true, [weekend, new OneHubFmcPhoneSchedule()]);
        await renumbered;
        var enabled = WaitForAsync(phone.EnabledChanged, on => on);
        await fmcPhones.EnableFmcPhoneAsync(phone.Id);
        await enabled;
        // Delay, keypress confirmation and the schedule count are read only after the enable round
        // trip, by which time the earlier update is expected to have arrived.
        Assert.Equal((10, true, 2), (phone.Delay, phone.ConfirmByKeypress, phone.FmcPhoneSchedules.Count));
        var disabled = WaitForAsync(phone.EnabledChanged, on => !on);
        await fmcPhones.DisableFmcPhoneAsync(phone.Id);
        await disabled;
        var deleted = WaitForAsync(list.Connect().ToCollection(), c => c.All(p => p.Id != phone.Id));
        await fmcPhones.DeleteFmcPhoneAsync(phone.Id);
        await deleted;
    }

    [Fact]
    public async Task ModulesAreListedActivatedAndDeactivated()
    {
        var modules = Get<IOneHubModuleService>();
        using var list = modules.Connect().AsObservableList();
        // Granting the module permission is expected to bring three modules into the list.
        var listed = WaitForAsync(list.CountChanged, n => n == 3);
        fixture.Server.Grant("u-alice", "fkey_module_key");
        await listed;
        var queue = list.Items.Single(m => m.Id == "m-queue");
        Assert.False(queue.IsActive);

        var active = WaitForAsync(queue.IsActiveChanged, on => on);
        await modules.ActivateModuleAsync("m-queue");
        await active;
        var inactive = WaitForAsync(queue.IsActiveChanged, on => !on);
        await modules.DeactivateModuleAsync("m-queue");
        await inactive;

        // The test expects m-recording to stay active after it is asked to deactivate.
        await modules.DeactivateModuleAsync("m-recording");
        Assert.True(list.Items.Single(m => m.Id == "m-recording").IsActive);
    }

    [Fact]
    public async Task ModuleTellsItsInitialStateToALateSubscriber()
    {
        using var list = Get<IOneHubModuleService>().Connect().AsObservableList();
        var listed = WaitForAsync(list.CountChanged, n => n == 3);
        fixture.Server.Grant("u-alice", "fkey_module_key");
        await listed;
        var queue = list.Items.Single(m => m.Id == "m-queue");
        // A subscriber that arrives after listing must still get the current state as its first
        // value within 5 seconds, not wait for a change.
        Assert.False(await queue.IsActiveChanged.FirstAsync().Timeout(TimeSpan.FromSeconds(5)));
        Assert.False(await queue.ReadOnlyChanged.FirstAsync().Timeout(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public void CapabilitiesTellTheServicesTheServerOffers()
    {
        var capabilities = Get<IOneHubCapabilityService>();
        Assert.True(capabilities.HasServiceCapability(OneHubServiceCapability.FmcPhone));
        Assert.False(capabilities.HasServiceCapability(OneHubServiceCapability.PushNotification));
        // Feature capabilities are checked per service: placing a call is offered for calls but
        // not for simple contacts.
        Assert.True(capabilities.HasFeatureCapability(OneHubServiceCapability.Call, CallCapabilityType.CallCapabilityPlaceCall));
        Assert.False(capabilities.HasFeatureCapability(OneHubServiceCapability.SimpleContact, CallCapabilityType.CallCapabilityPlaceCall));
    }
}
