/*
 * Top-level console program with three modes chosen by args[0]. "cmd" builds a command struct and
 * prints the bytes from its ToByteArray. "parse" turns hex text into bytes, then prints the event
 * type that HIDParser.ParseHIDResponseData returns, with its properties and its non-constant,
 * non-null fields. "sign" calls FwMerge.Instance.SignedFWImage and prints CRC32 values. Hex and
 * Show are local helpers used by the modes. Exit code is 0 on success and 1 on a usage or mode
 * error; missing or malformed arguments to cmd or parse end in an exception instead.
 */
using HIDCoreLibrary;

// Shows the library's three jobs on input from the command line:
//   cmd <name>        the bytes of a command frame (GetFirmwareVersion, GetSerialNumber,
//                     SetSerialNumber <16 chars>, GetPortStatus <ports>, SetPortCtrl <port> <0|1>,
//                     GetDockIoTConfigure <DockIoTCfg> [offset], SetDockIoTConfigure <DockIoTCfg> <text>)
//   parse <hex>       the event parsed from a reply frame
//   sign <file> <hex> the file signed with the given signature bytes, and both CRC32s
if (args.Length < 2)
{
    Console.WriteLine("usage: HIDCoreExample cmd <name> [args] | parse <hex> | sign <file> <signature hex>");
    return 1;
}

// Drops spaces and dashes, then reads each pair of hex digits as one byte. An odd trailing digit
// is ignored because s.Length / 2 rounds down, so "0A 1" gives the single byte 0x0A. A non-hex
// pair throws FormatException.
static byte[] Hex(string s)
{
    s = s.Replace(" ", "").Replace("-", "");
    return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
}

switch (args[0])
{
    case "cmd":
        // Each case reads only the arguments it needs. PortID and PortCtrl are cast from a decimal
        // byte, so "GetPortStatus 3" gives Port3. DockIoTCfg is parsed by member name. The
        // GetDockIoTConfigure offset defaults to 0. SetDockIoTConfigure passes its text both as a
        // string and as UTF-8 bytes.
        IHIDCommand cmd = args[1] switch
        {
            "GetFirmwareVersion" => new GetFirmwareVersionCmd(),
            "GetSerialNumber" => new GetSerialNumberCmd(),
            "SetSerialNumber" => new SetSerialNumberCmd(System.Text.Encoding.ASCII.GetBytes(args[2])),
            "GetPortStatus" => new GetPortStatusCmd((PortID)byte.Parse(args[2])),
            "SetPortCtrl" => new SetPortCtrlCmd((PortID)byte.Parse(args[2]), (PortCtrl)byte.Parse(args[3])),
            "GetDockIoTConfigure" => new GetDockIoTConfigureCmd((DockIoTCfg)Enum.Parse(typeof(DockIoTCfg), args[2]), args.Length > 3 ? int.Parse(args[3]) : 0),
            "SetDockIoTConfigure" => new SetDockIoTConfigureCmd((DockIoTCfg)Enum.Parse(typeof(DockIoTCfg), args[2]), args[3], System.Text.Encoding.UTF8.GetBytes(args[3])),
            _ => throw new ArgumentException("unknown command " + args[1]),
        };
        byte[] frame = cmd.ToByteArray();
        Console.WriteLine($"{frame.Length} bytes: {BitConverter.ToString(frame).Replace("-", " ")}");
        break;

    case "parse":
        // All remaining arguments are joined first, so a reply can be given as one hex string or
        // as one argument per byte.
        IHIDEventData ev = HIDParser.ParseHIDResponseData(Hex(string.Join("", args.Skip(1))));
        Console.WriteLine(ev.GetType().Name);
        // GetFields returns public fields, including the CommandClass/CommandId constants; the
        // IsLiteral filter below leaves those out.
        foreach (var p in ev.GetType().GetProperties())
            Console.WriteLine($"  {p.Name} = {Show(p.GetValue(ev))}");
        foreach (var f in ev.GetType().GetFields().Where(f => !f.IsLiteral && f.GetValue(ev) != null))
            Console.WriteLine($"  {f.Name} = {Show(f.GetValue(ev))}");
        break;

    case "sign":
        string file = args[1];
        bool ok = FwMerge.Instance.SignedFWImage(Hex(args[2]), file);
        // The name printed as the signed file is <name>_Signed<ext> beside the input. Its CRC is
        // printed only when SignedFWImage returned true.
        string signed = Path.Combine(Path.GetDirectoryName(file) ?? "", Path.GetFileNameWithoutExtension(file) + "_Signed" + Path.GetExtension(file));
        Console.WriteLine($"signed: {ok} -> {signed}");
        Console.WriteLine($"CRC32 {file}: 0x{FwMerge.Instance.CalculateFileCRC32(file):X8}");
        if (ok) Console.WriteLine($"CRC32 {signed}: 0x{FwMerge.Instance.CalculateFileCRC32(signed):X8}");
        break;

    default:
        Console.WriteLine("unknown mode " + args[0]);
        return 1;
}
return 0;

// Formats a reflected value. Byte arrays become dash-separated hex and dictionaries become
// key:value pairs. Other sequences list each element's public properties. Everything else uses
// ToString. Strings are kept out of the sequence case so they print as text rather than as
// characters.
static string Show(object? v) => v switch
{
    null => "null",
    byte[] b => BitConverter.ToString(b),
    System.Collections.IDictionary d => string.Join(", ", d.Keys.Cast<object>().Select(k => $"{k}:{d[k]}")),
    System.Collections.IEnumerable e and not string => string.Join("; ", e.Cast<object>().Select(o => string.Join(", ", o.GetType().GetProperties().Select(p => $"{p.Name}={p.GetValue(o)}")))),
    _ => v.ToString() ?? "",
};
