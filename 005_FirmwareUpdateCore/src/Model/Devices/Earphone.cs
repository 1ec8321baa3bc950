/*
 * Device with no chips: Chips stays empty and no version history is read, yet the base constructor
 * still requires Resources/Earphone/FWFileInfo.ini. Updating reports success without doing
 * anything.
 */
using System.Threading.Tasks;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Devices
{
    public class Earphone : BaseDevice
    {
        public override string DeviceName => "Earphone";

        public static UsbDeviceCandidate UsbCandidate { get; } = new UsbDeviceCandidate(
            "Earphone",
            new UsbDeviceSignature(new[] { (0x00EE, 0x7000) }));

        protected override void InitChips()
        {
        }

        protected override void LoadVersionHistory()
        {
        }

        public override Task<bool> UpdateAllChipsFWAsync() => Task.FromResult(true);
    }
}
