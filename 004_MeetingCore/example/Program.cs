using System;
using MeetingCore;
using MeetingCore.Speaker;

// Does the caller's part for MeetingCore with stand-in audio endpoints:
//   MeetingExample <speaker on|off> <mic on|off> <Zoom|Teams|None> <muted|unmuted|unknown>
// switches the speaker and microphone as asked, then asks MeetingManager for the given app's mute
// status, toggles it and asks again, through the resolvers a caller sets.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 4)
        {
            Console.WriteLine("usage: MeetingExample <speaker on|off> <mic on|off> <Zoom|Teams|None> <muted|unmuted|unknown>");
            return 1;
        }

        var speaker = new StubAudioEndpoint("Speakers (Dock Audio)", mute: true, volume: 0.4f);
        var microphone = new StubAudioEndpoint("Microphone (Dock Audio)", mute: false, volume: 0.8f);
        SpeakerManager.EndpointProvider = () => speaker;
        MicrophoneManager.EndpointProvider = () => microphone;
        SpeakerManager.DiagLog = msg => Console.WriteLine("  [speaker log] " + msg);
        MicrophoneManager.DiagLog = msg => Console.WriteLine("  [mic log] " + msg);

        Console.WriteLine($"Speaker '{SpeakerManager.GetDeviceName()}' on={SpeakerManager.GetSpeakerStatus()}");
        SpeakerManager.SetSpeakerOnOff(args[0] == "on");
        Console.WriteLine($"Speaker '{SpeakerManager.GetDeviceName()}' on={SpeakerManager.GetSpeakerStatus()}");
        SpeakerManager.StartVolumeMonitor();
        SpeakerManager.StopVolumeMonitor();

        Console.WriteLine($"Microphone '{MicrophoneManager.GetDeviceName()}' on={MicrophoneManager.GetMicrophoneStatus()}");
        MicrophoneManager.SetMicrophoneOnOff(args[1] == "on");
        Console.WriteLine($"Microphone '{MicrophoneManager.GetDeviceName()}' on={MicrophoneManager.GetMicrophoneStatus()}");

        var app = (MeetingManager.MeetingApp)Enum.Parse(typeof(MeetingManager.MeetingApp), args[2], true);
        var state = (MeetingManager.MuteResult)Enum.Parse(typeof(MeetingManager.MuteResult), args[3], true);
        // The caller's resolvers: the given app reports the given state, any other app Unknown;
        // a toggle flips a known state and fails on an unknown one.
        MeetingManager.MuteStatusResolver = a => a == app && a != MeetingManager.MeetingApp.None ? state : MeetingManager.MuteResult.Unknown;
        MeetingManager.ToggleMuteAction = () =>
        {
            if (state == MeetingManager.MuteResult.Unknown) return false;
            state = state == MeetingManager.MuteResult.Muted ? MeetingManager.MuteResult.Unmuted : MeetingManager.MuteResult.Muted;
            return true;
        };
        Console.WriteLine($"Meeting {app}: mute status {MeetingManager.GetMuteStatus(app)}");
        Console.WriteLine($"Meeting {app}: toggle -> {MeetingManager.ToggleMute()}");
        Console.WriteLine($"Meeting {app}: mute status {MeetingManager.GetMuteStatus(app)}");
        return 0;
    }
}
