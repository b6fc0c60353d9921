using System;

namespace CYTEREN.Domain.Services.Common;

/// <summary>
/// Base filter for paged, time-bounded lists, with a fixed page size of 25.
/// </summary>
public abstract record ListFilter
{
    protected ListFilter(TimeFilter timeFilter, bool isAscending)
    {
        TimeFilter = timeFilter;

        SetTimePeriod(timeFilter);

        OrderDirection = isAscending ? OneHubOrderDirection.Ascending : OneHubOrderDirection.Descending;
    }
    
    public int RequestCount => 25;
    public TimeFilter TimeFilter { get; }
    
    public DateTime StartDate { get; private set; }
    public DateTime EndDate { get; private set; }
    
    public OneHubOrderDirection OrderDirection { get; }

    // This method is used to update the start and end date, which are constructed with DateTime.Today at instantiation.
    // So if the app will be running longer than a day this will cause an error because DateTime.Today is not updated.
    // Call this before the list entries are fetched to ensure that the filter is updated and contains the correct dates.
    public void UpdateTimePeriod()
    {
        SetTimePeriod(TimeFilter);
    }
    
    /// <summary>
    /// Dates are local midnight. For LastSeven on the 10th, StartDate is the 3rd and EndDate is the
    /// 11th, an end-exclusive range of 8 days. An undefined enum value leaves the dates unchanged.
    /// </summary>
    private void SetTimePeriod(TimeFilter timeFilter)
    {
        switch (timeFilter)
        {
            case TimeFilter.Today:
                StartDate = DateTime.Today;
                EndDate = DateTime.Today.AddDays(1);
                break;

            case TimeFilter.LastSeven:
                StartDate = DateTime.Today.AddDays(-7);
                EndDate = DateTime.Today.AddDays(1);
                break;

            case TimeFilter.LastThirty:
                StartDate = DateTime.Today.AddDays(-30);
                EndDate = DateTime.Today.AddDays(1);
                break;

            case TimeFilter.All:
                // MinValue and MaxValue stand for an unbounded range.
                StartDate = DateTime.MinValue;
                EndDate = DateTime.MaxValue;
                break;
        }
    }
}
