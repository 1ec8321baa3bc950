/*
 * Device with no chips. The base constructor still requires FWFileInfo.ini, but VersionHistory.ini
 * is never read, and updating returns true at once without touching any hardware.
 */
using System.Threading.Tasks;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Devices
{
    public class M31 : BaseDevice
    {
        public override string DeviceName => "M31";

        public static UsbDeviceCandidate UsbCandidate { get; } = new UsbDeviceCandidate(
            "M31",
            new UsbDeviceSignature(new[] { (0x2109, 0x5631) }),
            new UsbDeviceSignature(new[] { (0x00EE, 0x9001) })
        );

        protected override void InitChips()
        {
        }

        protected override void LoadVersionHistory()
        {
        }

        public override Task<bool> UpdateAllChipsFWAsync() => Task.FromResult(true);
    }
}
