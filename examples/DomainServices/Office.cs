using Microsoft.Office.Uc;
using SolvaRia.IMProvider;

/// <summary>
/// Office's side, as a COM client calls the integration object it was handed and what GetInterface returns. 013's
/// own Microsoft.Office.Uc types are embedded interop types ([TypeIdentifier]): no other assembly can name them, and
/// off Windows .NET has no type equivalence. So, like a COM client, the example and the tests pass and read those
/// values by name (Uc) and call late (dynamic). Shared by this example (--office), 013's tests and 004's
/// (ImProviderService) tests.
/// </summary>
public static class Office
{
    public const string OfficeVersion = "15.0.0.0";

    public static dynamic Uc(string typeAndMember)
    {
        var dot = typeAndMember.LastIndexOf('.');
        var type = typeof(UcOfficeIntegration).Assembly.GetType("Microsoft.Office.Uc." + typeAndMember[..dot])!;
        return Enum.Parse(type, typeAndMember[(dot + 1)..]);
    }

    public static Array UcArray(string type, params string[] members)
    {
        var array = Array.CreateInstance(typeof(UcOfficeIntegration).Assembly.GetType("Microsoft.Office.Uc." + type)!, members.Length);
        for (var i = 0; i < members.Length; i++) array.SetValue(Uc(type + "." + members[i]), i);
        return array;
    }

    public static LyncClient Client(object integration) =>
        ((dynamic)integration).GetInterface(OfficeVersion, Uc("OIInterface.oiInterfaceILyncClient"));

    public static string? Info(Contact contact, string type)
        => ((object?)((dynamic)contact).GetContactInformation(Uc("ContactInformationType." + type)))?.ToString();

    /// <summary>Adds a handler to an event whose delegate type is one of 013's embedded types.</summary>
    public static void On<TSource, TData>(object source, string name, Action<TSource, TData> handler)
    {
        var @event = source.GetType().GetEvent(name)!;
        @event.AddEventHandler(source, Delegate.CreateDelegate(@event.EventHandlerType!, handler.Target, handler.Method));
    }

    /// <summary>
    /// Office's lookup of a contact by URI: it waits for the operation, then, when it succeeded, takes the contact from
    /// the cache.
    /// </summary>
    public static async Task<Contact?> LookupAsync(LyncClient client, string uri)
    {
        dynamic operation = client.ContactManager.Lookup(uri, null, uri);
        for (var i = 0; i < 2000 && !operation.IsCompleted; i++) await Task.Delay(10);
        return operation.IsSucceeded ? client.ContactManager.GetContactByUri(uri) : null;
    }
}
