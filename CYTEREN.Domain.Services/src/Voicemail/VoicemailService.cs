using System.Reactive.Disposables;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Voicemail.Models;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Voicemail;

/// <summary>
/// Keeps a live voicemail list that follows the current filter and applies created, moved and deleted
/// events from the voicemail service. The filter's group is the mailbox listed; the Voicemail folder holds
/// new and old (listened to) voicemails.
/// </summary>
public class VoicemailService : ListService<OneHubVoicemailEntry, VoicemailsFilter>, IVoicemailService
{
    private readonly IOneHubVoicemailService _oneHubVoicemailService;
    private readonly CompositeDisposable _cleanUp = new();
    private bool _disposed;

    protected override VoicemailsFilter DefaultFilter { get; } =
        new(VoicemailFolder.All, TimeFilter.LastThirty, GroupFilter.All, ListSort.Newest);

    protected override string Permission => "voicemail";

    public VoicemailService(IOneHubVoicemailService? oneHubVoicemailService = null)
    {
        _oneHubVoicemailService = ValidateUtils.EnsureService(oneHubVoicemailService);

        _oneHubVoicemailService.VoiceMailCreated.Subscribe(entry => Enqueue(() => Task.Run(() => InsertListEntry(entry)))).DisposeWith(_cleanUp);
        _oneHubVoicemailService.VoiceMailMoved.Subscribe(moved => Enqueue(() => Task.Run(() => GetListEntry(moved.Item1)?.SetVoicemailFolder(moved.Item2)))).DisposeWith(_cleanUp);
        _oneHubVoicemailService.VoiceMailDeleted.Subscribe(id => Enqueue(() => Task.Run(() => DeleteListEntry(id)))).DisposeWith(_cleanUp);
    }

    public IEnumerable<OneHubVoicemailEntry> Items => List.Items;

    public void DeleteCachedEntry(string voicemailId) => DeleteListEntry(voicemailId);

    /// <summary>
    /// The local list changes when the server's delete event arrives.
    /// </summary>
    public Task DeleteEntryAsync(string voicemailId) => _oneHubVoicemailService.DeleteVoiceMailAsync(voicemailId);

    /// <summary>
    /// The local entry changes when the server's move event arrives.
    /// </summary>
    public Task MoveEntryAsync(string voicemailId, OneHubVoicemailFolder voicemailFolder) =>
        _oneHubVoicemailService.MoveVoiceMailAsync(voicemailId, voicemailFolder);

    public OneHubVoicemailFolder? GetVoiceMailFolder(string voicemailId) =>
        Task.Run(() => _oneHubVoicemailService.GetVoiceMailFolderAsync(voicemailId)).GetAwaiter().GetResult();

    protected override async Task<List<OneHubVoicemailEntry>> GetEntriesAsync()
    {
        var filter = ListFilter!;
        List<OneHubVoicemailEntry> entries = [];
        foreach (var folder in Folders(filter.VoicemailFolder))
        {
            entries.AddRange(await _oneHubVoicemailService.GetVoiceMailsAsync(filter.StartDate, filter.EndDate, filter.OrderBy,
                filter.OrderDirection, filter.RequestCount, StartOffset, folder, filter.GroupId));
        }

        return entries;
    }

    /// <summary>
    /// A new voicemail is inserted when its folder is one the filter lists.
    /// </summary>
    protected override bool CanInsertListEntry(OneHubVoicemailEntry? listEntry) =>
        listEntry != null
        && (ListFilter == null || Folders(ListFilter.VoicemailFolder).Any(folder => folder == OneHubVoicemailFolder.Unspecified || folder == listEntry.VoicemailFolder))
        && base.CanInsertListEntry(listEntry);

    private static OneHubVoicemailFolder[] Folders(VoicemailFolder voicemailFolder) => voicemailFolder switch
    {
        VoicemailFolder.Voicemail => [OneHubVoicemailFolder.Inbox, OneHubVoicemailFolder.Old],
        VoicemailFolder.Private => [OneHubVoicemailFolder.Private],
        _ => [OneHubVoicemailFolder.Unspecified]
    };

    protected override void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _cleanUp.Dispose();
            }

            _disposed = true;
        }

        base.Dispose(disposing);
    }
}
