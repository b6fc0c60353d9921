/*
 * Firmware details holder; Version is typed, while release date, size and stage stay plain
 * strings.
 */
using System;

namespace JabraSDK
{
	public class Firmware : IFirmware
	{
		public string ReleaseDate { get; set; }

		public string ReleaseNotes { get; set; }

		public Version Version { get; set; }

		public string Size { get; set; }

		public string Stage { get; set; }
	}
}
