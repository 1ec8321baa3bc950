// Stand-in for a Windows audio endpoint (a device, reached on Windows through NAudio's Core Audio
// COM classes, which do not exist here). It keeps its own mute state, volume scalar, friendly name
// and hardware support flags, and plugs in through the code's own seams
// SpeakerManager.EndpointProvider and MicrophoneManager.EndpointProvider.
using NAudio.CoreAudioApi;

namespace MeetingCore.Speaker;

public sealed class StubAudioEndpoint : IAudioEndpoint
{
    public StubAudioEndpoint(string friendlyName, bool mute = false, float volume = 0.5f)
    {
        FriendlyName = friendlyName;
        Mute = mute;
        MasterVolumeLevelScalar = volume;
    }

    public bool Mute { get; set; }
    public float MasterVolumeLevelScalar { get; set; }
    public object HardwareSupport { get; set; } = EEndpointHardwareSupport.Volume | EEndpointHardwareSupport.Mute;
    public string FriendlyName { get; set; }

    /// <summary>
    /// The endpoint stands for the device itself, so a caller's using block leaves its state.
    /// </summary>
    public void Dispose() { }
}
