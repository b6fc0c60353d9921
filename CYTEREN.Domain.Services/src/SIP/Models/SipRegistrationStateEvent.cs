/*
 * Copies one registration event from the PjProject layer into a mutable domain object. It carries
 * the account id, whether the account is registered, the SIP status code and text, and an error
 * code, all taken as they arrive.
 */
using SolvaRia.PjProject.Models;

namespace CYTEREN.Domain.Services.SIP.Models;

public class SipRegistrationStateEvent
{
   public SipRegistrationStateEvent( SipRegistrationEvent registrationState )
   {
      PjAccountId = registrationState.AccountId;
      IsRegistered = registrationState.IsRegistered;
      SipStatusCode = registrationState.SipStatusCode;
      SipStatusText = registrationState.SipStatusText;
      ErrorCode = registrationState.ErrorCode;
   }

   public int PjAccountId { get; set; }
   public bool IsRegistered { get; set; }
   public int SipStatusCode { get; set; }
   public string SipStatusText { get; set; }
   public int ErrorCode { get; set; }
}
