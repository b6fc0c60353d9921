/*
 * Data holder for a band's center frequency and gains, settable only within the assembly.
 */
namespace JabraSDK
{
	internal class EqualizerBand : IEqualizerBand
	{
		public float MaxGain { get; internal set; }

		public int CenterFrequency { get; internal set; }

		public float CurrentGain { get; internal set; }
	}
}
