using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DynamicData;
using CYTEREN.Domain.Services.Voicemail.Models;

namespace CYTEREN.Domain.Services.Voicemail;

public interface IVoicemailService: IDisposable
{
    /// <summary>
    /// Connect entries from voicemail service
    /// </summary>
    IObservable<IChangeSet<OneHubVoicemailEntry>> Connect();

    /// <summary>
    /// The currently loaded voicemails
    /// </summary>
    IEnumerable<OneHubVoicemailEntry> Items { get; }

    /// <summary>
    /// Load or reload voicemails respecting the given filter
    /// </summary>
    void Load(VoicemailsFilter listFilter, bool reload);

    /// <summary>
    /// Drops the entry from the local list only, whereas DeleteEntryAsync acts on the service.
    /// </summary>
    void DeleteCachedEntry(string voicemailId);
    Task DeleteEntryAsync(string voicemailId);
    Task MoveEntryAsync(string voicemailId, OneHubVoicemailFolder voicemailFolder);
    /// <summary>
    /// Synchronous counterpart of the service lookup; null when the folder is unknown.
    /// </summary>
    OneHubVoicemailFolder? GetVoiceMailFolder(string voicemailId);
}
