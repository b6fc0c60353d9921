namespace SolvaRia.Utils.Instrumentation.Extensions;

/// <summary>
/// The instrumentation extensions' namespace, which 004's WCF telephony API imports. The change set operators it
/// calls there (OnItemAdded, OnItemRefreshed, OnItemRemoved) are DynamicData's, so it holds none of its own.
/// </summary>
public static class InstrumentationExtensions
{
}
