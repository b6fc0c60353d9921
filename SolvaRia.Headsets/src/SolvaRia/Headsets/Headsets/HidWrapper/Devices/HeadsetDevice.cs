/*
 * Maps input reports to hang-up and accept events by comparing the hex of the whole report, so a
 * case matches only when the report is three bytes long.
 */
namespace SolvaRia.Headsets.Headsets.HidWrapper.Devices;

internal class HeadsetDevice : HidDevice
{
    protected HeadsetDevice(string devicePath)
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
}
