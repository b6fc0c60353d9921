/*
 * Represents the signed-in user to COM callers, wrapping the given contact and one alert level
 * created in the constructor; its events are exposed through the _ISelfEvents source interface.
 */
using System.Runtime.InteropServices;

using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
[ComSourceInterfaces(typeof(_ISelfEvents))]
public partial class UcSelf : Self
{
    private readonly UcOfficeAlertLevel _alertLevel;

    public event _ISelfEvents_OnPhonesChangedEventHandler? OnPhonesChanged;

    public event _ISelfEvents_OnResiliencyModeChangedEventHandler? OnResiliencyModeChanged;

    public Contact Contact { get; }

    /// <summary>
    /// The null! initializers leave Phones, Permissions and TestCallEndpoint null, since the
    /// constructor assigns only Contact.
    /// </summary>
    public Phone[] Phones { get; } = null!;

    public AccessPermission[] Permissions { get; } = null!;

    public bool PhotoDisplayed { get; }

    public ContactEndpoint TestCallEndpoint { get; } = null!;

    public bool IsInResiliencyMode { get; }

    internal UcSelf(Contact contact)
    {
        Contact = contact;
        _alertLevel = new UcOfficeAlertLevel();
    }

    /// <summary>
    /// Returns the same alert level object on every call; the sender, notification type and urgency
    /// are not consulted.
    /// </summary>
    public AlertLevel GetAlertLevelForNotification(string senderIdentity, NotificationTypes notificationTypes, NotificationUrgencyType notificationUrgency)
    {
        return _alertLevel;
    }
}
