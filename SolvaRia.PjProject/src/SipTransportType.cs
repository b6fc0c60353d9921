/// <summary>
/// SIP transport choices numbered from 1, so a default value of 0 matches none of them.
/// </summary>
public enum SipTransportType
{
    UDP = 1,
    TCP = 2,
    TLS = 3
}
