/// <summary>
/// Flag-style protocol choice. All combines both bits, so its value is 3.
/// </summary>
public enum IpProtocolType
{
    IPv4 = 1,
    IPv6 = 2,
    All = IPv4 | IPv6
}
