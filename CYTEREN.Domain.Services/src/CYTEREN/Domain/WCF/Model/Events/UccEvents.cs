using CYTEREN.Domain.WCF.Model;

namespace CYTEREN.Domain.WCF.Model.Events;

/// <summary>A call began.</summary>
public class UccNewCallEvent(UccCall call) : UccEventBase
{
    public UccCall Call { get; } = call;
}

/// <summary>A call's state or parties changed.</summary>
public class UccCallStateChangedEvent(UccCall call) : UccEventBase
{
    public UccCall Call { get; } = call;
}

/// <summary>A call ended; only its id is sent.</summary>
public class UccCallRemovedEvent(string uciCallId) : UccEventBase
{
    public string UciCallId { get; } = uciCallId;
}

/// <summary>The server's line configuration changed.</summary>
public class UccLineConfigChangedEvent(string? publicCallPrefix, string? countryCode, string? areaCode, int internalNumberLength, List<UccLineConfigNumberRange> numberRanges) : UccEventBase
{
    public string? PublicCallPrefix { get; } = publicCallPrefix;
    public string? CountryCode { get; } = countryCode;
    public string? AreaCode { get; } = areaCode;
    public int InternalNumberLength { get; } = internalNumberLength;
    public List<UccLineConfigNumberRange> NumberRanges { get; } = numberRanges;
}

/// <summary>
/// The call list changed: an entry was added (or, with <see cref="IsUpdate"/>, changed), or entries were deleted.
/// </summary>
public class UccCdrListChangedEvent : UccEventBase
{
    public UccCdrListChangedEvent(UccCallListEntry entry, bool isUpdate)
    {
        Entry = entry;
        IsUpdate = isUpdate;
    }

    public UccCdrListChangedEvent(List<string> deletedIds)
    {
        DeletedIds = deletedIds;
    }

    public UccCallListEntry? Entry { get; }
    public bool IsUpdate { get; }
    public List<string> DeletedIds { get; } = [];
}

/// <summary>The call list a program asked for (by its request id); more entries exist when <see cref="HasMoreEntries"/>.</summary>
public class UccRedialListChangedEvent(List<UccCallListEntry> entries, string requestId, bool hasMoreEntries) : UccEventBase
{
    public List<UccCallListEntry> Entries { get; } = entries;
    public string RequestId { get; } = requestId;
    public bool HasMoreEntries { get; } = hasMoreEntries;
}

/// <summary>The client's connection to its server changed.</summary>
public class UccServerConnectionStateEvent(UccServerConnectionState connectionState, bool isConnected) : UccEventBase
{
    public UccServerConnectionState ConnectionState { get; } = connectionState;
    public bool IsConnected { get; } = isConnected;
}
