/*
 * Runs external programs in four ways: capturing standard output, returning the exit code,
 * fire-and-forget, and elevated through the shell's runas verb. It also deletes files with retries
 * and writes a diagnostic log. Every launcher logs its command line through Log and catches
 * exceptions. Failures come back as a sentinel value (empty string, null or false) instead of
 * being thrown. Log is the one piece of shared state: when the static DiagLog callback is set, Log
 * hands messages to it; otherwise it appends them to a dated file under the roaming
 * application-data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace FirmwareUpdateCore.Utility
{
    public static class ProcessHelper
    {
        /// <summary>
        /// 註冊此 callback 後，Log 會改為轉發給它。
        /// </summary>
        public static Action<string> DiagLog;

        /// <summary>
        /// Recomputed on every read, and the date comes from local time. So a message logged just
        /// before midnight and one just after land in two different files.
        /// </summary>
        private static string LogPath
        {
            get
            {
                string folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "RennoVexLinkCenter", "log");
                string date = DateTime.Now.ToString("yyyyMMdd");
                // Because the check runs on each access, the folder is recreated if it is removed
                // while the program runs.
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                return Path.Combine(folder, $"FwProcess_{date}.log");
            }
        }

        /// <summary>
        /// 執行程式並等待結束，回傳標準輸出內容。傳回空字串表示失敗。
        /// </summary>
        public static async Task<string> ExecuteProcessAndWaitAsync(string filePath, string args)
        {
            try
            {
                Log($"Execute (wait): {filePath} {args}");
                // Redirecting both streams requires UseShellExecute to be false. The working
                // directory is the executable's own folder, so relative paths the tool uses
                // resolve next to it.
                var psi = new ProcessStartInfo
                {
                    FileName = filePath,
                    Arguments = args,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = Path.GetDirectoryName(filePath)
                };

                // EnableRaisingEvents must be true; without it Exited never fires and the awaited
                // task below never completes.
                using var process = new Process { StartInfo = psi, EnableRaisingEvents = true };
                var tcs = new TaskCompletionSource<string>();
                var outputBuilder = new StringBuilder();

                // Output lines arrive asynchronously on thread-pool threads. A null Data marks the
                // end of the stream and is skipped.
                process.OutputDataReceived += (_, e) =>
                {
                    if (e.Data != null) outputBuilder.AppendLine(e.Data);
                };
                process.ErrorDataReceived += (_, e) =>
                {
                    if (e.Data != null) Log($"stderr: {e.Data}");
                };
                // Exited can be raised before the last asynchronous output lines are delivered, so
                // the handler waits 300 ms before taking a snapshot of the buffer.
                process.Exited += async (_, _) =>
                {
                    await Task.Delay(300);
                    tcs.TrySetResult(outputBuilder.ToString());
                };

                // BeginOutputReadLine and BeginErrorReadLine throw if called before Start, so this
                // order is required.
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // The exit code is never checked here. An empty result can mean a caught failure
                // or a tool that printed nothing, and callers cannot tell the two apart.
                var result = await tcs.Task;
                Log($"Result:\r\n{result}");
                return result;
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing executable thrown from Start, is logged and
                // turned into an empty string.
                Log($"ExecuteProcessAndWaitAsync failed: {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// 執行程式並回傳 ExitCode；失敗傳回 null。
        /// </summary>
        public static async Task<int?> ExecuteAndGetExitCodeAsync(string filePath, string args)
        {
            try
            {
                Log($"Execute (exitcode): {filePath} {args}");
                var psi = new ProcessStartInfo
                {
                    FileName = filePath,
                    Arguments = args,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = Path.GetDirectoryName(filePath)
                };

                // Output is still redirected and drained, here only into the log, so the child
                // cannot stall on a full pipe while the wait below is pending.
                using var process = new Process { StartInfo = psi, EnableRaisingEvents = true };

                process.OutputDataReceived += (_, e) =>
                {
                    if (e.Data != null) Log($"stdout: {e.Data}");
                };
                process.ErrorDataReceived += (_, e) =>
                {
                    if (e.Data != null) Log($"stderr: {e.Data}");
                };

                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Unlike the Exited approach above, WaitForExitAsync also waits for redirected
                // streams to reach end of file, so ExitCode and the logged output are complete
                // without an extra delay.
                await process.WaitForExitAsync();
                Log($"Exit code: {process.ExitCode}");
                return process.ExitCode;
            }
            catch (Exception ex)
            {
                Log($"ExecuteAndGetExitCodeAsync failed: {ex.Message}");
                // Null, rather than any exit code, signals that the program could not be started
                // or waited on.
                return null;
            }
        }

        /// <summary>
        /// 啟動程式但不等待結束
        /// </summary>
        public static Task StartProcessAsync(string filePath, string args)
        {
            try
            {
                Log($"Execute (fire): {filePath} {args}");
                var psi = new ProcessStartInfo
                {
                    FileName = filePath,
                    Arguments = args,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = Path.GetDirectoryName(filePath)
                };

                // There is no using block here: the Process is disposed in its own Exited handler,
                // which depends on EnableRaisingEvents. If the program never exits, the object
                // stays alive.
                var process = new Process { StartInfo = psi, EnableRaisingEvents = true };
                process.Exited += (_, _) =>
                {
                    process.Dispose();
                };
                process.Start();
            }
            catch (Exception ex)
            {
                Log($"StartProcessAsync failed: {ex.Message}");
            }
            // The returned task is already complete. Awaiting it neither waits for the program nor
            // reports a start failure; such a failure is only logged.
            return Task.CompletedTask;
        }

        /// <summary>
        /// 以系統提升權限啟動指定檔案，等待完成並回傳是否成功（ExitCode 為 0）。
        /// 需要使用者在 UAC 提示點「是」。
        /// </summary>
        public static async Task<bool> RunElevatedAndWaitAsync(string filePath, string args)
        {
            try
            {
                Log($"Execute (elevated): {filePath} {args}");
                // The runas verb requires UseShellExecute to be true, so no output can be
                // redirected. A declined UAC prompt surfaces as an exception from Process.Start,
                // which is caught below and returned as false.
                var psi = new ProcessStartInfo
                {
                    FileName = filePath,
                    Arguments = args,
                    UseShellExecute = true,
                    Verb = "runas",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = Path.GetDirectoryName(filePath)
                };

                using var process = Process.Start(psi);
                // Process.Start returns null when the shell starts no new process, for example
                // when it hands the file to one already running.
                if (process == null)
                {
                    Log("RunElevatedAndWaitAsync: process start returned null.");
                    return false;
                }

                await process.WaitForExitAsync();
                Log($"Elevated process exited with code {process.ExitCode}");
                // Success means an exit code of exactly zero; any other code returns false.
                return process.ExitCode == 0;
            }
            catch (Exception ex)
            {
                Log($"RunElevatedAndWaitAsync failed: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 安全刪除檔案（失敗會重試）
        /// </summary>
        public static async Task<bool> SafeDeleteAsync(string filePath)
        {
            // A null or empty path counts as failure, not as nothing to delete.
            if (string.IsNullOrEmpty(filePath)) return false;

            const int maxRetries = 5;
            const int delayMs = 100;

            // Makes up to five attempts, pausing 100 ms after an IOException or
            // UnauthorizedAccessException, which gives a briefly locked file about half a second
            // to be released. A file that is already absent returns true on the first pass.
            for (int i = 0; i < maxRetries; i++)
            {
                try
                {
                    if (File.Exists(filePath))
                        File.Delete(filePath);

                    // The second existence check confirms removal. If the file still exists and no
                    // exception was thrown, the loop retries at once with no delay.
                    if (!File.Exists(filePath))
                        return true;
                }
                catch (IOException)
                {
                    await Task.Delay(delayMs);
                }
                catch (UnauthorizedAccessException)
                {
                    await Task.Delay(delayMs);
                }
            }
            // Reached only after all five attempts fail. Exception types other than the two caught
            // above propagate to the caller.
            return false;
        }

        /// <summary>
        /// 寫入診斷日誌。已註冊 DiagLog callback 時轉發給它；
        /// 未註冊則寫到
        /// %APPDATA%\GTrendLinkCenter\log\FwProcess_yyyyMMdd.log。
        /// </summary>
        public static void Log(string message)
        {
            // A registered callback replaces file output entirely. It receives the raw message
            // without timestamps, and any exception it throws is not caught here.
            if (DiagLog != null)
            {
                DiagLog(message);
                return;
            }

            try
            {
                // Every line of a multi-line message gets the same round-trip timestamp. For
                // example, "a\nb" is written as "[<timestamp>] a" and "[<timestamp>] b" on two
                // lines.
                string timestamp = DateTime.Now.ToString("o");
                string content = string.Join(Environment.NewLine,
                    message.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                           .Select(l => $"[{timestamp}] {l}")) + Environment.NewLine;
                // FileShare.ReadWrite allows other readers and writers while appending. Each call
                // opens and closes the file, so nothing stays open between messages.
                using var fs = new FileStream(LogPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                using var writer = new StreamWriter(fs);
                writer.Write(content);
            }
            catch
            {
                // 日誌失敗不影響主流程
            }
        }
    }
}
