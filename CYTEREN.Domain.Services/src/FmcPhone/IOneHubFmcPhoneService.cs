/*
 * Manages FMC phone entries. Reading is through a DynamicData change-set stream or a one-shot
 * list, and create, update, enable, disable and delete calls address an entry by id.
 */
using DynamicData;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.FmcPhone.Models;

namespace CYTEREN.Domain.Services.FmcPhone
{
    public interface IOneHubFmcPhoneService : IOneHubService
    {
        IObservable<IChangeSet<OneHubFmcPhone>> Connect();

        Task<List<OneHubFmcPhone>> GetFmcPhonesAsync();

        /// <summary>
        /// Only creation takes an enabled flag; Update has no such parameter, so later changes go
        /// through Enable and Disable.
        /// </summary>
        Task CreateFmcPhoneAsync(string number, int delay, bool confirmByKeypress, bool enabled,
            List<OneHubFmcPhoneSchedule> fmcPhoneSchedules);

        Task UpdateFmcPhoneAsync(string fmcPhoneId, string number, int delay, bool confirmByKeypress,
            List<OneHubFmcPhoneSchedule> fmcPhoneSchedules);

        Task EnableFmcPhoneAsync(string fmcPhoneId);

        Task DisableFmcPhoneAsync(string fmcPhoneId);

        Task DeleteFmcPhoneAsync(string fmcPhoneId);
    }
}
