/*
 * Reports which contact information types changed; every instance lists the same four types,
 * availability, activity id, activity and attribution string, built into a new array by the
 * constructor.
 */
using System.Runtime.InteropServices;

using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider.EventData;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class UcContactInformationChangedEventData : ContactInformationChangedEventData
{
    public new ContactInformationType[] ChangedContactInformation { get; }

    internal UcContactInformationChangedEventData()
    {
        ChangedContactInformation = [
            ContactInformationType.ucPresenceAvailability,
            ContactInformationType.ucPresenceActivityId,
            ContactInformationType.ucPresenceActivity,
            ContactInformationType.ucPresenceAttributionString
        ];
    }
}
