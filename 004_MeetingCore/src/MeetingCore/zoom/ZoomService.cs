/*
 * Finds the Zoom meeting's mute button through UI Automation and caches it. The button is used for
 * detection, for reading the mute state from its name and for toggling by invoking it.
 * FindMuteButton searches top-level meeting windows for a button whose name contains a Mute
 * keyword and stores the result in _cachedMuteButton, which Detect, GetMuteStatus and ToggleMute
 * all share. Detect clears the cache when no Zoom process exists and revalidates a cached button
 * before trusting it. The static constructor builds the keyword lists through LoadConfig.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Linq;
using System.Threading;
using System.Text;
using System.Text.Json;
using System.Windows.Automation;

namespace MeetingCore.zoom
{
    public static class ZoomService
    {
        /// <summary>
        /// TeamsService also reports its state with this enum.
        /// </summary>
        public enum MuteStatus
        {
            Unknown, Muted, Unmuted
        }

        public static Action<string> DiagLog;
        private static void Log(string msg) => DiagLog?.Invoke(msg);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        private static readonly string[] ZoomClasses = { "ZPToolBarParentWndClass", "ConfMultiTabContentWndClass", "ZPPTMainFrmWndClassEx" };
        private static ZoomConfig _config = new ZoomConfig();
        /// <summary>
        /// Shared cache; null means the next FindMuteButton call searches the automation tree
        /// again.
        /// </summary>
        private static AutomationElement _cachedMuteButton = null;
        public static string ZoomAPPVersion = "";
        /// <summary>
        /// Maps the name of a keyword group to substrings that are matched against button names,
        /// ignoring case.
        /// </summary>
        private class ZoomConfig { public Dictionary<string, List<string>> ButtonKeywords { get; set; } = new Dictionary<string, List<string>>(); }

        static ZoomService()
        {
            LoadConfig();
        }

        private static void LoadConfig()
        {
            try
            {
                // The Mute list holds both mute and unmute wordings, plus the join-audio label, so
                // the button is found in any of its states.
                _config.ButtonKeywords["Mute"] = new List<string> { "加入音訊", "Join audio", "mute", "靜音", "静音", "unmute", "解除靜音", "解除静音" };
                // GetMuteStatus tests this list before the Unmuted list, and "mute audio" is a
                // substring of "unmute audio", so the order matters. Example: the name "Unmute
                // audio" matches "unmute audio" here first and is read as Muted.
                _config.ButtonKeywords["MuteStatus_Muted"] = new List<string> { "unmute audio", "currently muted", "目前已靜音", "当前已静音", "currently muted" };
                _config.ButtonKeywords["MuteStatus_Unmuted"] = new List<string> { "mute audio", "currently unmuted", "目前已解除靜音", "当前已解除静音" };
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Fills the cache and reads the version straight away; both stay null if Zoom is not
        /// running or its module cannot be read.
        /// </summary>
        public static void Initial()
        {
            _cachedMuteButton = FindMuteButton();
            ZoomAPPVersion = GetZoomVersion();
        }

        /// <summary>Test-only: reset cached mute button so Detect() does fresh lookup.</summary>
        internal static void ResetCacheForTesting() => _cachedMuteButton = null;

        public static bool Detect()
        {
            try
            {
                // The process check runs first, so a Zoom that has closed also drops a stale
                // cached element.
                var procs = Process.GetProcessesByName("Zoom");
                if (procs.Length == 0)
                {
                    _cachedMuteButton = null;
                    return false;
                }
                foreach (var p in procs) p.Dispose();

                if (_cachedMuteButton != null)
                {
                    try
                    {
                        // Reading Current.ProcessId throws once the element is gone, and the catch
                        // then clears the cache so that a fresh search follows.
                        if (_cachedMuteButton.Current.ProcessId > 0)
                        {
                            Log($"[Zoom][EXIT] Detect: cache hit");
                            return true;
                        }
                    }
                    catch
                    {
                        Log($"[Zoom] Detect: cache invalid, clearing");
                        _cachedMuteButton = null;
                    }
                }

                Log($"[Zoom] Detect: cache miss, calling FindMuteButton");
                bool result = FindMuteButton() != null;
                Log($"[Zoom][EXIT] Detect: found={result}");
                return result;
            }
            catch (Exception ex)
            {
                Log($"[Zoom][ERROR] Detect: {ex.GetType().Name}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Returns the cached button when one is set; otherwise it scans top-level meeting-class
        /// windows and their descendants. A failed search stores null, so the next call tries
        /// again.
        /// </summary>
        private static AutomationElement FindMuteButton()
        {
            if (_cachedMuteButton != null) return _cachedMuteButton;

            Log($"[Zoom][ENTER] FindMuteButton | tid={Thread.CurrentThread.ManagedThreadId}");
            AutomationElement foundElement = null;
            try
            {
                var root = AutomationElement.RootElement;
                Log($"[Zoom] FindMuteButton: calling root.FindAll for ConfMultiTabContentWndClass");
                // TreeScope.Children of the desktop root limits this query to top-level windows of
                // this class rather than walking the whole desktop.
                var zoomWindows = root.FindAll(TreeScope.Children, new PropertyCondition(AutomationElement.ClassNameProperty, "ConfMultiTabContentWndClass"));
                Log($"[Zoom] FindMuteButton: found {zoomWindows.Count} zoom windows");
                foreach (AutomationElement window in zoomWindows)
                {
                    Log($"[Zoom] FindMuteButton: calling SearchForMuteButton");
                    var btn = SearchForMuteButton(window);
                    if (btn != null)
                    {
                        foundElement = btn;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log($"[Zoom][ERROR] FindMuteButton: {ex.GetType().Name}: {ex.Message}");
            }
            _cachedMuteButton = foundElement;
            Log($"[Zoom][EXIT] FindMuteButton: found={foundElement != null}");
            return foundElement;
        }

        private static bool HasMuteButton(IntPtr hwnd)
        {
            try
            {
                var element = AutomationElement.FromHandle(hwnd);
                if (element == null) return false;
                return SearchForMuteButton(element) != null;
            }
            catch { return false; }
        }

        /// <summary>
        /// Returns the first Button whose name contains any Mute keyword, ignoring case. Buttons
        /// that throw while their name is read are skipped, and any other failure in the search
        /// returns null.
        /// </summary>
        private static AutomationElement SearchForMuteButton(AutomationElement parent)
        {
            try
            {
                // --- FAST PATH: FindAll only the elements we actually want ---
                var condition = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                Log($"[Zoom] SearchForMuteButton: calling parent.FindAll(TreeScope.Descendants)");
                var buttons = parent.FindAll(TreeScope.Descendants, condition);
                Log($"[Zoom] SearchForMuteButton: found {buttons.Count} buttons");
                // A missing keyword group becomes an empty list, so no button matches.
                var muteKeywords = _config.ButtonKeywords.GetValueOrDefault("Mute") ?? new List<string>();
                foreach (AutomationElement btn in buttons)
                {
                    try
                    {
                        var name = btn.Current.Name;
                        if (string.IsNullOrEmpty(name)) continue;
                        // Example: a button named "Unmute audio" matches the keyword "mute" here.
                        if (muteKeywords.Any(k => name.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0))
                        {
                            Log($"[Zoom] SearchForMuteButton: found mute button name='{name}'");
                            return btn;
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                Log($"[Zoom][ERROR] SearchForMuteButton: {ex.GetType().Name}: {ex.Message}");
            }

            return null;
        }

        private static string GetZoomVersion()
        {
            var procs = Process.GetProcessesByName("Zoom");
            try
            {
                foreach (var proc in procs)
                {
                    try
                    {
                        // MainModule can throw for a process that cannot be inspected; the next
                        // process is then tried, and null is returned when no process yields a
                        // version.
                        if (proc.MainModule != null)
                        {
                            return FileVersionInfo.GetVersionInfo(proc.MainModule.FileName).FileVersion;
                        }
                    }
                    catch { }
                }
            }
            catch { }
            finally
            {
                foreach (var p in procs) { try { p.Dispose(); } catch { } }
            }
            return null;
        }

        /// <summary>
        /// Classifies the mute state by the button's current name. Example: "Mute audio, currently
        /// unmuted" contains no Muted keyword but contains "mute audio", so it reads as Unmuted. A
        /// name that matches neither list, or any error, gives Unknown.
        /// </summary>
        public static MuteStatus GetMuteStatus()
        {
            var muteBtn = FindMuteButton();
            if (muteBtn == null) return MuteStatus.Unknown;

            try
            {
                var name = muteBtn.Current.Name.ToLower();
                var muteKeywords = _config.ButtonKeywords.GetValueOrDefault("MuteStatus_Muted") ?? new List<string>();
                var unmuteKeywords = _config.ButtonKeywords.GetValueOrDefault("MuteStatus_Unmuted") ?? new List<string>();

                if (muteKeywords.Any(k => name.Contains(k.ToLower()))) return MuteStatus.Muted;
                if (unmuteKeywords.Any(k => name.Contains(k.ToLower()))) return MuteStatus.Unmuted;
            }
            catch { }

            return MuteStatus.Unknown;
        }

        public static bool ToggleMute()
        {
            var muteBtn = FindMuteButton();
            if (muteBtn == null) return false;

            try
            {
                // A button without the Invoke pattern, or an Invoke that throws, gives false. True
                // means only that Invoke was called.
                if (muteBtn.TryGetCurrentPattern(InvokePattern.Pattern, out object patternObj))
                {
                    ((InvokePattern)patternObj).Invoke();
                    return true;
                }
            }
            catch { }
            return false;
        }
    }
}
