/*
 * Carries one set of XMPP connection settings as a value-type event.
 */
using CYTEREN.Domain.Services.Authentication.Models;

namespace CYTEREN.Domain.Models.Events;

public struct XmppConfigurationEvent {
  public ConnectionSettings Configuration { get; set; }
}
