/*
 * Reads and updates the chip's firmware by running an external tool from its resource folder and
 * parsing the text it produces. A version read takes the FW_VER value from the text returned by
 * running the tool, and falls back to the result file. An update deletes the result file, launches
 * the tool with UpdateArg, then polls that file for a Return code line for up to two minutes while
 * reporting estimated progress. A code of 0 counts as success.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using FirmwareUpdateCore.Utility;

namespace FirmwareUpdateCore.Model.Chips
{
    public class HB920_GSV2201S : BaseChip
    {
        public override string StructureName => "Control";
        public override string ChipName => "HB920_GSV2201S";
        public override bool IsFirmwareVersionCheck => true;
        public override bool IsFirmwareUpdateRequired => true;

        private string LogFilePath => Path.Combine(ToolFolder, FWFileInfo.ResultFileName);

        /// <summary>
        /// Defensive timeout for the firmware-update CLI, so a hanging tool
        /// does not block the update forever.
        /// </summary>
        private static readonly TimeSpan UpdateTimeout = TimeSpan.FromMinutes(2);

        public override async Task ReadChipFWVersionAsync()
        {
            // Reset first, so any early return below leaves the chip marked as not found instead
            // of keeping a version from an earlier read.
            CurrentVersion = NotFoundFWVersion;

            if (!File.Exists(ToolPath))
            {
                ProcessHelper.Log($"{ChipName}: tool not found at {ToolPath}");
                return;
            }

            // cleared is true only when the old result file was removed. The fallback below reads
            // the file only then, so a file left by an earlier run cannot supply a stale version.
            bool cleared = await ProcessHelper.SafeDeleteAsync(LogFilePath);

            // Prefer the tool's own stdout so the result is not lost if the result-file write fails.
            var fromStdout = ParseVersionFromOutput(await ProcessHelper.ExecuteProcessAndWaitAsync(ToolPath, FWFileInfo.ReadHub1Arg));
            // Falls back to the result file when stdout has no FW_VER and the old file was cleared.
            var versionStr = fromStdout ?? (cleared ? ParseVersionFromOutput(SafeReadAllText(LogFilePath)) : null);

            if (versionStr == null)
            {
                ProcessHelper.Log($"{ChipName}: failed to read version.");
                return;
            }

            CurrentVersion = versionStr;
            ProcessHelper.Log($"{ChipName}: current version = {CurrentVersion}");
        }

        /// <summary>
        /// 결과 텍스트에서 펌웨어 버전을 추출한다.
        /// 입력: "FW_VER: 2.0.08_SP2.6, Side1: error, Side2: ok"
        /// 출력: "2.0.08_SP2.6"
        /// 누락/비어있으면 null
        /// </summary>
        private static string? ParseVersionFromOutput(string? content)
        {
            if (string.IsNullOrWhiteSpace(content)) return null;
            // Captures everything after FW_VER: and optional whitespace, up to the next
            // whitespace, comma or line break. "FW_VER:1.3\r\n" yields "1.3", while "FW_VER: "
            // with nothing after it gives no match and so null.
            var match = Regex.Match(content, @"FW_VER:\s*([^\s,\r\n]+)");
            return match.Success ? match.Groups[1].Value : null;
        }

        public override async Task<bool> ExecuteFWUpdateAsync()
        {
            UpdateResult = false;
            ReportProgress(0);

            if (!File.Exists(ToolPath))
            {
                ProcessHelper.Log($"{ChipName}: tool not found at {ToolPath}");
                return false;
            }

            // The old file must go before launching. Otherwise a Return code line from a previous
            // run would be matched at once by the polling below.
            if (!await ProcessHelper.SafeDeleteAsync(LogFilePath))
            {
                ProcessHelper.Log($"{ChipName}: failed to delete old log");
                return false;
            }

            await ProcessHelper.StartProcessAsync(ToolPath, FWFileInfo.UpdateArg);

            var code = await WaitForReturnCodeAsync(UpdateTimeout);
            if (code == null)
            {
                ProcessHelper.Log($"{ChipName}: update timed out ({UpdateTimeout.TotalSeconds}s).");
                return false;
            }
            ProcessHelper.Log($"{ChipName}: update Return code = {code}");

            if (code == "0")
            {
                ReportProgress(100);
                UpdateResult = true;
                CurrentVersion = LatestVersion;
                ProcessHelper.Log($"{ChipName}: update success → {LatestVersion}");
                return true;
            }

            ProcessHelper.Log($"{ChipName}: update failed. log = {SafeReadAllText(LogFilePath).Trim()}");
            return false;
        }

        /// <summary>
        /// "Return code N" 라인이 나올 때까지 기다린다.
        /// timeout 초과 시 null 반환 (프로세스가 좀비되는 것 방지).
        /// </summary>
        private async Task<string?> WaitForReturnCodeAsync(TimeSpan timeout)
        {
            var startTime = DateTime.UtcNow;
            while (DateTime.UtcNow - startTime < timeout)
            {
                var content = SafeReadAllText(LogFilePath);
                var match = Regex.Match(content, @"Return code\s*(-?\d+)");
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }

                // 진행률은 elapsed/timeout 기준 + 약간의 오버슈트 (98% 상한)
                var p = 100f * (float)((DateTime.UtcNow - startTime).TotalSeconds / timeout.TotalSeconds);
                // Example with the two-minute timeout: after 60 s, 50% becomes 57.5%. The 98% cap
                // is reached after about 102 s, which leaves 100% to the success path.
                p *= 1.15f;
                if (p > 98f) p = 98f;
                ReportProgress(p);

                await Task.Delay(100);
            }
            return null;
        }

        private static string SafeReadAllText(string path)
        {
            try
            {
                // FileShare.ReadWrite lets the file be read while the tool still holds it open for
                // writing. A missing or unopenable file ends in the catch and yields an empty
                // string, which matches no pattern, so polling simply continues.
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
