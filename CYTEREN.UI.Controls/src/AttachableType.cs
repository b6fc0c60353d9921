/*
 * Enum of two values, where Many is the default zero value and Once is the other.
 */
namespace CYTEREN.UI.Controls;

public enum AttachableType
{
    Many,
    Once
}
