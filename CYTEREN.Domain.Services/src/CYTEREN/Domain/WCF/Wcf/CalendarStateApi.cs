using CYTEREN.Domain.WCF.Model;

namespace CYTEREN.Domain.WCF.Wcf;

/// <summary>
/// The calendar state part of the local API: programs report their calendars' free/busy states; one program
/// registers, under its name, as the one that reports them.
/// </summary>
public abstract class CalendarStateApi
{
    private string? _calendarStateCallbackName;

    public abstract void OfficeCalendarStateChanged(UccOfficeCalendarState oldOfficeCalendarState, UccOfficeCalendarState newOfficeCalendarState, string calendarSourceName);

    public abstract bool IsClientInterestedInCalendarState();

    public void RegisterCalendarStateCallback(string resolverName) => _calendarStateCallbackName = resolverName;

    public void UnRegisterCalendarStateCallback() => _calendarStateCallbackName = null;

    public bool IsCalendarStateCallbackRegistered() => _calendarStateCallbackName != null;
}
