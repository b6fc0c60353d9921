/*
 * Event data reporting progress by type, status, percentage and message; the setters are internal,
 * so only this assembly fills it in.
 */
using System;

namespace JabraSDK
{
	public class FirmwareUpdateProgressEventArgs : EventArgs
	{
		public int DeviceId { get; internal set; }

		public FirmwareEventType Type { get; internal set; }

		public FirmwareEventStatus Status { get; internal set; }

		public int Percentage { get; internal set; }

		public string Message { get; internal set; }
	}
}
