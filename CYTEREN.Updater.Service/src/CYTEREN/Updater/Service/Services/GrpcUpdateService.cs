/*
 * Exposes the updater over gRPC and forwards each call to the self-update service or to the update
 * service. This class also reads the update service's SparkleUpdater instance to report download
 * progress. A typical client asks for metadata, starts a download, streams its progress, installs,
 * and then waits for the installer's exit code. Progress reaches the stream through a handler that
 * saves the latest event arguments in a field, and the streaming loop reads that field on each
 * tick.
 */
using CYTEREN.Updater.Service.Services.SelfUpdates;
using CYTEREN.Updater.Service.Services.Updates;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using NetSparkleUpdater;
using NetSparkleUpdater.Events;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace CYTEREN.Updater.Service.Services;

public class GrpcUpdateService : Update.UpdateBase
{
    private readonly SelfUpdateService _selfUpdateService;
    private readonly UpdateService _updateService;
    private readonly ILogger<GrpcUpdateService> _logger;

    private readonly SparkleUpdater _sparkleUpdater;

    /// <summary>
    /// Latest progress reported by the updater. It stays null until the first progress event
    /// arrives, and until then the stream reports zeros.
    /// </summary>
    private ItemDownloadProgressEventArgs? _downloadProgressEventArgs;

    public GrpcUpdateService(SelfUpdateService selfUpdateService, UpdateService updateService,
        ILogger<GrpcUpdateService> logger)
    {
        _selfUpdateService = selfUpdateService;
        _updateService = updateService;
        _logger = logger;

        // This is the same updater object that the update service drives, so its progress events
        // reflect downloads started through DownloadUpdate.
        _sparkleUpdater = _updateService.SparkleUpdater;
    }

    public override async Task<StartSelfUpdateResponse> StartSelfUpdate(StartSelfUpdateRequest request,
        ServerCallContext context)
    {
        var releaseChannel = request.ReleaseChannel;
        var started = await _selfUpdateService.StartSelfUpdateAsync(releaseChannel);

        return new StartSelfUpdateResponse { UpdateStarted = started };
    }

    public override async Task SubscribeDownloadProgressEvents(Empty request,
        IServerStreamWriter<DownloadProgressResponse> responseStream, ServerCallContext context)
    {
        // The handler is attached for this call only. The finally block removes it when the stream
        // ends, whether the download finished, the client cancelled or a write failed.
        _sparkleUpdater.DownloadMadeProgress += OnDownloadMadeProgress;
        try
        {

        // Sends a snapshot about every 250 ms. Only a finished download ends the loop early; the
        // error flag is sent, but the loop keeps running until the client cancels.
        while (!context.CancellationToken.IsCancellationRequested)
        {
            var isDownloadFinished = _updateService.IsDownloadFinished;
            var errorOccured = _updateService.ErrorOccured;
            await responseStream.WriteAsync(new DownloadProgressResponse
            {
                Progress = _downloadProgressEventArgs?.ProgressPercentage ?? 0,
                BytesReceived = _downloadProgressEventArgs?.BytesReceived ?? 0,
                TotalBytes = _downloadProgressEventArgs?.TotalBytesToReceive ?? 0,
                IsDownloadFinished = isDownloadFinished,
                ErrorOccurred = errorOccured
            });
            
            // The snapshot carrying the finished flag is written before the break, so the client
            // always receives it.
            if (isDownloadFinished) break;

            await Task.Delay(250);
        }

        }
        finally
        {
            _updateService.SparkleUpdater.DownloadMadeProgress -= OnDownloadMadeProgress;
        }
    }

    public override async Task<GetUpdateMetadataResponse> GetUpdateMetadata(GetUpdateMetadataRequest request,
        ServerCallContext context)
    {
        // Version.Parse throws on a malformed version string, so the call fails before any appcast
        // request is made.
        var serverVersion = System.Version.Parse(request.ServerVersion);
        var releaseChannel = request.ReleaseChannel;
        var appCastItem = await _updateService.GetUpdateInfoAsync(serverVersion, releaseChannel);

        // When no item matches, the response has IsAvailable set to false and an empty title and
        // version.
        return new GetUpdateMetadataResponse
        {
            IsAvailable = appCastItem != null,
            Title = appCastItem?.Title ?? string.Empty,
            Version = appCastItem?.Version ?? string.Empty
        };
    }

    public override async Task<GetInstallationInfoResponse> GetInstallationInfo(Empty request,
        ServerCallContext context)
    {
        // Waits for the first exit code the observable emits after this call subscribes, and the
        // call stays open until then.
        var exitCode = await _updateService.ExitCodeChanged.FirstAsync().ToTask();
        _logger.LogDebug("Exit code {ExitCode}", exitCode);

        return new GetInstallationInfoResponse { ExitCode = exitCode };
    }

    public override async Task<Empty> DownloadUpdate(Empty request, ServerCallContext context)
    {
        await _updateService.DownloadUpdateAsync();

        return new Empty();
    }

    public override async Task<Empty> InstallUpdate(Empty request, ServerCallContext context)
    {
        await _updateService.InstallUpdateAsync();

        return new Empty();
    }
    
    public override async Task<Empty> ShutdownApplication(Empty request, ServerCallContext context)
    {
        Program.Shutdown();

        return await Task.FromResult(new Empty());
    }

    public override async Task<CancelUpdateDownloadResponse> CancelUpdateDownload(Empty request, ServerCallContext context)
    {
        return await Task.FromResult(new CancelUpdateDownloadResponse { IsCanceled = _updateService.CancelDownload() });
    }

    /// <summary>
    /// Keeps only the newest arguments and does not record which item they belong to.
    /// </summary>
    private void OnDownloadMadeProgress(object? sender, AppCastItem item, ItemDownloadProgressEventArgs? args)
    {
        _downloadProgressEventArgs = args;
    }
}
