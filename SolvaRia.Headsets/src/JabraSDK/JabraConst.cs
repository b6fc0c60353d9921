/*
 * Wraps a native handle for use only; unlike JabraConstants it never releases it.
 */
using System;

namespace JabraSDK
{
	public class JabraConst : JabraConstBase
	{
		internal JabraConst(INativeProvider native, IntPtr handle) : base(native, handle)
		{
		}
	}
}
