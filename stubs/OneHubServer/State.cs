// OneHub server stand-in: its one state (seeded from the seed file, kept in memory), the lock every service takes
// around it, the event streams the services send on, and the helpers the services share.
using System.Collections;
using System.Threading.Channels;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Presence;
using Jalvotro.Onehub.Api.V1.Types;

namespace OneHub.StandIn;

public sealed partial class OneHubState
{
    private readonly List<(string UserId, System.Type Type, Channel<IMessage> Channel)> _streams = [];
    private readonly CancellationToken _stopping;

    public OneHubState(string seedFile, CancellationToken stopping = default)
    {
        Seed = JsonParser.Default.Parse<Seed>(File.ReadAllText(seedFile));
        var folder = Path.GetDirectoryName(Path.GetFullPath(seedFile))!;
        foreach (var (key, path) in Seed.Files) Files[key] = File.ReadAllBytes(Path.Combine(folder, path));
        Fill(Seed);
        foreach (var account in Accounts.Where(a => a.TelephonyState == TelephonyState.Unspecified))
            account.TelephonyState = TelephonyState.Available;
        _stopping = stopping;
    }

    public Seed Seed { get; }

    public Dictionary<string, byte[]> Files { get; } = [];

    public IEnumerable<Account> Accounts => Seed.Accounts;

    /// <summary>The signed-in account of a call (set by <see cref="Gate"/>).</summary>
    public static Account Me(ServerCallContext context) => (Account)context.UserState["account"];

    public Account? FindAccount(string userId) => Accounts.FirstOrDefault(a => a.User.UserId.Id == userId);

    public Account Account(string userId) => FindAccount(userId) ?? throw NotFound("user " + userId);

    /// <summary>Builds a reply under the lock and hands out a copy, so later changes don't touch what is sent.</summary>
    public T Reply<T>(Func<T> build) where T : IMessage<T>
    {
        lock (this) return build().Clone();
    }

    public Empty Change(Action change)
    {
        lock (this) change();
        return new Empty();
    }

    public Task<T> ReplyAsync<T>(Func<T> build) where T : IMessage<T> => Task.FromResult(Reply(build));

    public Task<Empty> ChangeAsync(Action change) => Task.FromResult(Change(change));

    /// <summary>Sends an event to the given user's open streams of its type.</summary>
    public void Publish<T>(string userId, T message) where T : IMessage<T>
    {
        lock (this)
            foreach (var stream in _streams.Where(s => s.UserId == userId && s.Type == typeof(T)))
                stream.Channel.Writer.TryWrite(message.Clone());
    }

    public void Publish<T>(Account account, T message) where T : IMessage<T> => Publish(account.User.UserId.Id, message);

    /// <summary>Whether the user has a stream of these events open (a run can wait for a client to listen).</summary>
    public bool IsListening<T>(string userId) where T : IMessage<T>
    {
        lock (this) return _streams.Any(s => s.UserId == userId && s.Type == typeof(T));
    }

    public void PublishAll<T>(T message) where T : IMessage<T>
    {
        foreach (var account in Accounts) Publish(account, message);
    }

    /// <summary>
    /// Serves a Subscribe…Events stream: the initial messages (taken under the lock, so none of the events that
    /// follow is missed), then every event published to this user, until the client or the server ends it.
    /// Response headers go out once the stream listens, so a client can await them before it acts.
    /// </summary>
    public async Task Stream<T>(ServerCallContext context, IServerStreamWriter<T> writer, Func<IEnumerable<T>>? initial = null)
        where T : IMessage<T>
    {
        var entry = (Me(context).User.UserId.Id, typeof(T), Channel.CreateUnbounded<IMessage>());
        lock (this)
        {
            _streams.Add(entry);
            foreach (var message in initial?.Invoke() ?? []) entry.Item3.Writer.TryWrite(message.Clone());
        }

        using var ending = CancellationTokenSource.CreateLinkedTokenSource(context.CancellationToken, _stopping);
        try
        {
            await context.WriteResponseHeadersAsync([]);
            await foreach (var message in entry.Item3.Reader.ReadAllAsync(ending.Token)) await writer.WriteAsync((T)message);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            lock (this) _streams.Remove(entry);
        }
    }

    /// <summary>Streams a stored file in chunks.</summary>
    public async Task Download<T>(string key, IServerStreamWriter<T> writer, Func<FileChunk, T> wrap)
    {
        byte[] data;
        lock (this) data = Files.GetValueOrDefault(key) ?? throw NotFound("file " + key);
        for (var offset = 0; offset < data.Length; offset += 32 * 1024)
            await writer.WriteAsync(wrap(new FileChunk { Data = ByteString.CopyFrom(data, offset, Math.Min(32 * 1024, data.Length - offset)) }));
    }

    public static RpcException NotFound(string what) => new(new Status(StatusCode.NotFound, what + " not found"));

    public static RpcException Invalid(string why) => new(new Status(StatusCode.FailedPrecondition, why));

    public static string NewId() => Guid.NewGuid().ToString("N")[..12];

    public static Timestamp Now() => Timestamp.FromDateTime(DateTime.UtcNow);

    /// <summary>Orders (when a key is given), then skips offset and takes limit (0: all).</summary>
    public static IEnumerable<T> Page<T>(IEnumerable<T> items, Func<T, IComparable?>? key, OrderDirection direction, int offset, int limit)
    {
        if (key != null) items = direction == OrderDirection.Desc ? items.OrderByDescending(key) : items.OrderBy(key);
        items = items.Skip(Math.Max(offset, 0));
        return limit > 0 ? items.Take(limit) : items;
    }

    public static bool Within(Timestamp? time, Timestamp? from, Timestamp? until) =>
        (from == null || time != null && time.CompareTo(from) >= 0) && (until == null || time != null && time.CompareTo(until) <= 0);

    public static bool Has(string? text, string? term) =>
        string.IsNullOrEmpty(term) || (text ?? "").Contains(term, StringComparison.OrdinalIgnoreCase);

    public static string Name(User user) => $"{user.FirstName} {user.LastName}".Trim();

    public static string Number(PhoneNumber number) => number.NumberCase == PhoneNumber.NumberOneofCase.InternalNumber
        ? number.InternalNumber.Extension
        : $"+{number.InternationalNumber.CountryCode}{number.InternationalNumber.NationalDestinationCode}{number.InternationalNumber.SubscriberNumber}";

    /// <summary>Whether a dialled number reaches this number (extension, +international, 00international, 0national).</summary>
    public static bool Reaches(string dialled, PhoneNumber number)
    {
        var digits = new string(dialled.Where(char.IsDigit).ToArray());
        if (digits.Length == 0) return false;
        if (number.NumberCase == PhoneNumber.NumberOneofCase.InternalNumber) return digits == number.InternalNumber.Extension;
        var n = number.InternationalNumber;
        return digits == n.CountryCode + n.NationalDestinationCode + n.SubscriberNumber
               || digits == "00" + n.CountryCode + n.NationalDestinationCode + n.SubscriberNumber
               || digits == "0" + n.NationalDestinationCode + n.SubscriberNumber;
    }

    /// <summary>The user's main number: the primary internal one, else the first.</summary>
    public static string MainNumber(User user) => user.PhoneNumbers
        .OrderBy(n => n.PhoneNumberId.Id == user.PrimaryInternalPhoneNumberId?.Id ? 0 : 1)
        .Select(Number).FirstOrDefault() ?? "";

    /// <summary>
    /// Sets every unset singular message field (outside oneofs and the well-known types) to an empty message,
    /// down the tree: a client reads e.g. call.ConsultationCallId.Id without a null check.
    /// </summary>
    public static void Fill(IMessage message, int depth = 0)
    {
        if (depth > 12) return;
        foreach (var field in message.Descriptor.Fields.InDeclarationOrder())
        {
            if (field.FieldType != FieldType.Message || field.IsMap) continue;
            var value = field.Accessor.GetValue(message);
            if (field.IsRepeated)
            {
                foreach (IMessage item in (IList)value) Fill(item, depth + 1);
                continue;
            }

            if (value == null)
            {
                if (field.ContainingOneof != null || field.MessageType.File.Package == "google.protobuf") continue;
                value = field.MessageType.Parser.ParseFrom(ByteString.Empty);
                field.Accessor.SetValue(message, value);
            }

            Fill((IMessage)value, depth + 1);
        }
    }
}
