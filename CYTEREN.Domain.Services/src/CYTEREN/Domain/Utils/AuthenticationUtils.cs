using System.Text;
using System.Text.Json;

namespace CYTEREN.Domain.Utils;

public static class AuthenticationUtils
{
	/// <summary>
	/// Returns days until the token's exp claim rounded to one decimal, negative once expired, or
	/// null when the token cannot be read; e.g. 36 hours left gives 1.5.
	/// </summary>
	public static double? GetJwtExpirationInDays(string jwtToken)
	{
		var expiration = GetJwtExpiration(jwtToken);
		if (!expiration.HasValue)
			return null;

		var now = DateTime.UtcNow;
		var daysUntilExpiration = (expiration.Value - now).TotalDays;

		return Math.Round(daysUntilExpiration, 1);
	}

	/// <summary>
	/// The signature is not checked; only the payload is decoded to read exp.
	/// </summary>
	private static DateTime? GetJwtExpiration(string jwtToken)
	{
		try
		{
			// Split the JWT into its parts (header, payload, signature)
			var parts = jwtToken.Split('.');
			if (parts.Length != 3)
				return null; // Invalid JWT format

			// Decode the payload (second part)
			var payload = parts[1];
			var paddedPayload = AddBase64Padding(payload);
			var jsonBytes = Convert.FromBase64String(paddedPayload);
			var jsonString = Encoding.UTF8.GetString(jsonBytes);

			// Parse JSON payload
			using var jsonDoc = JsonDocument.Parse(jsonString);
			var root = jsonDoc.RootElement;

			// Extract 'exp' claim (expiration time as Unix timestamp)
			if (root.TryGetProperty("exp", out var expProperty))
			{
				// A non-integer exp such as a fractional number yields null.
				if (expProperty.TryGetInt64(out long expTimestamp))
				{
					return DateTimeOffset.FromUnixTimeSeconds(expTimestamp).UtcDateTime;
				}
			}

			return null; // 'exp' claim not found
		}
		catch
		{
			return null;
		}
	}

	private static string AddBase64Padding(string base64)
	{
		// Pads to a multiple of four; e.g. length 10 gets (4 - 2) % 4 = 2 '=' characters, and
		// length 12 gets none.
		var base64Padded = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
		// Convert base64url to base64
		return base64Padded.Replace('-', '+').Replace('_', '/');
	}
}
