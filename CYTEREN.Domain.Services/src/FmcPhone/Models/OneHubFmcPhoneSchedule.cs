/*
 * One schedule slot: a day plus start and end times, stored as given without comparing start and
 * end.
 */
namespace CYTEREN.Domain.Services.FmcPhone.Models
{
    public class OneHubFmcPhoneSchedule(
        string id, OneHubDayOfWeek day, TimeSpan start, TimeSpan end)
    {
        public string Id { get; set; } = id;

        public OneHubDayOfWeek Day { get; set; } = day;

        public TimeSpan Start { get; set; } = start;

        public TimeSpan End { get; set; } = end;
    }
}
