/*
 * Holds the app-wide language choice and its translation table, and opens the nortebex: URI
 * handler in that language. On first use, static initializers run in textual order: the language
 * file path is resolved, then that file is parsed into per-language key/value tables.
 * LaunchNorteBex turns CurrentLang into a language tag. If the shell launch throws, it builds a
 * report from the registry and disk, logs it through DiagnosticLogger and shows it to the user.
 */
namespace DralaNo;

public static class DataCenter
{
    /// <summary>
    /// Runs once, through the LanguageIniPath initializer. If creating the folder or copying the
    /// file fails, the exception is dropped and the choice below uses whatever file exists. The
    /// returned exe-side path may not exist, and LoadTranslations treats that as having no
    /// translations.
    /// </summary>
    private static string ResolveLanguageIniPath()
    {
        string exeDir = AppContext.BaseDirectory;
        string exeIni = Path.Combine(exeDir, "language.ini");

        // Per-user writable location: %APPDATA%\GTrendLinkCenter\language.ini
        string appDataDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "BelvoTec");
        string appDataIni = Path.Combine(appDataDir, "language.ini");

        // Ensure %APPDATA%\GTrendLinkCenter exists; copy exe language.ini on first sync (or when
        // exe source is newer than stored file).
        try
        {
            if (!Directory.Exists(appDataDir))
                Directory.CreateDirectory(appDataDir);

            if (File.Exists(exeIni))
            {
                if (!File.Exists(appDataIni)
                    || File.GetLastWriteTimeUtc(exeIni) > File.GetLastWriteTimeUtc(appDataIni))
                {
                    File.Copy(exeIni, appDataIni, overwrite: true);
                }
            }
        }
        catch
        {
            // Swallow — fallback to exe path below.
        }

        // Prefer the user's writable copy; fall back to the exe-side file.
        if (File.Exists(appDataIni))
            return appDataIni;
        return exeIni;
    }

    // Default to Traditional Chinese.
    public static string CurrentLang = "繁體中文";
    /// <summary>
    /// Must stay declared above Translations. Static initializers run in textual order and
    /// LoadTranslations reads this field, so moving it below would leave the path null and the
    /// table empty.
    /// </summary>
    public static readonly string LanguageIniPath = ResolveLanguageIniPath();

    /// <summary>
    /// Parses a simple INI file into language tag → (key → text). Blank lines and lines starting
    /// with ; or # are skipped, and lines before the first section are ignored. A [tag] line opens
    /// a section or reopens an earlier one, so repeated sections merge, and a repeated key keeps
    /// its last value. Example: under [English], the line Title = "Hi\nthere" stores key Title with
    /// the text Hi, a real line break, and there.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> LoadTranslations()
    {
        var result = new Dictionary<string, Dictionary<string, string>>();
        if (!File.Exists(LanguageIniPath)) return result;

        Dictionary<string, string> current = null;
        foreach (var rawLine in File.ReadAllLines(LanguageIniPath, System.Text.Encoding.UTF8))
        {
            string line = rawLine.Trim();
            if (line.Length == 0) continue;
            if (line.StartsWith(";") || line.StartsWith("#")) continue;

            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                string langTag = line.Substring(1, line.Length - 2).Trim();
                if (!result.TryGetValue(langTag, out current))
                {
                    current = new Dictionary<string, string>();
                    result[langTag] = current;
                }
                continue;
            }

            if (current == null) continue;

            // Splits on the first '=', so a value may contain further '=' signs. A line with no
            // '=' is skipped, and so is one whose first character is '='.
            int eq = rawLine.IndexOf('=');
            if (eq <= 0) continue;
            string key = rawLine.Substring(0, eq).Trim();
            string val = rawLine.Substring(eq + 1).Trim();
            if (val.Length >= 2 && val.StartsWith("\"") && val.EndsWith("\"")) val = val.Substring(1, val.Length - 2);
            // Only the two-character sequence backslash-n is turned into a line break; no other
            // escapes are handled.
            val = val.Replace("\\n", "\n");
            current[key] = val;
        }
        return result;
    }

    public static readonly Dictionary<string, Dictionary<string, string>> Translations = LoadTranslations();

    public static void LaunchNorteBex(Form ownerToHide)
    {
        // 將當前 DralaNo 語言傳入 NorteBex。
        string lang = "en-US";
        // Any CurrentLang value other than these three names keeps the en-US default.
        if (DataCenter.CurrentLang == "简体中文")      lang = "zh-CN";
        else if (DataCenter.CurrentLang == "English")  lang = "en-US";
        else if (DataCenter.CurrentLang == "繁體中文")  lang = "zh-TW";

        string uri = $"nortebex://open?from=RennoVex&lang={Uri.EscapeDataString(lang)}";
        try {
            // When the process is elevated, the quoted URI is handed to explorer.exe instead of
            // being shell-executed directly.
            if (Program.IsRunningAsAdmin()) {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {
                    FileName = "explorer.exe",
                    Arguments = "\"" + uri + "\"",
                    UseShellExecute = true
                });
            } else {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {
                    FileName = uri,
                    UseShellExecute = true
                });
            }
            // Reached only if the start call did not throw, so on failure the owner window stays
            // visible behind the error message.
            if (ownerToHide != null) ownerToHide.Hide();
        }
        catch (Exception ex)
        {
            // 失败时写一次诊断日志，方便追查"NorteBex 启动失败"。
            string report = BuildNorteBexFailureReport(uri, ex);
            // The log gets the report on one line, with newlines replaced by " | ", while the
            // message box shows it over several lines.
            DiagnosticLogger.Log("LaunchNorteBex failed | " + report.Replace(Environment.NewLine, " | "),
                LogArea.General);
            MessageBox.Show(report, "Failed to call NorteBex");
        }
    }

    /// <summary>
    /// 构造 LaunchNorteBex 失败时的详细报告：URI、用户、程序路径、注册表命令、VoicePie.UI.exe 是否存在。
    /// </summary>
    private static string BuildNorteBexFailureReport(string uri, Exception ex)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("Failed to call NorteBex: " + ex.Message);
        sb.AppendLine();
        sb.AppendLine("URI: " + uri);
        sb.AppendLine("User: " + Environment.UserDomainName + "\\" + Environment.UserName);
        sb.AppendLine("RennoVex Path: " + AppContext.BaseDirectory);

        // 读 HKCU\Software\Classes\nortebex\shell\open\command 默认值（Process.Start 实际走这个）。
        string cmd = "";
        try
        {
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                @"Software\Classes\nortebex\shell\open\command"))
            {
                if (key != null)
                    cmd = key.GetValue("") as string ?? "";
            }
        }
        catch (Exception readEx)
        {
            cmd = "(read failed: " + readEx.Message + ")";
        }
        // A missing key and an empty default value both print as (NOT REGISTERED); a registry read
        // error prints its message instead.
        sb.AppendLine("Registry nortebex command: " + (cmd.Length > 0 ? cmd : "(NOT REGISTERED)"));

        // 解析命令里第一个 token 作为 exe 路径，检查是否存在
        string exePath = ParseExePathFromCommand(cmd);
        if (exePath.Length > 0)
        {
            bool exists = System.IO.File.Exists(exePath);
            sb.AppendLine("Registered exe exists: " + (exists ? "YES" : "NO") + " (" + exePath + ")");
        }

        // 在各固定磁盘的默认位置查找 VoicePie.UI.exe
        string guardian = "";
        try
        {
            // Checks only fixed drives, in the order GetDrives returns them, and stops at the
            // first match. An enumeration error leaves the result as not found.
            foreach (var d in System.IO.DriveInfo.GetDrives())
            {
                if (d.DriveType != System.IO.DriveType.Fixed) continue;
                string candidate = System.IO.Path.Combine(d.Name, "Program Files", "VoicePie", "VoicePie.UI.exe");
                if (System.IO.File.Exists(candidate)) { guardian = candidate; break; }
            }
        }
        catch { /* best effort, 不让诊断自身失败 */ }
        sb.AppendLine("VoicePie.UI.exe found: " + (guardian.Length > 0 ? guardian : "(NOT FOUND on any drive)"));

        return sb.ToString();
    }

    /// <summary>
    /// Returns the executable part of a shell command line. "C:\App\x.exe" "%1" gives C:\App\x.exe,
    /// and C:\x.exe %1 gives C:\x.exe. A command with no space is returned whole. A leading quote
    /// with no closing quote, or an empty quote pair, falls through to the space split and keeps
    /// the quote characters.
    /// </summary>
    private static string ParseExePathFromCommand(string command)
    {
        if (string.IsNullOrEmpty(command)) return "";
        string trimmed = command.Trim();
        if (trimmed.StartsWith("\""))
        {
            int close = trimmed.IndexOf('"', 1);
            if (close > 1) return trimmed.Substring(1, close - 1);
        }
        // 无引号：取第一个空格前的整段
        int space = trimmed.IndexOf(' ');
        return space > 0 ? trimmed.Substring(0, space) : trimmed;
    }
}
