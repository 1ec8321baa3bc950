/*
 * Picks which meeting app, Teams or Zoom, is active and sends mute queries and toggles to it.
 * DetectActiveMeeting polls only the apps flagged in SelectedAppForDetection and records its pick
 * in LastDetectedApp. The default ToggleMuteAction acts on that recorded app, so detection must
 * run before toggling. GetMuteStatus and ToggleMute call replaceable delegates, so tests can swap
 * out the service calls.
 */
using MeetingCore.teams;
using MeetingCore.zoom;
using System;
using System.Threading.Tasks;

namespace MeetingCore
{
    public static class MeetingManager
    {
        public enum MuteResult
        {
            Unknown,
            Muted,
            Unmuted
        }

        [Flags]
        public enum MeetingApp
        {
            None = 0,
            Zoom = 1,
            Teams = 2,
            All = Zoom | Teams
        }

        /// <summary>
        /// Teams is checked first. When both apps report a meeting, the earlier pick is kept, so
        /// the target does not flip between polls. Example: LastDetectedApp is Zoom and both
        /// detect, so Zoom is returned unchanged; if it was None, Teams wins and is recorded.
        /// </summary>
        public static MeetingApp DetectActiveMeeting()
        {
            bool checkTeams = SelectedAppForDetection.HasFlag(MeetingApp.Teams);
            bool checkZoom = SelectedAppForDetection.HasFlag(MeetingApp.Zoom);

            // The && short-circuits, so the Detect of an app that is not selected is never called.
            bool teamsMeeting = checkTeams && TeamsService.Detect();
            bool zoomMeeting = checkZoom && ZoomService.Detect();

            if (teamsMeeting && zoomMeeting)
            {
                if (LastDetectedApp == MeetingApp.Teams) return MeetingApp.Teams;
                if (LastDetectedApp == MeetingApp.Zoom) return MeetingApp.Zoom;
                LastDetectedApp = MeetingApp.Teams;
                return MeetingApp.Teams;
            }
            if (teamsMeeting)
            {
                LastDetectedApp = MeetingApp.Teams;
                return MeetingApp.Teams;
            }
            if (zoomMeeting)
            {
                LastDetectedApp = MeetingApp.Zoom;
                return MeetingApp.Zoom;
            }
            LastDetectedApp = MeetingApp.None;
            return MeetingApp.None;
        }
        /// <summary>
        /// Shared with ToggleMuteViaServices, which chooses the app to toggle from this field
        /// rather than from a parameter.
        /// </summary>
        public static MeetingApp LastDetectedApp = MeetingApp.None;

        /// <summary>
        /// 使用者選擇要偵測的 App（預設不偵測任何 App）。
        /// </summary>
        public static MeetingApp SelectedAppForDetection { get; set; } = MeetingApp.None;

        /// <summary>
        /// Test-injectable delegate: maps MeetingApp to mute status.
        /// In production, defaults to querying the actual service.
        /// In tests, replace this to isolate pure decision logic.
        /// </summary>
        public static Func<MeetingApp, MuteResult> MuteStatusResolver = ResolveMuteStatusFromServices;

        /// <summary>
        /// Test-injectable delegate for toggle action.
        /// </summary>
        public static Func<bool> ToggleMuteAction = ToggleMuteViaServices;

        private static MuteResult ResolveMuteStatusFromServices(MeetingApp app)
        {
            if (app == MeetingApp.Zoom)
            {
                var status = ZoomService.GetMuteStatus();
                if (status == ZoomService.MuteStatus.Muted) return MuteResult.Muted;
                if (status == ZoomService.MuteStatus.Unmuted) return MuteResult.Unmuted;
            }
            else if (app == MeetingApp.Teams)
            {
                var status = TeamsService.GetMuteStatus();
                // TeamsService reports its state as ZoomService.MuteStatus, so the same
                // comparisons apply to both apps.
                if (status == ZoomService.MuteStatus.Muted) return MuteResult.Muted;
                if (status == ZoomService.MuteStatus.Unmuted) return MuteResult.Unmuted;
            }
            return MuteResult.Unknown;
        }

        private static bool ToggleMuteViaServices()
        {
            if (LastDetectedApp == MeetingApp.Zoom)
            {
                return ZoomService.ToggleMute();
            }
            else if (LastDetectedApp == MeetingApp.Teams)
            {
                // The Teams toggle is asynchronous and is started without being awaited. True here
                // means the toggle was scheduled, not that it succeeded.
                Task.Run(async () => await TeamsService.ToggleMute());
                return true;
            }
            // None, or any other value such as All, toggles nothing.
            return false;
        }

        public static MuteResult GetMuteStatus(MeetingApp app)
            => MuteStatusResolver(app);

        public static bool ToggleMute()
            => ToggleMuteAction();
    }
}
