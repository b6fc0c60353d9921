using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CYTEREN.Domain.Models.Events;

namespace CYTEREN.Domain.Services.Chat.Models;

/// <summary>
/// Holds the xmpp presence status and the presence message.<br/>
/// This class is also used to serialize/deserialize the config fil.
/// </summary>
[Serializable]
public class ChatStatusPreset
{
    public XmppPresenceState XmppPresenceState { get; set; }

    public string Message { get; set; }

    /// <summary>
    /// Not serialized, so presets read from the config file always come back as non-default.
    /// </summary>
    [XmlIgnore]
    public bool IsDefault { get; set; }

    public ChatStatusPreset()
    {
        // preset from configuration, marshal support
        IsDefault = false;
    }

    /// <summary>
    /// The message is the enum value turned into text by its type converter, which may use a
    /// display attribute if the enum has one.
    /// </summary>
    public ChatStatusPreset(XmppPresenceState xmppPresenceState)
    {
        // default preset from standard status
        XmppPresenceState = xmppPresenceState;
        Message = TypeDescriptor.GetConverter(xmppPresenceState)
                                .ConvertToString(xmppPresenceState);
        IsDefault = true;
    }
}
