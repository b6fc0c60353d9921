/*
 * Shared static glue between the managed API and the native provider. It turns device status codes
 * into exceptions, moves strings across the UTF-8 boundary, converts Unix seconds, and copies
 * native battery, whiteboard and zoom structs into managed objects. The static NativeProvider must
 * be assigned before battery status is extracted, because that path frees the native buffer
 * through it. The struct readers swallow marshalling errors and return null, or for battery status
 * possibly a partly filled object, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace JabraSDK
{
	internal static class Helpers
	{
		/// <summary>
		/// Messages used by CheckDeviceStatusForExceptions; GeneralException is a prefix to which
		/// the status name is appended.
		/// </summary>
		private static string FunctionalityNotSupported = "Functionality not supported by device.";
		private static string ReadFails = "Failed reading from the device.";
		private static string WriteFail = "Failed writing to the device.";
		private static string GeneralException = "Exception : ";

		/// <summary>
		/// Must be set before ExtractBatteryStatusFromNativePtr runs, since its finally block calls
		/// through it.
		/// </summary>
		public static INativeProvider NativeProvider;

		/// <summary>
		/// Ok and ReturnAsync both return normally, so an asynchronous reply counts as success;
		/// three known failures get specific messages, and every other value throws a plain
		/// Exception whose message is the prefix plus the enum name, so callers cannot tell the
		/// cases apart by exception type.
		/// </summary>
		public static void CheckDeviceStatusForExceptions(DeviceStatus status)
		{
			switch (status)
			{
				case DeviceStatus.Ok:
					{
						return;
					}

				case DeviceStatus.NotSupported:
					throw new Exception(FunctionalityNotSupported);
				case DeviceStatus.DeviceWriteFail:
					throw new Exception(WriteFail);
				case DeviceStatus.DeviceReadFail:
					throw new Exception(ReadFails);

				case DeviceStatus.ReturnAsync:
					{
						return;
					}
			}

			throw new Exception(GeneralException + status.ToString());
		}

		public static string Utf8ToUtf16String(IntPtr utf8String)
		{
			string utf16String = null;
			int len = 0;

			if (utf8String != IntPtr.Zero)
			{
				// Measures the C string by scanning for the terminating zero byte, which is not
				// itself copied; a zero pointer skips all of this and yields null.
				while (Marshal.ReadByte(utf8String, len) != 0)
				{
					len++;
				}

				byte[] buffer = new byte[len];

				Marshal.Copy(utf8String, buffer, 0, (int)buffer.Length);

				utf16String = Encoding.UTF8.GetString(buffer);
			}

			return utf16String;
		}

		/// <summary>
		/// Returns memory from AllocHGlobal that the caller owns and must release with
		/// Marshal.FreeHGlobal; the buffer holds exactly the UTF-8 byte count, e.g. "é" takes 2
		/// bytes, and a null string throws from GetByteCount.
		/// </summary>
		public static IntPtr Utf16ToUtf8String(string utf16String)
		{
			var bytes = new byte[Encoding.UTF8.GetByteCount(utf16String)];

			Encoding.UTF8.GetBytes(utf16String, 0, utf16String.Length, bytes, 0);

			var ptr = Marshal.AllocHGlobal(bytes.Length);
			Marshal.Copy(bytes, 0, ptr, bytes.Length);

			return ptr;
		}


		/// <summary>
		/// Treats the value as seconds after 1970-01-01 UTC, e.g. 86400 gives 1970-01-02 00:00 with
		/// Utc kind.
		/// </summary>
		public static DateTime FromUnixTime(this int unixTime)
		{
			return epoch.AddSeconds(unixTime);
		}

		/// <summary>
		/// DateTime subtraction ignores Kind, so the clock time is measured against the epoch as
		/// is; Convert.ToInt64 rounds fractional seconds to nearest with ties to even, e.g. 2.5 s
		/// gives 2.
		/// </summary>
		public static long ToUnixTime(this DateTime date)
		{
			return Convert.ToInt64((date - epoch).TotalSeconds);
		}

		/// <summary>
		/// Declared after its users, but static field initialisation completes before any static
		/// method of the class runs.
		/// </summary>
		private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// The native buffer is freed through NativeProvider in every case, even on error, so the
		/// pointer must not be used after this call; a zero pointer or a failed read of the main
		/// struct returns null.
		/// </summary>
		public static BatteryStatus ExtractBatteryStatusFromNativePtr(IntPtr batteryStatusPtr)
		{
			BatteryStatus batteryStatus = null;
			if (batteryStatusPtr != IntPtr.Zero)
			{
				try
				{
					var nativeBatteryStatus = Marshal.PtrToStructure<BatteryStatusType>(batteryStatusPtr);
					batteryStatus = new BatteryStatus()
					{
						LevelInPercent = Convert.ToInt32(nativeBatteryStatus.LevelInPercent),
						Charging = nativeBatteryStatus.Charging,
						BatteryLow = nativeBatteryStatus.BatteryLow,
						Component = nativeBatteryStatus.Component
					};

					// ExtraUnits points to a contiguous array of unit structs; a zero or negative
					// count leaves the managed ExtraUnits null rather than empty.
					if (nativeBatteryStatus.ExtraUnitsCount > 0)
					{
						var size = Marshal.SizeOf<BatteryStatusUnitType>();
						batteryStatus.ExtraUnits = new List<BatteryStatusUnit>();

						for (int i = 0; i < nativeBatteryStatus.ExtraUnitsCount; i++)
						{
							var nativeBatteryStatusUnit = Marshal.PtrToStructure<BatteryStatusUnitType>(nativeBatteryStatus.ExtraUnits);

							batteryStatus.ExtraUnits.Add(new BatteryStatusUnit()
							{
								LevelInPercent = nativeBatteryStatusUnit.LevelInPercent,
								Component = nativeBatteryStatusUnit.Component
							});

							// Steps to the next element by the marshalled struct size, e.g. size 8
							// from base p reads p, p+8, p+16; only the managed copy's pointer
							// field moves, and 64-bit processes use Int64 arithmetic to keep the
							// full address.
							nativeBatteryStatus.ExtraUnits = Environment.Is64BitProcess ? (IntPtr)(nativeBatteryStatus.ExtraUnits.ToInt64() + size) :
								nativeBatteryStatus.ExtraUnits.ToInt32() + size;
						}
					}
				}
				catch
				{
					// A failure inside the unit loop still returns the object built so far,
					// holding only the units read before the error.
					Debug.WriteLine("Exception while extracting BatteryStatus");
				}
				finally
				{
					NativeProvider.FreeBatteryStatus(batteryStatusPtr);
				}
			}
			return batteryStatus;
		}

		/// <summary>
		/// Copies all eight corner coordinates into the native layout; a null argument throws
		/// NullReferenceException.
		/// </summary>
		public static JabraWhiteboardPosition WhiteboardPositionToNative(WhiteboardPosition whiteboardPosition)
		{
			return new JabraWhiteboardPosition()
			{
				LowerLeftCornerX = whiteboardPosition.LowerLeftCornerX,
				LowerLeftCornerY = whiteboardPosition.LowerLeftCornerY,
				LowerRightCornerX = whiteboardPosition.LowerRightCornerX,
				LowerRightCornerY = whiteboardPosition.LowerRightCornerY,
				UpperRightCornerX = whiteboardPosition.UpperRightCornerX,
				UpperRightCornerY = whiteboardPosition.UpperRightCornerY,
				UpperLeftCornerX = whiteboardPosition.UpperLeftCornerX,
				UpperLeftCornerY = whiteboardPosition.UpperLeftCornerY
			};
		}

		/// <summary>
		/// Unlike the battery reader, nothing is freed here, so the buffer stays owned by the
		/// caller; a zero pointer or a marshalling error yields null.
		/// </summary>
		public static WhiteboardPosition WhiteboardPositionFromNativePtr(IntPtr whiteboardPositionPtr)
		{
			WhiteboardPosition whiteboardPosition = null;
			if (whiteboardPositionPtr != IntPtr.Zero)
			{
				try
				{
					var nativeWhiteboardPosition = Marshal.PtrToStructure<JabraWhiteboardPosition>(whiteboardPositionPtr);
					whiteboardPosition = new WhiteboardPosition()
					{
						LowerLeftCornerX = nativeWhiteboardPosition.LowerLeftCornerX,
						LowerLeftCornerY = nativeWhiteboardPosition.LowerLeftCornerY,
						LowerRightCornerX = nativeWhiteboardPosition.LowerRightCornerX,
						LowerRightCornerY = nativeWhiteboardPosition.LowerRightCornerY,
						UpperRightCornerX = nativeWhiteboardPosition.UpperRightCornerX,
						UpperRightCornerY = nativeWhiteboardPosition.UpperRightCornerY,
						UpperLeftCornerX = nativeWhiteboardPosition.UpperLeftCornerX,
						UpperLeftCornerY = nativeWhiteboardPosition.UpperLeftCornerY
					};
				}
				catch
				{
					Debug.WriteLine("Exception while extracting WhiteboardPosition");
				}
			}
			return whiteboardPosition;
		}

		/// <summary>
		/// Same pattern as the whiteboard reader: the caller keeps the buffer, and null comes back
		/// for a zero pointer or a failed read.
		/// </summary>
		public static ZoomLimits ZoomLimitsFromNativePtr(IntPtr zoomLimitsPtr)
		{
			ZoomLimits zoomLimits = null;
			if (zoomLimitsPtr != IntPtr.Zero)
			{
				try
				{
					var nativeZoomLimits = Marshal.PtrToStructure<JabraZoomLimits>(zoomLimitsPtr);
					zoomLimits = new ZoomLimits()
					{
						Min = nativeZoomLimits.Min,
						Max = nativeZoomLimits.Max,
						StepSize = nativeZoomLimits.StepSize
					};
				}
				catch
				{
					Debug.WriteLine("Exception while extracting ZoomLimits");
				}
			}
			return zoomLimits;
		}
	}
}
