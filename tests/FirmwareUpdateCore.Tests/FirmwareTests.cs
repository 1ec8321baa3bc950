using FirmwareUpdateCore.Model.Chips;
using FirmwareUpdateCore.Model.Devices;
using FirmwareUpdateCore.Utility;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FirmwareUpdateCore.Tests;

/// <summary>
/// Every test starts from the stand-ins' default versions and ProcessHelper's log in memory.
/// Files a test changes under the output's Resources are put back afterwards.
/// </summary>
public abstract class StandInTest : IDisposable
{
    /// <summary>
    /// Filled through a lock because DiagLog may be called from other threads, and readers lock it
    /// too.
    /// </summary>
    protected readonly List<string> Log = new();
    /// <summary>
    /// Holds the content before the first change; null means the file did not exist and must stay
    /// removed.
    /// </summary>
    readonly Dictionary<string, byte[]?> _saved = new();

    protected StandInTest()
    {
        foreach (var state in Directory.GetFiles(Res(""), "*.state", SearchOption.AllDirectories)) File.Delete(state);
        ProcessHelper.DiagLog = msg => { lock (Log) Log.Add(msg); };
    }

    protected static string Res(string path) => Path.Combine(AppContext.BaseDirectory, "Resources", path);

    /// <summary>Replaces (or with null removes) a file under Resources for this test.</summary>
    protected void Change(string path, string? content, bool executable = false)
    {
        string full = Res(path);
        // Only the first change to a path records the original, so several changes in one test
        // still restore the real file.
        if (!_saved.ContainsKey(full)) _saved[full] = File.Exists(full) ? File.ReadAllBytes(full) : null;
        File.Delete(full);
        if (content == null) return;
        File.WriteAllText(full, content);
        if (executable) File.SetUnixFileMode(full, File.GetUnixFileMode(full) | UnixFileMode.UserExecute);
    }

    public void Dispose()
    {
        ProcessHelper.DiagLog = null!;
        foreach (var (path, bytes) in _saved)
        {
            File.Delete(path);
            if (bytes != null)
            {
                File.WriteAllBytes(path, bytes);
                // A rewritten file loses its mode, so the execute bit is put back on tool files.
                if (path.EndsWith(".exe")) File.SetUnixFileMode(path, File.GetUnixFileMode(path) | UnixFileMode.UserExecute);
            }
        }
    }
}

public class DeviceJobTests : StandInTest
{
    [Fact]
    public void Each_device_is_built_with_its_chips_file_info_and_latest_versions()
    {
        var hb920 = new HB920();
        Assert.Equal(new[] { "HB920_VL817", "HB920_GSV2201S" }, hb920.Chips.Select(c => c.ChipName));
        Assert.Equal("VL817_ISP.exe", hb920.VL817.FWFileInfo.ToolName);
        // VL817 and GSV2201S latest versions are compared as a pair, one tuple per device.
        Assert.Equal(("9123", "1.0.8"), (hb920.VL817.LatestVersion, hb920.GSV2201S.LatestVersion));
        var hb921 = new HB921();
        Assert.Equal(("9124", "1.1.2"), (hb921.VL817.LatestVersion, hb921.GSV2201S.LatestVersion));
        var hb922 = new HB922();
        Assert.Equal(("9125_9126", "1.05"), (hb922.VL817.LatestVersion, hb922.RTD2145.LatestVersion));
        var m30 = new M30();
        Assert.Equal("M30_CH572.bin", m30.CH572.FWFileInfo.BinfileName);
        Assert.Equal("V1.3", m30.CH572.LatestVersion);
        // These devices have no chips at all.
        Assert.Empty(new M31().Chips);
        Assert.Empty(new Earphone().Chips);
    }

    [Fact]
    public async Task Versions_are_read_from_every_chip()
    {
        var hb922 = new HB922();
        var m30 = new M30();
        await hb922.ReadAllChipsVersionAsync();
        await m30.ReadAllChipsVersionAsync();
        Assert.Equal("0100_0100", hb922.VL817.CurrentVersion);
        Assert.Equal("1.00", hb922.RTD2145.CurrentVersion);
        Assert.Equal("V1.0", m30.CH572.CurrentVersion);
        // Every default version differs from the latest, so each chip needs an update.
        Assert.All(hb922.Chips.Concat(m30.Chips), c => Assert.True(c.NeedUpdate));
    }

    [Fact]
    public async Task Update_flashes_every_chip_with_progress_and_a_fresh_read_shows_the_new_versions()
    {
        // The VL817 stand-in writes its result line in stages, as the real tool may.
        foreach (BaseDevice device in new BaseDevice[] { new HB920(), new HB921(), new M30() })
        {
            var progress = new List<float>();
            device.ProgressChanged += progress.Add;
            await device.ReadAllChipsVersionAsync();

            Assert.True(await device.UpdateAllChipsFWAsync());
            // At least one 100 per chip shows that each chip finished its own progress run.
            Assert.True(progress.Count(p => p == 100f) >= device.Chips.Length);
            Assert.Equal(100f, progress.Last());
            Assert.Contains(progress, p => p > 0 && p < 100);

            // A new instance of the same type reads the versions from the tools again rather than
            // from the updated objects.
            var fresh = (BaseDevice)Activator.CreateInstance(device.GetType())!;
            await fresh.ReadAllChipsVersionAsync();
            Assert.All(fresh.Chips, c => Assert.Equal(c.LatestVersion, c.CurrentVersion));
            Assert.All(fresh.Chips, c => Assert.False(c.NeedUpdate));
        }
    }

    [Fact]
    public async Task Usb_scan_and_watch_find_nothing_without_WMI_and_log_why()
    {
        var candidates = new[] { HB920.UsbCandidate, M30.UsbCandidate };
        // WMI is not available here, so scans find nothing and the resolve gives (false, 0, 0)
        // rather than throwing.
        Assert.Empty(await UsbDeviceWatcher.ScanOnceAsync(candidates));
        Assert.Equal((false, 0, 0), await UsbDeviceWatcher.TryResolvePresentVidPidAsync(M30.UsbCandidate));

        var arrived = new List<string>();
        using var watcher = new UsbDeviceWatcher(candidates, intervalMs: 50);
        watcher.DeviceArrived += arrived.Add;
        watcher.DeviceRemoved += arrived.Add;
        watcher.Start();
        // 400 ms at a 50 ms interval leaves room for several polls, each of which fails and is
        // logged.
        await Task.Delay(400);
        watcher.Stop();

        Assert.Empty(arrived);
        lock (Log) Assert.Contains(Log, l => l.StartsWith("UsbDeviceWatcher: scan USB devices failed"));
    }
}

public class ChipRuleTests : StandInTest
{
    [Fact]
    public void A_chip_missing_from_FWFileInfo_or_missing_files_stop_construction()
    {
        // The info file lists only the VL817, so constructing the device must fail and name the
        // chip that is missing.
        Change("HB921/FWFileInfo.ini", """[ { "Device": "HB921", "Name": "HB921_VL817", "FileName": "VL817", "ToolName": "VL817_ISP.exe" } ]""");
        var ex = Assert.Throws<InvalidDataException>(() => new HB921());
        Assert.Contains("HB921_GSV2201S", ex.Message);

        Change("M31/FWFileInfo.ini", null);
        // M31 has no chips, yet its info file is still required.
        Assert.Throws<FileNotFoundException>(() => new M31());
    }

    [Fact]
    public async Task A_missing_tool_leaves_the_version_not_found_and_fails_the_update()
    {
        Change("HB922/RTD2145/RTD2145_ISP.exe", null);
        var hb922 = new HB922();
        await hb922.ReadAllChipsVersionAsync();
        // A chip whose tool is missing reports NotFoundFWVersion, which never counts as needing an
        // update.
        Assert.Equal(BaseChip.NotFoundFWVersion, hb922.RTD2145.CurrentVersion);
        Assert.False(hb922.RTD2145.NeedUpdate);
        Assert.False(await hb922.RTD2145.ExecuteFWUpdateAsync());
        lock (Log) Assert.Contains(Log, l => l.StartsWith("HB922_RTD2145: tool not found"));
    }

    [Fact]
    public async Task Without_firmware_every_tool_kind_reports_failure_and_the_device_update_is_false()
    {
        foreach (var fw in new[] { "HB920/VL817/firmware.bin", "HB920/GSV2201S/firmware.bin", "HB922/RTD2145/firmware.bin", "M30/CH572/M30_CH572.bin" })
            Change(fw, null);
        var hb920 = new HB920();
        var hb922 = new HB922();
        var m30 = new M30();
        Assert.False(await hb920.VL817.ExecuteFWUpdateAsync());
        Assert.False(await hb920.GSV2201S.ExecuteFWUpdateAsync());
        Assert.False(await hb922.RTD2145.ExecuteFWUpdateAsync());
        // M30's only firmware file is gone, so the whole device update fails.
        Assert.False(await m30.UpdateAllChipsFWAsync());
        // VL817 of HB922 still has its firmware: the device update tries it and reports false.
        Assert.False(await hb922.UpdateAllChipsFWAsync());
        // The device update goes on past the failed chip and records a result for each.
        Assert.True(hb922.VL817.UpdateResult);
        Assert.False(hb922.RTD2145.UpdateResult);
    }

    [Fact]
    public async Task NeedUpdate_compares_text_ignoring_case_and_is_false_without_a_latest_version()
    {
        // An empty latest version makes NeedUpdate false whatever the current version is; "0100"
        // equals the VL817 default.
        Change("HB920/VersionHistory.ini", """[ { "VL817": "0100", "GSV2201S": "" } ]""");
        Change("HB920/GSV2201S/gsv2201s.state", "1.0.8\n");
        var hb920 = new HB920();
        await hb920.ReadAllChipsVersionAsync();
        Assert.Equal("0100", hb920.VL817.CurrentVersion);
        Assert.False(hb920.VL817.NeedUpdate);
        Assert.Equal("1.0.8", hb920.GSV2201S.CurrentVersion);
        Assert.False(hb920.GSV2201S.NeedUpdate);

        Change("HB920/VersionHistory.ini", """[ { "VL817": "9a17", "GSV2201S": "1.0.9" } ]""");
        // The latest is "9a17" and the current "9A17"; they differ only in case, so no update is
        // needed.
        Change("HB920/VL817/vl817.state", "F1=9A17\nF2=0000\n");
        hb920 = new HB920();
        await hb920.ReadAllChipsVersionAsync();
        Assert.False(hb920.VL817.NeedUpdate);
        Assert.True(hb920.GSV2201S.NeedUpdate);
    }

    [Theory]
    [InlineData("echo 'Return_Value = 0x00000000' > Result.txt; echo 'FW Version=A1'", "00A1")]
    [InlineData("echo 'Return_Value = 0x00ABCDEF' > Result.txt", "CDEF")]
    [InlineData("echo 'Return_Value = 0x0' > Result.txt; echo 'nothing'", BaseChip.NotFoundFWVersion)]
    public async Task VL817_version_comes_from_Result_txt_else_from_stdout(string tool, string expected)
    {
        // The script changes to its own folder so that Result.txt is written next to the tool,
        // where the chip reads it.
        Change("HB921/VL817/VL817_ISP.exe", "#!/bin/sh\ncd \"$(dirname \"$0\")\"\n" + tool + "\n", executable: true);
        var hb921 = new HB921();
        await hb921.VL817.ReadChipFWVersionAsync();
        Assert.Equal(expected, hb921.VL817.CurrentVersion);
    }

    [Fact]
    public async Task VL817_stdout_version_label_is_matched_in_any_case()
    {
        const string tool = "#!/bin/sh\ncd \"$(dirname \"$0\")\"\necho 'Return_Value = 0x00000000' > Result.txt; echo 'Fw Version : 3234'\n";
        foreach (var device in new[] { "HB920", "HB921", "HB922" }) Change(device + "/VL817/VL817_ISP.exe", tool, executable: true);
        var chips = new BaseChip[] { new HB920().VL817, new HB921().VL817, new HB922().VL817 };
        foreach (var chip in chips) await chip.ReadChipFWVersionAsync();
        // HB922's VL817 joins two readings with an underscore.
        Assert.Equal(new[] { "3234", "3234", "3234_3234" }, chips.Select(c => c.CurrentVersion));
    }

    [Fact]
    public async Task GSV2201S_falls_back_to_its_log_and_RTD2145_needs_both_version_fields()
    {
        // The version is the text after FW_VER: up to the comma.
        Change("HB921/GSV2201S/GSV2201S_ISP.exe", "#!/bin/sh\ncd \"$(dirname \"$0\")\"\necho 'FW_VER: 2.0.1, build 7' > Result.txt\n", executable: true);
        var hb921 = new HB921();
        await hb921.GSV2201S.ReadChipFWVersionAsync();
        Assert.Equal("2.0.1", hb921.GSV2201S.CurrentVersion);

        // Only FWVersion is written, so the RTD2145 reading stays NotFoundFWVersion.
        Change("HB922/RTD2145/RTD2145_ISP.exe", "#!/bin/sh\ncd \"$(dirname \"$0\")\"\necho 'FWVersion = 0xA' > ISPVersion.txt\n", executable: true);
        var hb922 = new HB922();
        await hb922.RTD2145.ReadChipFWVersionAsync();
        Assert.Equal(BaseChip.NotFoundFWVersion, hb922.RTD2145.CurrentVersion);
    }
}
