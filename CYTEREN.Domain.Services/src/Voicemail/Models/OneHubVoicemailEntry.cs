/*
 * Holds one voicemail's id, participants and folder, read from the API voicemail when the entry is
 * built. SetVoicemailFolder changes the folder and announces it through VoicemailFolderChanged
 * only when the value differs. Dispose releases the subject behind that stream.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Voicemail.Models;

/// <summary>
/// A voicemail of one of the user's mailboxes; its folder changes when it is moved.
/// </summary>
public sealed class OneHubVoicemailEntry : IListEntry
{
    private bool _disposed;
    /// <summary>
    /// Replays only the latest folder set through SetVoicemailFolder to late subscribers; the
    /// folder taken in the constructor is never emitted, so readers start from VoicemailFolder.
    /// </summary>
    private readonly ReplaySubject<OneHubVoicemailFolder> _voicemailFolderChangedSubject = new(1);

    public OneHubVoicemailEntry(Jalvotro.Onehub.Api.V1.Types.Voicemail voicemail, OneHubParticipant localParticipant,
        OneHubParticipant remoteParticipant)
    {
        Id = voicemail.VoicemailId.Id;
        // The cast keeps the API's numeric folder value, so both enums must number their folders
        // alike.
        VoicemailFolder = (OneHubVoicemailFolder)voicemail.VoicemailFolder;
        LocalParticipant = localParticipant;
        RemoteParticipant = remoteParticipant;
    }

    public IObservable<OneHubVoicemailFolder> VoicemailFolderChanged => _voicemailFolderChangedSubject.AsObservable();

    public string Id { get; }
    public OneHubVoicemailFolder VoicemailFolder { get; private set; }
    public OneHubParticipant LocalParticipant { get; }
    public OneHubParticipant RemoteParticipant { get; }

    public void SetVoicemailFolder(OneHubVoicemailFolder voicemailFolder)
    {
        if (voicemailFolder == VoicemailFolder)
        {
            return;
        }

        VoicemailFolder = voicemailFolder;
        _voicemailFolderChangedSubject.OnNext(voicemailFolder);
    }

    public void Dispose()
    {
        // A second Dispose call does nothing.
        if (_disposed)
        {
            return;
        }

        _voicemailFolderChangedSubject.Dispose();
        _disposed = true;
    }
}
