/*
 * Immutable pair of an integer position and a length, set only through the constructor.
 */
namespace CYTEREN.UI.Controls;

public struct PositionLength
{
    public int Position { get; }
    public int Length { get; }

    public PositionLength(int position, int length)
    {
        Position = position;
        Length   = length;
    }
}
