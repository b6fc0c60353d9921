namespace CYTEREN.Utils;

/// <summary>
/// A dictionary that holds a set of values for each key.
/// </summary>
public class MultiValueDictionary<TKey, TValue> where TKey : notnull
{
    private readonly Dictionary<TKey, HashSet<TValue>> _dictionary = new();

    public void Add(TKey key, TValue value)
    {
        if (!_dictionary.TryGetValue(key, out var values))
        {
            _dictionary[key] = values = [];
        }

        values.Add(value);
    }

    public bool TryGetValue(TKey key, out HashSet<TValue> values) => _dictionary.TryGetValue(key, out values!);

    public void Clear() => _dictionary.Clear();
}
