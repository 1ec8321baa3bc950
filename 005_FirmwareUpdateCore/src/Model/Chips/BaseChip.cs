using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Chips
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;

    /// <summary>
    /// One chip on a device: locates its bundled tool and driver, reads its current version and
    /// runs its update.
    /// </summary>
    public abstract class BaseChip
    {
        public const string NotFoundFWVersion = "Not Found";
        /// <summary>
        /// Unique per instance, so two chips with the same name can still be told apart.
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// connect 와 같은 구조체 이름을 명시해줌.
        /// </summary>
        public abstract string StructureName { get; }

        /// <summary>
        /// Replaced by the owning device during construction; until then the paths below are built
        /// from default values.
        /// </summary>
        public FWFileInfo FWFileInfo { get; internal set; } = new FWFileInfo();

        public abstract string ChipName { get; }

        public event Action<float>? ProgressChanged;

        /// <summary>
        /// Stays NotFoundFWVersion until a read succeeds, which keeps NeedUpdate false.
        /// </summary>
        public string CurrentVersion { get; protected set; } = BaseChip.NotFoundFWVersion;
        public string LatestVersion { get; internal set; } = "";

        /// <summary>
        /// 펌웨어 버전 체크가 가능한 칩인지
        /// </summary>
        public abstract bool IsFirmwareVersionCheck { get; }
        public abstract bool IsFirmwareUpdateRequired { get; }
        public abstract Task ReadChipFWVersionAsync();

        public abstract Task<bool> ExecuteFWUpdateAsync();

        public bool UpdateResult { get; protected set; }

        protected void ReportProgress(float progress)
        {
            try
            {
                ProgressChanged?.Invoke(progress);
            }
            catch
            {
            }
        }

        protected string ToolFolder
        {
            // Resources/{Device}/{FileName}, where FileName names the chip's tool folder rather
            // than a single file.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", FWFileInfo.Device, FWFileInfo.FileName); }
        }

        protected string ToolPath
        {
            get { return Path.Combine(ToolFolder, FWFileInfo.ToolName); }
        }

        // ── OS 드라이버 지원 ──

        /// <summary>
        /// Folder containing the driver .inf (typically Resources/{Device}/{chip}/Driver/).
        /// </summary>
        protected string DriverFolder => Path.Combine(ToolFolder, "Driver");

        /// <summary>
        /// File name of the driver .inf to install via pnputil. Empty when this chip ships no driver.
        /// </summary>
        protected virtual string DriverInfName => "";

        /// <summary>
        /// File name of the .sys driver image. Empty signals "no driver support" → IsDriverInstalled returns true.
        /// </summary>
        protected virtual string DriverSysName => "";

        /// <summary>
        /// 드라이버 설치여부
        /// </summary>
        public bool IsDriverInstalled()
        {
            // An empty sys name means the chip needs no driver, so the check passes.
            if (string.IsNullOrEmpty(DriverSysName))
            {
                return true;
            }
            var driverPath = Path.Combine(Environment.SystemDirectory, "drivers", DriverSysName);
            return File.Exists(driverPath);
        }

        /// <summary>
        /// runas 방식을 사용하여 프로세스가 실행될 시 windows pc 운영체제의 무조건 권한을 요구한다.
        /// </summary>
        protected virtual string DriverInstallerPath => Path.Combine(Environment.SystemDirectory, "pnputil.exe");

        /// <summary>
        /// 드라이버 설치 명령 args (Admin 권한 필요)
        /// </summary>
        protected virtual string DriverInstallerArgs => $"/add-driver \"{Path.Combine(DriverFolder, DriverInfName)}\" /install";

        /// <summary>
        /// Make sure the chip's OS driver is installed.
        /// - No-op when the chip has no driver (DriverInfName/DriverSysName empty).
        /// - Skipped when the driver .sys is already present in System32/drivers.
        /// - Otherwise invokes pnputil elevated using DriverInstallerPath/DriverInstallerArgs.
        /// </summary>
        protected async Task EnsureDriverInstalledAsync()
        {
            // Both names are required; if either is empty nothing is installed.
            if (string.IsNullOrEmpty(DriverInfName) || string.IsNullOrEmpty(DriverSysName))
            {
                return;
            }

            if (IsDriverInstalled())
            {
                ProcessHelper.Log($"{ChipName}: driver already installed ({DriverSysName}).");
                return;
            }

            var infPath = Path.Combine(DriverFolder, DriverInfName);
            if (!File.Exists(infPath))
            {
                ProcessHelper.Log($"{ChipName}: driver inf not found at {infPath}");
                return;
            }

            if (!File.Exists(DriverInstallerPath))
            {
                ProcessHelper.Log($"{ChipName}: driver installer not found at {DriverInstallerPath}");
                return;
            }

            ProcessHelper.Log($"{ChipName}: driver not installed, installing: {DriverInstallerPath} {DriverInstallerArgs}");
            // Requires elevation, so the user may see a consent prompt.
            await ProcessHelper.RunElevatedAndWaitAsync(DriverInstallerPath, DriverInstallerArgs);

            // Wait briefly for the driver to appear after pnputil returns.
            for (var i = 0; i < 20 && !IsDriverInstalled(); i++)
            {
                // Up to 20 polls of 500 ms, about 10 seconds; a timeout is only logged and never
                // thrown.
                await Task.Delay(500);
            }
            ProcessHelper.Log($"{ChipName}: driver install result = {(IsDriverInstalled() ? "installed" : "not installed")}");
        }


        /// <summary>
        /// 현재 버전과 최신 버전이 다르면 업데이트가 필요한 상태
        /// (LatestVersion 정보가 없을 때는 업데이트 불필요로 처리)
        /// </summary>
        public bool NeedUpdate
        {
            get
            {
                // Without a read version or a known latest version, no update is proposed.
                if (CurrentVersion == NotFoundFWVersion || string.IsNullOrEmpty(LatestVersion))
                    return false;
                // Plain case-insensitive text comparison, so a lower current version and a higher
                // one both count as different.
                return !string.Equals(CurrentVersion, LatestVersion, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
