using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Specifies the type of the endpoint of a contact.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.ContactEndpointType")]
public enum ContactEndpointType
{
    /// <summary>
    /// Max (6) counts the real types and is not itself an endpoint.
    /// </summary>
    ucContactEndpointTypeWorkPhone = 0,
    ucContactEndpointTypeMobilePhone = 1,
    ucContactEndpointTypeHomePhone = 2,
    ucContactEndpointTypeOtherPhone = 3,
    ucContactEndpointTypeLync = 4,
    ucContactEndpointTypeVoiceMail = 5,
    ucContactEndpointTypeMax = 6
}
