/*
 * Wraps the voicemail gRPC client so callers get plain models, observables and awaitable tasks
 * instead of raw requests. Mailboxes are fetched once when the service activates and are held in a
 * DynamicData list that callers can snapshot or watch. Voicemail created, deleted and moved events
 * arrive on a server stream opened during activation and are re-emitted through replay subjects.
 * Most request methods send through ExecuteWithRetryAsync and log exceptions instead of throwing
 * them; only argument checks made before each try block reach the caller.
 */
using System.Reactive.Linq;
using Grpc.Core;
using Splat;
using System.Reactive.Subjects;
using DynamicData;
using Jalvotro.Onehub.Api.V1.Types;
using Jalvotro.Onehub.Api.V1.Voicemail;
using Google.Protobuf.WellKnownTypes;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Redirect.Models;
using CYTEREN.Domain.Services.Voicemail.Models;
using CYTEREN.Domain.Utils;
using static Jalvotro.Onehub.Api.V1.Voicemail.VoiceMailService;

namespace CYTEREN.Domain.Services.Voicemail;

/// <summary>
/// Connection handling, retries, event subscription and the lock come from the OneHubService base
/// class; this class adds request building, model conversion and the mailbox cache.
/// </summary>
public class OneHubVoicemailService : OneHubService<VoiceMailServiceClient>, IOneHubVoicemailService
{
    private readonly IOneHubMeService _oneHubMeService;
    private readonly IPhoneNumberConverterService _phoneNumberConverterService;

    /// <summary>
    /// Each subject replays only its latest event (buffer size 1), so a late subscriber gets the
    /// most recent created, deleted or moved notice at once, not the full history.
    /// </summary>
    private readonly ReplaySubject<OneHubVoicemailEntry> _voiceMailCreatedSubject;
    private readonly ReplaySubject<string> _voiceMailDeletedSubject;
    private readonly ReplaySubject<(string, OneHubVoicemailFolder)> _voiceMailMovedSubject;
    
    /// <summary>
    /// Filled by CacheMailboxesAsync during activation; nothing else in this class changes it, so
    /// new mailboxes appear only after the next activation.
    /// </summary>
    private readonly SourceList<OneHubMailbox> _mailboxes;

    public OneHubVoicemailService(IOneHubConnectionService? oneHubConnectionService = null, IOneHubMeService? oneHubMeService = null,
        IPhoneNumberConverterService? phoneNumberConverterService = null)
        : base(oneHubConnectionService)
    {
        // Each dependency that is not passed in is resolved from the Splat locator; the
        // null-forgiving operator only silences the compiler and adds no check.
        _oneHubMeService = oneHubMeService ?? Splat.Locator.Current.GetService<IOneHubMeService>()!;
        _phoneNumberConverterService = phoneNumberConverterService ?? Splat.Locator.Current.GetService<IPhoneNumberConverterService>()!;

        _voiceMailCreatedSubject = new ReplaySubject<OneHubVoicemailEntry>(1);
        _voiceMailDeletedSubject = new ReplaySubject<string>(1);
        _voiceMailMovedSubject = new ReplaySubject<(string, OneHubVoicemailFolder)>(1);
        
        _mailboxes = new SourceList<OneHubMailbox>();
    }

    /// <summary>
    /// AsObservable hides the subject, so subscribers can listen but cannot push events of their
    /// own.
    /// </summary>
    public IObservable<OneHubVoicemailEntry> VoiceMailCreated => _voiceMailCreatedSubject.AsObservable();
    public IObservable<(string, OneHubVoicemailFolder)> VoiceMailMoved => _voiceMailMovedSubject.AsObservable();
    public IObservable<string> VoiceMailDeleted => _voiceMailDeletedSubject.AsObservable();

    public IObservable<IChangeSet<OneHubMailbox>> ConnectMailboxes()
    {
        // A DynamicData subscriber first receives the current items as one change set, then every
        // later Edit as further change sets.
        return _mailboxes.Connect();
    }

    public List<OneHubMailbox> GetMailboxes()
    {
        // Returns a copied snapshot, so later cache refreshes do not change a list the caller
        // already holds.
        return _mailboxes.Items.ToList();
    }

    public async Task<List<OneHubVoicemailEntry>> GetVoiceMailsAsync(DateTime filterFrom, DateTime filterUntil,
        OneHubVoiceMailOrderBy orderBy, OneHubOrderDirection orderDirection, int limit, int offset,
        OneHubVoicemailFolder folder, string? mailboxId)
    {
        // The same list is returned on every exit, so the caller gets an empty list, never null,
        // when permission is missing, nothing comes back or the call fails.
        List<OneHubVoicemailEntry> entries = new List<OneHubVoicemailEntry>();
        
        if (!_oneHubMeService.IsPermissionGranted("voicemail"))
        {
            Logger.Debug("Cannot get voice mails, permission voicemail not granted.");
            return entries;
        }
        
        try {
            // Timestamp.FromDateTime accepts only UTC values, so both bounds are converted first;
            // a DateTime of unspecified kind is treated as local time by ToUniversalTime.
            var request = new GetVoicemailsRequest
            {
                FilterFrom = Timestamp.FromDateTime(filterFrom.ToUniversalTime()),
                FilterUntil = Timestamp.FromDateTime(filterUntil.ToUniversalTime()),
                VoicemailFolder = (Jalvotro.Onehub.Api.V1.Types.VoicemailFolder)folder,
                OrderBy = (VoicemailOrderBy)orderBy,
                OrderDirection = (OrderDirection)orderDirection,
                Limit = limit,
                Offset = offset,
            };

            // An empty or null id leaves MailboxId unset, so no mailbox filter is sent.
            if (!string.IsNullOrEmpty(mailboxId))
            {
                request.MailboxId = new MailboxId { Id = mailboxId };
            }

            var result = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.GetVoicemailsAsync(request, cancellationToken: cancelToken));
            
            // Matches both a null result and a result with zero voicemails.
            if(result is not { Voicemails.Count: > 0 }) {
                Logger.Debug("No voice mails returned");
                return entries;
            }

            entries.AddRange(result.Voicemails.Select(voiceMail =>
            {
                var localParticipant = voiceMail.LocalParticipant.ConvertFromGrpcParticipant();
                var remoteParticipant = voiceMail.RemoteParticipant.ConvertFromGrpcParticipant();
                
                // The nested initializers set Number on the participant objects the constructor
                // already built rather than replacing them, swapping in the raw gRPC number after
                // own-country-code stripping.
                return new OneHubVoicemailEntry(voiceMail, localParticipant, remoteParticipant)
                {
                    LocalParticipant =
                    {
                        Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                            voiceMail.LocalParticipant.Number,
                            PhoneNumberSource.IsUciCallList)
                    },
                    RemoteParticipant =
                    {
                        Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                            voiceMail.RemoteParticipant.Number,
                            PhoneNumberSource.IsUciCallList)
                    }
                };
            }));
        }
        catch (Exception e) {
            // The error is logged only; the caller gets the list as it stands at that point.
            Logger.Error(e);
        }
        
        return entries;
    }

    public async Task MoveVoiceMailAsync(string voiceMailId, OneHubVoicemailFolder voicemailFolder)
    {
        ValidateUtils.EnsureNotNullOrEmpty(voiceMailId);
        // This check sits outside the try block, so an unspecified folder throws to the caller
        // before any request is sent.
        if (voicemailFolder == OneHubVoicemailFolder.Unspecified)
        {
            throw new ArgumentNullException("voicemailFolder must be specified");
        }

        try
        {
            var request = new MoveVoicemailRequest
            {
                VoicemailId = new VoicemailId
                {
                    Id = voiceMailId
                },
                DestinationFolder = (Jalvotro.Onehub.Api.V1.Types.VoicemailFolder)voicemailFolder,
            };
            
            // The result is discarded and failures are only logged, so the caller cannot tell
            // whether the move took effect.
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.MoveVoicemailAsync(request, cancellationToken: cancelToken));
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    public async Task DeleteVoiceMailAsync(string voiceMailId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(voiceMailId);
        
        try {
            var request = new DeleteVoicemailRequest
            {
                VoicemailId = new VoicemailId
                {
                    Id = voiceMailId
                }
            };

            // Like the move, a failed delete is only logged; the caller sees the task complete
            // normally.
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.DeleteVoicemailAsync(request, cancellationToken: cancelToken));
        }
        catch (Exception e) {
            Logger.Error(e);
        }
    }

    public async Task<string?> DownloadVoiceMailFileAsync(string voiceMailId)
    {
        if (string.IsNullOrEmpty(voiceMailId))
        {
            throw new ArgumentNullException(nameof(voiceMailId));
        }
        
        try
        {
            var voiceMailFileChunks = new List<byte[]>();
            // Calls Service directly instead of ExecuteWithRetryAsync, so a dropped download
            // stream is not retried.
            using var response = Service.DownloadVoicemailFile(new DownloadVoicemailRequest
            {
                VoicemailId = new VoicemailId
                {
                    Id = voiceMailId,
                }
            });
            
            // Every chunk is held in memory until the stream ends, so the file is created only
            // after the whole download has arrived.
            await foreach (var fileChunk in response.ResponseStream.ReadAllAsync())
            {
                voiceMailFileChunks.Add(fileChunk.FileChunk.Data.ToByteArray());
            }

            // A random file name in the temp folder keeps concurrent downloads from overwriting
            // each other; nothing in this class deletes the file afterwards.
            var voiceMailFilePath = Path.Combine(Path.GetTempPath(), "voice_mail_" + Path.GetRandomFileName() + ".wav");
            // The stream is disposed when the method leaves this scope, which flushes the written
            // chunks before the caller opens the returned path.
            await using FileStream fileStream = new FileStream(voiceMailFilePath, FileMode.Create, FileAccess.Write);
            {
                foreach (var dataChunk in voiceMailFileChunks)
                {
                    await fileStream.WriteAsync(dataChunk);
                }

                return voiceMailFilePath;
            }
        }
        catch (Exception e)
        {
            Logger.Error(e);
            // Null signals a failed download or write; a failure while writing can leave a partly
            // written file in the temp folder.
            return null;
        }
    }

    public async Task<OneHubVoicemailFolder?> GetVoiceMailFolderAsync(string voiceMailId)
    {
        if (string.IsNullOrEmpty(voiceMailId))
        {
            throw new ArgumentNullException(nameof(voiceMailId));
        }

        try
        {
            var request = new GetVoicemailRequest
            {
                VoicemailId = new VoicemailId
                {
                    Id = voiceMailId,
                }
            };
            
            var result = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.GetVoicemailAsync(request, cancellationToken: cancelToken));

            // The null-conditional yields null when no result came back; otherwise the gRPC folder
            // is cast by numeric value to the local enum.
            return (OneHubVoicemailFolder?)result?.Voicemail.VoicemailFolder;
        }
        catch (Exception e) {
            Logger.Error(e);
        }

        return null;
    }

    public async Task CallVoicemailViaNumberAsync(string voiceMailId, string phoneNumber)
    {
        if (string.IsNullOrEmpty(voiceMailId))
        {
            throw new ArgumentNullException(nameof(voiceMailId));
        }
    
    // Both ids are checked before the try block, so a missing number throws to the caller instead
    // of being logged.
    if (string.IsNullOrEmpty(phoneNumber))
    {
        throw new ArgumentNullException(nameof(phoneNumber));
    }
        
        try {
            var request = new CallVoicemailViaNumberRequest
            {
                VoicemailId = new VoicemailId
                {
                    Id = voiceMailId
                },
                PhoneNumber = phoneNumber
            };
            
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.CallVoicemailViaNumberAsync(request, cancellationToken: cancelToken));
        }
        catch (Exception e) {
            Logger.Error(e);
        }
    }

    public async Task CallVoicemailViaPhoneAsync(string voiceMailId, string phoneId)
    {
        if (string.IsNullOrEmpty(voiceMailId))
        {
            throw new ArgumentNullException(nameof(voiceMailId));
        }
        
        try {
            var request = new CallVoicemailViaPhoneRequest
            {
                VoicemailId = new VoicemailId
                {
                    Id = voiceMailId
                }
            };
            
            // PhoneId is optional in the request; an empty phoneId leaves it unset rather than
            // sending an empty id.
            if (!string.IsNullOrEmpty(phoneId))
            {
                request.PhoneId = new PhoneId
                {
                    Id = phoneId
                };
            }
            
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.CallVoicemailViaPhoneAsync(request, cancellationToken: cancelToken));
        }
        catch (Exception e) {
            Logger.Error(e);
        }
    }

    public async Task CallMailboxViaNumberAsync(string mailboxId, string phoneNumber)
    {
        // These checks run outside the try block, so invalid ids reach the caller; everything
        // after them only logs on failure.
        ValidateUtils.EnsureNotNullOrEmpty(mailboxId);
        ValidateUtils.EnsureNotNullOrEmpty(phoneNumber);

        try {
            var request = new CallMailboxViaNumberRequest
            {
                MailboxId = new MailboxId
                {
                    Id = mailboxId
                },
                PhoneNumber = phoneNumber
            };
            
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.CallMailboxViaNumberAsync(request, cancellationToken: cancelToken));
        }
        catch (Exception e) {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// Calls a mailbox at a specific phone. If no phoneId is given, the mailbox is called from all configured phones.
    /// </summary>
    /// <param name="phoneId">If no phoneId is given, the mailbox is called from all configured phones.</param>
    public async Task CallMailboxViaPhoneAsync(string mailboxId, string phoneId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(mailboxId);

        try {
            var request = new CallMailboxViaPhoneRequest
            {
                MailboxId = new MailboxId
                {
                    Id = mailboxId
                }
            };
            
            // Mirrors the voicemail phone call: the PhoneId field is set only for a non-empty id.
            if (!string.IsNullOrEmpty(phoneId))
            {
                request.PhoneId = new PhoneId
                {
                    Id = phoneId
                };
            }
            
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.CallMailboxViaPhoneAsync(request, cancellationToken: cancelToken));
        }
        catch (Exception e) {
            Logger.Error(e);
        }
    }

    public async Task TransferToVoicemailBoxAsync(string callId, string mailboxId)
    {
        // Both the call id and the target mailbox are required; the call id is converted to the
        // gRPC id type by the ConvertToGrpcCallId extension.
        ValidateUtils.EnsureNotNullOrEmpty(callId);
        ValidateUtils.EnsureNotNullOrEmpty(mailboxId);

        try {
            var request = new TransferCallToVoicemailBoxRequest
            {
                CallId = callId.ConvertToGrpcCallId(),
                MailboxId = new MailboxId
                {
                    Id = mailboxId
                }
            };
            
            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.TransferCallToVoicemailBoxAsync(request, cancellationToken: cancelToken));
        }
        catch (Exception e) {
            Logger.Error(e);
        }
    }

    public async Task GrabVoicemailBoxCallAsync(string callId, string phoneId)
    {
        ValidateUtils.EnsureNotNullOrEmpty(callId);
        
        try {
            var request = new GrabVoicemailBoxCallRequest
            {
                CallId = callId.ConvertToGrpcCallId()
            };
            
            // With an empty phoneId the request carries no phone, leaving the choice to the
            // server.
            if (!string.IsNullOrEmpty(phoneId))
            {
                request.PhoneId = phoneId.ConvertToGrpcPhoneId();
            }

            await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.GrabVoicemailBoxCallAsync(request, cancellationToken: cancelToken));

        }
        catch (Exception e) {
            Logger.Error(e);
        }
    }

    protected override async Task ActivateServiceAsync()
    {
        // The base activation runs first so the client is ready before the mailbox request and the
        // event stream use it.
        await base.ActivateServiceAsync();
        
        // Awaited before the event subscription starts, so the mailbox cache is filled before any
        // voicemail event is handled.
        await CacheMailboxesAsync();
    
        // The delegate gets the client and a cancellation token from the base class; cancelling
        // the token ends the await foreach and the using disposes the stream.
        SubscribeEvents(async (service, cancellationToken) =>
        {
            using var stream = service.SubscribeVoicemailEvents(new Empty(), cancellationToken: cancellationToken);
            await foreach (var response in stream.ResponseStream.ReadAllAsync(cancellationToken))
            {
                // Dispatches on the oneof case; a case not listed here, such as an empty event, is
                // skipped without logging.
                switch (response.VoicemailEventCase)
                {
                    case VoicemailEventResponse.VoicemailEventOneofCase.VoicemailCreated:
                        OnVoiceMailCreated(response.VoicemailCreated);
                        break;
                    case VoicemailEventResponse.VoicemailEventOneofCase.VoicemailDeleted:
                        OnVoiceMailDeleted(response.VoicemailDeleted);
                        break;
                    case VoicemailEventResponse.VoicemailEventOneofCase.VoicemailMoved:
                        OnVoiceMailMoved(response.VoicemailMoved);
                        break;
                }
            }
        });
    }
    
    protected override Task CompleteTeardownAsync()
    {
        // Only defers to the base; the subjects and mailbox list are not completed or cleared
        // here, so subscribers stay attached across a teardown.
        return base.CompleteTeardownAsync();
    }

    private async Task CacheMailboxesAsync()
    {
        IEnumerable<OneHubMailbox>? mailboxes = null;
        
        try
        {
            Logger.Trace("Try mailboxes");
            
            var result = await ExecuteWithRetryAsync(async (service, cancellationToken) =>
                await service.GetMailboxesAsync(new Empty(), cancellationToken: cancellationToken));
            
            // A null answer keeps the existing cache; an empty answer clears it.
            if(result is null) {
                Logger.Debug("No mailboxes returned");
                return;
            }
            
            // Select is lazy, so the gRPC mailboxes are converted only when AddRange enumerates
            // them inside the locked edit.
            mailboxes = result.Mailboxes.Select(mailbox => new OneHubMailbox(mailbox.MailboxId.Id, mailbox.Name));
            await ExecuteLockedAsync(() =>
            {
                // Clear and AddRange in one Edit reach subscribers as a single change set, so they
                // never see an empty list between the two steps.
                _mailboxes.Edit(list =>
                {
                    list.Clear();
                    list.AddRange(mailboxes);
                });
            });
        }
        catch (Exception e)
        {
            // A failed fetch is logged and leaves the previous cache untouched.
            Logger.Error(e);
        }
    }

    private void OnVoiceMailCreated(VoicemailCreatedEvent e)
    {
        var voiceMail = e.Voicemail;
        Logger.Debug("Voice mail of id " + voiceMail.VoicemailId.Id + " created");

        var localParticipant = voiceMail.LocalParticipant.ConvertFromGrpcParticipant();
        var remoteParticipant = voiceMail.RemoteParticipant.ConvertFromGrpcParticipant();
        var entry = new OneHubVoicemailEntry(voiceMail, localParticipant, remoteParticipant);
        // Converts the same way as GetVoiceMailsAsync, but sets the stripped numbers after
        // construction instead of through nested initializers.
        entry.LocalParticipant.Number =
            _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(voiceMail.LocalParticipant.Number,
                PhoneNumberSource.IsUciCallList);
        entry.RemoteParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
            voiceMail.RemoteParticipant.Number,
            PhoneNumberSource.IsUciCallList);
        // The entry also stays in the one-item replay buffer for later subscribers.
        _voiceMailCreatedSubject.OnNext(entry);
    }

    private void OnVoiceMailDeleted(VoicemailDeletedEvent e)
    {
        var voiceMailId = e.VoicemailId.Id;
        Logger.Debug("Voice mail of id " + voiceMailId + " deleted");
        _voiceMailDeletedSubject.OnNext(voiceMailId);
    }

    private void OnVoiceMailMoved(VoicemailMovedEvent e)
    {
        var voiceMailId = e.VoicemailId.Id;
        Logger.Debug($"Voice mail of id {voiceMailId} moved");
        // The new folder is cast by numeric value, as in the other folder conversions.
        _voiceMailMovedSubject.OnNext((voiceMailId, (OneHubVoicemailFolder)e.NewFolder));
    }
    
    /// <summary>
    /// Builds an entry by the same steps as GetVoiceMailsAsync: convert both participants, then
    /// overwrite each Number with the stripped raw gRPC number.
    /// </summary>
    private OneHubVoicemailEntry? ConvertFromGrpcVoicemail(Jalvotro.Onehub.Api.V1.Types.Voicemail voiceMail)
    {
        var localParticipant = voiceMail.LocalParticipant.ConvertFromGrpcParticipant();
        var remoteParticipant = voiceMail.RemoteParticipant.ConvertFromGrpcParticipant();
        
        return new OneHubVoicemailEntry(voiceMail, localParticipant, remoteParticipant)
        {
            LocalParticipant =
            {
                Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                    voiceMail.LocalParticipant.Number,
                    PhoneNumberSource.IsUciCallList)
            },
            RemoteParticipant =
            {
                Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                    voiceMail.RemoteParticipant.Number,
                    PhoneNumberSource.IsUciCallList)
            }
        };

    }
}
