/*
 * Reads and flashes the firmware of a hub chip by running an external tool and reading the output
 * it leaves behind. ReadChipFWVersionAsync first runs EnsureDriverInstalledAsync.
 * ReadHubVersionAsync then clears the result file, runs the tool with the read argument, and
 * prefers a Return_Value in that file over a version taken from stdout. ExecuteFWUpdateAsync
 * deletes the result file and both debug logs and starts the tool. It polls until the result file
 * can be opened, reporting estimated progress, then waits for a complete Return_Value line before
 * judging success.
 */
using FirmwareUpdateCore.Utility;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FirmwareUpdateCore.Model.Chips
{
    public class HB920_VL817 : BaseChip
    {
        /// <summary>
        /// Deleted along with DebugUiLogName and the result file before each update; if any of the
        /// three can't be deleted, the update is abandoned.
        /// </summary>
        private const string DebugLogName = "debug.log";
        private const string DebugUiLogName = "debug_UI.log";
        /// <summary>
        /// Limit for the update wait. It also scales the estimated progress, which reaches its 98%
        /// cap after about 102 seconds (98 / 115 × 120 s).
        /// </summary>
        private static readonly TimeSpan UpdateTimeout = TimeSpan.FromMinutes(2);
        public override string StructureName => "Hub";
        public override string ChipName => "HB920_VL817";
        public override bool IsFirmwareVersionCheck { get => true; }
        public override bool IsFirmwareUpdateRequired { get => true; }

        private string ResultPath => Path.Combine(ToolFolder, FWFileInfo.ResultFileName);
        protected override string DriverInfName => "vl810filter.inf";
        protected override string DriverSysName => "vl810filter.sys";

        public override async Task ReadChipFWVersionAsync()
        {
            // Set first so that every early return below leaves the version as not found.
            CurrentVersion = NotFoundFWVersion;

            await EnsureDriverInstalledAsync();

            if (!File.Exists(ToolPath))
            {
                ProcessHelper.Log($"{ChipName}: tool not found at {ToolPath}");
                return;
            }

            string? version = await ReadHubVersionAsync(FWFileInfo.ReadHub1Arg);
            if (version == null)
            {
                ProcessHelper.Log($"{ChipName}: failed to read Hub1 version.");
                return;
            }

            CurrentVersion = version;
            ProcessHelper.Log($"{ChipName}: current version = {CurrentVersion}");
        }

        /// <summary>
        /// Awaits one tool run with arg. The result file is used only when the earlier delete
        /// returned true and the file can be opened within 30 seconds. If the file gives no version
        /// (missing, empty, no Return_Value, or zero), the version parsed from stdout is returned
        /// instead, and that may be null.
        /// </summary>
        private async Task<string?> ReadHubVersionAsync(string arg)
        {
            bool cleared = await ProcessHelper.SafeDeleteAsync(ResultPath);

            string stdout = await ProcessHelper.ExecuteProcessAndWaitAsync(ToolPath, arg);

            if (cleared && await WaitForFileReadyAsync(ResultPath, TimeSpan.FromSeconds(30), false))
            {
                string? parsed = ParseVersionFromReturnValue(SafeReadAllText(ResultPath));
                if (parsed != null) return parsed;
            }

            return ParseVersionFromStdout(stdout);
        }

        /// <summary>
        /// Takes the hex after "Return_Value = 0x" and keeps its low 16 bits as four upper-case hex
        /// digits: 0x00012345 gives "2345", and 0x1a gives "001A". Zero, no match, or more digits
        /// than a uint holds all give null, so the caller falls back to stdout.
        /// </summary>
        private static string? ParseVersionFromReturnValue(string content)
        {
            if (string.IsNullOrWhiteSpace(content)) return null;

            Match rv = Regex.Match(content, @"Return_Value\s*=\s*0x([0-9A-Fa-f]+)");
            if (!rv.Success) return null;
            if (!uint.TryParse(rv.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint reg)) return null;
            if (reg == 0) return null;
            return ((ushort)(reg & 0xFFFF)).ToString("X4");
        }

        private static string? ParseVersionFromStdout(string stdout)
        {
            if (string.IsNullOrWhiteSpace(stdout)) return null;
            // Accepts "FW Ver:", "FWVersion=" and similar in any letter case, with optional 0x and 2 to 4 hex digits;
            // "FW Ver: 0x12" gives "0012".
            Match m = Regex.Match(stdout, @"FW\s*Ver(?:sion)?\s*[:=]\s*(?:0x)?([0-9A-Fa-f]{2,4})", RegexOptions.IgnoreCase);
            if (!m.Success) return null;
            if (!uint.TryParse(m.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint reg)) return null;
            return ((ushort)(reg & 0xFFFF)).ToString("X4");
        }

        /// <summary>
        /// Resets UpdateResult and progress, then stops early if the tool is absent or an old
        /// output file can't be deleted. Completion is detected from the result file, not from
        /// StartProcessAsync. On success CurrentVersion is set to LatestVersion without reading the
        /// chip again.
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

            foreach (string name in new[] { FWFileInfo.ResultFileName, DebugLogName, DebugUiLogName })
            {
                if (!await ProcessHelper.SafeDeleteAsync(Path.Combine(ToolFolder, name)))
                {
                    ProcessHelper.Log($"{ChipName}: failed to delete old log {name}");
                    return false;
                }
            }

            await ProcessHelper.StartProcessAsync(ToolPath, FWFileInfo.UpdateArg);

            // Runs for up to ~2 minutes; Result.txt is written when done.
            if (!await WaitForFileReadyAsync(ResultPath, UpdateTimeout, true))
            {
                ProcessHelper.Log($"{ChipName}: update timed out ({UpdateTimeout.TotalSeconds}s).");
                return false;
            }

            // Don't read the moment the file appears — the tool may write it in stages, giving a
            // partial line (e.g. just "Return_Value" with no value yet). Wait for real content.
            string content = await WaitForNonEmptyContentAsync(ResultPath, TimeSpan.FromSeconds(5));
            if (string.IsNullOrWhiteSpace(content))
            {
                ProcessHelper.Log($"{ChipName}: Result.txt still empty after waiting.");
                return false;
            }

            ProcessHelper.Log($"{ChipName}: update Result.txt = {content.Trim()}");

            if (content.Contains("Return_Value = 0x00000001"))
            {
                ReportProgress(100.0f);
                UpdateResult = true;
                CurrentVersion = LatestVersion;
                ProcessHelper.Log($"{ChipName}: update success → {LatestVersion}");
                return true;
            }

            ProcessHelper.Log($"{ChipName}: update failed. Result.txt = {content}");
            return false;
        }

        /// <summary>
        /// Polls every 100 ms and returns as soon as the text holds "Return_Value = 0x" followed by
        /// at least one hex digit. After the timeout it returns whatever it read last, which is
        /// empty if the file could never be read.
        /// </summary>
        private static async Task<string> WaitForNonEmptyContentAsync(string filePath, TimeSpan timeout)
        {
            DateTime start = DateTime.UtcNow;
            string text = string.Empty;
            while (DateTime.UtcNow - start < timeout)
            {
                text = SafeReadAllText(filePath);
                // A line written in stages shows its label first; wait for the value.
                if (Regex.IsMatch(text, @"Return_Value\s*=\s*0x[0-9A-Fa-f]+")) return text;
                await Task.Delay(100);
            }

            return text;
        }

        /// <summary>
        /// Returns true once the file exists and can be opened with FileShare.Read; that open fails
        /// while another process still has the file open for writing. With reportProgress set,
        /// progress is the elapsed share × 1.15, capped at 98, so 60 s of a 120 s limit reports
        /// 57.5.
        /// </summary>
        private async Task<bool> WaitForFileReadyAsync(string filePath, TimeSpan timeout, bool reportProgress)
        {
            DateTime startTime = DateTime.UtcNow;

            while (DateTime.UtcNow - startTime < timeout)
            {
                if (File.Exists(filePath))
                {
                    try
                    {
                        using var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                        return true;
                    }
                    catch { /* still being written */ }
                }

                if (reportProgress)
                {
                    double elapsed = (DateTime.UtcNow - startTime).TotalSeconds;
                    double percent = 100.0 * (elapsed / timeout.TotalSeconds);
                    percent *= 1.15;
                    if (percent > 98) percent = 98;
                    ReportProgress((float)percent);
                }

                await Task.Delay(100);
            }

            return false;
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
