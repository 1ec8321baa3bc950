// Starts 003_DralaNo with the device stand-in plugged into USBHIDManager's device list.
//   DralaNoStubDevice.exe [--no-0x06]   (--no-0x06: a firmware without the 0x06 button definition read)
using DralaNo.HIDCore;

namespace DralaNoStubDevice;

internal static class Launcher
{
    [STAThread]
    private static void Main(string[] args)
    {
        var device = new StubHidDevice { SupportsGetButtonDefinition = !args.Contains("--no-0x06") };
        var devices = new StubDeviceList();
        devices.Add(device);
        USBHIDManager.Devices = devices;
        DralaNo.Program.Main();
    }
}
