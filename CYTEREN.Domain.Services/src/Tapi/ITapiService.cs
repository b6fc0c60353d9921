/*
 * Sets the TAPI log level asynchronously and the caller id format synchronously.
 */
using CYTEREN.Domain.Services.Call.Phone.Models;

namespace CYTEREN.Domain.Services.Tapi
{
    public interface ITapiService
    {
        Task SetLogLevelAsync(int logLevel);

        void SetTapiCallerIdFormat(PhoneNumberFormat callerIdFormat);
    }
}
