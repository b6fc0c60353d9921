// Stand-in for the NAudio package's AudioFileReader (its NAudio assembly is not to be had without the unserved
// NAudio.WinForms): the reader 004's ringer plays a ringtone file with, over the served readers.
namespace NAudio.Wave;

/// <summary>
/// Reads an audio file by its extension: .wav itself, .mp3 through the Windows ACM decoder, any other through Media
/// Foundation (Windows).
/// </summary>
public class AudioFileReader(string fileName) : WaveStream
{
    private readonly WaveStream _reader = Path.GetExtension(fileName).ToLowerInvariant() switch
    {
        ".wav" => new WaveFileReader(fileName),
        ".mp3" => new Mp3FileReaderBase(fileName, format => new AcmMp3FrameDecompressor(format)),
        _ => new MediaFoundationReader(fileName)
    };

    public override WaveFormat WaveFormat => _reader.WaveFormat;

    public override long Length => _reader.Length;

    public override long Position
    {
        get => _reader.Position;
        set => _reader.Position = value;
    }

    public override int Read(byte[] buffer, int offset, int count) => _reader.Read(buffer, offset, count);

    protected override void Dispose(bool disposing)
    {
        if (disposing) _reader.Dispose();
        base.Dispose(disposing);
    }
}
