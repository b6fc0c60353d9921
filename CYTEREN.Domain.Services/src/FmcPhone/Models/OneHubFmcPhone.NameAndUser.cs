/*
 * Holds one FMC phone entry: dial delay, confirmation and enabled flags, schedule list and owning
 * user. Each property is set from the primary constructor and stays writable.
 */
using CYTEREN.Domain.Services.User.Models;

namespace CYTEREN.Domain.Services.FmcPhone.Models
{
    public class OneHubFmcPhone(
        string id, string number, string name, int delay,
        bool confirmByKeypress, bool enabled, bool pastLogoff,
        List<OneHubFmcPhoneSchedule> fmcPhoneSchedules, OneHubUser user)
    {
        public int Delay { get; set; } = delay;

        public bool Enabled { get; set; } = enabled;

        public bool ConfirmByKeypress { get; set; } = confirmByKeypress;

        public string Id { get; set; } = id;

        public string Number { get; set; } = number;

        public string Name { get; set; } = name;

        public bool PastLogoff { get; set; } = pastLogoff;

        /// <summary>
        /// The list passed in is stored by reference, not copied, so later changes the caller makes
        /// to it show here too.
        /// </summary>
        public List<OneHubFmcPhoneSchedule> FmcPhoneSchedules { get; set; } = fmcPhoneSchedules;

        public OneHubUser User { get; set; } = user;
    }
}
