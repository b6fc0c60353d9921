/*
 * Enum whose default zero value is None, with DropFailed as its only error.
 */
namespace CYTEREN.UI.Controls;

public enum GridExError
{
    None,
    DropFailed
}
