/*
 * Holds one fax list entry with its participants, folder, timestamp and group, and publishes
 * changes to its display name and folder as observables. Each subject is a replay subject of size
 * one, so a subscriber that attaches after a change still gets the latest value. The constructor
 * sets the backing fields directly, so nothing is replayed until the first real change. Dispose
 * releases both subjects once, and no further name or folder changes should follow it, because
 * both setters push into those subjects.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Fax.Models;

public sealed class OneHubFaxEntry : IListEntry, IDisposable
{
    private bool _disposed;
    private readonly ReplaySubject<OneHubFaxFolder> _faxFolderChangedSubject = new(1);
    private readonly ReplaySubject<string> _nameChangedSubject = new(1);

    public OneHubFaxEntry(string id, string groupId, OneHubParticipant localParticipant,
        OneHubParticipant remoteParticipant, OneHubFaxFolder faxFolder, DateTime timestamp, bool partial, string groupName)
    {
        Id = id;
        GroupId = groupId;
        LocalParticipant = localParticipant;
        RemoteParticipant = remoteParticipant;
        // The starting name is taken from the remote participant, and later edits through Name
        // leave RemoteParticipant as it was.
        _name = remoteParticipant.Name;
        FaxFolder = faxFolder;
        Timestamp = timestamp;
        Partial = partial;
        GroupName = groupName;
    }

    public IObservable<OneHubFaxFolder> FaxFolderChanged => _faxFolderChangedSubject.AsObservable();
    public IObservable<string> NameChanged => _nameChangedSubject.AsObservable();

    public string? ChatId { get; set; }
    public string Id { get; init; }
    public string GroupId { get; init; }
    public OneHubParticipant LocalParticipant { get; init; }
    public OneHubParticipant RemoteParticipant { get; init; }
    private string _name;
    public string Name
    {
        get => _name;
        set
        {
            // An equal value returns early, so subscribers are told only about real changes.
            if (_name == value)
            {
                return;
            }

            _name = value;
            _nameChangedSubject.OnNext(value);
        }
    }
    public OneHubFaxFolder FaxFolder { get; private set; }
    public DateTime Timestamp { get; init; }
    public bool Partial { get; init; }
    public string GroupName { get; init; }

    public void SetFaxFolder(OneHubFaxFolder faxFolder)
    {
        // As with Name, setting the same folder again raises no notification.
        if (faxFolder == FaxFolder)
        {
            return;
        }

        FaxFolder = faxFolder;
        _faxFolderChangedSubject.OnNext(faxFolder);
    }

    public void Dispose()
    {
        // The flag makes repeated Dispose calls do nothing.
        if (_disposed)
        {
            return;
        }
        
        _faxFolderChangedSubject.Dispose();
        _nameChangedSubject.Dispose();
        _disposed = true;
    }
}
