/*
 * Reads and updates a USB hub's firmware by running an external command-line tool in ToolFolder
 * and reading the result file it writes there. Reading runs the tool once per hub argument. Each
 * run prefers the Return_Value line in the result file and falls back to the tool's stdout. The
 * two 4-digit hex values are then joined with an underscore. Updating deletes stale result and
 * debug logs, starts the tool without waiting, polls until the result file opens and holds a
 * Return_Value line, and treats only 0x00000001 as success.
 */
using FirmwareUpdateCore.Utility;
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace FirmwareUpdateCore.Model.Chips;

public class HB922_VL817 : BaseChip
{
    private const string DebugLogName = "debug.log";
    private const string DebugUiLogName = "debug_UI.log";
    /// <summary>
    /// Upper bound on polling for the result file during an update; it is also the denominator of
    /// the time-based progress estimate.
    /// </summary>
    private static readonly TimeSpan UpdateTimeout = TimeSpan.FromMinutes(2);

    public override string StructureName => "Hub";

    public override string ChipName => "HB922_VL817";

    public override bool IsFirmwareVersionCheck => true;

    public override bool IsFirmwareUpdateRequired => true;

    /// <summary>
    /// The result file sits beside the tool, and every run deletes it first so that only the
    /// current run's output is parsed.
    /// </summary>
    private string ResultPath => Path.Combine(ToolFolder, FWFileInfo.ResultFileName);

    protected override string DriverInfName => "vl810filter.inf";
    protected override string DriverSysName => "vl810filter.sys";

    public override async Task ReadChipFWVersionAsync()
    {
        // Reset first so that any early return leaves the not-found marker rather than a stale
        // version.
        CurrentVersion = NotFoundFWVersion;
        await EnsureDriverInstalledAsync();

        if (!File.Exists(ToolPath))
        {
            ProcessHelper.Log($"{ChipName}: tool not found at {ToolPath}");
            return;
        }

        // Both hubs must read successfully; if either fails, CurrentVersion stays at the not-found
        // value.
        var hub1 = await ReadHubVersionAsync(FWFileInfo.ReadHub1Arg);
        if (hub1 == null)
        {
            ProcessHelper.Log($"{ChipName}: failed to read Hub1 version.");
            return;
        }

        var hub2 = await ReadHubVersionAsync(FWFileInfo.ReadHub2Arg);
        if (hub2 == null)
        {
            ProcessHelper.Log($"{ChipName}: failed to read Hub2 version.");
            return;
        }

        // Combined Hub1/Hub2 version, e.g. "5511_322B"
        CurrentVersion = $"{hub1}_{hub2}";
        ProcessHelper.Log($"{ChipName}: current version = {CurrentVersion}");
    }

    private async Task<string?> ReadHubVersionAsync(string arg)
    {
        // Delete the previous Result.txt
        var cleared = await ProcessHelper.SafeDeleteAsync(ResultPath);
        var stdout = await ProcessHelper.ExecuteProcessAndWaitAsync(ToolPath, arg);
        // The result file is trusted only if the old one was deleted and a new one opens within 30
        // seconds; otherwise stdout is parsed instead.
        if (cleared && await WaitForFileReadyAsync(ResultPath, TimeSpan.FromSeconds(30), reportProgress: false))
        {
            var ret = ParseVersionFromReturnValue(SafeReadAllText(ResultPath));
            if (ret != null)
            {
                return ret;
            }
        }

        // Fallback, parse the version from stdout
        return ParseVersionFromStdout(stdout);
    }

    /// <summary>
    /// Example: "Return_Value = 0x3000322b" parses to 0x3000322B, and masking to the low 16 bits
    /// gives "322B".
    /// </summary>
    private static string? ParseVersionFromReturnValue(string content)
    {
        if (string.IsNullOrWhiteSpace(content))
        {
            return null;
        }

        // Return_Value = 0x3000322b
        const string Pattern = @"Return_Value\s*=\s*0x([0-9A-Fa-f]+)";
        var match = Regex.Match(content, Pattern);
        if (!match.Success)
        {
            return null;
        }

        if (!uint.TryParse(match.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
        {
            return null;
        }

        // A zero value counts as a failed read, so the caller falls back to stdout.
        if (value == 0)
        {
            return null;
        }

        // Keep the low 16 bits only
        return ((ushort)(value & 0xFFFF)).ToString("X4");
    }

    // Parse the version from stdout
    private static string? ParseVersionFromStdout(string stdout)
    {
        if (string.IsNullOrWhiteSpace(stdout))
        {
            return null;
        }

        // Fw Version : 3234  or  Fw Ver : 0x3234 
        var match = Regex.Match(stdout, @"FW\s*Ver(?:sion)?\s*[:=]\s*(?:0x)?([0-9A-Fa-f]{2,4})", RegexOptions.IgnoreCase);
        if (!match.Success)
        {
            return null;
        }

        if (!uint.TryParse(match.Groups[1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
        {
            return null;
        }
        // Unlike the result-file parse, a zero value is returned here as "0000" rather than null.
        return ((ushort)(value & 0xFFFF)).ToString("X4");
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

        // Delete the fail logs created bythe last time, or the result would be false positive
        foreach (var name in new[] { FWFileInfo.ResultFileName, DebugLogName, DebugUiLogName })
        {
            var filePath = Path.Combine(ToolFolder, name);
            if (!await ProcessHelper.SafeDeleteAsync(filePath))
            {
                ProcessHelper.Log($"{ChipName}: failed to delete old log {name}");
                return false;
            }
        }

        // Asynchronous startup; the result file is polled instead of waiting for the tool.
        await ProcessHelper.StartProcessAsync(ToolPath, FWFileInfo.UpdateArg);

        // Progress climbs with elapsed time while waiting; 100 is reported only after a confirmed
        // success.
        if (!await WaitForFileReadyAsync(ResultPath, UpdateTimeout, reportProgress: true))
        {
            ProcessHelper.Log($"{ChipName}: update timed out ({UpdateTimeout.TotalSeconds}s).");
            return false;
        }

        // Wait for the writing of Result.txt
        var content = await WaitForNonEmptyContentAsync(ResultPath, TimeSpan.FromSeconds(5));
        if (string.IsNullOrWhiteSpace(content))
        {
            ProcessHelper.Log($"{ChipName}: Result.txt still empty after waiting.");
            return false;
        }

        ProcessHelper.Log($"{ChipName}: update Result.txt = {content.Trim()}");

        // Only this exact text counts as success, and any other value or spacing is logged as a
        // failure. On success the version is set to the target rather than read back from the hub.
        if (content.Contains("Return_Value = 0x00000001"))
        {
            ReportProgress(100);
            UpdateResult = true;
            CurrentVersion = LatestVersion;
            ProcessHelper.Log($"{ChipName}: update success → {LatestVersion}");
            return true;
        }

        ProcessHelper.Log($"{ChipName}: update failed. Result.txt = {content}");
        return false;
    }

    /// <summary>
    /// Polls every 100 ms until a complete Return_Value line appears or the timeout passes. On
    /// timeout it returns the last content read, which may be partial or empty, for the caller to
    /// judge.
    /// </summary>
    private static async Task<string> WaitForNonEmptyContentAsync(string filePath, TimeSpan timeout)
    {
        var start = DateTime.UtcNow;
        var content = string.Empty;
        while (DateTime.UtcNow - start < timeout)
        {
            content = SafeReadAllText(filePath);
            // A line written in stages shows its label first; wait for the value.
            if (Regex.IsMatch(content, @"Return_Value\s*=\s*0x[0-9A-Fa-f]+"))
            {
                return content;
            }

            await Task.Delay(100);
        }

        return content;
    }

    // Poll until the file can be opened, optionally updating the progress bar
    private async Task<bool> WaitForFileReadyAsync(string filePath, TimeSpan timeout, bool reportProgress)
    {
        var startTime = DateTime.UtcNow;
        while (DateTime.UtcNow - startTime < timeout)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    // Opening with FileShare.Read fails while another process still holds write
                    // access, so success means the writer has released the file; the handle is
                    // closed at once.
                    using (File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        return true;
                    }
                }
                catch
                {
                    // next poll
                }
            }

            if (reportProgress)
            {
                // The elapsed fraction is scaled by 1.15 and capped at 98. For example, 60 s of
                // the 2-minute timeout gives 50 × 1.15 = 57.5 percent, and from about 102 s on the
                // bar stays at 98.
                var percent = 100f * (float)((DateTime.UtcNow - startTime).TotalSeconds / timeout.TotalSeconds);
                percent *= 1.15f;
                if (percent > 98)
                {
                    percent = 98;
                }

                ReportProgress(percent);
            }

            await Task.Delay(100);
        }

        return false;
    }

    /// <summary>
    /// FileShare.ReadWrite lets the file be read while the tool is still writing it; any error,
    /// including a missing file, yields an empty string.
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
