/*
 * Single-chip device built around CH572. The chip's progress feeds the device's ProgressChanged,
 * and its latest version is the M30 field of the first VersionHistory.ini entry.
 */
using System.Threading.Tasks;
using FirmwareUpdateCore.Model.Chips;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Devices
{
    public class M30 : BaseDevice
    {
        public override string DeviceName => "M30";

        public M30_CH572 CH572 { get; private set; } = null!;

        public static UsbDeviceCandidate UsbCandidate { get; } = new UsbDeviceCandidate(
            "M30",
            new UsbDeviceSignature(new[] { (0x27C0, 0x0859) }),
            new UsbDeviceSignature(new[] { (0x00EE, 0x9000) })
        );

        protected override void InitChips()
        {
            CH572 = new M30_CH572();
            CH572.ProgressChanged += ReportProgress;

            Chips = new BaseChip[] { CH572 };
        }

        protected override void LoadVersionHistory()
        {
            var list = ReadVersionHistory<M30VersionHistory>();
            if (list.Count > 0)
            {
                // The history property is named after the device, not the chip; an empty list
                // leaves LatestVersion empty.
                CH572.LatestVersion = list[0].M30;
            }
        }

        public override async Task<bool> UpdateAllChipsFWAsync()
        {
            // With one chip, the result is simply that chip's update result, or true when the chip
            // is skipped.
            var allOk = true;
            foreach (var chip in Chips)
            {
                if (chip.IsFirmwareUpdateRequired == false)
                    continue;

                var ok = await chip.ExecuteFWUpdateAsync();
                if (!ok)
                    allOk = false;
            }
            return allOk;
        }
    }
}
