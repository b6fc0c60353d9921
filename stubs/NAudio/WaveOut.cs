// Stand-in for NAudio.WinForms' WaveOut (the NAudio package's WinForms part, not served): the winmm waveOut player
// that 004 uses as the sound mapper. The served NAudio.WinMM's WaveOutEvent plays through the same winmm calls
// (callbacks by event instead of window messages), so WaveOut is that player.
namespace NAudio.Wave;

/// <summary>Plays through winmm's waveOut; <c>DeviceNumber</c> -1 is the sound mapper. Windows only.</summary>
public class WaveOut : WaveOutEvent;
