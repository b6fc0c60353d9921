namespace CYTEREN.Utils.Extensions;

public static class CollectionExtensions
{
    /// <summary>
    /// The items for a log line, e.g. "[a, b]"; a dictionary gives "[key=value, …]".
    /// </summary>
    public static string ToDebugString<T>(this IEnumerable<T>? items) =>
        items == null ? "null" : "[" + string.Join(", ", items.Select(ToDebugItem)) + "]";

    /// <summary>
    /// The items without nulls.
    /// </summary>
    public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T?> items) where T : class =>
        items.Where(item => item != null)!;

    private static string ToDebugItem<T>(T item) => item switch
    {
        null => "null",
        _ when item.GetType() is { IsGenericType: true } type && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>) =>
            $"{type.GetProperty("Key")!.GetValue(item)}={type.GetProperty("Value")!.GetValue(item)}",
        _ => item.ToString() ?? string.Empty
    };
}
