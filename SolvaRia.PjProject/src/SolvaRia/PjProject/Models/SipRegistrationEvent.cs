/*
 * A mutable copy of a SipRegistrationState for one account. Update refreshes every field except
 * AccountId, which is readonly, so one instance can be kept per account and reused across
 * registration changes.
 */
namespace SolvaRia.PjProject.Models
{
    public class SipRegistrationEvent
    {
        public readonly int AccountId;
        public bool IsRegistered;
        public int ErrorCode;
        public int SipStatusCode;
        public string SipStatusText;

        public SipRegistrationEvent(SipRegistrationState registrationState)
        {
            AccountId = registrationState.AccountId;
            IsRegistered = registrationState.IsRegistered;
            ErrorCode = registrationState.ErrorCode;
            SipStatusCode = registrationState.SipStatusCode;
            SipStatusText = registrationState.SipStatusText;
        }

        /// <summary>
        /// Copies the same four fields as the constructor, without checking that the state's
        /// account id matches AccountId.
        /// </summary>
        public void
            Update(SipRegistrationState registrationState)
        {
            IsRegistered = registrationState.IsRegistered;
            ErrorCode = registrationState.ErrorCode;
            SipStatusCode = registrationState.SipStatusCode;
            SipStatusText = registrationState.SipStatusText;
        }
    }
}
