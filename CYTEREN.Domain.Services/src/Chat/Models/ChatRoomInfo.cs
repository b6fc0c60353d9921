/*
 * Describes a chat room, optionally tied to a roster group.
 */
namespace CYTEREN.Domain.Services.Chat.Models;

public class ChatRoomInfo
{
    public string Jid { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }

    public bool IsDummyForRosterGroup { get; set; }

    public string RosterGroupName { get; set; }

    internal ChatRoomInfo(string jid, string name, string rosterGroupName)
    {
        Jid = jid;
        Name = name;
        RosterGroupName = rosterGroupName;

        // With rosterGroupName null, Description is Name and the flag is false; with an empty
        // group name, Description is empty and the flag is still false.
        Description = RosterGroupName ?? Name;
        IsDummyForRosterGroup = string.IsNullOrEmpty(rosterGroupName) == false;
    }

    public ChatRoomInfo()
    {
        // parameter less constructor for marshalling
    }
}
