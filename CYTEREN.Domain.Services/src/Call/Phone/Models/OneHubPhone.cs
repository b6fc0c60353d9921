/*
 * Carries one phone as a mutable model: its number, state, type, optional owning user or group, id
 * and name. The constructor sets them all, and each stays writable afterwards.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Call.Phone.Models
{
    public class OneHubPhone
    {
        public string Number { get; set; }

        public OneHubPhoneState PhoneState { get; set; }

        public OneHubPhoneType PhoneType { get; set; }

        /// <summary>
        /// UserId and GroupId are both nullable, so a phone may name a user, a group, both or
        /// neither; callers must check before use.
        /// </summary>
        public OneHubUserId? UserId { get; set; }

        public OneHubGroupId? GroupId { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public OneHubPhone(string number, OneHubPhoneState phoneState, OneHubPhoneType phoneType,
            OneHubUserId? userId, OneHubGroupId? groupId, string id, string name)
        {
            Number = number;
            PhoneState = phoneState;
            PhoneType = phoneType;
            UserId = userId;
            GroupId = groupId;
            Id = id;
            Name = name;
        }
    }
}
