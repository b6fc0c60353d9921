/*
 * Gives Office a COM-visible conversation window object. It declares the size-change and attention
 * events along with read-only geometry, docking, full-screen and window-handle properties.
 */
using System.Runtime.InteropServices;
using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[ComSourceInterfaces(typeof(_IConversationWindowEvents))]
	public class UcOfficeConversationWindow : ConversationWindow
	{
		public event _IConversationWindowEvents_OnNeedsSizeChangeEventHandler? OnNeedsSizeChange;

		public event _IConversationWindowEvents_OnNeedsAttentionEventHandler? OnNeedsAttention;

		/// <summary>
		/// This class never assigns these get-only properties, so they keep their defaults: null
		/// for Conversation, 0 for coordinates and handles, and false for the flags.
		/// </summary>
		public Conversation? Conversation { get; }
		public int Left { get; }
		public int Top { get; }
		public int Width { get; }
		public int Height { get; }
		public bool IsDocked { get; }
		public bool IsFullScreen { get; }
		public long Handle { get; }
		public long ParentWindow { get; }

		#region overrides
		public void Move(int left, int top)
		{
			throw new System.NotImplementedException();
		}

		public void Resize(int width, int height)
		{
			throw new System.NotImplementedException();
		}

		public void MoveAndResize(int left, int top, int width, int height)
		{
			throw new System.NotImplementedException();
		}

		public void Close()
		{
			throw new System.NotImplementedException();
		}

		public void Dock(long parentHwnd)
		{
			throw new System.NotImplementedException();
		}

		public void Undock()
		{
			throw new System.NotImplementedException();
		}

		public AsynchronousOperation OpenExtensibilityWindow(string applicationId,
			[MarshalAs(UnmanagedType.IUnknown)] object? callback = null,
			[MarshalAs(UnmanagedType.Struct)] object? state = null)
		{
			throw new System.NotImplementedException();
		}

		public void CloseExtensibilityWindow(string applicationId)
		{
			throw new System.NotImplementedException();
		}

		public void FlashExtensibilityWindow(string applicationId, bool flash = true)
		{
			throw new System.NotImplementedException();
		}
		#endregion
	}
}
