/*
 * Call participant whose name and user id are fixed at construction, while the number can still be
 * reassigned.
 */
namespace CYTEREN.Domain.Services.Call.Models
{
    public class OneHubParticipant
    {
        public OneHubParticipant(string name, string number, string? userId = null)
        {
            Name = name;
            Number = number;
            UserId = userId;
        }

        public string Name { get; }
        public string Number { get; set; }
        public string? UserId { get; }
    }
}
