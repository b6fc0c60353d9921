/*
 * Session-bound service contract for placing and ending calls and reading dialing settings:
 * country code, area code and internal number length.
 */
using CoreWCF;
using CYTEREN.Domain.WCF.Model;

namespace CYTEREN.Domain.WCF.Wcf.Interfaces
{
    /// <summary>
    /// SessionMode.Required rejects bindings that cannot carry a session.
    /// </summary>
    [ServiceContract(Namespace = "http://cyteren/winapp", Name = "TelephonyApi", SessionMode = SessionMode.Required)]
    public interface ITelephonyApi
    {
        [OperationContract]
        string PlaceCallEx(string phoneNumber, UccPhoneNumberSource phoneNumberSource);

        [OperationContract]
        void HangupCall(string callParticipantId);

        [OperationContract]
        string GetCountryCode();

        [OperationContract]
        string GetAreaCode();

        [OperationContract]
        int GetInternalNumberLength();
    }
}
