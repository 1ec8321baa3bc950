/*
 * Reports which named devices are plugged in. It lists USB PnP entries through WMI, extracts their
 * VID/PID pairs, and matches them against each candidate's signatures. A candidate counts as
 * connected when every pair of any one of its signatures is present. Exclusive groups then keep
 * only the first matched name in each group. A timer repeats this scan; each tick compares the
 * resulting name set with the previous one, raises DeviceArrived or DeviceRemoved for the
 * differences, and stores the new set. Two static methods run a single scan without the timer, for
 * example at startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;

namespace FirmwareUpdateCore.Utility
{
    /// <summary>
    /// 一個候選裝置可能以不同的 VID/PID 組合出現在 PnP 列舉中。
    /// 每個 Signature 代表一組必須同時出現在 PnP 列舉中的 VID/PID。
    /// （Record 型別提供自動的內容相等性，方便做去重。）
    /// </summary>
    public record UsbDeviceSignature(params (int Vid, int Pid)[] VidPids);

    /// <summary>
    /// 要監視的裝置候選
    /// - Name: 顯示用名稱（例如 "HUB920R"）
    /// - Signatures: 可能對應此裝置的一組或多組 VID/PID。只要其中一組的
    ///   所有 VID/PID 都同時出現，就算這個裝置「連上」了。
    /// </summary>
    public class UsbDeviceCandidate
    {
        public string Name { get; }
        public IReadOnlyList<UsbDeviceSignature> Signatures { get; }

        /// <summary>單一 Signature 快捷建構子（多數裝置只有一種列舉方式）。</summary>
        public UsbDeviceCandidate(string name, params (int Vid, int Pid)[] vidPids)
            : this(name, new UsbDeviceSignature(vidPids))
        {
        }

        /// <summary>多組 Signature：只要任一組命中即視為此裝置。</summary>
        public UsbDeviceCandidate(string name, params UsbDeviceSignature[] signatures)
        {
            Name = name;
            // Signature order is kept as given and matters: TryResolvePresentVidPidAsync reports
            // the pair from the first signature that matches.
            Signatures = signatures;
        }
    }

    /// <summary>
    /// 列舉中的一個 USB 裝置；PNPDeviceID 就是 VID/PID 的唯一來源
    ///（例如 USB\VID_E57D&amp;PID_6901\...），不需要開啟 COM/USB port。
    /// </summary>
    public record UsbDeviceInfo(string Name, string PNPDeviceID);

    /// <summary>
    /// 以 WMI 列舉所有 USB PnP 裝置並取出 VID/PID，
    /// 比對出哪些候選裝置目前有連上。
    /// 只用列舉，不開啟 port,避免跟韌體工具相互干擾。
    /// </summary>
    public class UsbDeviceWatcher : IDisposable
    {
        // 在 PNPDeviceID 找 VID / PID
        private static readonly Regex VidPidRegex = new Regex(
            @"VID_([0-9A-Fa-f]{4})&PID_([0-9A-Fa-f]{4})",
            RegexOptions.Compiled);

        /// <summary>
        /// Both events are raised on thread-pool threads from the timer, not on a UI thread, so
        /// handlers that touch UI must marshal themselves.
        /// </summary>
        public event Action<string> DeviceArrived;
        public event Action<string> DeviceRemoved;

        private readonly List<UsbDeviceCandidate> _candidates;
        private readonly List<string[]> _exclusiveGroups;
        private readonly System.Timers.Timer _timer;
        /// <summary>
        /// Holds the name set from the last successful tick. It is replaced, not changed in place,
        /// at the end of each tick.
        /// </summary>
        private HashSet<string> _connectedDevices = new();
        /// <summary>
        /// Used only for the diagnostic log of raw VID/PID changes. It starts empty, so the first
        /// scan that finds any USB pair writes a log line.
        /// </summary>
        private HashSet<(int vid, int pid)> _lastPresent = new();
        /// <summary>
        /// Drops ticks that fire while an earlier tick is still awaiting its scan, so slow WMI
        /// queries do not overlap.
        /// </summary>
        private bool _isBusy;

        public UsbDeviceWatcher(
            IEnumerable<UsbDeviceCandidate> candidates,
            double intervalMs = 3000,
            IEnumerable<string[]> exclusiveGroups = null)
        {
            // Candidates are copied into a list here, so later changes to the source sequence are
            // not seen.
            _candidates = candidates.ToList();
            // 未指定互斥群組時為空清單（不做互斥處理）。
            _exclusiveGroups = exclusiveGroups?.ToList() ?? new List<string[]>();
            // The timer is created stopped; nothing is scanned until Start, so subscribers can
            // attach to the events first.
            _timer = new System.Timers.Timer(intervalMs);
            _timer.AutoReset = true;
            _timer.Elapsed += OnTimerElapsed;
        }

        public void Start() => _timer.Start();

        public void Stop() => _timer.Stop();

        // ===== 輪詢偵測 =====
        private async void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_isBusy) return;
            _isBusy = true;
            try
            {
                var present = await Task.Run(() => GetPresentVidPids());
                // A failed scan is no news: the last state stands until the next tick.
                if (present == null) return;
                // Exclusive groups are applied after signature matching. For example, with group
                // [A, B] and both matching, only A is connected. When A disappears, B becomes
                // connected and raises DeviceArrived.
                var connected = ApplyExclusiveGroups(GetConnected(_candidates, present), _exclusiveGroups);

                // 本次新增的裝置
                foreach (var name in connected)
                {
                    // Events fire only on a change from the previous tick. On the first tick every
                    // connected candidate raises DeviceArrived, because the stored set starts
                    // empty.
                    if (!_connectedDevices.Contains(name))
                        DeviceArrived?.Invoke(name);
                }

                // 本次消失的裝置
                foreach (var name in _connectedDevices)
                {
                    // If a handler throws, the rest of the tick is skipped and _connectedDevices
                    // is not replaced, so the same events repeat on the next tick.
                    if (!connected.Contains(name))
                        DeviceRemoved?.Invoke(name);
                }

                // 診斷：VID/PID 清單有變化時記錄到 log（用於查出裝置韌體實際回報的 ID）
                if (!present.SetEquals(_lastPresent))
                {
                    ProcessHelper.Log("USB VID/PID changed, present: " + DescribePresent(present));
                    // Storing the reference is enough, because each scan builds a new set and none
                    // is modified afterwards.
                    _lastPresent = present;
                }

                _connectedDevices = connected;
            }
            catch (Exception ex)
            {
                ProcessHelper.Log($"UsbDeviceWatcher: timer tick failed: {ex.Message}");
            }
            finally
            {
                _isBusy = false;
            }
        }

        public void Dispose()
        {
            // Unhooking stops future ticks. A tick already awaiting its scan can still finish and
            // raise events.
            _timer.Elapsed -= OnTimerElapsed;
            _timer.Dispose();
        }

        /// <summary>
        /// 單次列舉（不啟動輪詢）：回傳目前連線中的候選裝置名稱，供啟動時檢查使用。
        /// </summary>
        public static Task<HashSet<string>> ScanOnceAsync(IEnumerable<UsbDeviceCandidate> candidates, IEnumerable<string[]> exclusiveGroups = null)
        {
            // A failed scan counts as an empty set here, so this startup check reports no devices
            // rather than an error. The polling path instead skips failed scans.
            return Task.Run(() => ApplyExclusiveGroups(GetConnected(candidates, GetPresentVidPids() ?? new()), exclusiveGroups));
        }

        /// <summary>
        /// 單次列舉：檢查指定裝置是否以其中一組列舉方式（Signature）出現。回傳是否連上與命中那組的第一個 VID/PID。
        /// </summary>
        public static async Task<(bool ok, int vid, int pid)> TryResolvePresentVidPidAsync(UsbDeviceCandidate candidate)
        {
            var present = await Task.Run(() => GetPresentVidPids()) ?? new();
            // Signatures are tried in stored order and the first full match wins. For example,
            // with signatures [(V1,P1),(V1,P2)] and [(V2,P1)] where only (V2,P1) is present, the
            // result is (true, V2, P1).
            foreach (var sig in candidate.Signatures)
            {
                // The length check is needed because All over an empty array is true; without it
                // an empty signature would always match.
                if (sig.VidPids.Length > 0 && sig.VidPids.All(vp => present.Contains((vp.Vid, vp.Pid))))
                    return (true, sig.VidPids[0].Vid, sig.VidPids[0].Pid);
            }
            // Also returned when the scan failed, because a null scan is replaced with an empty
            // set above.
            return (false, 0, 0);
        }

        /// <summary>
        /// 候選裝置的命中清單。候選裝置的 Signatures 依「首選順序」排序；
        /// 只要其中一組命中即算此裝置連上。
        /// </summary>
        private static HashSet<string> GetConnected(
            IEnumerable<UsbDeviceCandidate> candidates,
            HashSet<(int vid, int pid)> present)
        {
            var result = new HashSet<string>();
            foreach (var candidate in candidates)
            {
                foreach (var sig in candidate.Signatures)
                {
                    if (sig.VidPids.Length > 0 &&
                        sig.VidPids.All(vp => present.Contains((vp.Vid, vp.Pid))))
                    {
                        result.Add(candidate.Name);
                        // Stops at the first matching signature, since one hit is enough to mark
                        // the candidate connected.
                        break; // 此裝置已確認連上
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 像 KVM 切換一樣的互斥：<paramref name="exclusiveGroups"/> 中同一組的裝置
        /// 若同時命中，只保留清單前面的那一個——避免「兩個當作一個連上」的誤判。
        /// </summary>
        private static HashSet<string> ApplyExclusiveGroups(
            HashSet<string> connected,
            IEnumerable<string[]> exclusiveGroups)
        {
            // A null list leaves the set unchanged. Otherwise the input set itself is modified and
            // returned, not a copy.
            if (exclusiveGroups == null) return connected;

            foreach (var group in exclusiveGroups)
            {
                bool kept = false;
                // Priority comes from each group's array order, not the order candidates were
                // declared. For example, group [X, Y, Z] with Y and Z connected keeps Y and drops
                // Z.
                foreach (var name in group)
                {
                    if (!connected.Contains(name)) continue;

                    if (kept)
                        connected.Remove(name);
                    else
                        kept = true;
                }
            }
            return connected;
        }

        private static string DescribePresent(HashSet<(int vid, int pid)> present)
        {
            // Pairs are sorted by VID and then PID so the same set always logs the same way, each
            // ID as four uppercase hex digits.
            if (present.Count == 0) return "(none)";
            var parts = new List<string>();
            foreach (var p in present.OrderBy(p => p.vid).ThenBy(p => p.pid))
                parts.Add($"VID_{p.vid:X4}&PID_{p.pid:X4}");
            return string.Join(", ", parts);
        }

        private static HashSet<(int vid, int pid)>? GetPresentVidPids()
        {
            var result = new HashSet<(int, int)>();
            try
            {
                // Only entries whose PNPDeviceID begins with USB are returned. A device listed
                // only under another bus prefix is not seen, even if its ID contains a VID and
                // PID.
                using var searcher = new ManagementObjectSearcher(
                    @"root\CIMV2",
                    "SELECT PNPDeviceID FROM Win32_PnPEntity WHERE PNPDeviceID LIKE 'USB%'");
                using var results = searcher.Get();
                foreach (ManagementObject obj in results)
                {
                    // Each ManagementObject wraps a COM object, so each is disposed as soon as it
                    // has been read.
                    using (obj)
                    {
                        string pnp = obj["PNPDeviceID"]?.ToString() ?? "";
                        // Only the first VID/PID pair in an ID is used, and IDs without one are
                        // skipped. Because the result is a set, several entries for one device
                        // that share a pair collapse into one.
                        var m = VidPidRegex.Match(pnp);
                        if (m.Success)
                        {
                            int vid = Convert.ToInt32(m.Groups[1].Value, 16);
                            int pid = Convert.ToInt32(m.Groups[2].Value, 16);
                            result.Add((vid, pid));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessHelper.Log($"UsbDeviceWatcher: scan USB devices failed: {ex.Message}");
                // A partial or empty set would look like every device was removed.
                return null;
            }
            return result;
        }
    }
}
