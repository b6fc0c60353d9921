/*
 * Extends IOneHubService with voicemail work: streams for created, moved and deleted voicemails, a
 * DynamicData stream and list snapshot of mailboxes, and async calls to page, move, delete and
 * download voicemails. Further calls dial a voicemail or mailbox through either a phone number or
 * an optional phone id, and transfer or grab calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DynamicData;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Redirect.Models;
using CYTEREN.Domain.Services.Voicemail.Models;

namespace CYTEREN.Domain.Services.Voicemail;

public interface IOneHubVoicemailService : IOneHubService
{
    IObservable<OneHubVoicemailEntry> VoiceMailCreated { get; }

    IObservable<(string, OneHubVoicemailFolder)> VoiceMailMoved { get; }

    IObservable<string> VoiceMailDeleted { get; }

    IObservable<IChangeSet<OneHubMailbox>> ConnectMailboxes();

    List<OneHubMailbox> GetMailboxes();

    /// <summary>
    /// Results are paged by limit and offset within the date range; an omitted folder is
    /// Unspecified and an omitted mailboxId is null.
    /// </summary>
    Task<List<OneHubVoicemailEntry>> GetVoiceMailsAsync(DateTime filterFrom, DateTime filterUntil, OneHubVoiceMailOrderBy orderBy, OneHubOrderDirection orderDirection, int limit, int offset, OneHubVoicemailFolder folder = OneHubVoicemailFolder.Unspecified, string? mailboxId = null);

    Task MoveVoiceMailAsync(string voiceMailId, OneHubVoicemailFolder voicemailFolder);

    Task DeleteVoiceMailAsync(string voiceMailId);

    Task<string?> DownloadVoiceMailFileAsync(string voiceMailId);
    Task<OneHubVoicemailFolder?> GetVoiceMailFolderAsync(string voiceMailId);

    Task CallVoicemailViaNumberAsync(string voiceMailId, string phoneNumber);

    Task CallVoicemailViaPhoneAsync(string voiceMailId, string? phoneId = null);

    Task CallMailboxViaNumberAsync(string mailboxId, string phoneNumber);
    Task CallMailboxViaPhoneAsync(string mailboxId, string? phoneId = null);

    Task TransferToVoicemailBoxAsync(string callId, string mailboxId);

    Task GrabVoicemailBoxCallAsync(string callId, string? phoneId = null);
}
