/*
 * Reads and updates an MCU's firmware through XLIAPApi native calls. Version reading scans for
 * devices in run mode and asks device 0 for its version string. Updating scans run-mode devices,
 * switches device 0 into IAP mode, waits for it to reboot, rescans for bootloader devices, and
 * then writes the bin file from ToolFolder, passing SDK progress on to ReportProgress. Each
 * blocking sequence runs in a Task.Run task, and the update gives up after a fixed timeout.
 */
using FirmwareUpdateCore.Utility;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FirmwareUpdateCore.Model.Chips;

/// <summary>
/// M30 - CH572 MCU
/// </summary>
public class M30_CH572 : BaseChip
{
    /// <summary>
    /// Every SDK call passes index 0, so with several devices connected only the first one from
    /// each scan is read or updated.
    /// </summary>
    private const int DeviceIndex = 0;

    // How long to wait after issuing the IAP-enter command for the device to
    // reboot into bootloader mode.
    private static readonly TimeSpan IapRebootDelay = TimeSpan.FromSeconds(5);

    // Maximum time to wait for the whole upgrade to finish.
    private static readonly TimeSpan UpdateTimeout = TimeSpan.FromSeconds(60);

    /// <summary>
    /// Held in a field so the delegate handed to native code stays referenced during the upgrade;
    /// it is cleared only when the task finishes before the timeout.
    /// </summary>
    private XLIAPApi.ProgressCallback? _progressCallback;

    public override string StructureName => "MCU";

    public override string ChipName => "M30_CH572";

    public override bool IsFirmwareVersionCheck => true;

    public override bool IsFirmwareUpdateRequired => true;

    private string FirmwarePath => Path.Combine(ToolFolder, FWFileInfo.BinfileName);

    protected override string DriverInfName => "CH375WDM.INF";
    protected override string DriverSysName => "CH375W64.SYS";
    protected override string DriverInstallerPath => Path.Combine(DriverFolder, "SETUP.EXE");
    protected override string DriverInstallerArgs => "/S";

    public override async Task ReadChipFWVersionAsync()
    {
        // Reset first so that a failed scan or read leaves the not-found marker.
        CurrentVersion = NotFoundFWVersion;
        await EnsureDriverInstalledAsync();

        // GetFwVersion is a blocking p/Invoke
        var version = await Task.Run(() =>
        {
            var deviceCount = XLIAPApi.ScanRunDevices();
            // A zero or negative count means no device; the null result is then logged below as a
            // failed read.
            if (deviceCount <= 0)
            {
                ProcessHelper.Log($"{ChipName}: no running device found.");
                return null;
            }

            ProcessHelper.Log($"{ChipName}: ScanRunDevices found {deviceCount} device(s), reading version...");
            return XLIAPApi.GetFwVersion(DeviceIndex);
        });

        // A null, empty or whitespace-only string from the SDK is treated the same as a failed
        // read.
        if (string.IsNullOrWhiteSpace(version))
        {
            ProcessHelper.Log($"{ChipName}: failed to read version.");
            return;
        }

        CurrentVersion = version;
        ProcessHelper.Log($"{ChipName}: current version = {CurrentVersion}");
    }

    public override async Task<bool> ExecuteFWUpdateAsync()
    {
        UpdateResult = false;
        ReportProgress(0);

        if (!File.Exists(FirmwarePath))
        {
            ProcessHelper.Log($"{ChipName}: firmware file not found at {FirmwarePath}");
            return false;
        }

        _progressCallback = new XLIAPApi.ProgressCallback(percent =>
        {
            // The SDK reports progress on its own thread
            ReportProgress(percent);
        });

        ProcessHelper.Log($"{ChipName}: start update with {FirmwarePath}");

        // The whole blocking sequence runs off the calling thread, with a timeout.
        var updateTask = Task.Run(() =>
        {
            var deviceCount = XLIAPApi.ScanRunDevices();
            if (deviceCount <= 0)
            {
                ProcessHelper.Log($"{ChipName}: no running device to update.");
                return false;
            }

            ProcessHelper.Log($"{ChipName}: ScanRunDevices found {deviceCount} device(s), entering IAP mode...");
            var iapResult = XLIAPApi.EnterIAPMode(DeviceIndex);
            // Any non-zero SDK result is a failure and is logged with its code.
            if (iapResult != 0)
            {
                ProcessHelper.Log($"{ChipName}: EnterIAPMode failed ({iapResult}).");
                return false;
            }

            // Wait for the device to reboot into the bootloader before scanning again.
            ProcessHelper.Log($"{ChipName}: entered IAP mode, waiting {IapRebootDelay.TotalSeconds}s for reboot...");
            // The sleep blocks only the thread running this task, and its 5 seconds count toward
            // the 60-second update timeout.
            Thread.Sleep(IapRebootDelay);

            var iapCount = XLIAPApi.ScanIAPDevices();
            if (iapCount <= 0)
            {
                ProcessHelper.Log($"{ChipName}: no IAP device found after reboot.");
                return false;
            }

            ProcessHelper.Log($"{ChipName}: ScanIAPDevices found {iapCount} device(s), upgrading...");
            var upgradeResult = XLIAPApi.DeviceFwUpgrade(DeviceIndex, FirmwarePath, _progressCallback);
            if (upgradeResult != 0)
            {
                ProcessHelper.Log($"{ChipName}: DeviceFwUpgrade failed ({upgradeResult}).");
                return false;
            }

            return true;
        });

        // Races the update against a 60-second delay. No cancellation is passed, so on timeout the
        // task is left running and the method returns false.
        var finished = await Task.WhenAny(updateTask, Task.Delay(UpdateTimeout));
        if (finished != updateTask)
        {
            ProcessHelper.Log($"{ChipName}: update timed out ({UpdateTimeout.TotalSeconds}s).");
            return false;
        }

        _progressCallback = null;
        // The task has already completed, so awaiting it only unwraps its result.
        var success = await updateTask;
        if (!success)
        {
            return false;
        }

        ReportProgress(100);
        UpdateResult = true;
        // The version is set to the target rather than read back from the device.
        CurrentVersion = LatestVersion;
        ProcessHelper.Log($"{ChipName}: update success → {LatestVersion}");
        return true;
    }
}
