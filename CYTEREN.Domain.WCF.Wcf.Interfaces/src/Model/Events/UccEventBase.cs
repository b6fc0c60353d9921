namespace CYTEREN.Domain.WCF.Model.Events
{
    /// <summary>
    /// An event the client sends to a connected program through its event callback.
    /// </summary>
    public abstract class UccEventBase
    {
    }
}
