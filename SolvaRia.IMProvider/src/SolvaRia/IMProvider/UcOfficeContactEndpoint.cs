/*
 * A COM-visible phone endpoint for a contact: the single number passed in serves as both display
 * name and URI, tagged with the endpoint type given at creation. CanStart applies the same
 * modality rules as the contact's own CanStart.
 */
using Microsoft.Office.Uc;
using System.Runtime.InteropServices;

namespace SolvaRia.IMProvider
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class UcOfficeContactEndpoint : ContactEndpoint
    {
        public ContactEndpointType Type { get; }

        public string DisplayName { get; }

        public string Uri { get; }

        internal UcOfficeContactEndpoint(string phoneNumber, ContactEndpointType endpointType)
        {
            Type = endpointType;
            DisplayName = phoneNumber;
            Uri = phoneNumber;
        }

        public bool CanStart(ModalityTypes modalityTypes) => modalityTypes switch
        {
            ModalityTypes.ucModalityInstantMessage => UcOfficeContactManager.IsInstantMessagingEnabled,
            ModalityTypes.ucModalityAudioVideo => true,
            _ => false,
        };
    }
}
