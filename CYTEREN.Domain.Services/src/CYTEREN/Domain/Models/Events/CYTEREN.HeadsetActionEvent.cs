/*
 * Immutable record carrying a headset action together with the PjCallId it applies to and any
 * entered digits.
 */
#region Usings

using Headsets = SolvaRia.Headsets.Headsets;

#endregion

namespace CYTEREN.Domain.Models.Events;

public record HeadsetActionEvent(Headsets.HeadsetAction HeadsetAction,
                                 int PjCallId,
                                 string Digits);
