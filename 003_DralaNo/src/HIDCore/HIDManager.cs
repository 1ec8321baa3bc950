/*
 * Frame codec for the device's HID protocol, working on hex text. Each Build* method wraps a
 * command byte and its data into a frame. EncodeHotKey and DecodeHotKey convert hotkey text to a
 * modifier byte plus HID keyboard usage codes and back. ParserHIDData and FormatPacketDetailed
 * read a frame into text. Keys is the one table behind the keyboard dialog, the encoder and the
 * decoder, so a name missing from it can be neither chosen nor sent. HexToBytes is the shared hex
 * reader, also used by USBHIDManager and HIDReceiver.
 */
using System.Text;

namespace DralaNo.HIDCore;

/// <summary>
/// One parsed frame: the command and its data as text (DataType says which device-info field).
/// </summary>
public class HIDParsedData
{
    public HIDCommand Command { get; set; }
    public DataType? DataType { get; set; }
    public string StringTypeData { get; set; } = "";
}

/// <summary>
/// Builds request frames and reads reply frames, as hex text. A frame is [0] report id,
/// [1] command (a reply is its request + 0x80), [2] the count of data bytes, then the data.
/// </summary>
public static class HIDManager
{
    /// <summary>
    /// Byte 0 of every frame this class builds.
    /// </summary>
    public const byte ReportId = 0x01;

    // 熱鍵修飾鍵位元（HID keyboard modifier byte）
    private static readonly (string Name, byte Bit)[] Modifiers = { ("Ctrl", 0x01), ("Shift", 0x02), ("Alt", 0x04), ("Win", 0x08) };

    /// <summary>
    /// Main key names, as the keyboard dialog offers them, with their HID keyboard usage codes.
    /// </summary>
    public static readonly IReadOnlyList<(string Name, byte Usage)> Keys = BuildKeyTable();

    /// <summary>
    /// Letters A-Z map to 0x04-0x1D, digits 1-9 to 0x1E-0x26 and 0 to 0x27. F1-F12 map to
    /// 0x3A-0x45. The list order is the order the dialog shows.
    /// </summary>
    private static List<(string, byte)> BuildKeyTable()
    {
        var keys = new List<(string, byte)>();
        for (int i = 0; i < 26; i++) keys.Add((((char)('A' + i)).ToString(), (byte)(0x04 + i)));
        for (int i = 1; i <= 9; i++) keys.Add((i.ToString(), (byte)(0x1D + i)));
        keys.Add(("0", 0x27));
        keys.AddRange(new (string, byte)[] { ("Enter", 0x28), ("Esc", 0x29), ("Backspace", 0x2A), ("Tab", 0x2B), ("Space", 0x2C) });
        for (int i = 1; i <= 12; i++) keys.Add(($"F{i}", (byte)(0x39 + i)));
        keys.AddRange(new (string, byte)[] { ("PrintScreen", 0x46), ("Insert", 0x49), ("Home", 0x4A), ("PageUp", 0x4B), ("Delete", 0x4C),
            ("End", 0x4D), ("PageDown", 0x4E), ("Right", 0x4F), ("Left", 0x50), ("Down", 0x51), ("Up", 0x52) });
        return keys;
    }

    /// <summary>
    /// An odd trailing digit is dropped and a non-hex pair throws FormatException; the parsing
    /// callers catch that.
    /// </summary>
    public static byte[] HexToBytes(string hex)
    {
        string clean = hex.Replace(" ", "").Replace("-", "");
        byte[] bytes = new byte[clean.Length / 2];
        for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(clean.Substring(i * 2, 2), 16);
        return bytes;
    }

    /// <summary>
    /// The count byte is data.Length cast to byte, so more than 255 data bytes would wrap. For
    /// example, BuildSetLEDColor(2, 255, 0, 0) gives "01 xx 04 02 FF 00 00", where xx is the
    /// command byte.
    /// </summary>
    private static string Build(HIDCommand command, params byte[] data)
    {
        var frame = new List<byte> { ReportId, (byte)command, (byte)data.Length };
        frame.AddRange(data);
        return BitConverter.ToString(frame.ToArray()).Replace("-", " ");
    }

    public static string BuildGetDeviceInfo(byte field) => Build(HIDCommand.GetDeviceInfo, field);

    public static string BuildControlState(bool takeControl) => Build(HIDCommand.ControlState, (byte)(takeControl ? 1 : 0));

    public static string BuildSetLEDColor(byte zone, byte red, byte green, byte blue) => Build(HIDCommand.SetLEDColor, zone, red, green, blue);

    public static string BuildSetHostOS(byte os) => Build(HIDCommand.SetHostOS, os);

    /// <summary>
    /// Data is control id, trigger and function, then the encoded hotkey. "Ctrl + A" adds 01 04,
    /// making the count 5.
    /// </summary>
    public static string BuildSetButtonDefinition(byte controlId, DeviceEventTrigger trigger, DeviceActionValue function, string hotKey)
        => Build(HIDCommand.SetButtonDefinition, new byte[] { controlId, (byte)trigger, (byte)function }.Concat(EncodeHotKey(hotKey)).ToArray());

    public static string BuildGetButtonDefinition(byte controlId, DeviceEventTrigger trigger) => Build(HIDCommand.GetButtonDefinition, controlId, (byte)trigger);

    public static string BuildSetMuteState(bool muted) => Build(HIDCommand.SetMuteState, (byte)(muted ? 1 : 0));

    /// <summary>
    /// No data, so the count is 0 and the frame is 3 bytes.
    /// </summary>
    public static string BuildKeepAlive() => Build(HIDCommand.KeepAlive);

    /// <summary>
    /// "Ctrl + Shift + A" → modifier byte, then one usage code per main key. Names that are
    /// neither a modifier nor a known key are left out.
    /// </summary>
    public static byte[] EncodeHotKey(string hotKey)
    {
        byte modifiers = 0;
        var keys = new List<byte>();
        foreach (string part in (hotKey ?? "").Split('+').Select(p => p.Trim()).Where(p => p.Length > 0))
        {
            var mod = Modifiers.FirstOrDefault(m => m.Name.Equals(part, StringComparison.OrdinalIgnoreCase));
            // A failed FirstOrDefault returns the default tuple, whose Name is null; that is how
            // "not found" is detected. Matching ignores case.
            if (mod.Name != null) { modifiers |= mod.Bit; continue; }
            var key = Keys.FirstOrDefault(k => k.Name.Equals(part, StringComparison.OrdinalIgnoreCase));
            if (key.Name != null) keys.Add(key.Usage);
        }
        // The modifier byte is always first, even when 0. "Ctrl + Shift + A" gives 03 04, and
        // duplicates are kept, so "A + A" gives 00 04 04.
        return new[] { modifiers }.Concat(keys).ToArray();
    }

    /// <summary>
    /// The modifier byte and usage codes back to the keyboard dialog's text ("Ctrl + Shift + A").
    /// </summary>
    public static string DecodeHotKey(byte[] data, int offset, int count)
    {
        // Count includes the modifier byte. Reading stops at the end of the array. Names come out
        // in the fixed order Ctrl, Shift, Alt, Win, so 03 04 reads back as "Ctrl + Shift + A".
        // Usage codes not in Keys are skipped.
        if (count <= 0 || offset >= data.Length) return "";
        var parts = Modifiers.Where(m => (data[offset] & m.Bit) != 0).Select(m => m.Name).ToList();
        for (int i = offset + 1; i < Math.Min(offset + count, data.Length); i++)
        {
            var key = Keys.FirstOrDefault(k => k.Usage == data[i]);
            if (key.Name != null) parts.Add(key.Name);
        }
        return string.Join(" + ", parts);
    }

    /// <summary>
    /// 0x87 and 0xF0 get names here although HIDCommand does not define them. ParserHIDData still
    /// accepts them and stores an unnamed HIDCommand value.
    /// </summary>
    private static string CommandName(byte command)
        => Enum.IsDefined(typeof(HIDCommand), command) ? ((HIDCommand)command).ToString()
         : command == 0x87 ? "RespSetMuteState" : command == 0xF0 ? "RespKeepAlive" : "Unknown";

    /// <summary>
    /// A readable breakdown of one packet: report id, command, count and data.
    /// </summary>
    public static string FormatPacketDetailed(string hex)
    {
        byte[] b;
        try { b = HexToBytes(hex); }
        catch (Exception ex) { return $"Invalid packet: {ex.Message}"; }
        if (b.Length < 3) return $"Invalid packet: {b.Length} byte(s), a frame needs at least 3";

        // Limits the declared count to the bytes present: a length byte of 10 in a 5-byte packet
        // gives count 2.
        int count = Math.Min(b[2], b.Length - 3);
        var sb = new StringBuilder();
        sb.AppendLine($"Report ID : 0x{b[0]:X2}");
        sb.AppendLine($"Command   : 0x{b[1]:X2} {CommandName(b[1])}");
        sb.AppendLine($"Length    : {b[2]}");
        sb.Append($"Data      : {(count > 0 ? BitConverter.ToString(b, 3, count).Replace("-", " ") : "(none)")}");
        // Parses the same text again only to add the meaning line.
        var parsed = ParserHIDData(hex);
        if (parsed != null && parsed.StringTypeData.Length > 0)
            sb.Append(Environment.NewLine + $"Meaning   : {parsed.StringTypeData}");
        return sb.ToString();
    }

    /// <summary>
    /// The command and its data as text; null when the text is not a frame of a known command.
    /// </summary>
    public static HIDParsedData? ParserHIDData(string hex)
    {
        byte[] b;
        try { b = HexToBytes(hex); }
        catch (Exception) { return null; }
        if (b.Length < 3) return null;
        byte cmd = b[1];
        string name = CommandName(cmd);
        if (name == "Unknown") return null;

        var result = new HIDParsedData { Command = (HIDCommand)cmd };
        int count = Math.Min(b[2], b.Length - 3);
        switch (cmd)
        {
            // Fields 1-3 are text. b[3] is the field number, and the remaining count - 1 bytes are
            // ASCII with trailing NULs trimmed.
            case (byte)HIDCommand.RespGetDeviceInfo when count >= 1 && b[3] >= 1 && b[3] <= 3:
                result.DataType = (DataType)b[3];
                result.StringTypeData = Encoding.ASCII.GetString(b, 4, count - 1).TrimEnd('\0');
                break;
            // b[4] is the control count, followed by 3-byte records from b[5]: id, type (1 Button,
            // 2 Knob) and capability mask. The loop bound keeps each record inside the declared
            // data (count 8 gives records at 5 and 8), and b[4] does not limit it.
            case (byte)HIDCommand.RespGetDeviceInfo when count >= 2 && b[3] == (byte)DataType.DeviceButtonDefine:
                result.DataType = DataType.DeviceButtonDefine;
                var records = new List<string>();
                for (int i = 5; i + 2 < 3 + count; i += 3)
                    records.Add($"ID {b[i]} {(b[i + 1] == 1 ? "Button" : b[i + 1] == 2 ? "Knob" : $"Type 0x{b[i + 1]:X2}")} Mask 0x{b[i + 2]:X2}");
                result.StringTypeData = $"{b[4]} control(s): {string.Join(", ", records)}";
                break;
            // A single data byte is a bare result, and any value is shown as not supported.
            case (byte)HIDCommand.RespGetButtonDefinition when count == 1:
                result.StringTypeData = $"Result 0x{b[3]:X2} (not supported)";
                break;
            // b[3] is the control, b[4] the trigger and b[5] the function. Any bytes after those
            // form the hotkey, starting with its modifier byte at b[6].
            case (byte)HIDCommand.RespGetButtonDefinition when count >= 3:
                result.DataType = DataType.DeviceButtonDefine;
                result.StringTypeData = $"Control {b[3]}, {(DeviceEventTrigger)b[4]}, {(DeviceActionValue)b[5]}"
                    + (count > 3 ? $", HotKey \"{DecodeHotKey(b, 6, count - 3)}\"" : "");
                break;
            case (byte)HIDCommand.HardwareButtonEvent when count >= 2:
                result.StringTypeData = $"Control {b[3]} {(DeviceEventTrigger)b[4]}";
                break;
            case (byte)HIDCommand.MuteStateNotification when count >= 1:
                result.StringTypeData = b[3] != 0 ? "Muted" : "Unmuted";
                break;
            // Also catches guarded cases whose conditions failed. A reply command (0x80 and up)
            // with data shows b[3] as a status where 0 is OK; a request command leaves the text
            // empty.
            default:
                if (cmd >= 0x80 && count >= 1)
                    result.StringTypeData = $"Status 0x{b[3]:X2} ({(b[3] == 0 ? "OK" : "Failed")})";
                break;
        }
        return result;
    }
}
