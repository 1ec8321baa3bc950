/*
 * Appends timestamped diagnostic lines to daily text files in a per-user application-data folder.
 * The static constructor creates the folder and hooks the AppDomain, task-scheduler and WinForms
 * unhandled-exception events so they write FATAL lines. Log writes INFO lines. Every write goes
 * through WriteRaw, which holds one lock, prunes old files on the day's first write, rolls over to
 * a new file by size, and drops any exception.
 */
namespace DralaNo;

public static class DiagnosticLogger
{
    private static readonly string LogDir;
    /// <summary>
    /// Checked on every write; setting it to false turns all later writes into no-ops.
    /// </summary>
    public static bool _enable=true;       // 診斷開關
    private static readonly object _lock = new object();
    private const long MaxFileSize = 1024L * 1024;   // 1MB
    private const int RetentionDays = 5;             // 保留最近 5 天
    /// <summary>
    /// MinValue makes sure the first write of the process runs the cleanup.
    /// </summary>
    private static DateTime _lastCleanupDate = DateTime.MinValue;

    static DiagnosticLogger()
    {
        LogDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "BelvoTec", "DiagnosticLog");
        if (!_enable) return;
        try
        {
            if (!Directory.Exists(LogDir))
                Directory.CreateDirectory(LogDir);

            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                WriteRaw(LogArea.General, "FATAL", $"AppDomain.UnhandledException | IsFatal={e.IsTerminating} | {e.ExceptionObject}");
            };

            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                WriteRaw(LogArea.General, "FATAL", $"UnobservedTaskException | {e.Exception}");
                e.SetObserved();
            };

            Application.ThreadException += (s, e) =>
            {
                WriteRaw(LogArea.General, "FATAL", $"Application.ThreadException | {e.Exception}");
            };

            WriteRaw(LogArea.General, "START", $"DiagnosticLogger initialized");
        }
        catch { }
    }

    public static void Log(string msg, LogArea area = LogArea.General)
    {
        WriteRaw(area, "INFO", msg);
    }

    private static void WriteRaw(LogArea area, string level, string msg)
    {
        if (!_enable) return;
        try
        {
            lock (_lock)
            {
                DateTime now = DateTime.Now;
                if (_lastCleanupDate != now.Date)
                {
                    CleanupOldLogs();
                    _lastCleanupDate = now.Date;
                }

                string path = GetCurrentLogPath(now);
                // The file is opened and closed for each line, and FileShare.ReadWrite lets it be
                // opened elsewhere while lines are appended.
                using var fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                using var sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
                // INFO lines carry no level tag, while other levels get one, for example
                // 12:03:45.120 [General] [FATAL] message.
                string prefix = level == "INFO" ? "" : $"[{level}] ";
                sw.WriteLine($"{now:HH:mm:ss.fff} [{area}] {prefix}{msg}");
            }
        }
        catch { }
    }

    /// <summary>
    /// Size is checked before writing, so a file can end slightly over 1 MB. Example: if the day's
    /// base file and its _2 file are both at least 1 MB, the _3 name is returned whether or not
    /// that file exists yet.
    /// </summary>
    private static string GetCurrentLogPath(DateTime now)
    {
        string dateStr = now.ToString("yyyyMMdd");
        string path = Path.Combine(LogDir, "DiagnosticLog_" + dateStr + ".txt");
        if (!FileExceedsLimit(path)) return path;

        int suffix = 2;
        while (true)
        {
            string p = Path.Combine(LogDir, $"DiagnosticLog_{dateStr}_{suffix}.txt");
            if (!FileExceedsLimit(p)) return p;
            suffix++;
        }
    }

    private static bool FileExceedsLimit(string path)
    {
        try
        {
            var info = new FileInfo(path);
            return info.Exists && info.Length >= MaxFileSize;
        }
        catch
        {
            // A file whose size can't be read counts as under the limit, which also ends the
            // rollover loop.
            return false;
        }
    }

    /// <summary>
    /// Deletes files dated strictly before today minus RetentionDays. With today D, a file from D-5
    /// stays and one from D-6 is removed, so six calendar days remain. Rollover files are dated by
    /// the first eight characters after the prefix, and names that don't parse are kept.
    /// </summary>
    private static void CleanupOldLogs()
    {
        try
        {
            DateTime today = DateTime.Now.Date;
            DateTime cutoff = today.AddDays(-RetentionDays);
            foreach (string file in Directory.GetFiles(LogDir, "DiagnosticLog_*.txt"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                string dateStr = name.Substring("DiagnosticLog_".Length);
                if (dateStr.Length < 8) continue;
                DateTime fileDate;
                if (DateTime.TryParseExact(dateStr.Substring(0, 8), "yyyyMMdd",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out fileDate))
                {
                    if (fileDate < cutoff)
                    {
                        try { File.Delete(file); } catch { }
                    }
                }
            }
        }
        catch { }
    }

    public static void Shutdown()
    {
    }
}
