/*
 * Owns a native constant handle and hands it back to the provider's ReleaseConst when disposed, so
 * it belongs in a using block.
 */
using System;

namespace JabraSDK
{
    public class JabraConstants : JabraConstBase, IDisposable
    {
        internal JabraConstants(INativeProvider native, IntPtr handle) : base(native, handle)
        { }

        public void Dispose()
        {
            _native.ReleaseConst(_handle);
        }
    }
}
