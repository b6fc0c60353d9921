using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace CYTEREN.Utils;

/// <summary>
/// Protects secrets (cached tokens, passwords) stored in the user's settings folder: AES-GCM with a
/// random key kept in a file of the user's own ("protection.key", readable by the user only where the
/// system has Unix file modes). A protected value is base64 of nonce, tag and cipher text.
/// </summary>
public static class PasswordEncryption
{
    private const string KeyFileName = "protection.key";
    private const int KeySize = 32;
    private static readonly Lock KeyLock = new();

    public static string Protect(string unprotected)
    {
        var plain = Encoding.UTF8.GetBytes(unprotected);
        var nonce = RandomNumberGenerator.GetBytes(AesGcm.NonceByteSizes.MaxSize);
        var tag = new byte[AesGcm.TagByteSizes.MaxSize];
        var cipher = new byte[plain.Length];
        using (var aes = new AesGcm(GetKey(), tag.Length))
        {
            aes.Encrypt(nonce, plain, cipher, tag);
        }

        return Convert.ToBase64String([.. nonce, .. tag, .. cipher]);
    }

    /// <summary>
    /// The protected value in plain text; empty when it can't be read (altered, or protected with
    /// another key).
    /// </summary>
    public static string UnProtect(string protectedValue)
    {
        try
        {
            var data = Convert.FromBase64String(protectedValue);
            var nonceSize = AesGcm.NonceByteSizes.MaxSize;
            var tagSize = AesGcm.TagByteSizes.MaxSize;
            var plain = new byte[data.Length - nonceSize - tagSize];
            using var aes = new AesGcm(GetKey(), tagSize);
            aes.Decrypt(data.AsSpan(0, nonceSize), data.AsSpan(nonceSize + tagSize), data.AsSpan(nonceSize, tagSize), plain);
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException or OverflowException)
        {
            return string.Empty;
        }
    }

    public static string StringFromSecureString(SecureString? secureString)
    {
        if (secureString == null)
        {
            return string.Empty;
        }

        var pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
        try
        {
            return Marshal.PtrToStringUni(pointer) ?? string.Empty;
        }
        finally
        {
            Marshal.ZeroFreeGlobalAllocUnicode(pointer);
        }
    }

    private static byte[] GetKey()
    {
        var keyPath = CommonUtils.GetCombinedSettingsPath(KeyFileName);
        using (KeyLock.EnterScope())
        {
            if (File.Exists(keyPath))
            {
                var key = File.ReadAllBytes(keyPath);
                if (key.Length == KeySize)
                {
                    return key;
                }
            }

            var newKey = RandomNumberGenerator.GetBytes(KeySize);
            var options = new FileStreamOptions { Mode = FileMode.Create, Access = FileAccess.Write };
            if (!OperatingSystem.IsWindows())
            {
                options.UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite;
            }

            using (var stream = new FileStream(keyPath, options))
            {
                stream.Write(newKey);
            }

            return newKey;
        }
    }
}
