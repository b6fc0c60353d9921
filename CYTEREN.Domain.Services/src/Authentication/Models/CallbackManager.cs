using System.IO.Pipes;

namespace CYTEREN.Domain.Services.Authentication.Models;

/// <summary>
/// Waits for the browser's redirect to cyteren-app://… of one sign-in or password change. The system
/// starts the program registered for that scheme with the address; that program instance hands the
/// address over on the local pipe named after the request's state ("cyteren-app-{state}").
/// </summary>
public class CallbackManager(string state)
{
    public string PipeName { get; } = "cyteren-app-" + state;

    /// <summary>
    /// The callback address (e.g. "cyteren-app://login?code=…&amp;state=…").
    /// </summary>
    public async Task<string> WaitForCallbackUri(CancellationToken cancellationToken)
    {
        await using var pipe = new NamedPipeServerStream(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        await pipe.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
        using var reader = new StreamReader(pipe);
        return await reader.ReadToEndAsync(cancellationToken).ConfigureAwait(false);
    }
}
