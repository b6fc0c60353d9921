/*
 * A plain settable data object implementing IUcOfficeUser that carries a user's identity, phone
 * numbers, Do Not Disturb flag and availability states to Office.
 */
using SolvaRia.IMProvider.Interfaces;
using SolvaRia.IMProvider.Models;

namespace CYTEREN.Domain.Services.ImProvider.Models
{
    public class UcOfficeUser : IUcOfficeUser
    {
        public string Id { get; set; }
        public string JabberId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string ChatPresenceMessage { get; set; }
        public string InternalPhone { get; set; }
        public string MobilePhone { get; set; }
        public string Phone { get; set; }
        public string Phone2 { get; set; }
        public string HomePhone {  get; set; }
        public bool DoNotDisturb { get; set; }
        public TelephonyAvailability TelephonyAvailability { get; set; }
        public ChatAvailability ChatAvailability { get; set; }
        /// <summary>
        /// Typed as object, and ImProviderService never sets it, so it stays null for users it
        /// builds.
        /// </summary>
        public object Avatar { get; set; }
    }
}
