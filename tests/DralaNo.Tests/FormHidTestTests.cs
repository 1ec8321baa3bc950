/*
 * Drives the HID test form against the stub device through its private controls, and checks frame
 * building and parsing directly on HIDManager. The form tests fill the connection boxes, click
 * buttons and pump messages until the raw and parsed logs or the labels change, because replies
 * arrive asynchronously. The stub records each request and each stored definition, so the tests
 * can compare what was sent with what came back. All form tests depend on the Rig having installed
 * the stub list in USBHIDManager.Devices first.
 */
using DralaNo.Forms;
using DralaNo.HIDCore;
using static DralaNo.Tests.Rig;

namespace DralaNo.Tests;

public class FormHidTestTests
{
    /// <summary>
    /// Reads the private log box by field name through Rig.Field, so renaming the designer field
    /// breaks these helpers.
    /// </summary>
    static string Raw(FormHidTest f) => Field<TextBox>(f, "txtLogRaw").Text;
    static string Parsed(FormHidTest f) => Field<TextBox>(f, "txtLogParsed").Text;
    /// <summary>
    /// PerformClick runs the click handler synchronously on this thread; any reply still has to be
    /// pumped for.
    /// </summary>
    static void Press(FormHidTest f, string button) => Field<Button>(f, button).PerformClick();

    /// <summary>
    /// PID is given without the 0x prefix and still shows up as PID=0x0859 in the log, so the form
    /// reads these boxes as hex either way.
    /// </summary>
    static FormHidTest Connected(Rig rig)
    {
        var form = rig.Show(new FormHidTest());
        Field<TextBox>(form, "textBox_VID").Text = "0x27C0";
        Field<TextBox>(form, "textBox_PID").Text = "0859";
        Field<TextBox>(form, "textBox_UsagePage").Text = "0xFF0A";
        Field<TextBox>(form, "textBox_Usage").Text = "0x00FF";
        Press(form, "btnConnect");
        // Connection completes asynchronously, so the status label is polled for up to Pump's
        // default 5 seconds.
        Assert.True(Pump(() => Field<Label>(form, "lblStatus").Text == "Status: Connected"));
        return form;
    }

    [Fact]
    public void Connect_shows_the_device_and_a_malformed_VID_is_logged_as_an_error()
    {
        using var rig = new Rig();
        var form = rig.Show(new FormHidTest());
        Field<TextBox>(form, "textBox_VID").Text = "0xZZ";
        Press(form, "btnConnect");
        Assert.Contains("[Error] VID 格式錯誤：\"0xZZ\"", Raw(form));
        // IsConnected is static state in USBHIDManager, shared by every test, which is why the
        // rigs run one at a time.
        Assert.False(USBHIDManager.IsConnected);

        form = Connected(rig);
        Assert.Contains("[Event] Connected: VID=0x27C0, PID=0x0859", Raw(form));
        Assert.Equal("Params: VID=0x27C0, PID=0x0859, UsagePage=0xFF0A, Usage=0x00FF", Field<Label>(form, "lblConnectionParams").Text);

        // Removing the stub from its device list is how an unplug is simulated; the form must
        // notice it and flip the status label.
        rig.List.Remove(rig.Device);
        Assert.True(Pump(() => Field<Label>(form, "lblStatus").Text == "Status: Disconnected"));
    }

    [Theory]
    [InlineData("btnGetModel", "01 01 01 01", "Model Name: GT-M30 Dock")]
    [InlineData("btnGetSerial", "01 01 01 02", "Serial Number: M30A2506180001")]
    [InlineData("btnGetDate", "01 01 01 03", "Manufacture Date: 2025-06-18")]
    [InlineData("btnTakeControl", "01 02 01 01", "Status 0x00 (OK)")]
    [InlineData("btnReleaseControl", "01 02 01 00", "Status 0x00 (OK)")]
    [InlineData("btnLedRed", "01 03 04 00 FF 00 00", "Status 0x00 (OK)")]
    [InlineData("btnLedGreen", "01 03 04 00 00 FF 00", "Status 0x00 (OK)")]
    [InlineData("btnLedBlue", "01 03 04 00 00 00 FF", "Status 0x00 (OK)")]
    [InlineData("btnOsWindows", "01 04 01 01", "Status 0x00 (OK)")]
    [InlineData("btnOsMac", "01 04 01 02", "Status 0x00 (OK)")]
    [InlineData("btnMute", "01 07 01 01", "Status 0x00 (OK)")]
    [InlineData("btnUnmute", "01 07 01 00", "Status 0x00 (OK)")]
    [InlineData("btnKeepAlive", "01 70 00", "Command   : 0xF0 RespKeepAlive")]
    public void Each_button_sends_its_request_and_its_reply_is_parsed(string button, string request, string parsed)
    {
        using var rig = new Rig();
        var form = Connected(rig);
        Press(form, button);
        // Waits for the reply before checking the parsed text, since the parsed log is filled only
        // after [RX] arrives.
        Assert.True(Pump(() => Raw(form).Contains("[RX]")));
        Assert.True(Pump(() => Parsed(form).Contains(parsed)));

        // Normalises every line break to \r\n: "\n" becomes "\r\n", and any "\r\n" that turned
        // into "\r\r\n" is folded back.
        Assert.Contains("[TX]\r\n" + request, Raw(form).Replace("\n", "\r\n").Replace("\r\r", "\r"));
        // Compares only the request's own bytes, because the stub stores the whole report. For "01
        // 01 01 01", Length 11 gives 11/3+1 = 4 bytes.
        Assert.Equal(request, BitConverter.ToString(rig.Device.Requests.Last(), 0, request.Length / 3 + 1).Replace("-", " "));
        Assert.Contains("[TX Parsed]", Parsed(form));
        Assert.Contains("[RX Parsed]", Parsed(form));
    }

    [Fact]
    public void Capacity_fills_the_list_and_control_ids_and_Get_Def_fills_the_boxes()
    {
        using var rig = new Rig();
        var form = Connected(rig);
        Press(form, "btnGetCapacity");
        var ids = Field<ComboBox>(form, "cmbControlId");
        // The capacity reply fills the combo asynchronously, so the count is polled rather than
        // read once.
        Assert.True(Pump(() => ids.Items.Count == 2));
        Assert.Equal(new[] { "Total Controls: 2", "[ID:0] Knob (Mask: 0x0F)", "[ID:1] Button (Mask: 0x83)" },
            Field<ListBox>(form, "lstCapacity").Items.Cast<string>());
        Assert.Contains("[Legacy RX Parsed] Capacity: Total Controls: 2", Parsed(form));

        ids.SelectedItem = "1";
        Field<ComboBox>(form, "cmbTrigger").SelectedIndex = 1;
        Press(form, "btnGetDef");
        Assert.True(Pump(() => Parsed(form).Contains("Button Definition: Ctrl 1, Action 2, Function 3")));
        // Get Def copies the device's Function 3 into cmbFunc, while the trigger selection made
        // before the request is left at 1.
        Assert.Equal(3, Field<ComboBox>(form, "cmbFunc").SelectedIndex);
        Assert.Equal(1, Field<ComboBox>(form, "cmbTrigger").SelectedIndex);
    }

    [Fact]
    public void Set_Def_writes_the_hotkey_picked_in_the_keyboard_dialog_and_a_keyless_hotkey_is_refused()
    {
        using var rig = new Rig();
        var form = Connected(rig);
        Press(form, "btnGetCapacity");
        Assert.True(Pump(() => Field<ComboBox>(form, "cmbControlId").Items.Count == 2));
        Field<ComboBox>(form, "cmbControlId").SelectedItem = "1";
        Field<ComboBox>(form, "cmbFunc").SelectedIndex = 4;

        // The answer is armed before the press because the hotkey text is checked as soon as
        // PerformClick returns, so the dialog has to be answered while the click is still running.
        AnswerKeyboardDialog(ctrl: true, shift: true, "A");
        Press(form, "btnOpenKeyboard");
        Assert.Equal("Ctrl + Shift + A", Field<TextBox>(form, "txtHotkeyInput").Text);
        Press(form, "btnSetDef");
        Assert.True(Pump(() => Parsed(form).Contains("Status 0x00 (OK)")));
        // The stub keeps definitions per key; the function index 4 picked in cmbFunc arrives as
        // Function 4.
        Assert.Equal((byte)4, rig.Device.Definitions[(1, 1)].Function);
        // 0x03 is the Ctrl and Shift modifier bits together, and 0x04 is the usage code of A.
        Assert.Equal(new byte[] { 0x03, 0x04 }, rig.Device.Definitions[(1, 1)].HotKey);

        // Modifiers without a main key: the reply is Failed and the stored hotkey must stay
        // unchanged.
        Field<TextBox>(form, "txtHotkeyInput").Text = "Ctrl";
        Press(form, "btnSetDef");
        Assert.True(Pump(() => Parsed(form).Contains("Status 0x01 (Failed)")));
        Assert.Equal(new byte[] { 0x03, 0x04 }, rig.Device.Definitions[(1, 1)].HotKey);
    }

    [Fact]
    public void Clear_Log_empties_both_logs()
    {
        using var rig = new Rig();
        var form = Connected(rig);
        Press(form, "btnKeepAlive");
        Assert.True(Pump(() => Raw(form).Contains("[RX]")));
        Press(form, "btnClearLog");
        Assert.Equal("", Raw(form));
        Assert.Equal("", Parsed(form));
    }

    [Fact]
    public void A_button_event_the_device_sends_is_logged_as_Interrupt_RX_with_its_meaning()
    {
        using var rig = new Rig();
        var form = Connected(rig);
        // A report the device sends unasked goes to the interrupt path; bytes 01 02 after the
        // count mean control 1 and LongPressed.
        Assert.True(rig.Device.SendReport(new byte[] { 0x01, 0xE0, 0x02, 0x01, 0x02 }));
        Assert.True(Pump(() => Parsed(form).Contains("Control 1 LongPressed")));
        Assert.Contains("[Interrupt RX]\n01 E0 02 01 02", Raw(form).Replace("\r\n", "\n"));
        // An unrequested report must not be logged as a reply to a request.
        Assert.DoesNotContain("[RX]", Raw(form));
    }
}

/// <summary>
/// Pure encoding and parsing rules; no device or form is needed.
/// </summary>
public class FrameRuleTests
{
    [Fact]
    public void Hotkeys_travel_as_modifier_bits_and_usage_codes_and_read_back_as_the_same_text()
    {
        // The modifiers collapse into one bit mask in a fixed order whatever order the text uses
        // (Ctrl 0x01, Shift 0x02, Alt 0x04, Win 0x08), then one usage code follows per key: A
        // 0x04, F1 0x3A, Space 0x2C.
        Assert.Equal(new byte[] { 0x0F, 0x04, 0x3A, 0x2C }, HIDManager.EncodeHotKey("Win + Alt + Shift + Ctrl + A + F1 + Space"));
        Assert.Equal("Ctrl + Shift + Alt + Win + A + F1 + Space", HIDManager.DecodeHotKey(new byte[] { 0x0F, 0x04, 0x3A, 0x2C }, 0, 4));
        // An unknown key name is dropped and only the modifier byte is kept; empty text still
        // yields one zero byte.
        Assert.Equal(new byte[] { 0x01 }, HIDManager.EncodeHotKey("Ctrl + Nonsense"));
        Assert.Equal(new byte[] { 0x00 }, HIDManager.EncodeHotKey(""));
        // An offset of 1 with a length of 0 reads nothing and gives empty text; a mask of 0
        // followed by 0x27 decodes to the key "0" alone.
        Assert.Equal("", HIDManager.DecodeHotKey(new byte[] { 0x00 }, 1, 0));
        Assert.Equal("0", HIDManager.DecodeHotKey(new byte[] { 0x00, 0x27 }, 0, 2));
    }

    [Fact]
    public void Frames_are_report_id_command_count_data()
    {
        // Data is control 1, trigger 02 (LongPressed), action 04 (HotKey), then the mask 05 (Ctrl
        // 0x01 | Alt 0x04) with Z 0x1D and 1 0x1E, which makes the count 06.
        Assert.Equal("01 05 06 01 02 04 05 1D 1E", HIDManager.BuildSetButtonDefinition(1, DeviceEventTrigger.LongPressed, DeviceActionValue.HotKey, "Ctrl + Alt + Z + 1"));
        // With no action, the hotkey part is just a zero mask: control 0, trigger 01 (Pressed),
        // action 00, mask 00.
        Assert.Equal("01 05 04 00 01 00 00", HIDManager.BuildSetButtonDefinition(0, DeviceEventTrigger.Pressed, DeviceActionValue.None, ""));
        Assert.Equal("01 06 02 07 04", HIDManager.BuildGetButtonDefinition(7, DeviceEventTrigger.CCW_Rotation));
        Assert.Equal("01 70 00", HIDManager.BuildKeepAlive());
    }

    [Fact]
    public void Parser_reads_known_replies_and_gives_null_for_what_is_not_a_frame()
    {
        // Count 05 covers the data type 02 (SerialNumber) and the zero-terminated ASCII text
        // "SN1".
        var info = HIDManager.ParserHIDData("01 81 05 02 53 4E 31 00");
        Assert.Equal(HIDCommand.RespGetDeviceInfo, info.Command);
        Assert.Equal(DataType.SerialNumber, info.DataType);
        Assert.Equal("SN1", info.StringTypeData);
        Assert.Equal("Control 1, Pressed, HotKey, HotKey \"Ctrl + B\"", HIDManager.ParserHIDData("01 86 05 01 01 04 01 05").StringTypeData);
        Assert.Equal("Result 0xFF (not supported)", HIDManager.ParserHIDData("01 86 01 FF").StringTypeData);
        Assert.Equal("Control 2 LongPressed", HIDManager.ParserHIDData("01 E0 02 02 02").StringTypeData);
        Assert.Equal("Muted", HIDManager.ParserHIDData("01 E1 01 01").StringTypeData);
        // A frame too short to hold a count, an unknown command and non-hex text all give null
        // rather than throwing.
        Assert.Null(HIDManager.ParserHIDData("01 81"));
        Assert.Null(HIDManager.ParserHIDData("01 33 00"));
        Assert.Null(HIDManager.ParserHIDData("zz"));
        Assert.StartsWith("Invalid packet", HIDManager.FormatPacketDetailed("01"));
    }
}
