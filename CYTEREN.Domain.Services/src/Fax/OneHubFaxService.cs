/*
 * Wraps a gRPC fax client so callers can list, move, delete, send and download faxes, and can
 * watch fax changes as Rx observables. List, delete and move requests go through the inherited
 * ExecuteWithRetryAsync. Send and download use the Service client directly and stream the PDF in
 * chunks. After ActivateServiceAsync runs, two server event streams feed four replay subjects,
 * which the public observables expose. Fax entries from a listing and from a created event get the
 * same phone-number normalisation, so both paths give matching entries.
 */
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Jalvotro.Onehub.Api.V1.Fax;
using static Jalvotro.Onehub.Api.V1.Fax.FaxService;
using Jalvotro.Onehub.Api.V1.Types;
using Google.Protobuf;
using Grpc.Core;
using CYTEREN.Domain.Extensions;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Fax.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Utils;

namespace CYTEREN.Domain.Services.Fax;

public class OneHubFaxService : OneHubService<FaxServiceClient>, IOneHubFaxService
{
    /// <summary>
    /// Used only to check the "fax" permission before listing faxes.
    /// </summary>
    private readonly IOneHubMeService _oneHubMeService;
    private readonly IPhoneNumberConverterService _phoneNumberConverterService;

    /// <summary>
    /// Each subject buffers one item, so a subscriber that joins late still gets the most recent
    /// event of that kind.
    /// </summary>
    private readonly ReplaySubject<OneHubFaxEntry> _faxEntryCreatedSubject;
    private readonly ReplaySubject<(string FaxEntryId, OneHubFaxFolder TargetFolder)> _faxEntryMovedSubject;
    private readonly ReplaySubject<string> _faxEntryDeletedSubject;
    private readonly ReplaySubject<OneHubOutgoingFax> _outgoingFaxChangedSubject;

    public OneHubFaxService(IOneHubConnectionService? oneHubConnectionService = null,
        IOneHubMeService? oneHubMeService = null,
        IPhoneNumberConverterService? phoneNumberConverterService = null)
        : base(oneHubConnectionService)
    {
        _oneHubMeService = ValidateUtils.EnsureService(oneHubMeService);
        _phoneNumberConverterService = ValidateUtils.EnsureService(phoneNumberConverterService);

        _faxEntryCreatedSubject = new ReplaySubject<OneHubFaxEntry>(1);
        _faxEntryMovedSubject = new ReplaySubject<(string FaxEntryId, OneHubFaxFolder TargetFolder)>(1);
        _faxEntryDeletedSubject = new ReplaySubject<string>(1);
        _outgoingFaxChangedSubject = new ReplaySubject<OneHubOutgoingFax>(1);
    }

    /// <summary>
    /// AsObservable hides the subject, so consumers can subscribe but cannot push events of their
    /// own.
    /// </summary>
    public IObservable<OneHubFaxEntry> FaxEntryCreated => _faxEntryCreatedSubject.AsObservable();
    public IObservable<(string FaxEntryId, OneHubFaxFolder TargetFolder)> FaxEntryMoved => _faxEntryMovedSubject.AsObservable();
    public IObservable<string> FaxEntryDeleted => _faxEntryDeletedSubject.AsObservable();
    public IObservable<OneHubOutgoingFax> OutgoingFaxChanged => _outgoingFaxChangedSubject.AsObservable();


    public async Task<List<OneHubFaxEntry>> GetFaxesAsync(DateTime filterFrom,
        DateTime filterUntil,
        OneHubFaxFolder faxFolder,
        OneHubFaxOrderBy orderBy,
        OneHubOrderDirection orderDirection,
        string groupId,
        int limit,
        int offset)
    {
        var faxes = new List<OneHubFaxEntry>();

        // Without the permission no request is sent, and the caller gets an empty list instead of
        // an error.
        if (!_oneHubMeService.IsPermissionGranted("fax"))
        {
            Logger.Debug("Cannot get faxes, permission fax not granted.");
            return faxes;
        }

        try
        {
            // Timestamp.FromDateTime accepts only UTC DateTimes, which is why both bounds are
            // converted first. The enum casts assume the local and gRPC enums share numeric
            // values.
            var request = new GetFaxesRequest
            {
                FilterFrom = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(filterFrom.ToUniversalTime()),
                FilterUntil = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(filterUntil.ToUniversalTime()),
                FolderFilter = (Jalvotro.Onehub.Api.V1.Fax.FaxFolder)faxFolder,
                FaxOrderBy = (FaxOrderBy)orderBy,
                OrderDirection = (OrderDirection)orderDirection,
                Limit = limit,
                Offset = offset
            };

            // A null or empty groupId leaves GroupId unset, so the request is not limited to a
            // group.
            if (!string.IsNullOrEmpty(groupId))
            {
                request.GroupId = new GroupId { Id = groupId };
            }

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) => await service.GetFaxesAsync(request, cancellationToken: cancelToken).ResponseAsync);

            if (response is null || response.Faxes.Count <= 0)
            {
                Logger.Debug("No faxes returned");
                return faxes;
            }

            // Both participant numbers go through the converter with the call-list source, the
            // same step OnFaxCreated applies to live events.
            faxes.AddRange(response.Faxes.Select(fax =>
            {
                var entry = OneHubUtils.ConvertFromGrpcFax(fax);

                entry.LocalParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                    entry.LocalParticipant.Number, PhoneNumberSource.IsUciCallList);

                entry.RemoteParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
                    entry.RemoteParticipant.Number, PhoneNumberSource.IsUciCallList);

                return entry;
            }));
        }
        catch (Exception e)
        {
            // Failures are logged and swallowed, so callers cannot tell an error from an empty
            // result by the return value alone.
            Logger.Error(e);
        }

        return faxes;
    }

    public async Task DeleteFaxEntryAsync(string id)
    {
        ValidateUtils.EnsureNotNullOrEmpty(id, nameof(id));

        try
        {
            var request = new DeleteFaxRequest()
            {
                FaxId = new FaxId { Id = id }
            };

            // Errors are logged and not rethrown, so the caller cannot see whether the delete
            // succeeded. Any change reaches subscribers only through the FaxDeleted event stream.
            await ExecuteWithRetryAsync<Google.Protobuf.WellKnownTypes.Empty>(async (service, cancelToken) => await service.DeleteFaxAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    public async Task MoveFaxEntryAsync(string id, OneHubFaxFolder faxFolder)
    {
        ValidateUtils.EnsureNotNullOrEmpty(id, nameof(id));

        try
        {
            var request = new MoveFaxRequest()
            {
                FaxId = new FaxId { Id = id },
                FaxFolder = (Jalvotro.Onehub.Api.V1.Fax.FaxFolder)faxFolder
            };

            // As with delete, failures are only logged, and the new folder is announced through
            // the FaxMoved event rather than a return value.
            await ExecuteWithRetryAsync<Google.Protobuf.WellKnownTypes.Empty>(async (service, cancelToken) => await service.MoveFaxAsync(request, cancellationToken: cancelToken).ResponseAsync);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    public async Task<string> SendFaxAsync(string faxNumber, string pdfFileName)
    {
        try
        {
            // The whole PDF is read into memory before streaming starts. A missing file ends up in
            // the catch block and yields an empty id.
            var bytes = await File.ReadAllBytesAsync(pdfFileName);

            // Group the bytes into chunks of 1024 bytes each
            var faxFileChunks = bytes.Select((value, index) => new { value, index })
                .GroupBy(data => data.index / 1024)
                .Select(group => group.Select(data => data.value).ToArray());

            // This client-streaming call does not go through ExecuteWithRetryAsync, so it is made
            // once and not retried.
            using var stream = Service.SendFax();

            foreach (var faxFileChunk in faxFileChunks)
            {
                // Every chunk message repeats the fax number next to its data. An empty file
                // writes no messages, but the stream is still completed.
                await stream.RequestStream.WriteAsync(new SendFaxRequest
                {
                    FaxNumber = faxNumber,
                    FileChunk = new FileChunk
                    {
                        Data = ByteString.CopyFrom(faxFileChunk)
                    }
                });
            }
            
            // Completing the request stream tells the server that no more chunks follow. Awaiting
            // the call before this would wait for a response the server cannot send yet.
            await stream.RequestStream.CompleteAsync();

            var result = await stream;
            // The server-assigned fax id is returned. Any failure returns an empty string instead.
            return result.FaxId.Id;
        }
        catch (Exception e)
        {
            Logger.Error(e);
            return string.Empty;
        }
    }

    public async Task<string> DownloadFaxAsync(string id)
    {
        ValidateUtils.EnsureNotNullOrEmpty(id, nameof(id));

        try
        {
            var faxFileChunks = new List<byte[]>();
            using var stream = Service.DownloadFaxFile(new DownloadFaxFileRequest { FaxId = new FaxId { Id = id } });

            // All chunks are buffered in memory first, so a failed read never creates a file on
            // disk.
            await foreach (var data in stream.ResponseStream.ReadAllAsync())
            {
                faxFileChunks.Add(data.FileChunk.Data.ToByteArray());
            }

            // The file gets a random name in the temp directory. Nothing here deletes it, so it
            // stays after the path is returned.
            var faxFilePath = Path.Combine(Path.GetTempPath(), "fax_" + Path.GetRandomFileName() + ".pdf");
            await using var fileStream = new FileStream(faxFilePath, FileMode.Create, FileAccess.Write);
            foreach (var faxFileChunk in faxFileChunks)
            {
                await fileStream.WriteAsync(faxFileChunk);
            }

            return faxFilePath;
        }
        catch (Exception e)
        {
            Logger.Error(e);
            return string.Empty;
        }
    }

    protected override async Task ActivateServiceAsync()
    {
        // The base activation runs first. The two event subscriptions are then registered through
        // SubscribeEvents, and each gets a service client and a cancellation token.
        await base.ActivateServiceAsync();

        SubscribeEvents(async (service, cancellationToken) =>
        {
            using var stream = service.SubscribeFaxEvents(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken);
            // The token goes into ReadAllAsync so the loop ends when the subscription is
            // cancelled.
            await foreach (var response in stream.ResponseStream.ReadAllAsync(cancellationToken))
            {
                // Event kinds other than created, moved and deleted, including an empty oneof, are
                // ignored.
                switch (response.FaxEventCase)
                {
                    case FaxEventResponse.FaxEventOneofCase.FaxCreated:
                        OnFaxCreated(response.FaxCreated);
                        break;

                    case FaxEventResponse.FaxEventOneofCase.FaxMoved:
                        OnFaxMoved(response.FaxMoved);
                        break;

                    case FaxEventResponse.FaxEventOneofCase.FaxDeleted:
                        OnFaxDeleted(response.FaxDeleted);
                        break;
                }
            }
        });

        SubscribeEvents(async (service, cancellationToken) =>
        {
            using var stream = service.SubscribeOutgoingFaxEvents(new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken);
            // Every message on this stream is treated as an outgoing-fax update, with no check of
            // its case.
            await foreach (var response in stream.ResponseStream.ReadAllAsync(cancellationToken))
            {
                OnOutgoingFaxUpdated(response.OutgoingFaxUpdated);
            }
        });
    }

    private void OnFaxCreated(FaxCreatedEvent e)
    {
        var faxId = e.Fax.FaxId.Id;
        Logger.Debug($"Fax of id {faxId} created");

        // Normalisation matches GetFaxesAsync, so a created entry can be compared with entries
        // from a list request.
        var faxEntry = OneHubUtils.ConvertFromGrpcFax(e.Fax);

        faxEntry.LocalParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
            faxEntry.LocalParticipant.Number, PhoneNumberSource.IsUciCallList);

        faxEntry.RemoteParticipant.Number = _phoneNumberConverterService.StripOwnCountryCodeIfConfigured(
            faxEntry.RemoteParticipant.Number, PhoneNumberSource.IsUciCallList);

        _faxEntryCreatedSubject.OnNext(faxEntry);
    }

    private void OnFaxMoved(FaxMovedEvent e)
    {
        var faxId = e.FaxId.Id;
        Logger.Debug($"Fax of id {faxId} moved");
        // The folder cast relies on matching numeric enum values, as it does in the list request.
        _faxEntryMovedSubject.OnNext((faxId, (OneHubFaxFolder)e.FaxFolder));
    }

    private void OnFaxDeleted(FaxDeletedEvent e)
    {
        var faxId = e.FaxId.Id;
        Logger.Debug($"Fax of id {faxId} deleted");
        _faxEntryDeletedSubject.OnNext(faxId);
    }

    private void OnOutgoingFaxUpdated(OutgoingFaxUpdatedEvent e)
    {
        var id = e.OutgoingFaxId.Id;
        Logger.Debug($"Outgoing fax of id {id} changed");
        // The timestamp is the local time when the event arrives, not a time sent by the server.
        _outgoingFaxChangedSubject.OnNext(new OneHubOutgoingFax(id, (OneHubOutgoingFaxState)e.OutgoingFaxState, e.SentPages, e.TotalPages, DateTime.Now));
    }
}
