using System.Diagnostics;
using BootloaderStub;
using G_Upgrade_Console;

namespace GUpgradeConsole.Tests;

/// <summary>
/// cdc_com with only its registry port lookup skipped: the port name comes in place of the VID.
/// </summary>
class PtyCdcCom : cdc_com
{
    public PtyCdcCom(string portPath) : base(portPath, "") { }
    /// <summary>
    /// Returning the first argument makes the constructor open the pty path directly.
    /// </summary>
    protected override string Find(string vid, string pid) => vid;
}

/// <summary>A socat pty pair with the bootloader stand-in on one end.</summary>
sealed class Rig : IDisposable
{
    readonly Process _socat;
    /// <summary>
    /// A unique folder per rig keeps the pty links of different tests apart.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "pty" + Guid.NewGuid().ToString("N"));
    public BootloaderDevice Device { get; }
    public string HostEnd => Path.Combine(_dir, "A");

    public Rig()
    {
        Directory.CreateDirectory(_dir);
        _socat = Process.Start("socat", $"pty,raw,echo=0,link={HostEnd} pty,raw,echo=0,link={_dir}/B")!;
        // Polls up to 100 times at 50 ms for both links to exist before the device end is opened.
        for (int i = 0; i < 100 && !(File.Exists(HostEnd) && File.Exists($"{_dir}/B")); i++) Thread.Sleep(50);
        Device = new BootloaderDevice($"{_dir}/B");
        Device.Start();
    }

    public void Dispose()
    {
        Device.Stop();
        _socat.Kill();
        _socat.WaitForExit();
    }
}

public class UpdateTests
{
    /// <summary>
    /// Seeded with the length, so the same size always yields the same bytes.
    /// </summary>
    static byte[] Image(int n) { var b = new byte[n]; new Random(n).NextBytes(b); return b; }

    [Fact]
    public void Update_writes_and_verifies_the_image_in_the_device_flash()
    {
        using var rig = new Rig();
        var com = new PtyCdcCom(rig.HostEnd);
        Assert.NotNull(com._port);
        byte[] image = Image(600);
        var log = new StringWriter();

        // Exit code 0 means every step, including the read-back verify, succeeded.
        Assert.Equal(0, Program.Update(com, image, 0x1000, log));

        Assert.Equal(image, rig.Device.Flash.Skip(0x1000).Take(600));
        // The last page is padded with 0xFF up to its 256-byte end.
        Assert.All(rig.Device.Flash.Skip(0x1000 + 600).Take(768 - 600), b => Assert.Equal(0xFF, b));
        Assert.Contains("Flash ID: 0x1840EF", log.ToString());
        // 600 bytes take 3 pages of 256, which is 768 bytes.
        Assert.Contains("Programmed 3 page(s)", log.ToString());
    }

    [Theory]
    [InlineData(5, "erase_flashblock")]
    [InlineData(6, "enter_program_page")]
    [InlineData(1, "rd_flashid")]
    public void A_step_the_device_refuses_stops_the_update(byte refused, string step)
    {
        using var rig = new Rig();
        rig.Device.RefusedCommands = new[] { refused };
        var log = new StringWriter();
        Assert.Equal(1, Program.Update(new PtyCdcCom(rig.HostEnd), Image(300), 0, log));
        Assert.Contains($"Update failed at {step}", log.ToString());
    }

    [Fact]
    public void An_image_beyond_the_flash_is_refused_and_a_bad_read_back_fails()
    {
        using (var rig = new Rig())
        {
            var log = new StringWriter();
            // 300 bytes at 0xFFFF00 reach past the end of the flash, so the erase step fails.
            Assert.Equal(1, Program.Update(new PtyCdcCom(rig.HostEnd), Image(300), 0xFFFF00, log));
            Assert.Contains("Update failed at erase_flashblock", log.ToString());
        }
        using (var rig = new Rig())
        {
            // Corrupting the read-back makes verify fail at the very first address.
            rig.Device.ReadCorruption = 0x01;
            var log = new StringWriter();
            Assert.Equal(1, Program.Update(new PtyCdcCom(rig.HostEnd), Image(300), 0, log));
            Assert.Contains("Update failed at verify: 0x00000000", log.ToString());
        }
    }

    [Fact]
    public void Bad_arguments_and_no_port_exit_with_1()
    {
        string fw = Path.GetTempFileName();
        // Too few arguments, a missing firmware file and a malformed address each exit with 1
        // before any port is opened.
        Assert.Equal(1, Program.Main(new[] { "1A86", "7523" }));
        Assert.Equal(1, Program.Main(new[] { "1A86", "7523", fw + ".missing" }));
        Assert.Equal(1, Program.Main(new[] { "1A86", "7523", fw, "0xZZ" }));
        // Valid arguments, but the registry lookup finds no port here.
        Assert.Equal(1, Program.Main(new[] { "1A86", "7523", fw, "0x100" }));
    }
}
