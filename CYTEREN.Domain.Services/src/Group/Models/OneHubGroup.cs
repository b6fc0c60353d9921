/*
 * Record holding a group's id, name, internal phone number and further phone numbers.
 */
using CYTEREN.Domain.Services.Me.Models;

namespace CYTEREN.Domain.Services.Group.Models
{
    public record OneHubGroup(string Id, string Name, OneHubPhoneNumber InternalPhoneNumber, List<OneHubPhoneNumber> PhoneNumbers);
}
