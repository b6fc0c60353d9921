/*
 * Maps input reports to hang-up and accept events by comparing the lowercase hex of their first
 * three bytes.
 */
using System.Linq;

namespace SolvaRia.Headsets.Headsets.HidWrapper.Devices;

internal class HandsetDevice : HidDevice
{
    protected HandsetDevice(string devicePath)
        : base(devicePath)
    {
    }

    protected override void HandleInputReport(byte[] inputReport)
    {
        switch (ConvertInputReport(inputReport))
        {
            case "020000":
                SendHangupReceived();
                break;
            case "020300":
                SendAcceptReceived();
                break;
        }
    }

    protected override string ConvertInputReport(byte[] inputReport)
    {
        // Trailing bytes are cut off, so a full-length report such as 02 03 00 00 still gives
        // "020300".
        inputReport = inputReport.Take(3).ToArray();

        return base.ConvertInputReport(inputReport);
    }
}
