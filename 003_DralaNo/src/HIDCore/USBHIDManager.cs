using HidSharp;

namespace DralaNo.HIDCore;

/// <summary>
/// One HID connection at a time: finds the device by VID/PID and report-descriptor usage, follows
/// it as it comes and goes, writes output reports and raises input reports as hex text.
/// </summary>
public static class USBHIDManager
{
    public static event Action<string>? DeviceConnected;
    public static event Action<string>? DeviceDisconnected;
    /// <summary>Replies to the host's requests.</summary>
    public static event Action<string>? DeviceDataReceived;
    /// <summary>The device's own notifications (HardwareButtonEvent, MuteStateNotification).</summary>
    public static event Action<string>? DeviceDataReceived_Notification;

    // 供測試替換的可注入式裝置清單（預設為真實系統行為）
    private static DeviceList? _devices;
    public static DeviceList Devices
    {
        get => _devices ??= DeviceList.Local;
        set => _devices = value;
    }

    private static readonly object _lock = new();
    private static DeviceList? _watchedList;
    private static int _vid, _pid;
    private static uint _usage;
    private static HidDevice? _device;
    private static HidStream? _stream;

    public static bool IsConnected => _stream != null;

    /// <summary>
    /// Drops any earlier connection, then connects to the device with this VID/PID whose report
    /// descriptor has this usage page and usage, now or when it arrives. Values are hex text
    /// ("0x2109" or "2109").
    /// </summary>
    public static void StartUpHIDCore(string vid, string pid, string usagePage, string usage)
    {
        int v = Convert.ToInt32(vid, 16), p = Convert.ToInt32(pid, 16);
        uint u = (uint)(Convert.ToUInt16(usagePage, 16) << 16 | Convert.ToUInt16(usage, 16));

        lock (_lock)
        {
            if (_watchedList != null) _watchedList.Changed -= OnDeviceListChanged;
            Disconnect("reconnecting");
            _vid = v;
            _pid = p;
            _usage = u;
            _watchedList = Devices;
            _watchedList.Changed += OnDeviceListChanged;
        }
        DiagnosticLogger.Log($"StartUpHIDCore: VID={vid}, PID={pid}, UsagePage={usagePage}, Usage={usage}", LogArea.HID);
        TryConnect();
    }

    private static void OnDeviceListChanged(object? sender, DeviceListChangedEventArgs e)
    {
        HidDevice? current;
        lock (_lock) current = _device;
        if (current == null)
        {
            TryConnect();
        }
        else if (!Devices.GetHidDevices(_vid, _pid).Contains(current))
        {
            Disconnect("device removed");
        }
    }

    private static void TryConnect()
    {
        HidStream? stream = null;
        HidDevice? found;
        lock (_lock)
        {
            if (_stream != null) return;
            found = Devices.GetHidDevices(_vid, _pid).FirstOrDefault(HasUsage);
            if (found == null || !found.TryOpen(out stream)) return;
            stream.ReadTimeout = Timeout.Infinite;
            _device = found;
            _stream = stream;
        }
        new Thread(() => ReadLoop(found, stream)) { IsBackground = true, Name = "HID read" }.Start();
        string desc = Describe(found);
        DiagnosticLogger.Log($"HID connected: {desc}", LogArea.HID);
        DeviceConnected?.Invoke(desc);
    }

    private static bool HasUsage(HidDevice device)
    {
        try
        {
            return device.GetReportDescriptor().DeviceItems.Any(item => item.Usages.GetAllValues().Contains(_usage));
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static string Describe(HidDevice d) => $"VID=0x{d.VendorID:X4}, PID=0x{d.ProductID:X4}, {d.GetProductName()}";

    private static void Disconnect(string reason)
    {
        HidDevice? device;
        lock (_lock)
        {
            if (_stream == null) return;
            device = _device;
            _stream.Dispose();
            _stream = null;
            _device = null;
        }
        DiagnosticLogger.Log($"HID disconnected ({reason}): {Describe(device!)}", LogArea.HID);
        DeviceDisconnected?.Invoke($"{Describe(device!)} ({reason})");
    }

    private static void ReadLoop(HidDevice device, HidStream stream)
    {
        byte[] report = new byte[device.GetMaxInputReportLength()];
        while (true)
        {
            int n;
            try
            {
                n = stream.Read(report, 0, report.Length);
            }
            catch (TimeoutException)
            {
                continue;
            }
            catch (Exception)
            {
                // The stream was closed here or the device went away.
                lock (_lock) if (_stream != stream) return;
                Disconnect("read failed");
                return;
            }
            if (n < 3) continue;
            // The frame is report id, command, count, then count data bytes; padding is dropped.
            int length = Math.Min(n, 3 + report[2]);
            string hex = BitConverter.ToString(report, 0, length).Replace("-", " ");
            if (report[1] == (byte)HIDCommand.HardwareButtonEvent || report[1] == (byte)HIDCommand.MuteStateNotification)
                DeviceDataReceived_Notification?.Invoke(hex);
            else
                DeviceDataReceived?.Invoke(hex);
        }
    }

    /// <summary>
    /// Writes one output report (the frame, zero-padded to the report length). Nothing is sent
    /// while no device is connected.
    /// </summary>
    public static Task SendData(string hex)
    {
        HidStream? stream;
        lock (_lock) stream = _stream;
        if (stream == null)
        {
            DiagnosticLogger.Log("SendData: no device connected, not sent.", LogArea.HID);
            return Task.CompletedTask;
        }
        byte[] frame = HIDManager.HexToBytes(hex);
        byte[] report = new byte[Math.Max(stream.Device.GetMaxOutputReportLength(), frame.Length)];
        Array.Copy(frame, report, frame.Length);
        try
        {
            stream.Write(report, 0, report.Length);
        }
        catch (Exception ex)
        {
            DiagnosticLogger.Log($"SendData failed: {ex.Message}", LogArea.HID);
        }
        return Task.CompletedTask;
    }
}
