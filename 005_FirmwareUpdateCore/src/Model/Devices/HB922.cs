/*
 * Device pairing a VL817 chip with an RTD2145 chip. Its flow matches the other hub devices: both
 * chips forward progress to the device, the first VersionHistory.ini entry supplies their latest
 * versions, and updates run one chip at a time.
 */
using System.Threading.Tasks;
using FirmwareUpdateCore.Model.Chips;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Devices
{
    public class HB922 : BaseDevice
    {
        public override string DeviceName => "HB922";

        public HB922_VL817 VL817 { get; private set; } = null!;
        public HB922_RTD2145 RTD2145 { get; private set; } = null!;

        public static UsbDeviceCandidate UsbCandidate { get; } = new UsbDeviceCandidate(
            "HB922",
            new UsbDeviceSignature(new[] { (0x2109, 0x2817), (0x1A86, 0x8095), (0x2109, 0x0103) }),
            new UsbDeviceSignature(new[] { (0x00EE, 0x1002) })
        );
        public static UsbDeviceCandidate SuperSpeedCandidate { get; } = new UsbDeviceCandidate(
            "HB922SuperSpeed",
            new UsbDeviceSignature(new[] { (0x2109, 0x0817) }),
            new UsbDeviceSignature(new[] { (0x00EE, 0x1302) })
        );

        protected override void InitChips()
        {
            VL817 = new HB922_VL817();
            VL817.ProgressChanged += ReportProgress;

            RTD2145 = new HB922_RTD2145();
            RTD2145.ProgressChanged += ReportProgress;

            // Because of this order, VL817 is read and updated before RTD2145.
            Chips = new BaseChip[] { VL817, RTD2145 };
        }

        protected override void LoadVersionHistory()
        {
            var list = ReadVersionHistory<HB922VersionHistory>();
            // An empty history leaves both LatestVersion values empty, so NeedUpdate is false for
            // both chips.
            if (list.Count > 0)
            {
                VL817.LatestVersion = list[0].VL817;
                RTD2145.LatestVersion = list[0].RTD2145;
            }
        }

        public override async Task<bool> UpdateAllChipsFWAsync()
        {
            var allOk = true;
            foreach (var chip in Chips)
            {
                // Chips reporting IsFirmwareUpdateRequired as false are skipped and do not affect
                // the result.
                if (chip.IsFirmwareUpdateRequired == false)
                    continue;

                var ok = await chip.ExecuteFWUpdateAsync();
                // A failure is recorded, but the next chip is still updated.
                if (!ok)
                    allOk = false;
            }
            return allOk;
        }
    }
}
