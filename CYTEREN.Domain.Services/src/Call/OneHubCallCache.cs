/*
 * Keeps calls keyed by Id behind one lock and returns clones instead of stored objects, so changes
 * go through Update, which edits the stored call while the lock is held.
 */
using CYTEREN.Domain.Services.Call.Models;

namespace CYTEREN.Domain.Services.Call;

public sealed class OneHubCallCache
{
    private readonly Lock _sync = new();
    private readonly Dictionary<string, OneHubCall> _calls = [];

    public bool TryAddCall(OneHubCall call, out OneHubCall? clone)
    {
        using var _ = _sync.EnterScope();

        clone = null;
        // On a duplicate Id, the existing call stays, nothing is stored and clone is null.
        if (!_calls.TryAdd(call.Id, call))
        {
            return false;
        }

        clone = call.Clone();
        return true;
    }

    public bool TryGetCall(string callId, out OneHubCall? clone)
    {
        using var _ = _sync.EnterScope();

        if (_calls.TryGetValue(callId, out var call) && call is not null)
        {
            clone = call.Clone();
            return true;
        }

        clone = null;
        return false;
    }

    public bool TryRemoveCall(string callId, out OneHubCall? clone)
    {
        using var _ = _sync.EnterScope();

        if (_calls.Remove(callId, out var call) && call is not null)
        {
            clone = call.Clone();
            return true;
        }

        clone = null;
        return false;
    }

    public IEnumerable<OneHubCall> GetCalls()
    {
        using var _ = _sync.EnterScope();

        // ToList copies inside the lock; a lazy Select would clone after the scope ends,
        // unguarded.
        return _calls.Values.Select(c => c.Clone()).ToList();
    }

    public bool Update(string callId, Action<OneHubCall> updateCall, out OneHubCall? clone)
    {
        using var _ = _sync.EnterScope();

        if (_calls.TryGetValue(callId, out var call) && call is not null)
        {
            // The delegate edits the stored call under the lock, so any clone shows either the old
            // or the new state.
            updateCall(call);
            clone = call.Clone();
            return true;
        }

        clone = null;
        return false;
    }
}
