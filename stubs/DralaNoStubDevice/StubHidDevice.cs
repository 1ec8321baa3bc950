// Stand-in for the device behind 003_DralaNo's HID test window and button-definition page (a USB
// HID device, VID 0x27C0 / PID 0x0859, usage page 0xFF0A / usage 0x00FF), as a HidSharp device in
// a HidSharp DeviceList of its own. It answers every request of the frame the program speaks
// ([0] report id, [1] command, [2] count, data; a reply is the request + 0x80) and keeps the button
// definitions written to it. It also sends reports of its own (SendReport) to the host while the
// host has it open.
using System.Collections.Concurrent;
using System.Text;
using DralaNo;
using DralaNo.HIDCore;
using HidSharp;

namespace DralaNoStubDevice;

public class StubHidDevice : HidDevice
{
    public const int ReportLength = 64;

    public string ModelName { get; set; } = "GT-M30 Dock";
    public string SerialNumberText { get; set; } = "M30A2506180001";
    public string ManufactureDate { get; set; } = "2025-06-18";
    /// <summary>Capacity records: control id, type (1 button, 2 knob), capability mask.</summary>
    public List<(byte Id, byte Type, byte Mask)> Controls { get; } = new() { (0, 2, 0x0F), (1, 1, 0x83) };
    /// <summary>Off for a firmware without 0x06: every definition read answers result 0xFF.</summary>
    public bool SupportsGetButtonDefinition { get; set; } = true;
    /// <summary>Stored definitions: function and hotkey bytes (modifier, then usage codes).</summary>
    public Dictionary<(byte Id, byte Trigger), (byte Function, byte[] HotKey)> Definitions { get; } = new()
    {
        [(0, 1)] = (1, new byte[] { 0 }),
        [(1, 1)] = (5, new byte[] { 0 }),
        [(1, 2)] = (3, new byte[] { 0 }),
    };
    /// <summary>Every request frame received, for inspection.</summary>
    public ConcurrentQueue<byte[]> Requests { get; } = new();
    /// <summary>The streams the host has open on the device now.</summary>
    internal List<StubHidStream> OpenStreams { get; } = new();

    public override string DevicePath => "stub://dralano-hid";
    public override int VendorID => 0x27C0;
    public override int ProductID => 0x0859;
    public override int ReleaseNumberBcd => 0x0100;
    public override string GetFileSystemName() => DevicePath;
    public override string GetFriendlyName() => "GT Travel Dock (stand-in)";
    public override string GetManufacturer(GetStringFlags flags) => "Stand-in";
    public override string GetProductName(GetStringFlags flags) => "GT Travel Dock (stand-in)";
    public override string GetSerialNumber(GetStringFlags flags) => SerialNumberText;
    public override int GetMaxInputReportLength() => ReportLength;
    public override int GetMaxOutputReportLength() => ReportLength;
    public override int GetMaxFeatureReportLength() => 0;

    public override byte[] GetRawReportDescriptor() => new byte[]
    {
        0x06, 0x0A, 0xFF,       // Usage Page (0xFF0A)
        0x09, 0xFF,             // Usage (0x00FF)
        0xA1, 0x01,             // Collection (Application)
        0x85, 0x01,             //   Report ID (1)
        0x15, 0x00,             //   Logical Minimum (0)
        0x26, 0xFF, 0x00,       //   Logical Maximum (255)
        0x75, 0x08,             //   Report Size (8)
        0x95, ReportLength - 1, //   Report Count (63)
        0x09, 0x01,             //   Usage (1)
        0x81, 0x02,             //   Input (Data, Var, Abs)
        0x09, 0x02,             //   Usage (2)
        0x91, 0x02,             //   Output (Data, Var, Abs)
        0xC0,                   // End Collection
    };

    protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig) => new StubHidStream(this);

    /// <summary>
    /// Sends a frame of the device's own (a button event, a mute change) as an input report to
    /// every stream the host has open. False when the host has none open, and nothing is sent.
    /// </summary>
    public bool SendReport(byte[] frame)
    {
        StubHidStream[] streams;
        lock (OpenStreams) streams = OpenStreams.ToArray();
        foreach (var stream in streams) stream.Deliver(frame);
        return streams.Length > 0;
    }

    /// <summary>The reply frame to one request frame.</summary>
    public byte[] Answer(byte[] request)
    {
        byte cmd = request[1];
        int count = Math.Min(request[2], request.Length - 3);
        byte[] data = request.Skip(3).Take(count).ToArray();
        switch (cmd)
        {
            case (byte)HIDCommand.GetDeviceInfo when data.Length >= 1:
                byte field = data[0];
                if (field == (byte)DataType.DeviceButtonDefine)
                    return Reply(cmd, new byte[] { field, (byte)Controls.Count }.Concat(Controls.SelectMany(c => new[] { c.Id, c.Type, c.Mask })).ToArray());
                string text = field == (byte)DataType.ModelName ? ModelName : field == (byte)DataType.SerialNumber ? SerialNumberText : field == (byte)DataType.ManufactureDate ? ManufactureDate : null;
                return text == null ? Reply(cmd, 0xFF) : Reply(cmd, new[] { field }.Concat(Encoding.ASCII.GetBytes(text)).ToArray());
            case (byte)HIDCommand.SetButtonDefinition when data.Length >= 4:
                if (!Controls.Any(c => c.Id == data[0])) return Reply(cmd, 0x02);
                // A hotkey with no main key cannot be pressed: refused.
                if (data[2] == (byte)DeviceActionValue.HotKey && data.Length < 5) return Reply(cmd, 0x01);
                Definitions[(data[0], data[1])] = (data[2], data.Skip(3).ToArray());
                return Reply(cmd, 0x00);
            case (byte)HIDCommand.GetButtonDefinition when data.Length >= 2:
                if (!SupportsGetButtonDefinition) return Reply(cmd, 0xFF);
                var def = Definitions.TryGetValue((data[0], data[1]), out var d) ? d : ((byte)0, new byte[] { 0 });
                return Reply(cmd, new[] { data[0], data[1], def.Item1 }.Concat(def.Item2).ToArray());
            case (byte)HIDCommand.ControlState:
            case (byte)HIDCommand.SetLEDColor:
            case (byte)HIDCommand.SetHostOS:
            case (byte)HIDCommand.SetMuteState:
            case (byte)HIDCommand.KeepAlive:
                return Reply(cmd, 0x00);
            default:
                return new byte[] { request[0], 0xFF, 1, cmd };
        }
    }

    private static byte[] Reply(byte cmd, params byte[] data)
        => new byte[] { HIDManager.ReportId, (byte)(cmd | 0x80), (byte)data.Length }.Concat(data).ToArray();
}

public class StubHidStream : HidStream
{
    private readonly StubHidDevice _device;
    private readonly BlockingCollection<byte[]> _input = new();
    private readonly CancellationTokenSource _closed = new();

    public StubHidStream(StubHidDevice device) : base(device)
    {
        _device = device;
        lock (device.OpenStreams) device.OpenStreams.Add(this);
    }

    public override int ReadTimeout { get; set; } = Timeout.Infinite;
    public override int WriteTimeout { get; set; } = 3000;

    public override int Read(byte[] buffer, int offset, int count)
    {
        byte[] report;
        try
        {
            if (!_input.TryTake(out report, ReadTimeout, _closed.Token)) throw new TimeoutException();
        }
        catch (OperationCanceledException)
        {
            throw new IOException("Stream closed.");
        }
        int n = Math.Min(count, report.Length);
        Array.Copy(report, 0, buffer, offset, n);
        return n;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (_closed.IsCancellationRequested) throw new IOException("Stream closed.");
        byte[] request = new byte[count];
        Array.Copy(buffer, offset, request, 0, count);
        _device.Requests.Enqueue(request);
        Deliver(_device.Answer(request));
    }

    /// <summary>Queues one frame, zero-padded to the report length, for the host's next read.</summary>
    internal void Deliver(byte[] frame)
    {
        byte[] report = new byte[StubHidDevice.ReportLength];
        Array.Copy(frame, report, frame.Length);
        _input.Add(report);
    }

    public override void GetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    public override void SetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        lock (_device.OpenStreams) _device.OpenStreams.Remove(this);
        _closed.Cancel();
        base.Dispose(disposing);
    }
}

/// <summary>A device list that holds the stand-in devices and raises Changed as they come and go.</summary>
public class StubDeviceList : DeviceList
{
    private readonly List<Device> _devices = new();

    public override bool AreDriversBeingInstalled => false;

    public override IEnumerable<Device> GetAllDevices()
    {
        lock (_devices) return _devices.ToArray();
    }

    public void Add(Device device)
    {
        lock (_devices) _devices.Add(device);
        RaiseChanged();
    }

    public void Remove(Device device)
    {
        lock (_devices) _devices.Remove(device);
        RaiseChanged();
    }
}
