/*
 * Device with two chips, VL817 and GSV2201S, whose progress events feed the device's
 * ProgressChanged. Latest versions come from the first VersionHistory.ini entry, and updating runs
 * each chip's update in turn. Two static USB candidates, HB920 and HB920Billboard, each carry two
 * signatures.
 */
using System.Threading.Tasks;
using FirmwareUpdateCore.Model.Chips;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Devices
{
    public class HB920 : BaseDevice
    {
        public override string DeviceName => "HB920";

        /// <summary>
        /// InitChips runs from the base constructor after this initializer has already run, so the
        /// null! value is replaced before construction finishes.
        /// </summary>
        public HB920_VL817 VL817 { get; private set; } = null!;
        public HB920_GSV2201S GSV2201S { get; private set; } = null!;

        public static UsbDeviceCandidate UsbCandidate { get; } = new UsbDeviceCandidate(
            "HB920",
            new UsbDeviceSignature(new[] { (0x00EE, 0x1000) }),
            new UsbDeviceSignature(new[] { (0x2109, 0x2817), (0x1A86, 0x8095) })
        );
        public static UsbDeviceCandidate BillboardCandidate { get; } = new UsbDeviceCandidate(
            "HB920Billboard",
            new UsbDeviceSignature(new[] { (0x057E, 0x0000) }),
            new UsbDeviceSignature(new[] { (0x12D1, 0x0000) })
        );

        protected override void InitChips()
        {
            VL817 = new HB920_VL817();
            VL817.ProgressChanged += ReportProgress;

            GSV2201S = new HB920_GSV2201S();
            GSV2201S.ProgressChanged += ReportProgress;

            Chips = new BaseChip[] { VL817, GSV2201S };
        }

        protected override void LoadVersionHistory()
        {
            var list = ReadVersionHistory<HB920VersionHistory>();
            // With an empty history both LatestVersion values stay empty, which makes
            // BaseChip.NeedUpdate false for both chips.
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
                // Skip chips where IsFirmwareUpdateRequired is false
                if (chip.IsFirmwareUpdateRequired == false)
                    continue;

                // A failing chip does not stop the loop; the result is true only if every
                // attempted chip succeeded.
                var ok = await chip.ExecuteFWUpdateAsync();
                if (!ok)
                    allOk = false;
            }
            return allOk;
        }
    }
}
