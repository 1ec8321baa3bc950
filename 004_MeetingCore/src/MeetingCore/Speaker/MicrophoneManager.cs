/*
 * Mutes or unmutes the Windows default capture endpoint (Multimedia role) and reports its mute
 * state and name. Each public call gets a fresh IAudioEndpoint from the replaceable
 * EndpointProvider and disposes it when the call ends, so no device is held between calls.
 * RealAudioEndpoint wraps an NAudio MMDevice and passes each member through to its
 * AudioEndpointVolume, while tests can swap in a fake endpoint.
 */
using System;
using System.Runtime.CompilerServices;
using NAudio.CoreAudioApi;

namespace MeetingCore.Speaker;

internal sealed class RealAudioEndpoint : IAudioEndpoint
{
    private readonly MMDevice _device;
    /// <summary>
    /// The wrapper takes ownership of the device: disposing the wrapper disposes the MMDevice.
    /// </summary>
    public RealAudioEndpoint(MMDevice device) => _device = device;
    public bool Mute { get => _device.AudioEndpointVolume.Mute; set => _device.AudioEndpointVolume.Mute = value; }
    public float MasterVolumeLevelScalar => _device.AudioEndpointVolume.MasterVolumeLevelScalar;
    public object HardwareSupport => _device.AudioEndpointVolume.HardwareSupport;
    public string FriendlyName => _device.FriendlyName;
    public void Dispose() => _device.Dispose();
}

public static class MicrophoneManager
{
    /// <summary>
    /// UI-free diagnostic logger.
    /// </summary>
    public static Action<string>? DiagLog;

    private static void Log(string msg) => DiagLog?.Invoke(msg);

    private static MMDevice GetDefaultDevice()
    {
        // Only the enumerator is disposed on return; the returned device belongs to the caller.
        using var enumerator = new MMDeviceEnumerator();
        return enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
    }

    public static void SetMicrophoneOnOff(bool _on, [CallerMemberName] string caller = "", [CallerLineNumber] int line = 0)
    {
        using var device = EndpointProvider();
        var hwMute  = device.Mute;
        var hwVol   = device.MasterVolumeLevelScalar;
        // Mute is the inverse of the request, so on=true writes Mute=false; the log re-reads mute
        // and volume afterwards to show whether the device took the change.
        device.Mute = !_on;

        Log($"SetMicrophoneOnOff: request on={_on} | caller={caller}:{line} | device={device.FriendlyName} | hwSupport={device.HardwareSupport} | mute {hwMute}->{device.Mute} | volume {hwVol:P0}->{device.MasterVolumeLevelScalar:P0}");
    }

    public static bool GetMicrophoneStatus()
    {
        using var device = EndpointProvider();
        // Returns true when unmuted; provider exceptions propagate here, unlike GetDeviceName.
        return !device.Mute;
    }

    /// <summary>
    /// 取得目前麥克風裝置名稱，headset 不在線時回傳空字串。
    /// </summary>
    public static string GetDeviceName()
    {
        // Any failure, including having no default capture device, yields an empty string.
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
}
