/*
 * Reports the outcome of a queued fax together with its OneHubOutgoingFax result.
 */
using CYTEREN.Domain.Services.Fax.Models;

namespace CYTEREN.Domain.Services.Fax;

public interface IFaxReporterService
{
    void ReportFaxResult(QueuedFax queuedFax, OneHubOutgoingFax outgoingFax);
}
