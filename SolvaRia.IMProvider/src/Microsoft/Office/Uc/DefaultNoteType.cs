using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Out-of-office and other default note types.
/// </summary>
[TypeIdentifier("B9AA1F11-F480-4054-A84E-B5D9277E40A8", "Microsoft.Office.Uc.DefaultNoteType")]
public enum DefaultNoteType
{
    /// <summary>
    /// Unknown is 0, so an uninitialized value reads as unknown.
    /// </summary>
    ucNoteTypeUnknown = 0, // The note is not recognized
    ucNoteTypePersonal = 1, // The note is a personal note (not applicable for out of office status)
    ucNoteTypeOutOfOffice = 2, // The note is an Out of Office note
}
