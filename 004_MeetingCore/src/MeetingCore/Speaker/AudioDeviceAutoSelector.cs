using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NAudio.CoreAudioApi;

namespace MeetingCore.Speaker;

/// <summary>
/// Auto-switches Windows default audio device
/// to any newly connected AI accessory (e.g. S18 BG01 earphone).
///
/// Detection strategy:
///   Step 1: Walk the active render+capture endpoint list on each call and keep an in-memory ID set.
///   Step 2: For each matching endpoint in current list but not in the ID set → new endpoint → auto-select.
///
/// UUID 比對策略：
///   - 同一實體裝置 disable→enable 後 Windows 產生新的 endpoint ID
///   - 但 USB PID/VID 不變
///   - 以父裝置 ID 中的 PID/VID 作為匹配條件
/// </summary>
public static partial class AudioDeviceAutoSelector
{
    /// <summary>
    /// UI-free diagnostic logger.
    /// </summary>
    public static Action<string>? DiagLog;

    private static void Log(string msg) => DiagLog?.Invoke(msg);

    /// <summary>
    /// Entries are matched as case-insensitive substrings of the parent device ID, so any ID that
    /// contains one of these strings counts as a match.
    /// </summary>
    private static readonly string[] AiAccessoryHardwareIds = new[]
    {
        "VID_00EE&PID_9001",  // S18 BG01 earphone
        "VID_2109&PID_5631",  // S18 BG01 earphone (USB mode)
        "VID_00EE&PID_7000",  // 其他驅動模式可能用的 PID
    };

    /// <summary>
    /// 附件 USB 硬體識別碼 key（DEVPKEY_Device_ParentDeviceId）。
    /// 就算 endpoint ID 隨 enable/disable 改變，
    /// 底層 USB device ID 仍含 VID_xxxx&amp;PID_yyyy。
    /// </summary>
    private static readonly PropertyKey ParentDeviceIdKey =
        new(new Guid("b3f8fa53-0004-438e-9003-51a46e139bfc"), 2);

    /// <summary>
    /// Tracks endpoint IDs already seen in previous polls.
    /// On each poll, any matching endpoint NOT in this set is treated as a newly
    /// arrived device and auto-selected.
    /// </summary>
    private static HashSet<string> _seenEndpointIds = new();

    /// <summary>
    /// Detects endpoints not in the seen set
    /// and auto-selects them if they match an AI accessory hardware pattern.
    /// </summary>
    public static void AutoSelectAiAccessory()
    {
        // Any failure is logged and swallowed. If enumeration throws, the seen set is not
        // replaced and keeps its previous contents.
        try
        {
            // This set replaces the seen set wholesale. An accessory that disappears is dropped
            // from it, and it counts as new again when it reappears.
            var currentIds = new HashSet<string>();
            var newEndpoints = new List<(string Id, DataFlow Flow, string Name)>();

            // On the first call the seen set is empty, so every matching endpoint already
            // connected is switched to.
            using (var enumerator = new MMDeviceEnumerator())
            {
                // Step 1-2: enumerate both render + capture, find UNKNOWN endpoints
                foreach (var device in enumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active))
                {
                    // Each enumerated device is disposed at once. Only its ID, flow and name
                    // strings outlive the loop.
                    using (device)
                    {
                        // Non-matching endpoints never enter the set, so they can never trigger a
                        // switch.
                        if (!IsAiAccessory(device)) continue;

                        currentIds.Add(device.ID);

                        if (!_seenEndpointIds.Contains(device.ID))
                            newEndpoints.Add((device.ID, device.DataFlow, device.FriendlyName));
                    }
                }
            }

            // The set is replaced before switching, so a failed switch is not retried on a later
            // call.
            _seenEndpointIds = currentIds;

            // Step 3: auto-select all new endpoints (usually 1, could be 2 if both
            // Render and Capture appeared in the same poll).
            foreach (var (id, flow, name) in newEndpoints)
            {
                // Render and capture endpoints are each made default separately, one call per new
                // endpoint.
                var ok = SetDefaultEndpoint(id);
                Log($"AutoSelectAiAccessory: {flow} 新出現，切為系統預設 | " +
                    $"device={name} | success={ok}");
            }
        }
        catch (Exception ex)
        {
            Log($"AutoSelectAiAccessory failed: {ex.GetType().Name}: {ex.Message}");
        }
    }

    /// <summary>
    /// Checks whether an endpoint belongs to a known AI accessory (e.g. S18 BG01 earphone)
    /// by reading its DEVPKEY_Device_ParentDeviceId — the USB device ID,
    /// unlike the endpoint ID itself which changes every enable/disable cycle.
    /// </summary>
    private static bool IsAiAccessory(MMDevice device)
    {
        var props = device.Properties;
        // An endpoint without a parent device ID is never treated as an accessory.
        if (!props.Contains(ParentDeviceIdKey))
            return false;

        // A non-string value becomes empty, and an empty ID contains none of the patterns.
        var parentId = props[ParentDeviceIdKey].Value as string ?? string.Empty;
        return AiAccessoryHardwareIds.Any(hwId =>
            parentId.Contains(hwId, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Sets an endpoint as the default audio device for ALL roles (Console + Multimedia + Communications)
    /// and logs every failure. Returns true only if all SetDefaultEndpoint calls reported S_OK.
    /// </summary>
    private static bool SetDefaultEndpoint(string endpointId)
    {
        var policyConfig = (IPolicyConfig)new PolicyConfigClient();
        try
        {
            var allSucceed = true;

            // Each role is set independently, so one failing role does not stop the remaining
            // ones.
            foreach (var role in new[] { Role.Console, Role.Multimedia, Role.Communications })
            {
                var hr = policyConfig.SetDefaultEndpoint(endpointId, role);
                // Any nonzero HRESULT, including non-error success codes, counts as failure here.
                if (hr != 0)
                {
                    allSucceed = false;
                    Log($"SetDefaultEndpoint failed | role={role} | hr=0x{hr:X8}");
                }
            }
            return allSucceed;
        }
        finally
        {
            // The release sits in finally so the COM object is freed even if a call throws.
            Marshal.ReleaseComObject(policyConfig);
        }
    }

    #region Windows audio policy interop

    /// <summary>
    /// The Windows audio policy COM class (CPolicyConfigClient), used through IPolicyConfig.
    /// </summary>
    [ComImport]
    [Guid("870af99c-171d-4f9e-af0d-e63df40c2bc9")]
    private class PolicyConfigClient
    {
    }

    /// <summary>
    /// COM binds these methods by declaration order. Only SetDefaultEndpoint is called, but the
    /// members before it must stay in this order to keep it in its slot.
    /// </summary>
    [ComImport]
    [Guid("f8679f50-850a-41cf-9c72-430f290290c8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IPolicyConfig
    {
        [PreserveSig]
        int GetMixFormat(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            nint format);   // WAVEFORMATEX**

        [PreserveSig]
        int GetDeviceFormat(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            [MarshalAs(UnmanagedType.Bool)] bool useDefault,
            nint format);   // WAVEFORMATEX**

        [PreserveSig]
        int ResetDeviceFormat(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId);

        [PreserveSig]
        int SetDeviceFormat(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            nint endpointFormat,
            nint mixFormat);

        [PreserveSig]
        int GetProcessingPeriod(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            [MarshalAs(UnmanagedType.Bool)] bool useDefault,
            nint defaultPeriod,
            nint minimumPeriod);

        [PreserveSig]
        int SetProcessingPeriod(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            nint period);

        [PreserveSig]
        int GetShareMode(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            nint mode);

        [PreserveSig]
        int SetShareMode(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            nint mode);

        [PreserveSig]
        int GetPropertyValue(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            nint key,
            nint value);

        [PreserveSig]
        int SetPropertyValue(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            nint key,
            nint value);

        [PreserveSig]
        int SetDefaultEndpoint(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            Role role);

        [PreserveSig]
        int SetEndpointVisibility(
            [MarshalAs(UnmanagedType.LPWStr)] string deviceId,
            [MarshalAs(UnmanagedType.Bool)] bool visible);
    }

    #endregion
}
