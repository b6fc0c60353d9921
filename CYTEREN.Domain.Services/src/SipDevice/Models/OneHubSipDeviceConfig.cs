/*
 * Holds the SIP credentials and endpoint that one soft phone registration returns.
 */
namespace CYTEREN.Domain.Services.SipDevice.Models;

public record OneHubSipDeviceConfig( string NetworkHost, string SipUserId, string Password, string Realm, int Port );
