/*
 * Enum of two icon placements, where Left is the default zero value.
 */
namespace CYTEREN.UI.Controls;

public enum IconPlacement
{
    Left,
    Right
}
