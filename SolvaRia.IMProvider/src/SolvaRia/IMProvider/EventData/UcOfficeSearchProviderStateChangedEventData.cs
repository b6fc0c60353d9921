/*
 * Carries a search provider status change for COM callers; the status comes from the constructor,
 * while Provider is always ucSearchProviderOtherContacts.
 */
using System.Runtime.InteropServices;

using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider.EventData;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class UcOfficeSearchProviderStateChangedEventData : SearchProviderStateChangedEventData
{
    public new SearchProviderStatusType NewStatus { get; }

    public new SearchProviders Provider => SearchProviders.ucSearchProviderOtherContacts;

    internal UcOfficeSearchProviderStateChangedEventData(SearchProviderStatusType statusType)
    {
        NewStatus = statusType;
    }
}
