/*
 * Auto-provisioning details for one device: IP and MAC addresses fixed at construction, with a
 * host address and response flag set later.
 */
#region Usings

using System.Net;

#endregion

namespace CYTEREN.Domain.Models.Various;

public class AutoProvInfo
{
    /// <summary>
    /// Only code in this assembly can create instances.
    /// </summary>
    internal AutoProvInfo(IPAddress ipAddress,
                          string macAddress)
    {
        IpAddress = ipAddress;
        MacAddress = macAddress;
    }

    public IPAddress IpAddress { get; }
    public string MacAddress { get; }
    public string? HostAddress { get; set; }
    public bool ReceivedAutoProvResponse { get; set; }
}
