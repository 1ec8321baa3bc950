/*
 * Reads and flashes a display chip through an external tool. The version comes from a version
 * file, and the update outcome comes from the tool's exit code and its result file. Reading
 * deletes the version file, awaits the tool and parses a major and a minor hex field from that
 * file. Updating starts the tool as a task and polls it for up to six minutes while reporting
 * estimated progress. It then requires exit code 0 and an IspResult that is absent or zero.
 */
using FirmwareUpdateCore.Utility;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FirmwareUpdateCore.Model.Chips
{
    public class HB922_RTD2145 : BaseChip
    {
        private const string VersionFileName = "ISPVersion.txt";
        /// <summary>
        /// Longer than the other chips' limits. Estimated progress reaches its 98% cap after about
        /// 307 seconds (98 / 115 × 360 s).
        /// </summary>
        private static readonly TimeSpan UpdateTimeout = TimeSpan.FromMinutes(6);
        public override string StructureName => "Display";
        public override string ChipName => "HB922_RTD2145";
        public override bool IsFirmwareVersionCheck { get => true; }
        public override bool IsFirmwareUpdateRequired { get => true; }

        private string VersionFilePath => Path.Combine(ToolFolder, VersionFileName);
        private string ResultPath => Path.Combine(ToolFolder, FWFileInfo.ResultFileName);

        public override async Task ReadChipFWVersionAsync()
        {
            CurrentVersion = NotFoundFWVersion;

            if (!File.Exists(ToolPath))
            {
                ProcessHelper.Log($"{ChipName}: tool not found at {ToolPath}");
                return;
            }

            bool cleared = await ProcessHelper.SafeDeleteAsync(VersionFilePath);
            await ProcessHelper.ExecuteProcessAndWaitAsync(ToolPath, FWFileInfo.ReadHub1Arg);

            // The version file is read only if the delete before the run succeeded; otherwise
            // empty text is parsed and the read fails.
            string content = cleared ? SafeReadAllText(VersionFilePath) : string.Empty;
            string? version = ParseVersionFromFile(content);
            if (version == null)
            {
                ProcessHelper.Log($"{ChipName}: failed to read version. {VersionFileName} = {(string.IsNullOrWhiteSpace(content) ? "(empty or not found)" : FlattenForLog(content))}");
                return;
            }

            CurrentVersion = version;
            ProcessHelper.Log($"{ChipName}: current version = {CurrentVersion}");
        }

        /// <summary>
        /// Both FWVersion and FWSubVersion must be present as 0x hex values. The major is printed
        /// without padding and the minor with two digits: 0x1 and 0x5 give "1.05", and 0x1A and
        /// 0x10 give "1A.10".
        /// </summary>
        private static string? ParseVersionFromFile(string content)
        {
            if (string.IsNullOrWhiteSpace(content)) return null;

            Match major = Regex.Match(content, @"FWVersion\s*=\s*0x([0-9A-Fa-f]+)");
            Match minor = Regex.Match(content, @"FWSubVersion\s*=\s*0x([0-9A-Fa-f]+)");
            if (!major.Success || !minor.Success) return null;

            if (!uint.TryParse(major.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint majVal)) return null;
            if (!uint.TryParse(minor.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint minVal)) return null;

            return $"{majVal:X}.{minVal:X2}";
        }

        public override async Task<bool> ExecuteFWUpdateAsync()
        {
            UpdateResult = false;
            ReportProgress(0.0f);

            if (!File.Exists(ToolPath))
            {
                ProcessHelper.Log($"{ChipName}: tool not found at {ToolPath}");
                return false;
            }

            // Its result is not checked, unlike the version read.
            await ProcessHelper.SafeDeleteAsync(ResultPath);

            Task<int?> runTask = ProcessHelper.ExecuteAndGetExitCodeAsync(ToolPath, FWFileInfo.UpdateArg);

            DateTime startTime = DateTime.UtcNow;
            ProcessHelper.Log($"{ChipName}: update started (expect ~4 min, timeout {UpdateTimeout.TotalMinutes} min).");
            // Ends when the tool finishes or the limit passes, whichever comes first; progress is
            // updated every 100 ms.
            while (!runTask.IsCompleted && DateTime.UtcNow - startTime < UpdateTimeout)
            {
                double elapsed = (DateTime.UtcNow - startTime).TotalSeconds;
                double percent = 100.0 * (elapsed / UpdateTimeout.TotalSeconds);
                percent *= 1.15;
                if (percent > 98) percent = 98;
                ReportProgress((float)percent);
                await Task.Delay(100);
            }

            if (!runTask.IsCompleted)
            {
                ProcessHelper.Log($"{ChipName}: update timed out after {(DateTime.UtcNow - startTime).TotalSeconds:F0}s (limit {UpdateTimeout.TotalSeconds}s).");
                return false;
            }

            int? exitCode = await runTask;
            TimeSpan duration = DateTime.UtcNow - startTime;

            string resultContent = SafeReadAllText(ResultPath);
            long? ispResult = ParseIspResult(resultContent);
            ProcessHelper.Log($"{ChipName}: update finished in {duration.TotalSeconds:F0}s, " +
                $"exit code = {(exitCode.HasValue ? exitCode.Value.ToString() : "null")}, " +
                $"IspResult = {(ispResult.HasValue ? "0x" + ispResult.Value.ToString("X") : "n/a")}, " +
                $"{FWFileInfo.ResultFileName} = {(string.IsNullOrWhiteSpace(resultContent) ? "(empty or not found)" : FlattenForLog(resultContent))}");

            // Exit 0 with no IspResult line succeeds, and so does exit 0 with "IspResult : 0x0".
            // Exit 0 with 0x5 fails, and so does a null exit code. An IspResult value too long for
            // a long parses as null and counts as absent.
            if (exitCode == 0 && (!ispResult.HasValue || ispResult.Value == 0))
            {
                ReportProgress(100.0f);
                UpdateResult = true;
                CurrentVersion = LatestVersion;
                ProcessHelper.Log($"{ChipName}: update success → {LatestVersion}");
                return true;
            }

            ProcessHelper.Log($"{ChipName}: update failed.");
            return false;
        }

        /// <summary>
        /// Splits on any line break, drops empty entries, then trims each line: "a\r\n\r\n b\n"
        /// gives "a | b". Whitespace-only lines are dropped only after splitting, so they remain as
        /// empty items.
        /// </summary>
        private static string FlattenForLog(string content) =>
            string.Join(" | ", content.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()));

        /// <summary>
        /// Returns the hex value after "IspResult :" (spaces optional), or null when the text is
        /// blank, the label is missing or the value can't be parsed.
        /// </summary>
        private static long? ParseIspResult(string content)
        {
            if (string.IsNullOrWhiteSpace(content)) return null;
            Match m = Regex.Match(content, @"IspResult\s*:\s*0x([0-9A-Fa-f]+)");
            if (!m.Success) return null;
            return long.TryParse(m.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long value) ? value : null;
        }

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
