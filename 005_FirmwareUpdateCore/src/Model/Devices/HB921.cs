/*
 * Device with the HB921 variants of the VL817 and GSV2201S chips, built like HB920. Chip progress
 * is forwarded to the device, latest versions come from the first VersionHistory.ini entry, and
 * updates run chip by chip in Chips order.
 */
using System.Threading.Tasks;
using FirmwareUpdateCore.Model.Chips;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Devices
{
    public class HB921 : BaseDevice
    {
        public override string DeviceName => "HB921";

        public HB921_VL817 VL817 { get; private set; } = null!;
        public HB921_GSV2201S GSV2201S { get; private set; } = null!;

        public static UsbDeviceCandidate UsbCandidate { get; } = new UsbDeviceCandidate(
            "HB921",
            new UsbDeviceSignature(new[] { (0x00EE, 0x1001) }),
            new UsbDeviceSignature(new[] { (0x2109, 0x2817), (0x2109, 0x0817), (0x0BDA, 0x8153) })
        );
        public static UsbDeviceCandidate SuperSpeedCandidate { get; } = new UsbDeviceCandidate(
            "HB921SuperSpeed",
            new UsbDeviceSignature(new[] { (0x2109, 0x0817) }),
            new UsbDeviceSignature(new[] { (0x00EE, 0x1301) })
        );

        protected override void InitChips()
        {
            VL817 = new HB921_VL817();
            VL817.ProgressChanged += ReportProgress;

            GSV2201S = new HB921_GSV2201S();
            GSV2201S.ProgressChanged += ReportProgress;

            // Array order sets the order of version reads and updates: VL817 first, then GSV2201S.
            Chips = new BaseChip[] { VL817, GSV2201S };
        }

        protected override void LoadVersionHistory()
        {
            var list = ReadVersionHistory<HB921VersionHistory>();
            // Only the first entry is used; an empty list leaves LatestVersion empty, so
            // NeedUpdate stays false.
            if (list.Count > 0)
            {
                VL817.LatestVersion = list[0].VL817;
                GSV2201S.LatestVersion = list[0].GSV2201S;
            }
        }

        public override async Task<bool> UpdateAllChipsFWAsync()
        {
            var allOk = true;
            foreach (var chip in Chips)
            {
                if (chip.IsFirmwareUpdateRequired == false)
                    continue;

                // Chips are updated one after another even after a failure; allOk reports whether
                // all attempted updates returned true.
                var ok = await chip.ExecuteFWUpdateAsync();
                if (!ok)
                    allOk = false;
            }
            return allOk;
        }
    }
}
