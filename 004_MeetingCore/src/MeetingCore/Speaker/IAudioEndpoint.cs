using System;

namespace MeetingCore.Speaker;

/// <summary>
/// 音訊輸入/輸出端點的最小抽象介面。
/// </summary>
public interface IAudioEndpoint : IDisposable
{
    bool Mute { get; set; }
    /// <summary>
    /// This is a scalar from 0.0 to 1.0, logged as a percentage.
    /// </summary>
    float MasterVolumeLevelScalar { get; }

    /// <summary>Hardware support flags of the endpoint volume, for diagnostics.</summary>
    object HardwareSupport { get; }

    string FriendlyName { get; }
}
