namespace CYTEREN.Domain.WCF.Model;

/// <summary>
/// A block of internal numbers of the line configuration; its bounds as text.
/// </summary>
public class UccLineConfigNumberRange
{
    public string? Prefix { get; set; }
    public string? StartRange { get; set; }
    public string? EndRange { get; set; }
    public bool IsFederation { get; set; }
}

public enum UccServerConnectionState
{
    Disconnected,
    Connected,
}

/// <summary>
/// A calendar's free/busy state; a higher value is the busier one.
/// </summary>
public enum UccOfficeCalendarState
{
    Undefined,
    Free,
    Tentative,
    Busy,
    OutOfOffice,
}
