/*
 * Supplies a fixed COM-visible alert level: notifications enabled, neutral privacy and any alert
 * mode, with no state to configure.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class UcOfficeAlertLevel : AlertLevel
{
    public bool NotificationEnabled => true;
    public AlertPrivacyType LevelOfPrivacy => AlertPrivacyType.ucAlertPrivacyNeutral;
    public AlertModeTypes AlertModes => AlertModeTypes.ucAlertModeAny;
}
