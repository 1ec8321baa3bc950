/*
 * Detects a Teams meeting, reports its mute state and toggles mute along one of two paths chosen
 * by UseThirdPartyApi: a UI Automation helper (the current setting) or a local WebSocket
 * connection. On the WebSocket path, Detect starts ConnectToTeamsAsync in the background once a
 * Teams window exists. The connection starts ReceiveLoopAsync, whose HandleMessage updates the
 * shared _isMuted and _isConnected flags and saves pairing tokens to a JSON file beside the
 * executable. GetMuteStatus and ToggleMute only read those flags or the helper's state, so they
 * return Unknown or false until a meeting has been found.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

using TeamsAutoLogger;

namespace MeetingCore.teams
{
    public static class TeamsService
    {
        /// <summary>
        /// Optional sink for diagnostic text; when it is unset, Log discards the message.
        /// </summary>
        public static Action<string> DiagLog;
        private static void Log(string msg) => DiagLog?.Invoke(msg);
        // true  = 使用第三方 WebSocket API (ms-teams.exe, port 8124)
        // false = 使用本地 UIAutomation (TeamsAutoLogger)
        private static readonly bool UseThirdPartyApi = false;

        /// <summary>
        /// One helper serves the whole process, and it keeps the found microphone element between
        /// calls.
        /// </summary>
        private static readonly TeamsAutomationHelper _automation = new TeamsAutomationHelper();

        // Third-party API state
        private static ClientWebSocket _ws;
        /// <summary>
        /// Loaded from the token file by the static constructor and replaced by SaveToken. When
        /// present it is appended to the connection URL; when absent, ConnectToTeamsAsync requests
        /// pairing instead.
        /// </summary>
        private static string _token = null;
        private static bool _isMuted = false;
        /// <summary>
        /// Set by HandleMessage from the isInMeeting field and cleared when the receive loop ends
        /// or connecting fails, so it means "in a meeting", not merely "socket open".
        /// </summary>
        private static bool _isConnected = false;
        /// <summary>
        /// Prevents a second connection attempt while one is in progress; it is reset in
        /// ConnectToTeamsAsync's finally block.
        /// </summary>
        private static bool _isConnecting = false;
        private static readonly string TokenFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "teams_token.json");

        static TeamsService()
        {
            LoadToken();
        }

        /// <summary>
        /// A missing or unreadable file, or JSON with no token property, leaves _token unchanged
        /// (null at startup), because every error is swallowed.
        /// </summary>
        private static void LoadToken()
        {
            try
            {
                if (File.Exists(TokenFilePath))
                {
                    var json = File.ReadAllText(TokenFilePath);
                    using var doc = JsonDocument.Parse(json);
                    if (doc.RootElement.TryGetProperty("token", out var tokenProp))
                    {
                        _token = tokenProp.GetString();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// _token is updated before the write, so a failed write still keeps the new token in
        /// memory for this run.
        /// </summary>
        private static void SaveToken(string token)
        {
            _token = token;
            try
            {
                var json = JsonSerializer.Serialize(new { token = _token });
                File.WriteAllText(TokenFilePath, json);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// First returns true on an existing positive state. Otherwise it requires a Teams process
        /// with a main window, and that same check gates starting a WebSocket connection or
        /// refreshing the automation helper.
        /// </summary>
        public static bool Detect()
        {
            if (UseThirdPartyApi)
            {
                if (_isConnected && _ws != null) return true;
            }
            else
            {
                // A held element is revalidated by RefreshState, which drops it if the element has
                // disappeared, so a meeting that has closed is not reported.
                if (_automation.IsMeetingOpen)
                {
                    _automation.RefreshState();
                    if (_automation.IsMeetingOpen) return true;
                }
            }

            // Minimal fallback detection if no meeting is detected
            bool appRunning = false;
            Process[] newTeams = null, classicTeams = null;
            try
            {
                // The newer process name is tried first; the classic name is queried only when no
                // process with the newer name is found.
                newTeams = Process.GetProcessesByName("ms-teams");
                if (newTeams.Length == 0)
                    classicTeams = Process.GetProcessesByName("Teams");
                
                var procs = (newTeams?.Length > 0 ? newTeams : classicTeams);
                
                if (procs != null && procs.Length > 0)
                {
                    foreach (var p in procs)
                    {
                        // Reading MainWindowHandle can throw for a process that is exiting, and
                        // such processes are skipped. Only a process with a non-zero main window
                        // handle counts as running.
                        try { if (p.MainWindowHandle != IntPtr.Zero) { appRunning = true; break; } } catch { }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // Every Process object from both queries is disposed, even if the loop broke early
                // or an exception was thrown.
                if (newTeams != null) foreach (var p in newTeams) { try { p.Dispose(); } catch { } }
                if (classicTeams != null) foreach (var p in classicTeams) { try { p.Dispose(); } catch { } }
            }

            if (UseThirdPartyApi)
            {
                if (appRunning && !_isConnected && !_isConnecting)
                {
                    // The connection is started without awaiting, so this call returns false. A
                    // later Detect sees _isConnected once the server reports the meeting.
                    Task.Run(ConnectToTeamsAsync);
                }
                return appRunning && _isConnected;
            }
            else
            {
                if (appRunning && !_automation.IsMeetingOpen)
                {
                    // RefreshState only starts a background search and returns at once, so the
                    // check below may still see no meeting; a later call picks up the found
                    // element.
                    _automation.RefreshState();
                }
                return appRunning && _automation.IsMeetingOpen;
            }
        }

        public static zoom.ZoomService.MuteStatus GetMuteStatus()
        {
            if (UseThirdPartyApi)
            {
                if (!_isConnected) return zoom.ZoomService.MuteStatus.Unknown;
                return _isMuted ? zoom.ZoomService.MuteStatus.Muted : zoom.ZoomService.MuteStatus.Unmuted;
            }
            else
            {
                if (!_automation.IsMeetingOpen) return zoom.ZoomService.MuteStatus.Unknown;
                return _automation.IsMuteOn ? zoom.ZoomService.MuteStatus.Muted : zoom.ZoomService.MuteStatus.Unmuted;
            }
        }

        public static async Task<bool> ToggleMute()
        {
            if (UseThirdPartyApi)
            {
                if (!_isConnected) return false;
                // True means the command was sent, not that the mute state changed; _isMuted is
                // updated only when the server's meetingUpdate arrives.
                return await SendCommandAsync("toggle-mute");
            }
            else
            {
                if (!_automation.IsMeetingOpen) return false;
                return _automation.ToggleMute();
            }
        }

        private static async Task ConnectToTeamsAsync()
        {
            // Both the flags and the socket state are checked, so an overlapping call, or a socket
            // still open from an earlier attempt, does not start another connection.
            if (_isConnected || _isConnecting) return;
            if (_ws != null && (_ws.State == WebSocketState.Open || _ws.State == WebSocketState.Connecting)) return;

            _isConnecting = true;
            Log($"[Teams][ENTER] ConnectToTeamsAsync | tid={Thread.CurrentThread.ManagedThreadId} | tname={Thread.CurrentThread.Name ?? "?"}");
            try
            {
                // Any earlier socket is disposed and replaced, because a ClientWebSocket cannot
                // connect a second time.
                _ws?.Dispose();
                _ws = new ClientWebSocket();

                // The query string identifies the client and protocol version; the stored token,
                // if any, is escaped and appended.
                string url = "ws://localhost:8124/?protocol-version=2.0.0&manufacturer=RennoVex&device=PC&app=DralaNo&app-version=1.0.0";
                if (!string.IsNullOrEmpty(_token))
                {
                    url += $"&token={Uri.EscapeDataString(_token)}";
                }

                // The five-second limit applies only to ConnectAsync; the receive loop runs
                // without a timeout.
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    Log($"[Teams] Connecting to {url.Split('?')[0]}...");
                    await _ws.ConnectAsync(new Uri(url), cts.Token);
                    Log($"[Teams] WebSocket connected, state={_ws.State}");

                    // Start receiving loop
                    _ = Task.Run(ReceiveLoopAsync);

                    // If no token, request pairing
                    if (string.IsNullOrEmpty(_token))
                    {
                        // Pairing is requested only when no token is stored; the token in the
                        // reply is saved by HandleMessage through tokenRefresh.
                        await SendCommandAsync("pair");
                    }
                }
            }
            catch (Exception ex)
            {
                Log($"[Teams][ERROR] ConnectToTeamsAsync FAILED: {ex.GetType().Name}: {ex.Message}");
                _isConnected = false;
            }
            finally
            {
                _isConnecting = false;
                Log($"[Teams][EXIT] ConnectToTeamsAsync");
            }
        }

        /// <summary>
        /// Sends nothing and returns false unless the socket is open, and any send failure also
        /// returns false instead of throwing. Every command carries requestId 1.
        /// </summary>
        private static async Task<bool> SendCommandAsync(string action)
        {
            if (_ws == null || _ws.State != WebSocketState.Open) return false;
            try
            {
                var cmd = new { action = action, requestId = 1 };
                var json = JsonSerializer.Serialize(cmd);
                var bytes = Encoding.UTF8.GetBytes(json);
                await _ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Runs until the socket leaves the Open state, a Close frame arrives, or ReceiveAsync
        /// throws. On exit it clears _isConnected, so the next Detect tries to reconnect.
        /// </summary>
        private static async Task ReceiveLoopAsync()
        {
            Log($"[Teams][ENTER] ReceiveLoopAsync | tid={Thread.CurrentThread.ManagedThreadId}");
            var buffer = new byte[8192];
            try
            {
                while (_ws != null && _ws.State == WebSocketState.Open)
                {
                    // Each received chunk, up to the size of the 8192-byte buffer, is decoded and
                    // handled as one message.
                    var result = await _ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close) break;

                    Log($"[Teams] ReceiveLoopAsync received {result.Count} bytes");
                    var message = Encoding.UTF8.GetString(buffer, 0, result.Count);
                    HandleMessage(message);
                }
            }
            catch (Exception ex)
            {
                Log($"[Teams][ERROR] ReceiveLoopAsync: {ex.GetType().Name}: {ex.Message}");
            }
            finally
            {
                _isConnected = false;
                Log($"[Teams][EXIT] ReceiveLoopAsync");
            }
        }

        /// <summary>
        /// Any parse error or unexpected property type stops processing at that point without
        /// raising an exception.
        /// </summary>
        private static void HandleMessage(string json)
        {
            try
            {
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;

                if (root.TryGetProperty("tokenRefresh", out var refreshProp))
                {
                    var token = refreshProp.GetString() ?? "";
                    if (!string.IsNullOrEmpty(token))
                    {
                        // The new token is saved, and the current state is requested at once, so
                        // the flags reflect the meeting without waiting for it to change.
                        SaveToken(token);
                        _ = SendCommandAsync("query-state");
                    }
                }

                if (root.TryGetProperty("meetingUpdate", out var updateProp))
                {
                    if (updateProp.TryGetProperty("meetingState", out var stateProp))
                    {
                        if (stateProp.TryGetProperty("isMuted", out var mutedProp))
                        {
                            _isMuted = mutedProp.GetBoolean();
                        }
                        if (stateProp.TryGetProperty("isInMeeting", out var inMeetingProp))
                        {
                            // isInMeeting drives _isConnected, which Detect, GetMuteStatus and
                            // ToggleMute all treat as the meeting-active flag.
                            _isConnected = inMeetingProp.GetBoolean();
                        }
                    }
                    else
                    {
                        // A meetingUpdate that has no meetingState, arriving while not in a
                        // meeting, triggers a new pairing request.
                        if (!_isConnected)
                        {
                            _ = SendCommandAsync("pair");
                        }
                    }
                }
            }
            catch { }
        }

        public static void DeleteToken()
        {
            // Only the file is removed; _token stays set in memory until a new token is saved or
            // the process restarts.
            File.Delete(TokenFilePath);
        }

        public static void SendPair()
        {
            // Not awaited; if the socket is not open, the command is silently not sent.
            _ = SendCommandAsync("pair");
        }
    }
}
