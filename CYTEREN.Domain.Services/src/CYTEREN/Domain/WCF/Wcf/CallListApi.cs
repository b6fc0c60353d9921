namespace CYTEREN.Domain.WCF.Wcf;

/// <summary>The call list part of the local API: the list a program asks for comes as an event.</summary>
public abstract class CallListApi
{
    public abstract Task RequestCallProtocolAsync(int maxCount, bool showGroupCalls, bool suppressDuplicates, string requestId, bool isManualRequest);
}
