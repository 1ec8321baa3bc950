// Starts 003_DralaNo with the device stand-in plugged into USBHIDManager's device list.
//   DralaNoStubDevice.exe [--no-0x06]   (--no-0x06: a firmware without the 0x06 button definition read)
// While the program runs, lines on standard input act on the device:
//   press <control id> <trigger>   the device sends HardwareButtonEvent 01 E0 02 <id> <trigger> (trigger 1 to 4)
//   mute <0|1>                     the device sends MuteStateNotification 01 E1 01 <state>
//   unplug / plug                  the device leaves / rejoins the device list
using DralaNo;
using DralaNo.HIDCore;

namespace DralaNoStubDevice;

internal static class Launcher
{
    private const string Usage = "accepted: press <control id> <trigger 1-4> | mute <0|1> | unplug | plug";

    [STAThread]
    private static void Main(string[] args)
    {
        var device = new StubHidDevice { SupportsGetButtonDefinition = !args.Contains("--no-0x06") };
        var devices = new StubDeviceList();
        devices.Add(device);
        USBHIDManager.Devices = devices;
        new Thread(() => ReadCommands(device, devices)) { IsBackground = true, Name = "stand-in commands" }.Start();
        DralaNo.Program.Main();
    }

    private static void ReadCommands(StubHidDevice device, StubDeviceList devices)
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string command = words.FirstOrDefault()?.ToLowerInvariant();
            if (command == "press" && words.Length == 3 && byte.TryParse(words[1], out byte id)
                && byte.TryParse(words[2], out byte trigger) && trigger >= 1 && trigger <= 4)
                Report(device, HIDCommand.HardwareButtonEvent, id, trigger);
            else if (command == "mute" && words.Length == 2 && (words[1] == "0" || words[1] == "1"))
                Report(device, HIDCommand.MuteStateNotification, byte.Parse(words[1]));
            else if (command == "unplug" && words.Length == 1)
            {
                devices.Remove(device);
                Console.WriteLine("unplugged");
            }
            else if (command == "plug" && words.Length == 1)
            {
                if (!devices.GetAllDevices().Contains(device)) devices.Add(device);
                Console.WriteLine("plugged");
            }
            else
                Console.WriteLine(Usage);
        }
    }

    private static void Report(StubHidDevice device, HIDCommand command, params byte[] data)
    {
        byte[] frame = new byte[] { HIDManager.ReportId, (byte)command, (byte)data.Length }.Concat(data).ToArray();
        string hex = BitConverter.ToString(frame).Replace("-", " ");
        Console.WriteLine(device.SendReport(frame) ? $"sent {hex}" : $"not sent (the host has the device closed): {hex}");
    }
}
