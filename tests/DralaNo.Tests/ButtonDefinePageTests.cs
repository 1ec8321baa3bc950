using DralaNo.HIDCore;
using DralaNo.UserControls;
using static DralaNo.Tests.Rig;

namespace DralaNo.Tests;

/// <summary>
/// The button-definition page joined to the device through HIDReceiver, as Program joins them.
/// </summary>
public class ButtonDefinePageTests
{
    /// <summary>
    /// The back colour the page gives a chosen tile. Tests wait on it because tiles change only
    /// after the device answers.
    /// </summary>
    static readonly Color Selected = Color.FromArgb(0, 122, 204);
    /// <summary>
    /// The back colour of tiles when the firmware cannot report definitions and the page is
    /// read-only.
    /// </summary>
    static readonly Color Disabled = Color.FromArgb(248, 248, 248);

    static UserControl_DeviceButtonDefine Page(Rig rig, string lang = "English", bool connect = true)
    {
        // The language is static and outlives a test, so every page sets it again before it is
        // built.
        DataCenter.CurrentLang = lang;
        var page = new UserControl_DeviceButtonDefine { Dock = DockStyle.Fill };
        var window = new Form { ClientSize = new Size(600, 540) };
        window.Controls.Add(page);
        page.ApplyLanguage(lang);
        // HIDReceiver routes device replies to this page. It is attached before connecting so the
        // first replies are not lost.
        HIDReceiver.Attach(page);
        rig.Show(window);
        if (connect)
        {
            rig.Connect();
            // The stub's long-press definition selects the Screen tile. A connected page is
            // returned only after the definitions have been read and applied.
            Assert.True(Pump(() => Tile(page, "pnlLongPressed_Screen").BackColor == Selected));
        }
        return page;
    }

    static Panel Tile(UserControl_DeviceButtonDefine page, string name) => Field<Panel>(page, name);
    static string Footer(UserControl_DeviceButtonDefine page) => Field<Label>(page, "lblFooterInfo").Text;

    [Fact]
    public void The_page_shows_the_programmable_button_with_the_device_definitions_and_logs_it()
    {
        using var rig = new Rig();
        var page = Page(rig);
        Assert.True(Field<Panel>(page, "pnlActionPressed").Visible);
        Assert.True(Field<Panel>(page, "pnlActionLongPressed").Visible);
        Assert.False(Field<Panel>(page, "panelEmptyState").Visible);
        Assert.True(Pump(() => Tile(page, "pnlPressed_Screenshot").BackColor == Selected));
        Assert.NotEqual(Selected, Tile(page, "pnlPressed_None").BackColor);
        // Requests: capacity, then definitions for every trigger each control declares.
        Assert.Contains(rig.Device.Requests, r => r[1] == 0x06 && r[3] == 1 && r[4] == 2);
        // Trigger 3 is not in mask 0x83, so it must never be asked for.
        Assert.DoesNotContain(rig.Device.Requests, r => r[1] == 0x06 && r[3] == 1 && r[4] == 3);

        string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "BelvoTec", "DiagnosticLog", $"DiagnosticLog_{DateTime.Now:yyyyMMdd}.txt");
        // The expected line is the page's own log text, written as is into today's file under
        // ApplicationData.
        Assert.Contains("UpdateDeviceButtons: 選定自訂鍵 Id=1_BTN, Mask=0x83", File.ReadAllText(log));
    }

    [Fact]
    public void A_tile_click_writes_the_function_and_the_device_returns_it_on_the_next_sync()
    {
        using var rig = new Rig();
        var page = Page(rig);
        Click(Tile(page, "pnlLongPressed_None"));
        // Definitions are keyed by (control, trigger), so (1, 2) is the button's long press.
        // Function 0 is None.
        Assert.True(Pump(() => rig.Device.Definitions[(1, 2)].Function == 0));
        Assert.Equal(Selected, Tile(page, "pnlLongPressed_None").BackColor);

        // Function 3 is DisplayOnOff. The stub changes it behind the page's back, so only a fresh
        // sync can show it.
        rig.Device.Definitions[(1, 1)] = (3, new byte[] { 0 });
        // The sync's task is dropped because the reply arrives through message pumping, which Pump
        // drives.
        _ = page.SyncFromDevice();
        Assert.True(Pump(() => Tile(page, "pnlPressed_Screenshot").BackColor != Selected));
        Assert.Equal(DeviceActionValue.DisplayOnOff, page.GetButtonFunction(1, DeviceEventTrigger.Pressed));
        Assert.Equal(DeviceActionValue.None, page.GetButtonFunction(1, DeviceEventTrigger.LongPressed));
    }

    [Fact]
    public void Hotkey_writes_the_chosen_keys_and_a_refused_write_rolls_back_with_the_failure_footer()
    {
        using var rig = new Rig();
        var page = Page(rig);
        // The answer must be armed before the click, because the click opens the keyboard dialog
        // modally and does not return until the dialog closes.
        AnswerKeyboardDialog(ctrl: true, shift: false, "F5");
        Click(Tile(page, "pnlPressed_Hotkey"));
        Assert.True(Pump(() => rig.Device.Definitions[(1, 1)].Function == 4));
        // 0x01 is the Ctrl modifier bit and 0x3E is the F5 usage code (F1 0x3A plus 4).
        Assert.Equal(new byte[] { 0x01, 0x3E }, rig.Device.Definitions[(1, 1)].HotKey);
        Assert.Equal(Selected, Tile(page, "pnlPressed_Hotkey").BackColor);

        // Only a modifier: the device refuses, the tile goes back to the hotkey it had.
        AnswerKeyboardDialog(ctrl: true, shift: true);
        Click(Tile(page, "pnlPressed_Hotkey"));
        Assert.True(Pump(() => Footer(page) == DataCenter.Translations["English"]["ButtonDefineWriteFailed"]));
        Assert.Equal(new byte[] { 0x01, 0x3E }, rig.Device.Definitions[(1, 1)].HotKey);
        _ = page.SyncFromDevice();
        // Success here means nothing changes, so there is no condition to pump for. A fixed wait
        // lets the sync finish.
        Wait(1500);
        Assert.Equal(Selected, Tile(page, "pnlPressed_Hotkey").BackColor);

        // A later accepted write clears the failure footer.
        Click(Tile(page, "pnlPressed_None"));
        Assert.True(Pump(() => Footer(page) == DataCenter.Translations["English"]["lblFooterInfo"]));
    }

    [Fact]
    public void A_firmware_without_0x06_shows_the_read_only_state_and_sends_no_write()
    {
        using var rig = new Rig();
        // The page is built unconnected so the flag is already off when the first requests go out.
        rig.Device.SupportsGetButtonDefinition = false;
        var page = Page(rig, connect: false);
        rig.Connect();
        Assert.True(Pump(() => Footer(page) == DataCenter.Translations["English"]["ButtonDefineUnsupported"]));
        Assert.Equal(Disabled, Tile(page, "pnlLongPressed_Screen").BackColor);
        Click(Tile(page, "pnlPressed_None"));
        // This proves an absence, so it waits a fixed time. Command 0x05 is the definition write.
        Wait(300);
        Assert.DoesNotContain(rig.Device.Requests, r => r[1] == 0x05);
    }

    [Fact]
    public void Disconnect_clears_the_page()
    {
        using var rig = new Rig();
        var page = Page(rig);
        // Removing the stub from its list is how the rig unplugs the device.
        rig.List.Remove(rig.Device);
        Assert.True(Pump(() => Field<Panel>(page, "panelEmptyState").Visible));
        Assert.False(Field<Panel>(page, "pnlActionPressed").Visible);
        // Null means no definition is known, which is different from DeviceActionValue.None.
        Assert.Null(page.GetButtonFunction(1, DeviceEventTrigger.Pressed));
    }

    [Fact]
    public void Texts_come_from_language_ini_in_the_current_language()
    {
        using var rig = new Rig();
        var page = Page(rig, "繁體中文", connect: false);
        Assert.Equal("單擊", Field<Label>(page, "lblTitle_Pressed").Text);
        Assert.Equal("螢幕截圖", Field<Label>(page, "lblPressed_Screenshot").Text);
        page.ApplyLanguage("English");
        Assert.Equal("Long press", Field<Label>(page, "lblTitle_LongPressed").Text);
        Assert.Equal("Hot Key", Field<Label>(page, "lblLongPressed_Hotkey").Text);
    }

    [Fact]
    public void Replies_land_on_the_control_with_their_id_and_the_mask_decides_the_cards()
    {
        using var rig = new Rig();
        // Mask 0x81 is the capacity bit plus trigger 1 only, so only the Pressed card should show.
        rig.Device.Controls[1] = (1, 1, 0x81);
        var page = Page(rig, connect: false);
        rig.Connect();
        Assert.True(Pump(() => Tile(page, "pnlPressed_Screenshot").BackColor == Selected));
        Assert.True(Field<Panel>(page, "pnlActionPressed").Visible);
        Assert.False(Field<Panel>(page, "pnlActionLongPressed").Visible);

        // A definition for the knob (control 0) does not touch the button (control 1).
        page.UpdateButtonAction(0, DeviceEventTrigger.Pressed, DeviceActionValue.None, "");
        Assert.Equal(DeviceActionValue.Screenshot, page.GetButtonFunction(1, DeviceEventTrigger.Pressed));
        Assert.Equal(DeviceActionValue.None, page.GetButtonFunction(0, DeviceEventTrigger.Pressed));
        // Control 9 is not in the capacity list, so its definition is dropped and reads back as
        // null.
        page.UpdateButtonAction(9, DeviceEventTrigger.Pressed, DeviceActionValue.None, "");
        Assert.Null(page.GetButtonFunction(9, DeviceEventTrigger.Pressed));

        // Without a capacity bit 0x80 the page shows its empty state.
        page.UpdateDeviceButtons(new List<DeviceButton> { new("0_KNOB", 0x0F), new("1_BTN", 0x03) });
        Assert.True(Field<Panel>(page, "panelEmptyState").Visible);
    }

    [Fact]
    public void A_failure_report_rolls_back_only_a_pending_write()
    {
        using var rig = new Rig();
        var page = Page(rig);
        // No write is pending, so the failure report must leave both the footer and the tile
        // alone.
        page.NotifyWriteFailed();
        Assert.Equal(DataCenter.Translations["English"]["lblFooterInfo"], Footer(page));
        Assert.Equal(Selected, Tile(page, "pnlLongPressed_Screen").BackColor);

        // Disconnected, a click sends nothing, so a late failure report rolls nothing back.
        rig.List.Remove(rig.Device);
        Pump(() => !USBHIDManager.IsConnected);
        // The device state is fed in by hand, since nothing arrives while disconnected.
        page.UpdateDeviceButtons(new List<DeviceButton> { new("1_BTN", 0x83) });
        page.UpdateButtonAction(1, DeviceEventTrigger.LongPressed, DeviceActionValue.DisplayOnOff, "");
        _ = page.SyncFromDevice();
        Click(Tile(page, "pnlLongPressed_Screenshot"));
        // The click only changed the tile locally. Rolling back here would wrongly restore
        // DisplayOnOff.
        page.NotifyWriteFailed();
        Assert.Equal(DeviceActionValue.Screenshot, page.GetButtonFunction(1, DeviceEventTrigger.LongPressed));
        Assert.DoesNotContain(rig.Device.Requests, r => r[1] == 0x05);
    }
}
