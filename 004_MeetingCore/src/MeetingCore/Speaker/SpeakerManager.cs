/*
 * Mutes or unmutes the Windows default render endpoint (Multimedia role) and reports its state and
 * name, using the same per-call EndpointProvider pattern as the microphone side. A separate volume
 * monitor keeps an enumerator and the default render device in static fields so the
 * OnVolumeNotification subscription stays alive, logging each volume or mute change.
 * StartVolumeMonitor always calls StopVolumeMonitor first, so repeated starts leave a single
 * subscription, bound to whichever device was the default at start time.
 */
using System;
using System.Runtime.CompilerServices;
using NAudio.CoreAudioApi;

namespace MeetingCore.Speaker;

public static class SpeakerManager
{
    /// <summary>
    /// UI-free diagnostic logger.
    /// </summary>
    public static Action<string>? DiagLog;

    private static void Log(string msg) => DiagLog?.Invoke(msg);

    private static MMDevice GetDefaultDevice()
    {
        using var enumerator = new MMDeviceEnumerator();
        return enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
    }

    public static void SetSpeakerOnOff(bool _on, [CallerMemberName] string caller = "", [CallerLineNumber] int line = 0)
    {
        using var device = EndpointProvider();
        var hwMute  = device.Mute;
        var hwVol   = device.MasterVolumeLevelScalar;
        // on=false writes Mute=true; the before and after values in the log come from reading the
        // endpoint on each side of this write.
        device.Mute = !_on;

        Log($"SetSpeakerOnOff: request on={_on} | caller={caller}:{line} | device={device.FriendlyName} | hwSupport={device.HardwareSupport} | mute {hwMute}->{device.Mute} | volume {hwVol:P0}->{device.MasterVolumeLevelScalar:P0}");
    }

    /// <summary>
    /// True means unmuted; exceptions from the provider are not caught here.
    /// </summary>
    public static bool GetSpeakerStatus()
    {
        using var device = EndpointProvider();
        return !device.Mute;
    }

    /// <summary>
    /// 取得目前讀speaker裝置名稱，headset 不在線時回傳空字串。
    /// </summary>
    public static string GetDeviceName()
    {
        // Returns an empty string on any failure, e.g. no default render device.
        try
        {
            using var device = EndpointProvider();
            return device.FriendlyName;
        }
        catch
        {
            return string.Empty;
        }
    }

    // 供測試替換的可注入式端點提供者（預設為真實系統行為）
    public static Func<IAudioEndpoint> EndpointProvider = () => new RealAudioEndpoint(GetDefaultDevice());

    #region COM 音量通知監聽

    /// <summary>
    /// 訂閱預設播放裝置的 AudioEndpointVolume.OnVolumeNotification，
    /// 當系統音量/靜音變更時觸發，寫入 log 做 COM crash 前後定位。
    /// </summary>
    private static MMDeviceEnumerator? _monitorEnumerator;
    /// <summary>
    /// Non-null only while a monitor is running; StopVolumeMonitor uses it to unsubscribe before
    /// disposing.
    /// </summary>
    private static MMDevice? _monitorDevice;

    /// <summary>
    /// 啟動音量變更監聽。需持久停留（不用 using），否則 COM callback 會失效。
    /// </summary>
    public static void StartVolumeMonitor()
    {
        // Tears down any earlier monitor so handlers do not pile up across repeated starts.
        StopVolumeMonitor();
        try
        {
            _monitorEnumerator = new MMDeviceEnumerator();
            // If this throws, the catch logs it and the fields keep whatever was assigned so far,
            // which the next Stop call releases.
            _monitorDevice = _monitorEnumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
            _monitorDevice.AudioEndpointVolume.OnVolumeNotification += OnVolumeNotification;
            Log($"StartVolumeMonitor: device={_monitorDevice.FriendlyName} | " +
                $"mute={_monitorDevice.AudioEndpointVolume.Mute} | " +
                $"volume={_monitorDevice.AudioEndpointVolume.MasterVolumeLevelScalar:P0}");
        }
        catch (Exception ex)
        {
            Log($"StartVolumeMonitor failed: {ex.Message}");
        }
    }

    /// <summary>
    /// 停止監聽。
    /// </summary>
    public static void StopVolumeMonitor()
    {
        try
        {
            if (_monitorDevice != null)
            {
                // Unsubscribes before Dispose so the callback is detached while the device is
                // still usable.
                _monitorDevice.AudioEndpointVolume.OnVolumeNotification -= OnVolumeNotification;
                _monitorDevice.Dispose();
                _monitorDevice = null;
            }
            // The enumerator is released even when no device was obtained, e.g. after a failed
            // start.
            _monitorEnumerator?.Dispose();
            _monitorEnumerator = null;
        }
        catch
        {
            // best-effort
        }
    }

    /// <summary>
    /// 音量通知 callback。結構化 log 做 COM crash 定位。
    /// </summary>
    private static void OnVolumeNotification(AudioVolumeNotificationData data)
    {
        // Runs on the notification callback, so it only formats the event data and forwards it to
        // DiagLog.
        Log($"VolumeChanged: mute={data.Muted} | " +
            $"volume={data.MasterVolume:P0} | " +
            $"channels={data.Channels} | " +
            $"eventContext={data.EventContext}");
    }

    #endregion
}
