/*
 * Holds a start and end item index.
 */
namespace CYTEREN.UI.Controls
{
	/// <summary>
	/// Helper for virtualization.
	/// </summary>
	internal readonly struct ItemRange
	{
		public int StartIndex { get; }

		public int EndIndex { get; }

		public ItemRange(int startIndex, int endIndex)
		{
			StartIndex = startIndex;
			EndIndex = endIndex;
		}

		/// <summary>
		/// Both bounds are inclusive, so a range from 3 to 5 contains 3, 4 and 5.
		/// </summary>
		public bool Contains(int itemIndex) => itemIndex >= StartIndex && itemIndex <= EndIndex;
	}
}
