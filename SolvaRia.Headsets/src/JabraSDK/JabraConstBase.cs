/*
 * Shared base holding the native provider and handle that derived wrappers use for their calls.
 */
using System;

namespace JabraSDK
{
	public class JabraConstBase
	{
		internal readonly INativeProvider _native;
		internal readonly IntPtr _handle;

		internal JabraConstBase(INativeProvider native, IntPtr handle)
		{
			_native = native;
			_handle = handle;
		}
	}
}
