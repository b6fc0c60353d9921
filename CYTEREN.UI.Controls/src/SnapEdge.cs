/*
 * Enum with a single member, Top, which is explicitly set to zero.
 */
namespace CYTEREN.UI.Controls;

public enum SnapEdge
{
    Top = 0
}
