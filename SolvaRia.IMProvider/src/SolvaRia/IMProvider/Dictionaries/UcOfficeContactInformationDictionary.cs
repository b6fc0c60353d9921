/*
 * Holds contact information values by type for COM callers: a hash dictionary serves key lookups
 * while two parallel lists keep insertion order for index access. AddValue, the only writer,
 * appends to all three together, so the key and value at each index belong to one pair.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider.Dictionaries;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class UcOfficeContactInformationDictionary : ContactInformationDictionary
{
    private readonly Dictionary<ContactInformationType, object?> _dictionary;
    private readonly List<object?> _values;
    private readonly List<ContactInformationType> _keys;

    public new object?[] Values => _values.ToArray();
    public new int Count => _dictionary.Count;
    public new ContactInformationType[] Keys => _keys.ToArray();

    /// <summary>
    /// A missing key yields null instead of an exception, so a key stored with a null value looks
    /// the same here; use ContainsKey to tell them apart.
    /// </summary>
    public new object? this[ContactInformationType key]
    {
        get
        {
            _dictionary.TryGetValue(key, out var val);
            return val;
        }
    }

    internal UcOfficeContactInformationDictionary()
    {
        _dictionary = new Dictionary<ContactInformationType, object?>();
        _values = new List<object?>();
        _keys = new List<ContactInformationType>();
    }

    public new bool TryGetValue(ContactInformationType key, [UnscopedRef] out object? value)
    {
        return _dictionary.TryGetValue(key, out value);
    }

    /// <summary>
    /// For example, with two keys stored, index 2 or -1 returns ucContactInformationTypeMax instead
    /// of throwing.
    /// </summary>
    public new ContactInformationType GetKeyAt(int index)
    {
        if (index < 0)
        {
            return ContactInformationType.ucContactInformationTypeMax;
        }
        else if (index >= _keys.Count)
        {
            return ContactInformationType.ucContactInformationTypeMax;
        }

        return _keys[index];
    }

    public new object? GetValueAt(int index)
    {
        if (index < 0)
        {
            return null;
        }
        else if (index >= _values.Count)
        {
            return null;
        }

        return _values[index];
    }

    public new bool ContainsKey(ContactInformationType key)
    {
        return _dictionary.ContainsKey(key);
    }

    /// <summary>
    /// The first value added for a key wins: a repeated key is dropped without updating its value,
    /// which keeps the dictionary and both lists the same length.
    /// </summary>
    internal void AddValue(ContactInformationType key, object? val)
    {
        if (_dictionary.ContainsKey(key))
        {
            return;
        }

        _dictionary[key] = val;
        _keys.Add(key);
        _values.Add(val);
    }
}
