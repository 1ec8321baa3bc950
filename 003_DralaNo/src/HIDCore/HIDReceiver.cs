/*
 * Static bridge from USBHIDManager's events to one UserControl_DeviceButtonDefine page. Attach
 * stores the page and subscribes, and Detach unsubscribes and clears it. A connect clears the page
 * and starts a sync with a forced capacity refresh; a disconnect only clears it. Replies are
 * decoded from hex and routed by command to page updates, and a capacity reply starts another
 * sync. DeviceDataReceived_Notification is not subscribed here.
 */
using DralaNo.UserControls;

namespace DralaNo.HIDCore;

/// <summary>
/// Hands the device's replies to the button-definition page: connect and disconnect, the capacity
/// (0x81 field 4), button definitions (0x86) and set results (0x85).
/// </summary>
public static class HIDReceiver
{
    private static UserControl_DeviceButtonDefine? _page;

    public static void Attach(UserControl_DeviceButtonDefine page)
    {
        // Unsubscribing first means a second Attach does not add the handlers twice.
        Detach();
        _page = page;
        USBHIDManager.DeviceConnected += OnConnected;
        USBHIDManager.DeviceDisconnected += OnDisconnected;
        USBHIDManager.DeviceDataReceived += OnDataReceived;
    }

    public static void Detach()
    {
        USBHIDManager.DeviceConnected -= OnConnected;
        USBHIDManager.DeviceDisconnected -= OnDisconnected;
        USBHIDManager.DeviceDataReceived -= OnDataReceived;
        _page = null;
    }

    private static void OnConnected(string msg)
    {
        _page?.ClearDeviceData();
        Sync(forceRefreshCapacity: true);
    }

    private static void OnDisconnected(string msg) => _page?.ClearDeviceData();

    /// <summary>
    /// SyncFromDevice runs on the page's thread, after what that thread is doing now, so a sync
    /// that is finishing is not mistaken for one still running.
    /// </summary>
    private static void Sync(bool forceRefreshCapacity = false)
    {
        // Reading _page once into a local keeps a concurrent Detach from nulling it between the
        // check and the call.
        var page = _page;
        if (page == null) return;
        // Without a window handle, the sync runs on the calling thread. The returned Task is
        // discarded either way.
        if (page.IsHandleCreated) page.BeginInvoke(new Action(() => _ = page.SyncFromDevice(forceRefreshCapacity)));
        else _ = page.SyncFromDevice(forceRefreshCapacity);
    }

    private static void OnDataReceived(string hex)
    {
        var page = _page;
        if (page == null) return;
        byte[] b;
        try { b = HIDManager.HexToBytes(hex); }
        catch (Exception) { return; }
        // Every case reads b[3], and the set-result case checks no count, so four bytes are
        // required up front.
        if (b.Length < 4) return;
        int count = Math.Min(b[2], b.Length - 3);

        switch ((HIDCommand)b[1])
        {
            case HIDCommand.RespGetDeviceInfo when b[3] == (byte)DataType.DeviceButtonDefine && count >= 2:
                var buttons = new List<DeviceButton>();
                // Stops at b[4] controls or at the end of the declared data, whichever comes
                // first. Type 0x02 gets the suffix "_KNOB" and anything else "_BTN", so 03 02 0F
                // becomes "3_KNOB" with mask 0x0F.
                for (int i = 5; i + 2 < 3 + count && buttons.Count < b[4]; i += 3)
                    buttons.Add(new DeviceButton($"{b[i]}_{(b[i + 1] == 0x02 ? "KNOB" : "BTN")}", b[i + 2]));
                DiagnosticLogger.Log($"HIDReceiver: capacity [{string.Join(", ", buttons.Select(x => $"{x.Id}/0x{x.CapabilityMask:X2}"))}]", LogArea.HID);
                page.UpdateDeviceButtons(buttons);
                // Follows up with a sync that does not force another capacity read.
                Sync();
                break;

            // Only a single 0xFF byte counts as unsupported. Any other one-byte reply matches
            // neither definition case and is ignored.
            case HIDCommand.RespGetButtonDefinition when count == 1 && b[3] == 0xFF:
                page.NotifyButtonDefineUnsupported();
                break;

            case HIDCommand.RespGetButtonDefinition when count >= 3:
                string hotKey = HIDManager.DecodeHotKey(b, 6, count - 3);
                DiagnosticLogger.Log($"HIDReceiver: definition ID={b[3]}, Trigger={(DeviceEventTrigger)b[4]}, Function={(DeviceActionValue)b[5]}, HotKey=\"{hotKey}\"", LogArea.HID);
                page.UpdateButtonAction(b[3], (DeviceEventTrigger)b[4], (DeviceActionValue)b[5], hotKey);
                break;

            // Only 0 counts as success; any other result byte reports a failed write.
            case HIDCommand.RespSetButtonDefinition:
                DiagnosticLogger.Log($"HIDReceiver: set result 0x{b[3]:X2}", LogArea.HID);
                if (b[3] == 0) page.NotifyWriteSucceeded();
                else page.NotifyWriteFailed();
                break;
        }
    }
}
