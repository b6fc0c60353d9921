namespace de.cyteren.integration.uci.java.v30.values;

/// <summary>
/// A chat presence as the UCI (Java) API gives it: an enum whose constants stand in the order of
/// <see cref="CYTEREN.Domain.Models.Events.XmppPresenceState"/>, which UciUtils maps it to by position.
/// </summary>
public sealed class ChatPresence : global::java.lang.Enum
{
    public static readonly ChatPresence UNAVAILABLE = new(nameof(UNAVAILABLE), 0);
    public static readonly ChatPresence AVAILABLE = new(nameof(AVAILABLE), 1);
    public static readonly ChatPresence FREE_FOR_CHAT = new(nameof(FREE_FOR_CHAT), 2);
    public static readonly ChatPresence AWAY = new(nameof(AWAY), 3);
    public static readonly ChatPresence EXTENDED_AWAY = new(nameof(EXTENDED_AWAY), 4);
    public static readonly ChatPresence DO_NOT_DISTURB = new(nameof(DO_NOT_DISTURB), 5);

    private ChatPresence(string name, int ordinal) : base(name, ordinal) { }
}
