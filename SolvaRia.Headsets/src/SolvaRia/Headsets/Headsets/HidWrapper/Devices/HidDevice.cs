/*
 * Wraps one HID device path by opening separate read and write handles, reading the device's
 * capabilities and putting an asynchronous FileStream on each handle. Incoming reports go through
 * a read loop that schedules its own next read. Each report is raised on OnDataReceived, and
 * subclasses turn it into accept, reject or hang-up events in HandleInputReport. Outgoing commands
 * are enqueued on the AsyncQueue base and written as zero-padded reports of the device's output
 * length. Dispose closes the streams and handles.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using NLog;
using SolvaRia.Utils.Utils;
using SolvaRia.Headsets.Headsets.HidWrapper.Interop;
using SolvaRia.Headsets.Headsets.HidWrapper.Interop.Structures;
using static SolvaRia.Headsets.Headsets.HidWrapper.Interop.InteropUtils;

namespace SolvaRia.Headsets.Headsets.HidWrapper.Devices;

internal abstract class HidDevice : AsyncQueue<Func<Task>>
{
    private delegate void DataReceived(byte[] receivedData);

    private readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private bool _disposed;

    private SafeFileHandle _handleRead;

    private SafeFileHandle _handleWrite;

    private FileStream _streamReader;
    private FileStream _streamWriter;

    /// <summary>
    /// Filled by CreateDeviceDetails, and its report lengths size the stream buffers and every
    /// report read or written. If connecting fails first it stays default, so Name and Manufacturer
    /// return empty strings.
    /// </summary>
    private DeviceDetails _deviceDetails;

    private readonly string _devicePath;

    protected HidDevice(string devicePath)
        : base(50)
    {
        _devicePath = devicePath;

        // Runs the connect sequence synchronously. On failure the object is still constructed but
        // DeviceConnected stays false, which callers such as SearchSupportedHidDevices check
        // before using the device.
        Connect();

        OnDataReceived += HandleInputReport;
    }

    public event EventHandler AcceptEventReceived;

    public event EventHandler RejectEventReceived;

    public event EventHandler HangupEventReceived;
    private event DataReceived OnDataReceived;

    protected abstract void HandleInputReport(byte[] inputReport);

    protected void SendAcceptReceived()
    {
        AcceptEventReceived?.Invoke(this, EventArgs.Empty);
    }

    protected void SendHangupReceived()
    {
        HangupEventReceived?.Invoke(this, EventArgs.Empty);
    }

    protected void SendRejectReceived()
    {
        RejectEventReceived?.Invoke(this, EventArgs.Empty);
    }

    public bool DeviceConnected { get; private set; }

    /// <summary>
    /// The hook and ringer methods only enqueue a write and return at once. The write runs when the
    /// queue calls HandleQueuedObjectAsync, and write failures are logged rather than thrown.
    /// </summary>
    public virtual void SetHookOn()
    {
        Enqueue(() => WriteOutputReportAsync(new byte[] { 2, 0 }, $"{nameof(SetHookOn)}"));
    }

    public virtual void SetHookOff()
    {
        Enqueue(() => WriteOutputReportAsync(new byte[] { 2, 1 }, $"{nameof(SetHookOff)}"));
    }

    public virtual void SetRinger()
    {
        Enqueue(() => WriteOutputReportAsync(new byte[] { 2, 4 }, $"{nameof(SetRinger)}"));
    }

    private async Task WriteOutputReportAsync(byte[] message, string info)
    {
        await Task.Run(() =>
        {
            // A message longer than the output report is logged and dropped, and nothing is
            // written.
            if (message.Length > _deviceDetails.OutputReportByteLength)
            {
                _logger.Error($"Output report must not exceed {_deviceDetails.OutputReportByteLength} bytes");
                return;
            }

            // The rest of the report is zero-filled; with an output length of 3, the message {2,
            // 1} becomes {2, 1, 0}.
            byte[] outReport = HidUtils.GetOutputReport(_deviceDetails.OutputReportByteLength, message);

            _logger.Trace(info ?? "");

            try
            {
                // Skips the write without logging when no writer was created or it has been
                // closed.
                if (_streamWriter is { CanWrite: true })
                {
                    _streamWriter.Write(outReport, 0, _deviceDetails.OutputReportByteLength);
                }
            }
            catch (Exception)
            {
                _logger.Warn($"Could not write {_deviceDetails.OutputReportByteLength} bytes.");
            }
        });
    }

    protected virtual string ConvertInputReport(byte[] inputReport)
    {
        // Each byte becomes two lowercase hex digits, so {0x02, 0x03, 0x00} gives "020300".
        StringBuilder myStringBuilder = new(inputReport.Length * 2);
        foreach (byte myByte in inputReport)
        {
            myStringBuilder.AppendFormat("{0:x2}", myByte);
        }
        return myStringBuilder.ToString();
    }

    private void Connect()
    {
        // The order matters: the handles are needed to query device details, and the details
        // supply the report lengths used to size the streams. DeviceConnected is set and reading
        // starts only if all three steps succeed.
        if (!CreateHandler())
        {
            return;
        }

        if (!CreateDeviceDetails())
        {
            return;
        }

        if (!CreateFileStreams())
        {
            return;
        }

        DeviceConnected = true;
        _ = Task.Run(ReadAsync);
    }

    private bool CreateHandler()
    {
        try
        {
            // The overlapped flag is needed because the FileStreams are opened with isAsync true.
            _handleRead = CreateFile(
                _devicePath,
                GenericRead,
                FileShareRead | FileShareWrite,
                IntPtr.Zero,
                OpenExisting,
                FileFlagOverlapped,
                IntPtr.Zero);

            _handleWrite = CreateFile(
                _devicePath,
                GenericWrite,
                FileShareRead | FileShareWrite,
                IntPtr.Zero,
                OpenExisting,
                FileFlagOverlapped,
                IntPtr.Zero);
        }
        catch (Exception exception)
        {
            _logger.Error(exception);
            return false;
        }

        // CreateFile can return an invalid handle without throwing, so both handles are checked
        // here.
        return !_handleRead.IsInvalid && !_handleWrite.IsInvalid;
    }

    private bool CreateDeviceDetails()
    {
        try
        {
            IntPtr preParsedData = 0;

            if (_handleRead == null)
            {
                return false;
            }

            _ = HidD_GetPreparsedData(_handleRead, ref preParsedData);

            HidpCaps hidpCaps = new();
            _ = HidP_GetCaps(preParsedData, ref hidpCaps);

            HiddAttributes hiddAttributes = new();
            _ = HidD_GetAttributes(_handleRead, ref hiddAttributes);

            // One buffer is reused for all three strings, so each string is copied out before the
            // next call overwrites the buffer.
            IntPtr deviceDetailBuffer = HidUtils.AllocateMemory();

            string productName = HidUtils.GetProductName(_handleRead, deviceDetailBuffer);
            string serialNumber = HidUtils.GetSerialNumber(_handleRead, deviceDetailBuffer);
            string manufacturer = HidUtils.GetManufacturer(_handleRead, deviceDetailBuffer);

            HidUtils.FreeMemory(deviceDetailBuffer);

            _ = HidD_FreePreparsedData(ref preParsedData);
            if (_handleRead.IsInvalid)
            {
                return false;
            }

            DeviceDetails? deviceDetail = HidUtils.ConvertToDeviceDetails(_devicePath, manufacturer, productName, serialNumber, hiddAttributes, hidpCaps);
            if (deviceDetail == null)
            {
                return false;
            }

            _deviceDetails = deviceDetail.Value;
        }
        catch (Exception exception)
        {
            _logger.Error(exception);
            return false;
        }

        return true;
    }

    internal string Name => _deviceDetails.Product ?? string.Empty;

    internal string Manufacturer => _deviceDetails.Manufacturer ?? string.Empty;

    private bool CreateFileStreams()
    {
        try
        {
            if (_handleRead == null)
            {
                return false;
            }

            if (_handleWrite == null)
            {
                return false;
            }

            _streamReader = new FileStream(_handleRead, FileAccess.Read, _deviceDetails.InputReportByteLength, true);
            _streamWriter = new FileStream(_handleWrite, FileAccess.Write, _deviceDetails.OutputReportByteLength, true);
        }
        catch (Exception exception)
        {
            _logger.Error(exception);
            return false;
        }

        return true;
    }

    private async Task ReadAsync()
    {
        if (_streamReader == null)
        {
            return;
        }

        // Returns after the first report, and SendReceivedData keeps the loop going from there.
        _streamReader = await ReceiveDataAsync(_streamReader, _deviceDetails.InputReportByteLength);
    }

    private async Task<FileStream> ReceiveDataAsync(FileStream fileStream, int bufferLength)
    {
        try
        {
            byte[] receivedData = new byte[bufferLength];

            // The byte count is ignored, and handlers always get the full buffer of input report
            // length.
            await fileStream.ReadAsync(receivedData, 0, bufferLength);

            SendReceivedData(fileStream, receivedData);
        }
        catch (Exception exception)
        {
            // After an exception, for example once Disconnect closes the stream, no next read is
            // scheduled, so the loop ends.
            _logger.Error(exception);
        }

        return fileStream;
    }

    private void SendReceivedData(FileStream fileStream, byte[] receivedData)
    {
        // Handlers run synchronously on the read task, so the next read is scheduled only after
        // they return.
        OnDataReceived?.Invoke(receivedData);

        // Each read schedules the next one on a new task, reusing the same buffer length.
        _ = Task.Run(() => ReceiveDataAsync(fileStream, receivedData.Length));
    }

    private void Disconnect()
    {
        _streamReader?.Close();
        _streamWriter?.Close();
        if (_handleRead != null && !_handleRead.IsInvalid)
        {
            _handleRead.Close();
        }

        if (_handleWrite != null && !_handleWrite.IsInvalid)
        {
            _handleWrite.Close();
        }

        DeviceConnected = false;
        OnDataReceived -= HandleInputReport;
    }

    protected override async Task HandleQueuedObjectAsync(Func<Task> queuedObject)
    {
        await queuedObject();
    }

    protected override void Dispose(bool disposing)
    {
        // The _disposed flag makes repeated Dispose calls close nothing twice, while base.Dispose
        // is still always called.
        if (!_disposed)
        {
            if (disposing)
            {
                Disconnect();
            }
            _disposed = true;
        }

        base.Dispose(disposing);
    }
}
