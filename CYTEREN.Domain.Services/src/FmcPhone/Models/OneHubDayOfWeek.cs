/*
 * Monday is 1 and Sunday is 7, unlike System.DayOfWeek, so a plain cast of Sunday (0) gives
 * Unspecified.
 */
namespace CYTEREN.Domain.Services.FmcPhone.Models
{
    public enum OneHubDayOfWeek
    {
        Unspecified = 0,

        Monday = 1,

        Tuesday = 2,

        Wednesday = 3,

        Thursday = 4,

        Friday = 5,

        Saturday = 6,

        Sunday = 7
    }
}
