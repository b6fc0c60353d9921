/*
 * Exposes contact settings to COM callers with the same layout as the contact information
 * dictionary: a hash dictionary for lookups and parallel key and value lists for index access,
 * with Keys and Values copied into new arrays on each read.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider.Dictionaries;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class UcOfficeContactSettingDictionary : ContactSettingDictionary
{
    private readonly Dictionary<ContactSetting, object?> _dictionary;
    private readonly List<ContactSetting> _keys;
    private readonly List<object?> _values;

    public new ContactSetting[] Keys => _keys.ToArray();
    public new object?[] Values => _values.ToArray();
    public new int Count => _dictionary.Count;

    public new object? this[ContactSetting key]
    {
        get
        {
            _dictionary.TryGetValue(key, out var val);
            return val;
        }
    }

    internal UcOfficeContactSettingDictionary()
    {
        _dictionary = new Dictionary<ContactSetting, object?>();
        _keys = new List<ContactSetting>();
        _values = new List<object?>();
    }

    public new bool TryGetValue(ContactSetting key, [UnscopedRef] out object? value)
    {
        return _dictionary.TryGetValue(key, out value);
    }

    /// <summary>
    /// Out-of-range indexes return ucContactTagged, which is also a real setting key, so compare
    /// the index with Count before trusting this result.
    /// </summary>
    public new ContactSetting GetKeyAt(int index)
    {
        if (index < 0)
        {
            return ContactSetting.ucContactTagged;
        }
        else if (index >= _keys.Count)
        {
            return ContactSetting.ucContactTagged;
        }

        return _keys[index];
    }

    /// <summary>
    /// Out-of-range indexes, negative or at least Count, return null, which looks the same as a
    /// stored null value.
    /// </summary>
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

    public new bool ContainsKey(ContactSetting key)
    {
        return _dictionary.ContainsKey(key);
    }
}
