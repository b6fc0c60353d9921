using Google.Protobuf.WellKnownTypes;

namespace CYTEREN.Domain.Utils;

public static class TimeUtils
{
    /// <summary>
    /// The server's UTC timestamp as local time; DateTime.MinValue when the server sent none.
    /// </summary>
    public static DateTime ConvertFromGrpcTimestamp(this Timestamp? timestamp) =>
        timestamp == null ? DateTime.MinValue : timestamp.ToDateTime().ToLocalTime();
}
