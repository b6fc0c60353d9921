/*
 * Contract for server detection whose results are pushed as provisioning info changes.
 */
using CYTEREN.Domain.Models.Various;

namespace CYTEREN.Domain.Services.AutoProv;

public interface IAutoProvService
{
    IObservable<AutoProvInfo> AutoProvInfoChanged { get; }

    Task DetectServerAsync();
}
