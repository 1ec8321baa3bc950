using FirmwareUpdateCore.Model.Devices;
using FirmwareUpdateCore.Utility;

// For each device named on the command line (HB920 HB921 HB922 M30 M31 Earphone): construct it,
// read its chips' versions, update the chips, read again; then scan USB once for the candidates.
// --log sends ProcessHelper's log to the console instead of its file.
var names = args.Where(a => a != "--log").ToList();
if (names.Count == 0)
{
    Console.WriteLine("usage: FirmwareExample [--log] <HB920|HB921|HB922|M30|M31|Earphone>...");
    return 1;
}
if (args.Contains("--log")) ProcessHelper.DiagLog = msg => Console.WriteLine("    [log] " + msg);

foreach (var name in names)
{
    BaseDevice device = name switch
    {
        "HB920" => new HB920(),
        "HB921" => new HB921(),
        "HB922" => new HB922(),
        "M30" => new M30(),
        "M31" => new M31(),
        "Earphone" => new Earphone(),
        _ => throw new ArgumentException("unknown device " + name),
    };
    Console.WriteLine($"{device.DeviceName}: {device.Chips.Length} chip(s)");

    await device.ReadAllChipsVersionAsync();
    foreach (var chip in device.Chips)
        Console.WriteLine($"  {chip.ChipName}: current {chip.CurrentVersion}, latest {chip.LatestVersion}, need update {chip.NeedUpdate}");

    int lastStep = -1;
    device.ProgressChanged += p =>
    {
        int step = (int)p / 25;
        if (step != lastStep) Console.WriteLine($"  progress {p:F0} %");
        lastStep = step;
    };
    Console.WriteLine($"  update: {(await device.UpdateAllChipsFWAsync() ? "ok" : "failed")}");

    await device.ReadAllChipsVersionAsync();
    foreach (var chip in device.Chips)
        Console.WriteLine($"  {chip.ChipName}: read after update {chip.CurrentVersion}, need update {chip.NeedUpdate}");
}

var candidates = new[] { HB920.UsbCandidate, HB920.BillboardCandidate, HB921.UsbCandidate, HB921.SuperSpeedCandidate,
    HB922.UsbCandidate, HB922.SuperSpeedCandidate, M30.UsbCandidate, M31.UsbCandidate, Earphone.UsbCandidate };
var found = await UsbDeviceWatcher.ScanOnceAsync(candidates);
Console.WriteLine($"USB scan: {(found.Count == 0 ? "no candidate present" : string.Join(", ", found))}");
return 0;
