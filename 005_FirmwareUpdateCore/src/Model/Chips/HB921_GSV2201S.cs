/*
 * Reads and flashes a control chip through an external tool whose result is read from stdout or
 * from a log file in the tool folder. The version read takes "FW_VER:" from stdout first and falls
 * back to the log only when the old log was deleted before the run. The update deletes the log,
 * starts the tool and polls the log for a "Return code" while reporting estimated progress. It
 * succeeds only on code "0".
 */
using System.Text.RegularExpressions;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Chips
{
    public class HB921_GSV2201S : BaseChip
    {
        private static readonly TimeSpan UpdateTimeout = TimeSpan.FromMinutes(2);
        public override string StructureName => "Control";
        public override string ChipName => "HB921_GSV2201S";
        public override bool IsFirmwareVersionCheck { get => true; }
        public override bool IsFirmwareUpdateRequired { get => true; }

        /// <summary>
        /// Single log file shared by the version read and the update; both delete it before running
        /// the tool.
        /// </summary>
        private string LogFilePath => Path.Combine(ToolFolder, FWFileInfo.ResultFileName);

        public override async Task ReadChipFWVersionAsync()
        {
            CurrentVersion = NotFoundFWVersion;

            if (!File.Exists(ToolPath))
            {
                ProcessHelper.Log($"{ChipName}: tool not found at {ToolPath}");
                return;
            }

            // The result decides whether the log may be used as a fallback below. A log that could
            // not be deleted might be stale, so it is ignored.
            bool cleared = await ProcessHelper.SafeDeleteAsync(LogFilePath);
            string stdout = await ProcessHelper.ExecuteProcessAndWaitAsync(ToolPath, FWFileInfo.ReadHub1Arg);

            string? version = ParseVersionFromOutput(stdout);

            // Fallback: the version may be in the log file instead, once the old one is gone.
            if (version == null && cleared)
                version = ParseVersionFromOutput(SafeReadAllText(LogFilePath));

            if (version == null)
            {
                ProcessHelper.Log($"{ChipName}: failed to read version.");
                return;
            }

            CurrentVersion = version;
            ProcessHelper.Log($"{ChipName}: current version = {CurrentVersion}");
        }

        /// <summary>
        /// Captures everything after "FW_VER:" and optional whitespace, up to the next whitespace
        /// or comma: "FW_VER: 1.02, build" gives "1.02". The text is returned as is, with no hex
        /// parsing or padding.
        /// </summary>
        private static string? ParseVersionFromOutput(string content)
        {
            if (string.IsNullOrWhiteSpace(content)) return null;

            Match m = Regex.Match(content, @"FW_VER:\s*([^\s,\r\n]+)");
            if (!m.Success) return null;
            return m.Groups[1].Value;
        }

        /// <summary>
        /// A failed log deletion aborts before the tool starts. After that, everything depends on
        /// WaitForReturnCodeAsync. Null means no code appeared within UpdateTimeout. Any code other
        /// than the exact string "0", including "00" or "-1", is logged with the full log text and
        /// treated as failure.
        /// </summary>
        public override async Task<bool> ExecuteFWUpdateAsync()
        {
            UpdateResult = false;
            ReportProgress(0.0f);

            if (!File.Exists(ToolPath))
            {
                ProcessHelper.Log($"{ChipName}: tool not found at {ToolPath}");
                return false;
            }

            if (!await ProcessHelper.SafeDeleteAsync(LogFilePath))
            {
                ProcessHelper.Log($"{ChipName}: failed to delete old log");
                return false;
            }

            await ProcessHelper.StartProcessAsync(ToolPath, FWFileInfo.UpdateArg);

            // "Return code" is written to the log file; wait against the overall update budget.
            string? returnCode = await WaitForReturnCodeAsync(UpdateTimeout);
            if (returnCode == null)
            {
                ProcessHelper.Log($"{ChipName}: update timed out ({UpdateTimeout.TotalSeconds}s).");
                return false;
            }

            ProcessHelper.Log($"{ChipName}: update Return code = {returnCode}");

            // 0 = success; anything else = failure.
            if (returnCode == "0")
            {
                ReportProgress(100.0f);
                UpdateResult = true;
                CurrentVersion = LatestVersion;
                ProcessHelper.Log($"{ChipName}: update success → {LatestVersion}");
                return true;
            }

            ProcessHelper.Log($"{ChipName}: update failed. log = {SafeReadAllText(LogFilePath).Trim()}");
            return false;
        }

        /// <summary>
        /// Rereads the whole log every 100 ms and returns the first integer that follows "Return
        /// code" and optional whitespace: "Return code -3" gives "-3". A colon between the label
        /// and the number prevents a match. Progress is elapsed share × 1.15, capped at 98, and
        /// reaches the cap about 102 s into the 120 s limit.
        /// </summary>
        private async Task<string?> WaitForReturnCodeAsync(TimeSpan timeout)
        {
            DateTime startTime = DateTime.UtcNow;

            while (DateTime.UtcNow - startTime < timeout)
            {
                Match m = Regex.Match(SafeReadAllText(LogFilePath), @"Return code\s*(-?\d+)");
                if (m.Success) return m.Groups[1].Value;

                double elapsed = (DateTime.UtcNow - startTime).TotalSeconds;
                double percent = 100.0 * (elapsed / timeout.TotalSeconds);
                percent *= 1.15;
                if (percent > 98) percent = 98;
                ReportProgress((float)percent);

                await Task.Delay(100);
            }

            return null;
        }

        /// <summary>
        /// A missing or locked file yields an empty string, so the polling loop simply tries again.
        /// </summary>
        private static string SafeReadAllText(string path)
        {
            try
            {
                using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using var sr = new StreamReader(fs);
                return sr.ReadToEnd();
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
