/*
 * Keeps a list of faxes saved to an XML settings file and sends them through the fax hub service,
 * at most one at a time. Work such as adding, finishing or retrying a fax is passed as delegates
 * to the inherited AsyncQueue. _currentOutgoingFax marks the fax in flight, and
 * TrySendQueuedFaxAsync starts the next eligible entry only while that slot is empty. Status
 * events from OutgoingFaxChanged are matched to that fax by FaxId and queue either a finish step
 * (report, delete file, remove) or a retry step (count, move to end). Changes to the list and to
 * the slot are made under _faxLock, and most steps end by saving the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using NLog;
using CYTEREN.Domain.Services.Fax.Models;
using CYTEREN.Domain.Services.Me;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Services.Fax;

/// <summary>
/// Each Func&lt;Task&gt; given to Enqueue is awaited by HandleQueuedObjectAsync, so the finish and
/// retry handlers run through the base queue rather than inside the event callback.
/// </summary>
public class FaxQueueService : AsyncQueue<Func<Task>>, IFaxQueueService
{
    private readonly IOneHubMeService _oneHubMeService;
    private readonly IOneHubFaxService _oneHubFaxService;
    private readonly IFaxReporterService _faxReporterService;
    private readonly Logger _logger = LogManager.GetCurrentClassLogger();
    private readonly SourceList<QueuedFax> _faxQueue = new();
    private readonly Lock _faxLock = new();
    /// <summary>
    /// Holds the fax that has been handed to SendFaxAsync and has no final state yet; null means
    /// the next fax may start.
    /// </summary>
    private QueuedFax? _currentOutgoingFax;
    /// <summary>
    /// A fax is retried until RetryCount reaches this value: failures 1 and 2 move it to the end of
    /// the list, and failure 3 finishes and reports it.
    /// </summary>
    private const int MaximumRetryCount = 3;

    private static string FilePath => CommonUtils.GetCombinedSettingsPath("faxqueue.xml");

    public FaxQueueService(
        IOneHubMeService? oneHubMeService = null,
        IOneHubFaxService? oneHubFaxService = null,
        IFaxReporterService? faxReporterService = null) : base(50)
    {
        _oneHubMeService = ValidateUtils.EnsureService(oneHubMeService);
        _oneHubFaxService = ValidateUtils.EnsureService(oneHubFaxService);
        _faxReporterService = ValidateUtils.EnsureService(faxReporterService);
        // Only true values trigger a send attempt, so each reconnect resumes the queue.
        _oneHubFaxService.IsConnectedChanged
            .Where(isConnected => isConnected)
            .SelectMany(_ => Observable.FromAsync(() => TrySendQueuedFaxAsync()))
            .Subscribe();
        _oneHubFaxService.OutgoingFaxChanged
            .Subscribe(OnOutgoingFaxChanged);
        // Entries from an earlier run keep their FaxId, which TrySendQueuedFaxAsync then treats as
        // possibly already sent.
        LoadFaxQueue();
    }

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        await queuedObject();
    }

    public IObservable<IChangeSet<QueuedFax>> Connect()
    {
        return _faxQueue.Connect();
    }

    public void Enqueue(QueuedFax queuedFax)
    {
        // A null fax is dropped without logging.
        if (queuedFax is null)
        {
            return;
        }
        Enqueue(async () =>
        {
            // Permission is checked when the queued work runs, not when Enqueue is called; without
            // it the fax is discarded and nothing is stored.
            if (!_oneHubMeService.IsPermissionGranted("fax"))
            {
                return;
            }
            lock (_faxLock)
            {
                _faxQueue.Add(queuedFax);
            }
            // The fax is added before the send attempt so the attempt can pick it; if another fax
            // is in flight, it only waits in the list.
            await TrySendQueuedFaxAsync();
            SaveFaxQueue();
        });
    }

    public async Task DeleteQueuedFaxAsync(string queuedFaxId)
    {
        try
        {
            lock (_faxLock)
            {
                // SingleOrDefault throws when two entries share an id; the catch below logs it and
                // skips the send and the save.
                var queuedFax = _faxQueue.Items.SingleOrDefault(q => q.Id.Equals(queuedFaxId));
                if (queuedFax is not null)
                {
                    _faxQueue.Remove(queuedFax);
                }
                // Freeing the slot lets the next fax start; later events for the removed fax no
                // longer match _currentOutgoingFax and are ignored.
                if (_currentOutgoingFax is not null && _currentOutgoingFax.Id == queuedFaxId)
                {
                    _currentOutgoingFax = null;
                }
            }
        }
        catch (Exception err)
        {
            _logger.Error(err);
            return;
        }
        await TrySendQueuedFaxAsync();
        SaveFaxQueue();
    }

    public async Task SendQueuedFaxManuallyAsync(string queuedFaxId)
    {
        lock (_faxLock)
        {
            var queuedFax = _faxQueue.Items.SingleOrDefault(q => q.Id.Equals(queuedFaxId));
            // The fax in flight keeps its id, by which its results are matched.
            if (queuedFax is null || ReferenceEquals(queuedFax, _currentOutgoingFax))
            {
                return;
            }
            // Clearing the id and state removes both the earlier-run id and any Uncertain mark, so
            // the fax becomes eligible to be sent again.
            queuedFax.FaxId = string.Empty;
            queuedFax.OutgoingFaxState = OneHubOutgoingFaxState.Unspecified;
            // While another fax is in flight, the reset entry stays queued and is picked up by a
            // later automatic attempt.
            if (_currentOutgoingFax is not null)
            {
                return;
            }
        }
        // The forced id limits the selection to this fax, even if others come earlier in the list.
        await TrySendQueuedFaxAsync(queuedFaxId);
        SaveFaxQueue();
    }

    private async Task HandleRetryQueuedFaxAsync(QueuedFax queuedFax, OneHubOutgoingFax outgoingFax)
    {
        var shouldFinish = false;
        lock (_faxLock)
        {
            _currentOutgoingFax = null;
            // For example, a fax with RetryCount 2 becomes 3 here, which equals MaximumRetryCount,
            // so it is finished instead of being retried.
            queuedFax.RetryCount++;
            shouldFinish = queuedFax.RetryCount >= MaximumRetryCount;
            if (!shouldFinish)
            {
                // The failed attempt's id is dropped so that the retry is sent, not taken for a fax
                // of an earlier run.
                queuedFax.FaxId = string.Empty;
                var currentIndex = _faxQueue.Items.IndexOf(queuedFax);
                if (currentIndex >= 0)
                {
                    try
                    {
                        // Moving the fax to the end lets other waiting faxes go first before it is
                        // retried.
                        _faxQueue.Move(currentIndex, _faxQueue.Items.Count - 1);
                    }
                    catch (Exception moveError)
                    {
                        _logger.Error(moveError, $"Failed to move fax {queuedFax.Id} in queue");
                    }
                }
            }
        }
        if (shouldFinish)
        {
            _logger.Info($"Fax {queuedFax.Id} reached retry limit.");
            await HandleFinishQueuedFaxAsync(queuedFax, outgoingFax);
            return;
        }
        await TrySendQueuedFaxAsync();
        SaveFaxQueue();
    }

    private async Task HandleFinishQueuedFaxAsync(QueuedFax queuedFax, OneHubOutgoingFax outgoingFax)
    {
        // The file is deleted and the result reported before removal, while the entry still holds
        // its path, count and output path.
        TryDeleteTemporaryFile(queuedFax.FilePath, outgoingFax.State, queuedFax.DeleteTemporaryFile);
        _faxReporterService.ReportFaxResult(queuedFax, outgoingFax);
        lock (_faxLock)
        {
            _faxQueue.Remove(queuedFax);
            if (_currentOutgoingFax is not null && _currentOutgoingFax.Id == queuedFax.Id)
            {
                _currentOutgoingFax = null;
            }
        }
        await TrySendQueuedFaxAsync();
        SaveFaxQueue();
    }

    private async Task TrySendQueuedFaxAsync(string? forcedFaxId = null)
    {
        QueuedFax? faxToSend;
        lock (_faxLock)
        {
            // Only one fax may be in flight; callers that arrive while one is sending return here,
            // and the next attempt comes from a later finish, retry or reconnect.
            if (_currentOutgoingFax is not null)
            {
                return;
            }
            // Skips faxes whose file is gone and faxes marked Uncertain, so one bad entry cannot
            // block the queue; an Uncertain entry stays queued until sent manually or deleted.
            // A manual send (forcedFaxId) looks only for the fax it was asked for.
            faxToSend = _faxQueue.Items.FirstOrDefault(queuedFax => (forcedFaxId is null || queuedFax.Id == forcedFaxId) && File.Exists(queuedFax.FilePath) && queuedFax.OutgoingFaxState != OneHubOutgoingFaxState.Uncertain);
            if (faxToSend is null)
            {
                return;
            }
            // A FaxId kept from an earlier run means the fax may already have gone out, so it is
            // marked Uncertain rather than sent twice; only a manual send, which clears the id,
            // resends it.
            if (!string.IsNullOrEmpty(faxToSend.FaxId))
            {
                _logger.Info($"The outgoing fax {faxToSend.FaxId} is already sent; fax is not sent automatically");
                faxToSend.OutgoingFaxState = OneHubOutgoingFaxState.Uncertain;
                // The entry is now Uncertain, so this follow-up attempt moves on to the next
                // eligible fax.
                Task.Run(() => TrySendQueuedFaxAsync());
                return;
            }
            // The slot is claimed inside the lock, before the await, so parallel attempts stop at
            // the check above.
            _currentOutgoingFax = faxToSend;
        }
        try
        {
            _logger.Info($"Sending fax to {faxToSend.FaxNumber} (File: {faxToSend.FilePath})");
            // The returned id is what OnOutgoingFaxChanged compares with incoming events; the
            // outcome of the fax arrives only through those events.
            faxToSend.FaxId = await _oneHubFaxService.SendFaxAsync(faxToSend.FaxNumber, faxToSend.FilePath);
            // With an empty id, the slot is freed without changing the retry count, so the fax
            // stays in place and is sent again on the next attempt.
            if (string.IsNullOrEmpty(faxToSend.FaxId))
            {
                _logger.Warn("FaxId is empty after SendFaxAsync. Clearing current fax to allow retry.");
                lock (_faxLock)
                {
                    // The slot is cleared only if it still holds this fax, so a fax started in the
                    // meantime is not dropped.
                    if (ReferenceEquals(_currentOutgoingFax, faxToSend))
                    {
                        _currentOutgoingFax = null;
                    }
                }
            }
        }
        catch (Exception loginError)
        {
            _logger.Error(loginError, "Failed to send fax");
            lock (_faxLock)
            {
                if (ReferenceEquals(_currentOutgoingFax, faxToSend))
                {
                    _currentOutgoingFax = null;
                }
            }
        }
    }

    private void OnOutgoingFaxChanged(OneHubOutgoingFax outgoingFax)
    {
        QueuedFax? currentOutgoingFax;
        lock (_faxLock)
        {
            // A local copy is kept so the handlers queued after the lock act on the fax that
            // matched, even if the slot changes later.
            currentOutgoingFax = _currentOutgoingFax;
            if (currentOutgoingFax is null)
            {
                return;
            }
            if (currentOutgoingFax.FaxId != outgoingFax.Id)
            {
                _logger.Debug($"Received OutgoingFaxChanged for ID {outgoingFax.Id}, but current fax ID is {currentOutgoingFax.FaxId}. Ignoring.");
                return;
            }
            currentOutgoingFax.OutgoingFaxState = outgoingFax.State;
        }
        // Any state not listed here is only recorded on the entry, and the fax stays in flight.
        switch (outgoingFax.State)
        {
            case OneHubOutgoingFaxState.Sent:
            case OneHubOutgoingFaxState.NoFax:
            case OneHubOutgoingFaxState.NoFile:
                Enqueue(() => HandleFinishQueuedFaxAsync(currentOutgoingFax, outgoingFax));
                break;
            case OneHubOutgoingFaxState.Failed:
            case OneHubOutgoingFaxState.Busy:
            case OneHubOutgoingFaxState.NoAnswer:
                Enqueue(() => HandleRetryQueuedFaxAsync(currentOutgoingFax, outgoingFax));
                break;
        }
    }

    private void TryDeleteTemporaryFile(string filePath, OneHubOutgoingFaxState faxState, bool deleteTemporaryFile)
    {
        // The file is deleted only when the flag is set and the fax was Sent; NoFax, NoFile or a
        // fax given up after retries keeps its file.
        if (!deleteTemporaryFile)
        {
            return;
        }
        if (faxState != OneHubOutgoingFaxState.Sent)
        {
            return;
        }
        if (!File.Exists(filePath))
        {
            return;
        }
        try
        {
            File.Delete(filePath);
        }
        catch (Exception error)
        {
            _logger.Warn($"Could not delete temporary fax file {filePath}, {error.Message}");
        }
    }

    private void SaveFaxQueue()
    {
        lock (_faxLock)
        {
            // The list is copied under the lock so that it does not change while it is serialised.
            XmlUtils.SaveXmlFile(FilePath, _faxQueue.Items.ToList());
        }
    }

    private void LoadFaxQueue()
    {
        // A null result from the loader gives an empty queue.
        var loadedFaxQueue = XmlUtils.LoadXmlFile<List<QueuedFax>>(FilePath) ?? [];
        lock (_faxLock)
        {
            _faxQueue.Clear();
            _faxQueue.AddRange(loadedFaxQueue);
        }
    }
}
