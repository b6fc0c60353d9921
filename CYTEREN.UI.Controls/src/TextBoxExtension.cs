/*
 * Tests whether a value equals any of several candidates, using the type's default equality
 * comparer.
 */
using System.Collections.Generic;
using System.Linq;

namespace CYTEREN.UI.Controls;

public static class TextBoxExtension
{
    /// <summary>
    /// An empty list of variants gives false, and a null array makes Contains throw
    /// ArgumentNullException.
    /// </summary>
    public static bool IsEither<T>(this T obj, params T[] variants) => obj.IsEither((IEnumerable<T>)variants);

    private static bool IsEither<T>(this T obj, IEnumerable<T> variants, IEqualityComparer<T> comparer) =>
        variants.Contains(obj, comparer);

    private static bool IsEither<T>(this T obj, IEnumerable<T> variants) =>
        obj.IsEither(variants, EqualityComparer<T>.Default);
}
