/*
 * Keeps the latest calendar state reported by each named calendar source and folds them into one
 * cumulated state. An event is raised only when that cumulated value changes.
 * OfficeCalendarStateChanged stores the new per-source value between two evaluations of
 * GetCumulatedOfficeCalendarState and compares the two results. The per-source states live in a
 * concurrent dictionary keyed by source name, which is the only state the methods share.
 */
using System.Collections.Concurrent;
using NLog;
using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Wcf;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Wcf;

public class WcfCalendarStateApi : CalendarStateApi
{
    public delegate void OfficeCalendarStateChangedHandler(UccOfficeCalendarState oldState, UccOfficeCalendarState newState);

    /// <summary>
    /// Holds one entry per calendar source name; a repeated name overwrites the earlier state
    /// instead of adding a second entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, UccOfficeCalendarState> _officeCalendarStateDictionary;
    private readonly bool _isInterestedInCalendarState;
    private readonly Logger _logger = NLogConfigurator.GetLogger4CurrentClass();

    public WcfCalendarStateApi(bool isInterestedInCalendarState)
    {
        _isInterestedInCalendarState = isInterestedInCalendarState;
        _officeCalendarStateDictionary = new ConcurrentDictionary<string, UccOfficeCalendarState>();
    }

    internal event OfficeCalendarStateChangedHandler? CumulatedOfficeCalendarStateChanged;

    public override void OfficeCalendarStateChanged(UccOfficeCalendarState oldOfficeCalendarState, UccOfficeCalendarState newOfficeCalendarState, string calendarSourceName)
    {
        _logger.Info($"{calendarSourceName}: Changed from {oldOfficeCalendarState} to {newOfficeCalendarState}");
        if (_officeCalendarStateDictionary.TryGetValue(calendarSourceName, out var oldCalendarState))
        {
            _logger.Info($"Old cached state: {oldCalendarState}");
        }

        // Taking the cumulated state before and after the write makes the event carry the combined
        // value, not the single source's old and new values passed in, which are only logged.
        var cumulatedOld = GetCumulatedOfficeCalendarState();
        _officeCalendarStateDictionary[calendarSourceName] = newOfficeCalendarState;
        var cumulatedNew = GetCumulatedOfficeCalendarState();

        if (cumulatedOld == cumulatedNew)
        {
            _logger.Info($"Cumulated state not changed: {cumulatedOld}");
        }
        else
        {
            _logger.Info($"Cumulated state changed from {cumulatedOld} to {cumulatedNew}");
            CumulatedOfficeCalendarStateChanged?.Invoke(cumulatedOld, cumulatedNew);
        }
    }

    public override bool IsClientInterestedInCalendarState()
    {
        return _isInterestedInCalendarState;
    }

    /// <summary>
    /// Returns the highest non-Undefined state by enum order, or Undefined if the dictionary is
    /// empty or every source is Undefined. For example, sources holding Undefined and two defined
    /// states yield the larger of the two defined ones.
    /// </summary>
    private UccOfficeCalendarState GetCumulatedOfficeCalendarState()
    {
        var officeCalendarState = UccOfficeCalendarState.Undefined;
        foreach (var state in _officeCalendarStateDictionary.Values)
        {
            if (state == UccOfficeCalendarState.Undefined)
            {
                continue;
            }

            if (officeCalendarState == UccOfficeCalendarState.Undefined)
            {
                officeCalendarState = state;
            }
            else if (state > officeCalendarState)
            {
                officeCalendarState = state;
            }
        }

        return officeCalendarState;
    }
}
