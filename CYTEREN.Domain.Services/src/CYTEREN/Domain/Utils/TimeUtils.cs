using Google.Protobuf.WellKnownTypes;

namespace CYTEREN.Domain.Utils;

public static class TimeUtils
{
    /// <summary>
    /// The server's UTC timestamp as local time; DateTime.MinValue when the server sent none.
    /// </summary>
    public static DateTime ConvertFromGrpcTimestamp(this Timestamp? timestamp) =>
        timestamp == null ? DateTime.MinValue : timestamp.ToDateTime().ToLocalTime();

    /// <summary>
    /// The time (local unless marked UTC) as a Java date, the milliseconds since 1970 UTC that Smack takes.
    /// </summary>
    public static java.util.Date ConvertUciTimestampWithAdjustment(this DateTime dateTime) =>
        new(new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeMilliseconds());
}
