using DynamicData;

namespace CYTEREN.Domain.Services.Conference;

public interface IConferencesService
{
    IObservable<IChangeSet<Models.OneHubConference>> Connect();

    /// <summary>
    /// Reload and re-render all table data.
    /// </summary>
    /// <param name="reload">Enforces a hard load of the data (no caching).</param>
    Task LoadAsync(bool reload);
}
