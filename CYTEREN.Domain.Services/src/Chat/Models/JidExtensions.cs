/*
 * Compares two JIDs by value while allowing either one to be null: two nulls are equal, a single
 * null is unequal, and otherwise CompareTo decides.
 */
using org.jxmpp.jid;

namespace CYTEREN.Domain.Services.Chat.Models;

public static class JidExtensions
{
    public static bool HasEqualValue(this Jid jid, Jid otherJid)
    {
        if (jid == null && otherJid == null)
        {
            return true;
        }

        if (jid == null || otherJid == null)
        {
            return false;
        }

        return jid.CompareTo(otherJid) == 0;
    }
}
