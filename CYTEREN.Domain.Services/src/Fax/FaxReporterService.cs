/*
 * Appends one CSV line for each finished fax to that fax's ResultOutputPath, and does nothing for
 * faxes without one. One lock per instance makes writes from this object follow one another, and
 * write errors are logged instead of thrown.
 */
using System;
using System.IO;
using System.Threading;
using NLog;
using CYTEREN.Domain.Services.Fax.Models;

namespace CYTEREN.Domain.Services.Fax;

public class FaxReporterService : IFaxReporterService
{
    private readonly Logger _logger = LogManager.GetCurrentClassLogger();
    private readonly Lock _writeFaxResultLock = new();

    public void ReportFaxResult(QueuedFax queuedFax, OneHubOutgoingFax outgoingFax)
    {
        if (string.IsNullOrEmpty(queuedFax.ResultOutputPath))
        {
            return;
        }
        try
        {
            // Fields are semicolon-separated and double-quoted: original number, dialled number,
            // file, final state, retry count, sent/total pages and timestamp. Quotes inside values
            // are not escaped.
            var content = $"\"{queuedFax.OriginalFaxNumber}\";\"{queuedFax.FaxNumber}\";\"{queuedFax.FilePath}\";\"{outgoingFax.State}\";\"{queuedFax.RetryCount}\";\"{outgoingFax.SentPages}/{outgoingFax.TotalPages}\";\"{outgoingFax.Timestamp}\"{Environment.NewLine}";
            lock (_writeFaxResultLock)
            {
                using StreamWriter sw = new(queuedFax.ResultOutputPath, true);
                sw.Write(content);
                sw.Flush();
            }
        }
        catch (Exception err)
        {
            _logger.Error(err, $"Write CSV report to {queuedFax.ResultOutputPath}");
        }
    }
}
