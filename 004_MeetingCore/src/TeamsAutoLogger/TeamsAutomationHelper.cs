/*
 * Tracks the Teams meeting microphone button through UI Automation and uses it to report meeting
 * presence, mute state and the Teams version, and to toggle mute. RefreshState either revalidates
 * the element it holds or, when it holds none, starts a background search. A meeting counts as
 * open exactly while an element is held. The version is read once per meeting and reset to its
 * initial placeholder when the element is lost.
 */
using System;
using System.Diagnostics;
using System.Windows.Automation;
using System.Threading.Tasks;

namespace TeamsAutoLogger
{
    public class TeamsAutomationHelper
    {
        /// <summary>
        /// Null means no meeting. It is set only by the background search and cleared when the
        /// element is no longer available.
        /// </summary>
        private AutomationElement _muteElement;
        /// <summary>
        /// Prevents overlapping searches: a RefreshState made during a search returns without
        /// starting another one.
        /// </summary>
        private bool _isSearching;

        public string TeamsVersion { get; private set; } = "尚未讀取";
        
        public bool IsMeetingOpen => _muteElement != null;
        public bool IsMuteOn => CheckIfMute();

        public void RefreshState()
        {
            if (_muteElement != null)
            {
                try
                {
                    // Check if element is still valid
                    var _ = _muteElement.Current.Name;
                    
                    // 如果版本還沒讀取到，趁機在會議中讀取
                    if (TeamsVersion == "尚未讀取")
                    {
                        TeamsVersion = GetTeamsVersion();
                    }
                }
                catch (ElementNotAvailableException)
                {
                    _muteElement = null;
                    TeamsVersion = "尚未讀取";
                }
            }
            else
            {
                TeamsVersion = "尚未讀取"; // 會議結束，重置狀態
                // The search method is async void and returns at once, so IsMeetingOpen stays
                // false until the search finishes and a later call sees the element.
                SearchForMuteButtonAsync();
            }
        }

        public bool ToggleMute()
        {
            if (_muteElement != null)
            {
                try
                {
                    if (_muteElement.TryGetCurrentPattern(InvokePattern.Pattern, out object patternObj))
                    {
                        ((InvokePattern)patternObj).Invoke();
                        return true;
                    }
                }
                catch (Exception)
                {
                    // Invoke can fail if the button state changed (race condition)
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for the element whose AutomationId is microphone-button. It checks TeamsWebView
        /// top-level windows first, then the whole desktop tree; a null result means no meeting.
        /// </summary>
        private async void SearchForMuteButtonAsync()
        {
            if (_isSearching) return;
            _isSearching = true;

            try
            {
                var foundElement = await Task.Run(() =>
                {
                    var condition = new PropertyCondition(AutomationElement.AutomationIdProperty, "microphone-button");
                    
                    // Also look for PWA wrapper if present
                    var appCondition = new PropertyCondition(AutomationElement.ClassNameProperty, "TeamsWebView");
                    var apps = AutomationElement.RootElement.FindAll(TreeScope.Children, appCondition);
                    if (apps.Count > 0)
                    {
                        foreach (AutomationElement app in apps)
                        {
                            try
                            {
                                var el = app.FindFirst(TreeScope.Descendants, condition);
                                if (el != null) return el;
                            }
                            catch (Exception) { }
                        }
                    }
                    // The fallback searches every descendant of the desktop; it runs on the thread
                    // pool so that the caller of RefreshState is not blocked.
                    return AutomationElement.RootElement.FindFirst(TreeScope.Descendants, condition);
                });

                _muteElement = foundElement;
            }
            catch (Exception)
            {
                _muteElement = null;
            }
            finally
            {
                _isSearching = false;
            }
        }

        private bool CheckIfMute()
        {
            if (_muteElement != null)
            {
                try
                {
                    var name = _muteElement.Current.Name;
                    if (string.IsNullOrEmpty(name)) return false;
                    // Only these exact labels count as muted: the button offers to unmute, so the
                    // microphone is currently off. Any other label reads as not muted.
                    return name == "取消麥克風靜音" || name == "取消麦克风静音" || name == "Unmute mic";
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        private string GetTeamsVersion()
        {
            // Returned when no element is held, so the process id is unavailable.
            if (_muteElement == null) return "未知";
            try
            {
                var info = _muteElement.Current;
                // The element's process id locates the executable, whose file version is returned.
                // Any failure returns a fixed restricted-access message instead of throwing.
                using var process = Process.GetProcessById(info.ProcessId);
                
                // 取得執行檔路徑與版本
                // 注意：如果是 UWP 版，這裡會因為權限不足而拋出例外導致讀取失敗，所以要包起來
                return FileVersionInfo.GetVersionInfo(process.MainModule.FileName).FileVersion;
            }
            catch (Exception)
            {
                return "讀取受限 (權限不足或 UWP 架構)";
            }
        }
    }
}
