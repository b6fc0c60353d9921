/*
 * Extends the handset mapping: a report starting 02 80 00 raises a reject event, one starting 02
 * 89 00 is dropped, and every other report goes to the base mapping.
 */
using static System.Linq.Enumerable;

namespace SolvaRia.Headsets.Headsets.HidWrapper.Devices;

internal class GigaSetDevice(string devicePath) : HandsetDevice(devicePath)
{
    protected override void HandleInputReport(byte[] inputReport)
    {
        switch (ConvertInputReport(inputReport))
        {
            case "028000":
                SendRejectReceived();
                break;
            case "028900":
                break;
            default:
                base.HandleInputReport(inputReport);
                break;
        }
    }
}
