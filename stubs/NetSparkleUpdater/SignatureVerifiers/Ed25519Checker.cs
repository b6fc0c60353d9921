// Stand-in for NetSparkleUpdater (not served here): the Ed25519 signature check that 002 and 004 hand in, over the
// served BouncyCastle.Cryptography.
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace NetSparkleUpdater.SignatureVerifiers;

/// <summary>
/// Checks Ed25519 signatures (base64) with one public key: the one in <c>publicKeyFile</c> (base64; a relative path
/// is taken from the program's folder) where that file exists, else <c>publicKey</c>. Without a key nothing verifies.
/// Keys are not generated here (<c>generateKeys</c> is false at every caller).
/// </summary>
public class Ed25519Checker : ISignatureVerifier
{
    private readonly Ed25519PublicKeyParameters? _publicKey;
    private readonly int _chunkSize;

    public Ed25519Checker(SecurityMode mode, string? publicKey = null, string? publicKeyFile = null,
        bool generateKeys = false, int chunkSize = 1024 * 1024)
    {
        SecurityMode = mode;
        _chunkSize = chunkSize;

        var keyPath = string.IsNullOrEmpty(publicKeyFile) ? null : Path.Combine(AppContext.BaseDirectory, publicKeyFile);
        var key = keyPath != null && File.Exists(keyPath) ? File.ReadAllText(keyPath).Trim() : publicKey;

        if (!string.IsNullOrEmpty(key))
            _publicKey = new Ed25519PublicKeyParameters(Convert.FromBase64String(key));
    }

    public SecurityMode SecurityMode { get; }

    public bool VerifySignature(string? signature, byte[] data)
    {
        using var stream = new MemoryStream(data);

        return Verify(signature, stream);
    }

    public bool VerifySignatureOfFile(string? signature, string path)
    {
        using var stream = File.OpenRead(path);

        return Verify(signature, stream);
    }

    private bool Verify(string? signature, Stream data)
    {
        if (_publicKey == null || string.IsNullOrEmpty(signature)) return false;

        var signatureBytes = Convert.FromBase64String(signature);
        var signer = new Ed25519Signer();
        signer.Init(false, _publicKey);

        var buffer = new byte[Math.Max(1, Math.Min(_chunkSize, data.Length))];
        int read;

        while ((read = data.Read(buffer, 0, buffer.Length)) > 0)
            signer.BlockUpdate(buffer, 0, read);

        return signer.VerifySignature(signatureBytes);
    }
}
