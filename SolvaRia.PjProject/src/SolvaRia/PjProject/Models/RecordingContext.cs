/*
 * Holds what StartRecording stored for one call, its SipCall, file name and caller context, until
 * the recording-completed callback uses it.
 */
namespace SolvaRia.PjProject.Models;

public class RecordingContext
{
    public RecordingContext(SipCall sipCall, string fileName, object? customContext)
    {
        SipCall = sipCall;
        FileName = fileName;
        CustomContext = customContext;
    }

    public SipCall SipCall { get; }
    public string FileName { get; }
    public object? CustomContext { get; }
}
