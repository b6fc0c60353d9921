/*
 * Streams modules as DynamicData change sets and activates or deactivates one module by an id
 * string.
 */
using DynamicData;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Module.Models;

namespace CYTEREN.Domain.Services.Module
{
    public interface IOneHubModuleService : IOneHubService
    {
        IObservable<IChangeSet<OneHubModule>> Connect();

        Task ActivateModuleAsync(string moduleId);

        Task DeactivateModuleAsync(string moduleId);
    }
}
