/*
 * Keeps the one-to-one chat history in a SQLite file that OpenDatabase opens for one chat user and
 * CloseDatabase or Dispose closes. Every read and write goes through Execute or Query, which take
 * the same lock as opening and closing and do nothing while no connection is open. So with history
 * off, or before opening, lookups give null, empty lists or MinValue, and writes affect 0 rows.
 * Times are stored as UTC ticks, and messages come back in local time.
 */
using Microsoft.Data.Sqlite;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Utils;

namespace CYTEREN.Domain.Services.Chat;

/// <summary>
/// The one-to-one chat history of the signed-in chat user: a SQLite database in the settings folder
/// (chathistory_{chat id}.db) with the chat sessions, their messages (each once, by its hash) and the time the
/// archive was last synchronised to. Searches page through the messages newest first.
/// </summary>
internal sealed class ChatHistoryController : IDisposable
{
    /// <summary>
    /// IF NOT EXISTS lets this run on every open against an existing file. The hash primary key
    /// makes TryAddChatMessage's INSERT OR IGNORE affect 0 rows for a message already stored. The
    /// (peer, time_utc) index serves GetMessages' peer filter and newest-first order.
    /// </summary>
    private const string Schema = """
        CREATE TABLE IF NOT EXISTS session (peer TEXT PRIMARY KEY, hidden INTEGER NOT NULL);
        CREATE TABLE IF NOT EXISTS message (hash TEXT PRIMARY KEY, own TEXT NOT NULL, peer TEXT NOT NULL,
            stanza_id TEXT, text TEXT NOT NULL, outbound INTEGER NOT NULL, time_utc INTEGER NOT NULL,
            seen INTEGER NOT NULL, display_name TEXT);
        CREATE INDEX IF NOT EXISTS message_peer_time ON message (peer, time_utc);
        CREATE TABLE IF NOT EXISTS setting (name TEXT PRIMARY KEY, value TEXT NOT NULL);
        """;

    /// <summary>
    /// Name of the setting row that holds the last synchronisation time as UTC ticks.
    /// </summary>
    private const string LastSyncSetting = "last_sync_utc";

    private readonly Logger _logger;
    /// <summary>
    /// Guards _connection. The nested Execute and Query calls made while it is held enter it again
    /// on the same thread.
    /// </summary>
    private readonly Lock _lock = new();
    /// <summary>
    /// Null while closed or while history is off; Execute and Query check this under the lock.
    /// </summary>
    private SqliteConnection _connection;

    /// <summary>
    /// The agent name labels the logger and, when not empty, becomes part of the file name.
    /// </summary>
    internal ChatHistoryController(ChatService chatService, string agentName)
    {
        _logger = NLogConfigurator.GetLogger4CurrentClass(agentName);
        AgentName = agentName;
    }

    private string AgentName { get; }

    /// <summary>Without the history nothing is kept and no one-to-one session can be opened.</summary>
    internal bool UseChatHistory { get; set; }

    /// <summary>
    /// Closing first means opening for another chat user replaces the previous file instead of
    /// leaving it open.
    /// </summary>
    internal void OpenDatabase(string ownChatId)
    {
        using (_lock.EnterScope())
        {
            CloseDatabase();
            if (!UseChatHistory || string.IsNullOrEmpty(ownChatId))
            {
                return;
            }

            // Example: id "u1" with agent "a" gives chathistory_u1_a.db; without an agent it gives
            // chathistory_u1.db.
            var fileName = $"chathistory_{ownChatId}{(string.IsNullOrEmpty(AgentName) ? "" : "_" + AgentName)}.db";
            // With pooling off, disposing the connection in CloseDatabase releases the file
            // instead of keeping it in a pool.
            _connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = CommonUtils.GetCombinedSettingsPath(fileName), Pooling = false
            }.ToString());
            _connection.Open();
            // Creates the tables in a new file; this runs while the lock is already held.
            Execute(Schema);
            _logger.Debug($"Opened {_connection.DataSource}");
        }
    }

    /// <summary>
    /// Can be called when nothing is open.
    /// </summary>
    internal void CloseDatabase()
    {
        using (_lock.EnterScope())
        {
            _connection?.Dispose();
            _connection = null;
        }
    }

    /// <summary>The peers of the stored sessions.</summary>
    internal List<string> GetPeerJabberIds() =>
        Query("SELECT peer FROM session ORDER BY peer", reader => reader.GetString(0));

    /// <summary>The stored session with the peer, else a new one (hidden as asked); a known hidden session is
    /// shown again when it is opened to be shown, except while the known sessions are loaded. Null without
    /// history.</summary>
    internal ChatSession TryGetChatSession(string peerJabberId, bool createHidden, bool isInitializing)
    {
        // The lookup and the insert share one lock scope, so two callers for the same peer cannot
        // both insert a row.
        using (_lock.EnterScope())
        {
            if (_connection == null)
            {
                return null;
            }

            var stored = Query("SELECT hidden FROM session WHERE peer = $peer", reader => reader.GetBoolean(0), ("$peer", peerJabberId));
            if (stored.Count == 0)
            {
                // The new row takes createHidden, and the session returned matches it.
                Execute("INSERT INTO session (peer, hidden) VALUES ($peer, $hidden)", ("$peer", peerJabberId), ("$hidden", createHidden));
                return new ChatSession(peerJabberId, createHidden);
            }

            var chatSession = new ChatSession(peerJabberId, stored[0]);
            // Example: a stored row with hidden 1, createHidden false and isInitializing false is
            // shown and its row set to 0. The same call while initializing leaves it hidden.
            if (chatSession.IsHidden && !createHidden && !isInitializing)
            {
                chatSession.SetIsHidden(false);
                UpdateChatSessionIsHidden(chatSession);
            }

            return chatSession;
        }
    }

    /// <summary>
    /// Changes nothing when the peer has no row.
    /// </summary>
    internal void UpdateChatSessionIsHidden(ChatSession chatSession) =>
        Execute("UPDATE session SET hidden = $hidden WHERE peer = $peer", ("$peer", chatSession.PeerJabberId), ("$hidden", chatSession.IsHidden));

    /// <summary>False when the message is stored already (or there is no history).</summary>
    internal bool TryAddChatMessage(ChatMessage chatMessage) =>
        Execute("""
            INSERT OR IGNORE INTO message (hash, own, peer, stanza_id, text, outbound, time_utc, seen, display_name)
            VALUES ($hash, $own, $peer, $stanzaId, $text, $outbound, $time, $seen, $displayName)
            """,
            ("$hash", chatMessage.MessageHash), ("$own", chatMessage.OwnJabberId), ("$peer", chatMessage.PeerJabberId),
            ("$stanzaId", chatMessage.StanzaId), ("$text", chatMessage.MessageText), ("$outbound", chatMessage.Outbound),
            ("$time", chatMessage.Timestamp.ToUniversalTime().Ticks), ("$seen", chatMessage.Seen),
            ("$displayName", chatMessage.DisplayName)) == 1;

    /// <summary>
    /// Changes nothing when the hash is not stored.
    /// </summary>
    internal void UpdateChatMessageSeen(ChatMessage chatMessage) =>
        Execute("UPDATE message SET seen = $seen WHERE hash = $hash", ("$hash", chatMessage.MessageHash), ("$seen", chatMessage.Seen));

    /// <summary>Messages with the peer (with anyone when empty) whose text contains the search string (all when
    /// empty), newest first, count of them from offset on.</summary>
    internal List<ChatMessage> GetMessages(string peerJabberId, string searchString, int offset, int count) =>
        Query("""
            SELECT own, peer, stanza_id, text, outbound, time_utc, seen, display_name, hash FROM message
            WHERE ($peer = '' OR peer = $peer) AND ($search = '' OR instr(lower(text), lower($search)) > 0)
            ORDER BY time_utc DESC LIMIT $count OFFSET $offset
            """,
            reader => new ChatMessage(reader.GetString(0), reader.GetString(1), reader.IsDBNull(2) ? null : reader.GetString(2),
                reader.GetString(3), reader.GetBoolean(4), new DateTime(reader.GetInt64(5), DateTimeKind.Utc).ToLocalTime(),
                reader.GetBoolean(6), reader.IsDBNull(7) ? null : reader.GetString(7), reader.GetString(8)),
            ("$peer", peerJabberId ?? ""), ("$search", searchString ?? ""), ("$count", count), ("$offset", offset));

    /// <summary>DateTime.MinValue before the first synchronisation.</summary>
    internal DateTime GetLastSynchronizationTimestampUtc()
    {
        var stored = Query("SELECT value FROM setting WHERE name = $name", reader => reader.GetInt64(0), ("$name", LastSyncSetting));
        // The ticks are read back and marked UTC without any conversion.
        return stored.Count == 0 ? DateTime.MinValue : new DateTime(stored[0], DateTimeKind.Utc);
    }

    /// <summary>
    /// INSERT OR REPLACE keeps a single row per name. The ticks are stored as given, so the value
    /// must already be UTC for GetLastSynchronizationTimestampUtc to read it back correctly.
    /// </summary>
    internal void UpdateLastSynchronizationTimestampUtc(DateTime lastSyncUtc) =>
        Execute("INSERT OR REPLACE INTO setting (name, value) VALUES ($name, $value)", ("$name", LastSyncSetting), ("$value", lastSyncUtc.Ticks));

    public void Dispose() => CloseDatabase();

    /// <summary>
    /// Returns the number of rows affected. The 0 returned without a connection is why
    /// TryAddChatMessage reports false when there is no history.
    /// </summary>
    private int Execute(string sql, params (string Name, object Value)[] parameters)
    {
        using (_lock.EnterScope())
        {
            if (_connection == null)
            {
                return 0;
            }

            using var command = Command(sql, parameters);
            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// All rows are read into the list and the reader disposed before the lock is released, so
    /// callers never hold an open reader.
    /// </summary>
    private List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params (string Name, object Value)[] parameters)
    {
        using (_lock.EnterScope())
        {
            var result = new List<T>();
            if (_connection == null)
            {
                return result;
            }

            using var command = Command(sql, parameters);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                result.Add(read(reader));
            }

            return result;
        }
    }

    /// <summary>
    /// Only called under the lock with a connection present.
    /// </summary>
    private SqliteCommand Command(string sql, (string Name, object Value)[] parameters)
    {
        var command = _connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            // Null values such as a missing stanza id or display name are bound as DBNull, so they
            // are stored as SQL NULL.
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        }

        return command;
    }
}
