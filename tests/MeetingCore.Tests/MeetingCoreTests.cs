/*
 * Tests the speaker, microphone and meeting-mute helpers by replacing their static hooks: the
 * endpoint provider, the diagnostic log sink, the mute status resolver and the toggle action.
 * These hooks are static and shared by every test, so the assembly turns off parallel test runs to
 * keep one test from replacing another's hooks mid-run. Each test sets its own hooks before
 * calling, then asserts both the endpoint state and the log lines written.
 */
using MeetingCore;
using MeetingCore.Speaker;
using static MeetingCore.MeetingManager;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MeetingCore.Tests;

public class SpeakerAndMicrophoneTests
{
    [Fact]
    public void Speaker_on_off_status_name_and_log()
    {
        // The stub starts unmuted at 25% volume, so turning the speaker off must flip mute and
        // leave the volume unchanged.
        var endpoint = new StubAudioEndpoint("Dock Speakers", mute: false, volume: 0.25f);
        var log = new List<string>();
        SpeakerManager.EndpointProvider = () => endpoint;
        SpeakerManager.DiagLog = log.Add;

        SpeakerManager.SetSpeakerOnOff(false);

        Assert.True(endpoint.Mute);
        Assert.False(SpeakerManager.GetSpeakerStatus());
        Assert.Equal("Dock Speakers", SpeakerManager.GetDeviceName());
        // One call writes exactly one log line, naming the request, the calling method, the
        // device, and mute and volume before and after.
        string line = Assert.Single(log);
        Assert.Contains("request on=False", line);
        Assert.Contains($"caller={nameof(Speaker_on_off_status_name_and_log)}:", line);
        Assert.Contains("device=Dock Speakers", line);
        Assert.Contains("mute False->True", line);
        Assert.Contains($"volume {0.25f:P0}->{0.25f:P0}", line);

        // Log entries append in call order, so this call's line is log[1].
        SpeakerManager.SetSpeakerOnOff(true);
        Assert.True(SpeakerManager.GetSpeakerStatus());
        Assert.Contains("mute True->False", log[1]);

        // The Core Audio monitor needs Windows: here it logs why and does not throw.
        SpeakerManager.StartVolumeMonitor();
        SpeakerManager.StopVolumeMonitor();
        Assert.StartsWith("StartVolumeMonitor", log[2]);
    }

    [Fact]
    public void Microphone_on_off_status_name_and_log()
    {
        var endpoint = new StubAudioEndpoint("Dock Microphone", mute: true, volume: 1f);
        var log = new List<string>();
        MicrophoneManager.EndpointProvider = () => endpoint;
        MicrophoneManager.DiagLog = log.Add;

        // Unmuting a muted microphone counts as turning it on.
        MicrophoneManager.SetMicrophoneOnOff(true);

        Assert.False(endpoint.Mute);
        Assert.True(MicrophoneManager.GetMicrophoneStatus());
        Assert.Equal("Dock Microphone", MicrophoneManager.GetDeviceName());
        Assert.Contains("mute True->False", Assert.Single(log));
    }

    [Fact]
    public void Device_name_is_empty_when_the_provider_fails_while_status_throws()
    {
        SpeakerManager.EndpointProvider = () => throw new InvalidOperationException("no device");
        MicrophoneManager.EndpointProvider = () => throw new InvalidOperationException("no device");
        // GetDeviceName swallows the provider's exception and returns empty, while the status and
        // on/off calls let it propagate.
        Assert.Equal(string.Empty, SpeakerManager.GetDeviceName());
        Assert.Equal(string.Empty, MicrophoneManager.GetDeviceName());
        Assert.Throws<InvalidOperationException>(() => SpeakerManager.GetSpeakerStatus());
        Assert.Throws<InvalidOperationException>(() => MicrophoneManager.SetMicrophoneOnOff(true));
    }
}

public class MeetingMuteRoutingTests
{
    [Fact]
    public void Mute_status_and_toggle_go_through_what_the_caller_set()
    {
        var asked = new List<MeetingApp>();
        // The resolver records each app it is asked about and answers Muted only for Zoom.
        MuteStatusResolver = app => { asked.Add(app); return app == MeetingApp.Zoom ? MuteResult.Muted : MuteResult.Unknown; };
        int toggles = 0;
        // The toggle succeeds only on its first call, so the two results show ToggleMute passes
        // its result straight through.
        ToggleMuteAction = () => ++toggles == 1;

        Assert.Equal(MuteResult.Muted, GetMuteStatus(MeetingApp.Zoom));
        Assert.Equal(MuteResult.Unknown, GetMuteStatus(MeetingApp.Teams));
        Assert.Equal(new List<MeetingApp> { MeetingApp.Zoom, MeetingApp.Teams }, asked);

        Assert.True(ToggleMute());
        Assert.False(ToggleMute());
        Assert.Equal(2, toggles);
    }
}
