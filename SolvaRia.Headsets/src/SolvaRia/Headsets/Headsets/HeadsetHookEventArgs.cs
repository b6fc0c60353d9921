/*
 * Event data that carries a product id and a hook-off flag for a headset hook change.
 */
using System;

namespace SolvaRia.Headsets.Headsets;

internal class HeadsetHookEventArgs : EventArgs
{
    internal HeadsetHookEventArgs(int productId, bool hookOff)
    {
        ProductId = productId;
        HookOff = hookOff;
    }

    internal int ProductId { get; set; }
    internal bool HookOff { get; set; }
}
