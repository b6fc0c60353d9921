// Microsoft Graph and Entra sign-in stand-in: the Graph endpoints 004's Outlook service calls (v1.0): the signed-in
// user, the contacts of the default folder, one contact, the contact folders (with their child folders) and a
// folder's contacts, answered from the mailbox. Of the query options: $select, $expand of childFolders and of
// singleValueExtendedProperties with a filter on their ids, and $filter as contains(property, 'text') clauses
// joined by "or" (case-insensitive). No paging.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Graph.StandIn;

public sealed partial class GraphApi(Mailbox mailbox, SignIn signIn)
{
    public void Map(IEndpointRouteBuilder app)
    {
        var me = app.MapGroup("/v1.0/me").AddEndpointFilter(async (context, next) =>
            signIn.IsSignedIn(context.HttpContext.Request) ? await next(context)
                : Error(401, "InvalidAuthenticationToken", "Access token is missing, invalid or expired."));
        me.MapGet("", (HttpRequest request) => Answer(request, () => Shape(mailbox.User, request)));
        me.MapGet("/contacts", (HttpRequest request) => Answer(request, () => List(mailbox.Contacts, request)));
        me.MapGet("/contacts/{id}", (string id, HttpRequest request) => Answer(request, () => mailbox.Contact(id) is { } contact ? Shape(contact, request) : null));
        me.MapGet("/contactFolders", (HttpRequest request) => Answer(request, () => new JsonObject
        {
            ["value"] = new JsonArray(mailbox.ContactFolders.Select(folder => (JsonNode)Folder(folder!.AsObject(), Expand(request).Contains("childFolders"))).ToArray())
        }));
        me.MapGet("/contactFolders/{id}/contacts", (string id, HttpRequest request) =>
            Answer(request, () => mailbox.Folder(id) is { } folder ? List(folder["contacts"]?.AsArray() ?? [], request) : null));
    }

    /// <summary>The answer, read under the mailbox's lock: 404 for none, 400 for a filter this server does not read.</summary>
    private static IResult Answer(HttpRequest request, Func<JsonObject?> answer)
    {
        try
        {
            return (answer() is { } json) ? Results.Content(json.ToJsonString(), "application/json") : Error(404, "ErrorItemNotFound", "The specified object was not found in the store.");
        }
        catch (FormatException ex)
        {
            return Error(400, "ErrorInvalidUrlQueryFilter", ex.Message);
        }
    }

    private JsonObject List(JsonArray contacts, HttpRequest request)
    {
        var filter = Filter(request.Query["$filter"].ToString());
        return mailbox.Change(_ => new JsonObject
        {
            ["value"] = new JsonArray(contacts.Select(contact => contact!.AsObject()).Where(filter).Select(contact => (JsonNode)Shape(contact, request)).ToArray())
        });
    }

    private static JsonObject Folder(JsonObject folder, bool withChildFolders)
    {
        var shaped = new JsonObject { ["id"] = folder["id"]?.DeepClone(), ["displayName"] = folder["displayName"]?.DeepClone() };
        if (withChildFolders)
            shaped["childFolders"] = new JsonArray((folder["childFolders"]?.AsArray() ?? []).Select(child => (JsonNode)Folder(child!.AsObject(), false)).ToArray());
        return shaped;
    }

    /// <summary>The item with the properties $select names (all without it) and the extended properties $expand asks for.</summary>
    private JsonObject Shape(JsonObject item, HttpRequest request) => mailbox.Change(_ =>
    {
        var select = request.Query["$select"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var shaped = new JsonObject();
        foreach (var (name, value) in item)
            if (name != "singleValueExtendedProperties" && (select.Length == 0 || name == "id" || select.Contains(name)))
                shaped[name] = value?.DeepClone();
        var extended = Expand(request).FirstOrDefault(e => e.StartsWith("singleValueExtendedProperties"));
        if (extended != null)
        {
            var ids = ExtendedPropertyId().Matches(extended).Select(m => m.Groups[1].Value).ToHashSet();
            shaped["singleValueExtendedProperties"] = new JsonArray((item["singleValueExtendedProperties"]?.AsArray() ?? [])
                .Where(p => ids.Count == 0 || ids.Contains((string)p!["id"]!)).Select(p => p!.DeepClone()).ToArray());
        }
        return shaped;
    });

    private static string[] Expand(HttpRequest request) => TopLevelComma().Split(request.Query["$expand"].ToString()).Where(e => e.Length > 0).Select(e => e.Trim()).ToArray();

    /// <summary>contains(property, 'text') [or contains(...)]...; no filter lets all through.</summary>
    private static Func<JsonObject, bool> Filter(string filter)
    {
        if (filter.Length == 0) return _ => true;
        var clauses = Contains().Matches(filter);
        var rest = Contains().Replace(filter, "").Trim();
        if (clauses.Count == 0 || !OrsOnly().IsMatch(rest)) throw new FormatException("Unsupported filter: " + filter);
        var terms = clauses.Select(c => (Property: c.Groups[1].Value, Text: c.Groups[2].Value.Replace("''", "'"))).ToList();
        return item => terms.Any(t => item[t.Property]?.GetValueKind() == System.Text.Json.JsonValueKind.String
                                      && ((string)item[t.Property]!).Contains(t.Text, StringComparison.OrdinalIgnoreCase));
    }

    private static IResult Error(int status, string code, string message) => Results.Json(new { error = new { code, message } }, statusCode: status);

    [GeneratedRegex(@"contains\(\s*(\w+)\s*,\s*'((?:[^']|'')*)'\s*\)", RegexOptions.IgnoreCase)]
    private static partial Regex Contains();

    [GeneratedRegex(@"^(?:or\s*)*$", RegexOptions.IgnoreCase)]
    private static partial Regex OrsOnly();

    [GeneratedRegex(@"id eq '([^']*)'")]
    private static partial Regex ExtendedPropertyId();

    [GeneratedRegex(@",(?![^(]*\))")]
    private static partial Regex TopLevelComma();
}
