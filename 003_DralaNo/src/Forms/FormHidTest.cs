/*
 * Serves as a manual test console for a HID device. It reads VID, PID, usage page and usage as hex
 * from text boxes and starts USBHIDManager with them. Button handlers build command packets with
 * HIDManager builders and send them as hex strings, and every sent and received packet is written
 * to a raw log and a parsed log. Both data events, subscribed in OnLoad and removed in
 * OnFormClosing, feed ProcessHidData, which decodes device-info and button-definition replies and
 * fills the capacity list and the button-definition combo boxes, so a capacity query must come
 * before Set Def or Get Def.
 */
using DralaNo.HIDCore;

namespace DralaNo.Forms
{
    public partial class FormHidTest : Form
    {
        public FormHidTest()
        {
            InitializeComponent();
            try
            {
                // Only the text before the first '+' of the product version is appended, e.g.
                // "1.2.0+abc" gives " - v1.2.0". Any exception is swallowed so the form still
                // opens.
                this.Text += " - v" + Application.ProductVersion.Split('+')[0];
            }
            catch (Exception) { }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Initialize dropdown options for Trigger Type (Action)
            cmbTrigger.Items.Add("ShortPress (0x01)");
            // Item order is part of the protocol mapping: the Set/Get Def handlers send
            // SelectedIndex + 1 as the trigger and ProcessHidData selects action - 1, so
            // ShortPress at index 0 stands for 1.
            cmbTrigger.Items.Add("LongPress (0x02)");
            cmbTrigger.Items.Add("CW Rotation (0x03)");
            cmbTrigger.Items.Add("CCW Rotation (0x04)");
            cmbTrigger.SelectedIndex = 0;

            // Initialize dropdown options for Function Type
            cmbFunc.Items.Add("None (0x00)");
            // Here the index itself is the function value sent and received, so None must stay at
            // index 0 and entries must keep this order.
            cmbFunc.Items.Add("MicMute (0x01)");
            cmbFunc.Items.Add("Speaker (0x02)");
            cmbFunc.Items.Add("Display (0x03)");
            cmbFunc.Items.Add("HotKey (0x04)");
            cmbFunc.Items.Add("Screenshot (0x05)");
            cmbFunc.SelectedIndex = 0;

            // Register Events
            USBHIDManager.DeviceConnected += USBHIDManager_DeviceConnected;
            // The events are reached through the type name and stay subscribed until OnFormClosing
            // removes these same handlers.
            USBHIDManager.DeviceDisconnected += USBHIDManager_DeviceDisconnected;
            USBHIDManager.DeviceDataReceived += USBHIDManager_DeviceDataReceived;
            USBHIDManager.DeviceDataReceived_Notification += USBHIDManager_DeviceDataReceived_Notification;

            // Force Form active
            TopMost = true;
            // Toggling TopMost with a message pump in between brings the window to the front
            // without leaving it always on top.
            Application.DoEvents();
            TopMost = false;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            USBHIDManager.DeviceConnected -= USBHIDManager_DeviceConnected;
            USBHIDManager.DeviceDisconnected -= USBHIDManager_DeviceDisconnected;
            USBHIDManager.DeviceDataReceived -= USBHIDManager_DeviceDataReceived;
            USBHIDManager.DeviceDataReceived_Notification -= USBHIDManager_DeviceDataReceived_Notification;
            base.OnFormClosing(e);
        }

        private void Log(string message)
        {
            // Returns silently before the handle exists or after disposal, because Invoke would
            // fail in either case.
            if (txtLogRaw.IsDisposed || !txtLogRaw.IsHandleCreated)
            {
                return;
            }
            // Invoke is synchronous, so a caller on an event thread waits until the line is
            // appended on the UI thread.
            this.Invoke(new MethodInvoker(() =>
            {
                txtLogRaw.AppendText($"[{DateTime.Now:HH:mm:ss}] {message}{Environment.NewLine}");
            }));
        }

        private void LogParsed(string message)
        {
            // Same guard and marshalling as Log, but writes to the parsed-data box.
            if (txtLogParsed.IsDisposed || !txtLogParsed.IsHandleCreated)
            {
                return;
            }
            this.Invoke(new MethodInvoker(() =>
            {
                txtLogParsed.AppendText($"[{DateTime.Now:HH:mm:ss}] {message}{Environment.NewLine}");
            }));
        }

        private void USBHIDManager_DeviceConnected(string msg)
        {
            // Log marshals itself; the label update needs its own Invoke because the event can
            // arrive off the UI thread.
            Log("[Event] Connected: " + msg);
            this.Invoke(new Action(() =>
            {
                lblStatus.Text = "Status: Connected";
                lblStatus.ForeColor = System.Drawing.Color.Green;
            }));
        }

        private void USBHIDManager_DeviceDisconnected(string msg)
        {
            Log("[Event] Disconnected: " + msg);
            this.Invoke(new Action(() =>
            {
                lblStatus.Text = "Status: Disconnected";
                lblStatus.ForeColor = System.Drawing.Color.Red;
            }));
        }

        private void USBHIDManager_DeviceDataReceived(string hex)
        {
            // Both data events share one decoder and differ only in the prefix shown in the logs.
            ProcessHidData(hex, "RX");
        }

        private void USBHIDManager_DeviceDataReceived_Notification(string hex)
        {
            ProcessHidData(hex, "Interrupt RX");
        }

        private void ProcessHidData(string hex, string prefix)
        {
            // Both logs are written before decoding, so a packet that later fails to parse is
            // still recorded.
            Log($"[{prefix}]\n{hex}");
            LogParsed($"[{prefix} Parsed]\n{HIDManager.FormatPacketDetailed(hex)}");
            
            try 
            {
                // Spaces and dashes are stripped, e.g. "01-2A 05" becomes "012A05", giving bytes
                // 01 2A 05. An odd trailing digit is dropped by the integer division, and a
                // non-hex pair throws into the catch below.
                string cleanHex = hex.Replace(" ", "").Replace("-", "");
                byte[] bytes = new byte[cleanHex.Length / 2];
                for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(cleanHex.Substring(i * 2, 2), 16);

                // Byte 1 holds the command, byte 2 a length, byte 3 the info type, and the payload
                // starts at byte 4; byte 0 is not inspected.
                if (bytes.Length >= 4 && bytes[1] == (byte)HIDCommand.RespGetDeviceInfo)
                {
                    byte infoField = bytes[3];
                    int lenField = bytes[2];

                    if (infoField == (byte)DataType.ModelName || infoField == (byte)DataType.SerialNumber || infoField == (byte)DataType.ManufactureDate)
                    {
                        // Payload length determined by Byte [2] minus reporting bytes
                        int payloadLen = Math.Min(lenField - 1, bytes.Length - 4);
                        if (payloadLen > 0)
                        {
                            string val = System.Text.Encoding.ASCII.GetString(bytes, 4, payloadLen).TrimEnd('\0');
                            string type = infoField == (byte)DataType.ModelName ? "Model Name" : infoField == (byte)DataType.SerialNumber ? "Serial Number" : "Manufacture Date";
                            LogParsed($"[Legacy RX Parsed] {type}: {val}");
                        }
                    }
                    else if (infoField == (byte)DataType.DeviceButtonDefine && bytes.Length >= 5)
                    {
                        // The count is followed by 3-byte records of ID, type and mask starting at
                        // byte 5, so count 2 uses offsets 5 and 8 and needs at least 11 bytes.
                        int count = bytes[4];
                        string infoStr = $"Total Controls: {count}";
                        
                        // Clear list for fresh update
                        this.Invoke(new Action(() =>
                        {
                            // Clearing first drops IDs from an earlier reply, so the combo only
                            // offers controls reported by the latest one.
                            lstCapacity.Items.Clear();
                            cmbControlId.Items.Clear();
                            lstCapacity.Items.Add($"Total Controls: {count}");
                        }));

                        for (int i = 0; i < count; i++)
                        {
                            int offset = 5 + (i * 3);
                            // Records that would run past the packet are skipped without notice,
                            // so the list may hold fewer entries than the total shown.
                            if (offset + 2 < bytes.Length)
                            {
                                byte id = bytes[offset];
                                byte type = bytes[offset + 1];
                                byte mask = bytes[offset + 2];
                                string typeStr = type == 0x01 ? "Button" : type == 0x02 ? "Knob" : $"Unknown(0x{type:X2})";
                                
                                infoStr += $", [ID:{id} {typeStr} Mask:0x{mask:X2}]";

                                // Push individual parsed values onto the list box
                                this.Invoke(new Action(() =>
                                {
                                    // id, typeStr and mask are declared inside the loop, so each
                                    // queued lambda keeps its own record's values.
                                    lstCapacity.Items.Add($"[ID:{id}] {typeStr} (Mask: 0x{mask:X2})");
                                    cmbControlId.Items.Add(id.ToString());
                                }));
                            }
                        }
                        
                        this.Invoke(new Action(() =>
                        {
                            // Selecting the first ID gives Set Def and Get Def a selection to work
                            // with straight away.
                            if (cmbControlId.Items.Count > 0) cmbControlId.SelectedIndex = 0;
                        }));
                        
                        LogParsed($"[Legacy RX Parsed] Capacity: {infoStr}");
                    }
                }
                else if (bytes.Length >= 6 && bytes[1] == (byte)HIDCommand.RespGetButtonDefinition)
                {
                    byte ctrlId = bytes[3];
                    byte action = bytes[4];
                    byte function = bytes[5];
                    // Byte 6 is optional; a 6-byte reply is treated as hotkey 0.
                    byte hotkeyByte = bytes.Length >= 7 ? bytes[6] : (byte)0;
                    
                    this.Invoke(new Action(() =>
                    {
                        // The ID is only selected if an earlier capacity reply put it in the
                        // combo; otherwise the selection stays as it was.
                        if (cmbControlId.Items.Contains(ctrlId.ToString()))
                            cmbControlId.SelectedItem = ctrlId.ToString();
                            
                        // Action values 1 to 4 map to indexes 0 to 3; any other value leaves the
                        // trigger selection unchanged.
                        int triggerIdx = action - 1;
                        if (triggerIdx >= 0 && triggerIdx < cmbTrigger.Items.Count)
                            cmbTrigger.SelectedIndex = triggerIdx;
                            
                        if (function >= 0 && function < cmbFunc.Items.Count)
                            cmbFunc.SelectedIndex = function;
                            
                        // Only for HotKey is the hotkey byte shown.
                        if (function == (byte)DeviceActionValue.HotKey)
                            txtHotkeyInput.Text = hotkeyByte.ToString();
                        else
                            txtHotkeyInput.Text = "";
                    }));
                    
                    // The hotkey byte is written here in hex, while the text box above shows it in
                    // decimal.
                    LogParsed($"[Legacy RX Parsed] Button Definition: Ctrl {ctrlId}, Action {action}, Function {function}, Hotkey 0x{hotkeyByte:X2}");
                }
                else
                {
                    // Fallback to firmware parser
                    var device = HIDManager.ParserHIDData(hex);
                    // Other commands go to HIDManager's parser; a null result adds nothing to the
                    // parsed log.
                    if (device != null)
                    {
                        LogParsed($"[Legacy RX Parsed] Command: {device.Command}");
                        if (!string.IsNullOrEmpty(device.StringTypeData))
                            LogParsed($"[Legacy RX Parsed] Data: {device.StringTypeData}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors, including malformed hex, are logged rather than rethrown, so they
                // never reach the event source.
                Log($"[RX Error] {ex.Message}");
            }
        }

        /// <summary>
        /// Trims the input and drops an optional 0x prefix in any case, so "2109" and "0x2109" both
        /// give 0x2109. Empty text, non-hex characters or more than eight digits fail and log an
        /// error naming the field.
        /// </summary>
        private bool TryParseHex(string input, string fieldName, out uint result)
        {
            result = 0;
            string s = input.Trim();
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) s = s.Substring(2);
            if (!uint.TryParse(s, System.Globalization.NumberStyles.HexNumber,
                System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                Log($"[Error] {fieldName} 格式錯誤：\"{input}\"，請輸入有效的 16 進制值（例：2109 或 0x2109）");
                return false;
            }
            return true;
        }

        private void BtnConnect_Click(object? sender, EventArgs e)
        {
            Log("Connecting to HID device...");
            try
            {
                // Fields are checked in order and the first bad one stops the connect attempt,
                // leaving the earlier label text in place.
                if (!TryParseHex(textBox_VID.Text,       "VID",       out uint vid))  return;
                if (!TryParseHex(textBox_PID.Text,       "PID",       out uint pid))  return;
                if (!TryParseHex(textBox_UsagePage.Text, "UsagePage", out uint up))   return;
                if (!TryParseHex(textBox_Usage.Text,     "Usage",     out uint us))   return;

                // Each value is reformatted as 0x plus at least four uppercase digits, e.g. "27c0"
                // becomes "0x27C0"; values above 0xFFFF keep their extra digits.
                string vidHex = $"0x{vid:X4}";
                string pidHex = $"0x{pid:X4}";
                string upHex  = $"0x{up:X4}";
                string usHex  = $"0x{us:X4}";

                // The label is updated before startup, so it shows the attempted parameters even
                // if StartUpHIDCore throws.
                lblConnectionParams.Text = $"Params: VID={vidHex}, PID={pidHex}, UsagePage={upHex}, Usage={usHex}";

                USBHIDManager.StartUpHIDCore(vidHex, pidHex, upHex, usHex);
            }
            catch (Exception ex)
            {
                Log($"[Error] {ex.Message}");
            }
        }

        private void BtnDisconnect_Click(object? sender, EventArgs e)
        {
            // No USBHIDManager call is made here, so the status label only changes when a
            // DeviceDisconnected event arrives.
            Log("Disconnecting...");
            Log("Note: USBHIDManager only clears previous connections on subsequent connect attempts.");
        }

        private async void SendHidCommand(string hex, string desc)
        {
            // Logging runs synchronously before the await, so TX entries appear even if the send
            // itself fails; the click handlers do not wait for the send to finish.
            Log($"[TX Prepared] {desc}");
            Log($"[TX]\n{hex}");
            LogParsed($"[TX Parsed]\n{HIDManager.FormatPacketDetailed(hex)}");
            await USBHIDManager.SendData(hex);
        }

        private void BtnGetModel_Click(object? sender, EventArgs e)
        {
            string hex = HIDManager.BuildGetDeviceInfo((byte)DataType.ModelName);
            SendHidCommand(hex, "Get Info: Model Name");
        }

        private void BtnGetSerial_Click(object? sender, EventArgs e)
        {
            string hex = HIDManager.BuildGetDeviceInfo((byte)DataType.SerialNumber);
            SendHidCommand(hex, "Get Info: Serial Number");
        }

        private void BtnGetDate_Click(object? sender, EventArgs e)
        {
            string hex = HIDManager.BuildGetDeviceInfo((byte)DataType.ManufactureDate);
            SendHidCommand(hex, "Get Info: Manufacture Date");
        }

        private void BtnGetCapacity_Click(object? sender, EventArgs e)
        {
            // The reply to this query is what fills the capacity list and the control-ID combo.
            string hex = HIDManager.BuildGetDeviceInfo((byte)DataType.DeviceButtonDefine);
            SendHidCommand(hex, "Get Info: Capacity");
        }

        private void BtnTakeControl_Click(object? sender, EventArgs e)
        {
            // true builds the take-control packet and false the release packet, matching the 0x01
            // and 0x00 shown on the buttons.
            string hex = HIDManager.BuildControlState(true);
            SendHidCommand(hex, "Control State: Take Control");
        }

        private void BtnReleaseControl_Click(object? sender, EventArgs e)
        {
            string hex = HIDManager.BuildControlState(false);
            SendHidCommand(hex, "Control State: Release Control");
        }

        private void BtnLedRed_Click(object? sender, EventArgs e)
        {
            // Arguments are zone 0 followed by the red, green and blue bytes, as the three LED
            // buttons show.
            string hex = HIDManager.BuildSetLEDColor(0, 0xFF, 0x00, 0x00);
            SendHidCommand(hex, "Set LED: Zone 0 Red");
        }

        private void BtnLedGreen_Click(object? sender, EventArgs e)
        {
            string hex = HIDManager.BuildSetLEDColor(0, 0x00, 0xFF, 0x00);
            SendHidCommand(hex, "Set LED: Zone 0 Green");
        }

        private void BtnLedBlue_Click(object? sender, EventArgs e)
        {
            string hex = HIDManager.BuildSetLEDColor(0, 0x00, 0x00, 0xFF);
            SendHidCommand(hex, "Set LED: Zone 0 Blue");
        }

        private void BtnOsWindows_Click(object? sender, EventArgs e)
        {
            // 1 selects Windows and 2 selects macOS, as on the button labels.
            string hex = HIDManager.BuildSetHostOS(1);
            SendHidCommand(hex, "Set Host OS: Windows");
        }

        private void BtnOsMac_Click(object? sender, EventArgs e)
        {
            string hex = HIDManager.BuildSetHostOS(2);
            SendHidCommand(hex, "Set Host OS: macOS");
        }

        private void BtnSetDef_Click(object? sender, EventArgs e)
        {
            if (cmbControlId.SelectedItem == null)
            {
                Log("Please select Control ID first!");
                return;
            }
            
            // The combo only holds byte values written by ToString in ProcessHidData, so this
            // parse matches those entries.
            byte ctrlId = byte.Parse(cmbControlId.SelectedItem!.ToString()!);
            DeviceEventTrigger trigger = (DeviceEventTrigger)(cmbTrigger.SelectedIndex + 1);
            // The function index is cast directly, relying on the cmbFunc order set in OnLoad.
            DeviceActionValue func = (DeviceActionValue)cmbFunc.SelectedIndex;
            
            string hotkeyStr = txtHotkeyInput.Text.Trim();
            
            // The hotkey text is passed on as typed, whether it came from the keyboard dialog or
            // from a Get Def reply.
            string hex = HIDManager.BuildSetButtonDefinition(ctrlId, trigger, func, hotkeyStr);
            SendHidCommand(hex, $"Set Button Definition: Ctrl {ctrlId} {trigger} -> {func}");
        }

        private void BtnGetDef_Click(object? sender, EventArgs e)
        {
            if (cmbControlId.SelectedItem == null)
            {
                Log("Please select Control ID first!");
                return;
            }
            
            byte ctrlId = byte.Parse(cmbControlId.SelectedItem!.ToString()!);
            // Only the control and trigger are sent; the reply then sets the function and hotkey
            // fields through ProcessHidData.
            DeviceEventTrigger trigger = (DeviceEventTrigger)(cmbTrigger.SelectedIndex + 1);
            
            string hex = HIDManager.BuildGetButtonDefinition(ctrlId, trigger);
            SendHidCommand(hex, $"Get Button Definition: Ctrl {ctrlId} {trigger}");
        }

        private void BtnOpenKeyboard_Click(object? sender, EventArgs e)
        {
            // The dialog starts empty; cancelling it leaves the hotkey text unchanged.
            using var keyboardForm = new FormVirtualKeyboard("");
            if (keyboardForm.ShowDialog() == DialogResult.OK)
            {
                var result = keyboardForm.Result;
                var keys = new List<string>();
                if (result.Ctrl) keys.Add("Ctrl");
                if (result.Shift) keys.Add("Shift");
                if (result.Alt) keys.Add("Alt");
                if (result.Win) keys.Add("Win");
                foreach(var k in result.MainKeys)
                {
                    keys.Add(k);
                }
                // Modifiers come first in a fixed order, then the main keys, so Ctrl and Shift
                // with A give "Ctrl + Shift + A".
                txtHotkeyInput.Text = string.Join(" + ", keys);
            }
        }

        private void BtnMute_Click(object? sender, EventArgs e)
        {
            // true builds the muted packet and false the unmuted one.
            string hex = HIDManager.BuildSetMuteState(true);
            SendHidCommand(hex, "Set Mute State: Muted");
        }

        private void BtnUnmute_Click(object? sender, EventArgs e)
        {
            string hex = HIDManager.BuildSetMuteState(false);
            SendHidCommand(hex, "Set Mute State: Unmuted");
        }

        private void BtnKeepAlive_Click(object? sender, EventArgs e)
        {
            // Sends a single heartbeat per click; nothing here repeats it.
            string hex = HIDManager.BuildKeepAlive();
            SendHidCommand(hex, "Keep Alive / Heartbeat");
        }

        private void BtnClearLog_Click(object? sender, EventArgs e)
        {
            // Only the two logs are cleared; the capacity list and combo keep their entries.
            txtLogRaw.Clear();
            txtLogParsed.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components and is disposed only on an explicit
            // dispose, before the base form releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
