/*
 * Exercises RingerService's ringtone list and file lookup, then checks that ringing, test ringing
 * and both players stay silent when there is no render endpoint. The ringtone test adds a custom
 * file in a temporary folder of its own, chooses the internal and external ringtones, and removes
 * the custom one again. The second test drives the ringer with audio state events and the shared
 * player with play, stop, pause, resume and seek, and records what their observables publish.
 */
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Audio;
using CYTEREN.Domain.Services.Audio.Models;
using CYTEREN.Domain.Services.AudioPlayer.Models;
using DynamicData;
using NAudio.CoreAudioApi;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>The ringer, the players and the devices on a host without Windows audio (WASAPI, winmm).</summary>
[Collection(DomainServicesCollection.Name)]
public sealed class AudioTests : IDisposable
{
    private static readonly string Shipped = Path.Combine(AppContext.BaseDirectory, "ringtones", "Ringing.wav");

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder, which Dispose
    /// deletes together with its contents.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("cyteren-audio").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void RingtonesAreListedAndChosen()
    {
        using var ringer = new RingerService();
        using var ringtones = ringer.ConnectRingtones().AsObservableList();
        var shipped = Assert.Single(ringtones.Items);
        Assert.Equal(("Ringing.wav", false), (shipped.FilePath, shipped.IsCustom));

        var customFile = Path.Combine(_folder, "Custom.mp3");
        File.WriteAllBytes(customFile, []);
        ringer.AddRingtone(customFile);
        var custom = ringtones.Items.Single(ringtone => ringtone.IsCustom);
        // The internal choice is set by full path and the external one by bare name, to different
        // ringtones, so the tuple below shows that each flag follows only its own setting.
        ringer.RingingInternalFileName = customFile;
        ringer.RingingExternalFileName = "Ringing.wav";
        Assert.Equal((true, false, false, true), (custom.IsInternal, custom.IsExternal, shipped.IsInternal, shipped.IsExternal));
        Assert.Same(custom, ringer.GetTestRingtone());

        // A bare name is one of the shipped ringtones; a missing file or one of another type is no ringing file.
        Assert.Equal(Shipped, ringer.GetRingingFilePath("Ringing.wav"));
        Assert.Equal(customFile, ringer.GetRingingFilePath(customFile));
        Assert.Null(ringer.GetRingingFilePath("Missing.wav"));
        var textFile = Path.Combine(_folder, "notes.txt");
        File.WriteAllText(textFile, "ring");
        Assert.Null(ringer.GetRingingFilePath(textFile));

        ringer.RemoveRingtone(custom);
        // The removed ringtone was the internal choice, so the test ringtone falls back to the
        // shipped one.
        Assert.Same(shipped, ringer.GetTestRingtone());
    }

    [Fact]
    public async Task WithoutAnOutputDeviceNothingPlays()
    {
        // No endpoint is listed, and the sound mapper the players fall back to (winmm) does not open here.
        Assert.Empty(Get<IAudioDeviceService>().GetDevices(DataFlow.Render));

        using var ringer = new RingerService { UseRinging = true };
        var playing = new List<Ringtone?>();
        using var _ = ringer.PlayingRingtoneChanged.Subscribe(playing.Add);
        await ringer.HandleAudioStateEventAsync(new AudioStateEvent(PhoneAudioState.Ringing, true, null, "202", "bob", false));
        // This gives false because no player opens, and the Ringing and Connected events around it
        // must leave no ringtone reported as playing.
        Assert.False(await ringer.TryStartTestRingingAsync(ringer.GetTestRingtone()!, Shipped, null));
        await ringer.HandleAudioStateEventAsync(new AudioStateEvent(PhoneAudioState.Connected, true, null, "202", "bob", false));
        Assert.NotEmpty(playing);
        Assert.All(playing, Assert.Null);

        var player = Get<IAudioPlayerService>();
        var statuses = new List<PlaybackStatus>();
        using var __ = player.PlaybackStatusChanged.Subscribe(statuses.Add);
        await player.PlayAsync(Shipped, "voicemail-1");
        await Get<INotificationPlayerService>().PlayAsync(Shipped);
        // With no file played, stop, pause, resume and seek do nothing.
        await player.StopAsync();
        await player.PauseAsync();
        Assert.False(await player.TryResumeAsync("voicemail-1"));
        await player.ChangePositionAsync(1);
        // Neither the earlier PlayAsync with no device nor the calls after it published a status,
        // so the list is still empty.
        Assert.Empty(statuses);
        Assert.False(player.IsPaused());
    }
}
