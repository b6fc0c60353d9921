/*
 * Enum whose default zero value is None, with Top as its only edge.
 */
namespace CYTEREN.UI.Controls;

public enum DockEdge
{
    None,
    Top
}
