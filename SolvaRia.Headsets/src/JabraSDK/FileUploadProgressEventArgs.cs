/*
 * Event data for upload progress: device id, status, percentage and message, set only inside this
 * assembly.
 */
using System;

namespace JabraSDK
{
	public class FileUploadProgressEventArgs : EventArgs
	{
		public int DeviceId { get; internal set; }

		public UploadEventStatus Status { get; internal set; }

		public int Percentage { get; internal set; }

		public string Message { get; internal set; }
	}
}
