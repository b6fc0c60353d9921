/*
 * List items expose a string Id and must be disposable.
 */
namespace CYTEREN.Domain.Services.Common;

public interface IListEntry : IDisposable
{
    string Id { get; }
}
