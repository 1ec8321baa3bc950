/*
 * Lets the user choose what one programmable device button does on a single press and on a long
 * press: display toggle, hot key, screenshot or none. UpdateDeviceButtons receives the device's
 * control list and selects the first control whose capability mask has bit 0x80. Mask bits 0x01
 * and 0x02 decide which of the two cards is shown. SyncFromDevice asks the device for each
 * supported trigger's definition, UpdateButtonAction stores each reply, and tiles stay grey until
 * a sync pass ends. A tile click updates the model and the tiles at once, sends the write, and
 * keeps a snapshot that NotifyWriteFailed restores or NotifyWriteSucceeded discards. The Notify,
 * Update, Clear and Refresh methods re-run themselves on the UI thread through Invoke when called
 * from another thread.
 */
using DralaNo.Forms;

namespace DralaNo.UserControls
{
    /// <summary>
    /// 裝置按鍵定義面板 - 極簡大按鈕模式
    /// </summary>
    public partial class UserControl_DeviceButtonDefine : UserControl
    {
        // ==========================================
        //  配色與常數
        // ==========================================
        private static readonly Color COLOR_PRIMARY = Color.FromArgb(0, 122, 204);      // 選中：深藍色
        private static readonly Color COLOR_TILE_UNSELECTED = Color.FromArgb(240, 240, 240); // 功能圖塊未選中：淺灰色
        private static readonly Color COLOR_TILE_TEXT_NORMAL = Color.FromArgb(80, 80, 80);  // 功能圖塊未選中：深灰色文字
        private static readonly Color COLOR_TILE_DISABLED = Color.FromArgb(248, 248, 248);  // 功能圖塊不可用（韌體無 0x06）
        private static readonly Color COLOR_TILE_TEXT_DISABLED = Color.FromArgb(180, 180, 180);
        private static readonly Color COLOR_TEXT_DARK = Color.FromArgb(33, 37, 41);       // 深黑色文字
        private static readonly Color COLOR_TEXT_GRAY = Color.FromArgb(108, 117, 125);    // 灰色文字

        // 圖片資源 (已改為動態載入，請勿保留 static 實例)
        private Image? _imgSelectedScreen;
        private Image? _imgSelectedHotkey;
        private Image? _imgSelectedScreenshot;
        private Image? _imgSelectedNone;
        /// <summary>
        /// The unselected images are also used by SetTileDisabled, so the greyed tiles show the
        /// same icons as normal unselected tiles.
        /// </summary>
        private Image? _imgUnselectedScreen;
        private Image? _imgUnselectedHotkey;
        private Image? _imgUnselectedScreenshot;
        private Image? _imgUnselectedNone;

        // ==========================================
        //  狀態變數
        // ==========================================
        private List<DeviceButton> _buttons = new();
        /// <summary>
        /// The single programmable control that both cards edit. It is null when no control with
        /// bit 0x80 is known, and then the empty-state panel is shown instead of the cards.
        /// </summary>
        private DeviceButton? _selectedButton;
        /// <summary>
        /// Guards SyncFromDevice against overlapping runs. A second call made while a pass is
        /// running returns at once and does not wait for the first pass.
        /// </summary>
        private bool _isSyncing = false;
        /// <summary>
        /// Stays false until a SyncFromDevice pass reaches its finally block. While it is false,
        /// UpdateCardVisuals greys every tile instead of showing a selection.
        /// </summary>
        private bool _isSyncComplete;

        // 韌體未實作 0x06：UI 改為空狀態提示且所有按鈕不可寫入
        private bool _buttonDefineSupported = true;
        /// <summary>
        /// An empty value means the footer shows the default help text. Otherwise it holds a
        /// translation key for a status message.
        /// </summary>
        private string _footerMessageKey = "";

        // ----------------------------------------------------------
        // 樂觀寫入 - 失敗回復
        // ----------------------------------------------------------
        // _hasPendingWrite：使用者剛觸發了一次寫入，尚未收到 0x06 set 結果。
        //   NotifyWriteFailed  → 若為 true 退回最後一次寫入
        //   NotifyWriteSucceeded→ 若為 true 消耗掉這次確認（不回復）
        private bool _hasPendingWrite;
        /// <summary>
        /// The snapshot of the one trigger that is about to change. There is only one snapshot, so
        /// a second write made before the device answers replaces the first one.
        /// </summary>
        private DeviceEventTrigger _pendingTrigger;
        private DeviceActionValue _pendingPrevFunction;
        private string _pendingPrevHotKey = "";

        public UserControl_DeviceButtonDefine()
        {
            // The images are loaded before InitializeComponent because they do not depend on any
            // control. picEmptyIcon is set last because it only exists after InitializeComponent
            // has run.
            InitializeData();
            InitializeComponent();
            // The rounded regions are built from the panel sizes that exist at this point, which
            // are the designer sizes.
            SetupTileRegions();
            SetupCardClickHandlers();
            SetupCardPaint();
            picEmptyIcon.Image = LoadResourceImage("Gen2.devices.m30_disable.png");
        }

        // ==========================================
        //  初始化
        // ==========================================
        private void InitializeData()
        {
            _imgSelectedScreen = LoadResourceImage("Gen2.buttondefine.selected_screen.png");
            _imgSelectedHotkey = LoadResourceImage("Gen2.buttondefine.selected_hotkey.png");
            _imgSelectedScreenshot = LoadResourceImage("Gen2.buttondefine.selected_screenshot.png");
            _imgSelectedNone = LoadResourceImage("Gen2.buttondefine.selected_none.png");
            _imgUnselectedScreen = LoadResourceImage("Gen2.buttondefine.unselected_screen.png");
            _imgUnselectedHotkey = LoadResourceImage("Gen2.buttondefine.unselected_hotkey.png.png");
            _imgUnselectedScreenshot = LoadResourceImage("Gen2.buttondefine.unsekected_screenshot.png");
            _imgUnselectedNone = LoadResourceImage("Gen2.buttondefine.unselected_none.png");
        }

        // ==========================================
        //  事件綁定與互動
        // ==========================================
        private void SetupCardClickHandlers()
        {
            // 單點按鈕 (Bind every tile individually to prevent child controls from stealing clicks)
            BindTile(pnlPressed_Screen, pbPressed_Screen, lblPressed_Screen, DeviceEventTrigger.Pressed, DeviceActionValue.DisplayOnOff);
            BindTile(pnlPressed_Hotkey, pbPressed_Hotkey, lblPressed_Hotkey, DeviceEventTrigger.Pressed, DeviceActionValue.HotKey);
            BindTile(pnlPressed_Screenshot, pbPressed_Screenshot, lblPressed_Screenshot, DeviceEventTrigger.Pressed, DeviceActionValue.Screenshot);
            BindTile(pnlPressed_None, pbPressed_None, lblPressed_None, DeviceEventTrigger.Pressed, DeviceActionValue.None);

            // 長按按鈕 (Bind every tile individually to prevent child controls from stealing clicks)
            BindTile(pnlLongPressed_Screen, pbLongPressed_Screen, lblLongPressed_Screen, DeviceEventTrigger.LongPressed, DeviceActionValue.DisplayOnOff);
            BindTile(pnlLongPressed_Hotkey, pbLongPressed_Hotkey, lblLongPressed_Hotkey, DeviceEventTrigger.LongPressed, DeviceActionValue.HotKey);
            BindTile(pnlLongPressed_Screenshot, pbLongPressed_Screenshot, lblLongPressed_Screenshot, DeviceEventTrigger.LongPressed, DeviceActionValue.Screenshot);
            BindTile(pnlLongPressed_None, pbLongPressed_None, lblLongPressed_None, DeviceEventTrigger.LongPressed, DeviceActionValue.None);

            // Runs while _selectedButton is still null, so this call returns at once and changes
            // nothing.
            UpdateCardVisuals();
        }

        // 將單一磚塊 (Panel/PictureBox/Label) 綁上統一的 Tag 與 Click 事件
        private void BindTile(Panel pnl, PictureBox pb, Label lbl, DeviceEventTrigger trigger, DeviceActionValue action)
        {
            // The panel, picture and label share one tag instance. FunctionTile_Click therefore
            // gets the same trigger and action whichever of the three receives the click.
            var tag = new Tuple<DeviceEventTrigger, DeviceActionValue>(trigger, action);
            pnl.Tag = tag; pb.Tag = tag; lbl.Tag = tag;
            
            pnl.Click += FunctionTile_Click;
            pb.Click += FunctionTile_Click;
            lbl.Click += FunctionTile_Click;
        }

        private void SetupTileRegions()
        {
            // Round the function tile panels
            foreach (Panel pnl in new[] { pnlPressed_Screen, pnlPressed_Hotkey, pnlPressed_Screenshot, pnlPressed_None,
                                          pnlLongPressed_Screen, pnlLongPressed_Hotkey, pnlLongPressed_Screenshot, pnlLongPressed_None })
            {
                // Each tile is 80x120, so the region is an 80x120 rounded rectangle with radius
                // 12. Anything drawn outside the region is clipped.
                using var path = SidebarDraw.RoundedRect(new Rectangle(0, 0, pnl.Width, pnl.Height), 12);
                pnl.Region = new Region(path);
            }

            // Round the main action cards
            using var pathPressed = SidebarDraw.RoundedRect(new Rectangle(0, 0, pnlActionPressed.Width, pnlActionPressed.Height), 16);
            pnlActionPressed.Region = new Region(pathPressed);

            using var pathLong = SidebarDraw.RoundedRect(new Rectangle(0, 0, pnlActionLongPressed.Width, pnlActionLongPressed.Height), 16);
            pnlActionLongPressed.Region = new Region(pathLong);

            // Round the empty state panel
            using var pathEmpty = SidebarDraw.RoundedRect(new Rectangle(0, 0, panelEmptyState.Width, panelEmptyState.Height), 16);
            panelEmptyState.Region = new Region(pathEmpty);
        }

        private void SetupCardPaint()
        {
            pnlActionPressed.Paint += CardPanel_Paint;
            pnlActionLongPressed.Paint += CardPanel_Paint;
        }

        private void CardPanel_Paint(object? sender, PaintEventArgs e)
        {
            Panel? pnl = sender as Panel;
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // The border is drawn inside the clip region: it is inset by 1 pixel and reduced by 3
            // pixels so that the 1.5-pixel pen is not cut off at the rounded edge.
            using var path = SidebarDraw.RoundedRect(new Rectangle(1, 1, pnl.Width - 3, pnl.Height - 3), 16);
            using var pen = new Pen(Color.FromArgb(210, 210, 210), 1.5f);
            g.DrawPath(pen, path);
        }

        private void FunctionTile_Click(object? sender, EventArgs e)
        {
            // Controls without the tuple tag are ignored. Every bound control got its tag from
            // BindTile.
            if (sender is not Control ctrl || ctrl.Tag is not Tuple<DeviceEventTrigger, DeviceActionValue> data) return;
            DeviceEventTrigger trigger = data.Item1;
            DeviceActionValue action = data.Item2;

            if (_selectedButton == null) return;

            // 韌體未實作 0x06 或此按鍵未宣告 0x80 → 禁止點擊，禁止任何 TX。
            if (!_buttonDefineSupported) return;
            // Bit 0x80 of the capability mask marks the control as programmable. Without it a
            // click sends nothing and changes nothing.
            if ((_selectedButton.CapabilityMask & 0x80) == 0) return;

            // 處理快捷鍵
            if (action == DeviceActionValue.HotKey)
            {
                // A hot key needs a key combination, so nothing is written until the keyboard
                // dialog returns OK.
                OpenVirtualKeyboardAndApply(trigger);
                return;
            }

            // 操作按鈕
            SetFunctionAndApply(trigger, action);
        }

        #region 指令邏輯與寫入

        private void SetFunctionAndApply(DeviceEventTrigger trigger, DeviceActionValue function)
        {
            if (_selectedButton == null) return;

            // The snapshot is taken before the model changes, so it holds the old Function and
            // HotKey for this trigger.
            CapturePendingWrite(trigger);

            _selectedButton.Actions[trigger].Function = function;
            // The stored hot key text is cleared for every function other than HotKey, so a later
            // switch back to HotKey starts the keyboard dialog empty.
            if (function != DeviceActionValue.HotKey)
                _selectedButton.Actions[trigger].HotKey = "";

            // The UI shows the new choice before the device confirms it. A failure reply undoes
            // the change through NotifyWriteFailed.
            UpdateCardVisuals();
            ApplySingleAction(trigger);
        }

        private void OpenVirtualKeyboardAndApply(DeviceEventTrigger trigger)
        {
            if (_selectedButton == null) return;

            if ((_selectedButton.CapabilityMask & 0x80) == 0) return;

            // The dialog is prefilled with the trigger's current hot key text, or with an empty
            // string when the trigger has no entry.
            using var kbForm = new Forms.FormVirtualKeyboard(
                _selectedButton.Actions.ContainsKey(trigger) ? _selectedButton.Actions[trigger].HotKey : ""
            );

            if (kbForm.ShowDialog() == DialogResult.OK)
            {
                // The snapshot is taken only after OK, so cancelling the dialog leaves both the
                // model and the pending state untouched.
                CapturePendingWrite(trigger);

                var kbResult = kbForm.Result;
                List<string> parts = new();
                if (kbResult.Ctrl) parts.Add("Ctrl");
                if (kbResult.Shift) parts.Add("Shift");
                if (kbResult.Alt) parts.Add("Alt");
                if (kbResult.Win) parts.Add("Win");
                // Modifiers always come first, in the fixed order Ctrl, Shift, Alt, Win. For
                // example, Ctrl and Shift plus the main key A join into "Ctrl + Shift + A".
                parts.AddRange(kbResult.MainKeys);

                _selectedButton.Actions[trigger].Function = DeviceActionValue.HotKey;
                _selectedButton.Actions[trigger].HotKey = string.Join(" + ", parts);
                UpdateCardVisuals();
                ApplySingleAction(trigger);
            }
        }

        private async Task ApplySingleAction(DeviceEventTrigger trigger)
        {
            // Clearing the flag here means that a later NotifyWriteFailed will not revert this
            // change, even though it was never sent.
            if (!USBHIDManager.IsConnected || _selectedButton == null) { _hasPendingWrite = false; return; }

            // 從 Id (例 "0_KNOB" / "0_BTN") 解析出對應的 Control ID（0x00）。
            if (!byte.TryParse(_selectedButton.Id.Split('_').First(), out byte controlId))
            {
                // Reached when the text before the first underscore is not a number from 0 to 255.
                // For example, "0_BTN" parses to 0x00, while "KNOB" or "256_BTN" fail to parse.
                DiagnosticLogger.Log($"ApplySingleAction: 無法從 Id \"{_selectedButton.Id}\" 解析 Control ID，未送出。", LogArea.HID);
                _hasPendingWrite = false;
                return;
            }

            var act = _selectedButton.Actions[trigger];
            DiagnosticLogger.Log($"ApplySingleAction: Set ID=0x{controlId:X2}, Trigger={trigger}, Function={act.Function}, HotKey=\"{act.HotKey}\"", LogArea.HID);

            // The task completes once the request has been sent. The device's reply reaches this
            // control later through NotifyWriteSucceeded or NotifyWriteFailed.
            await HIDSender.SetButtonDefinition(controlId, trigger, act.Function, act.HotKey);
            // ACK 由 HIDReceiver 收到 0x06 set result (status=0) 後呼叫 NotifyWriteSucceeded。
        }

        #endregion

        // ==========================================
        //  樂觀寫入確認 / 失敗回復
        // ==========================================
        // 必須在 _selectedButton 不為 null 時呼叫，記下「即將被改動」的特定 trigger，
        // 因為我們可能只改其中一個事件（Pressed / LongPressed），回復時只能動那一個。
        private void CapturePendingWrite(DeviceEventTrigger trigger)
        {
            _pendingTrigger       = trigger;
            _pendingPrevFunction  = _selectedButton.Actions[trigger].Function;
            _pendingPrevHotKey    = _selectedButton.Actions[trigger].HotKey;
            _hasPendingWrite      = true;
        }

        // 裝置回報 0x06 set result 失敗時呼叫：把剛寫入的值退回最後一次讀到的狀態，
        // 並在 footer 顯示「寫入失敗」提示。
        public void NotifyWriteFailed()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(NotifyWriteFailed));
                return;
            }

            // A failure reply that does not follow a write made from this page is only logged, so
            // a device-side error cannot overwrite the values shown.
            if (!_hasPendingWrite)
            {
                DiagnosticLogger.Log("NotifyWriteFailed: 無待確認的使用者操作，僅記錄。", LogArea.HID);
                return;
            }
            _hasPendingWrite = false;

            // Only the trigger recorded in the snapshot is restored. The other trigger keeps
            // whatever it currently holds.
            if (_selectedButton != null && _selectedButton.Actions.ContainsKey(_pendingTrigger))
            {
                DiagnosticLogger.Log($"NotifyWriteFailed: {_pendingTrigger} 退回 Function={_pendingPrevFunction}, HotKey=\"{_pendingPrevHotKey}\"", LogArea.HID);
                _selectedButton.Actions[_pendingTrigger].Function = _pendingPrevFunction;
                _selectedButton.Actions[_pendingTrigger].HotKey   = _pendingPrevHotKey;
                UpdateCardVisuals();
            }

            // The failure message stays in the footer until a later success clears it, or until
            // ClearDeviceData runs.
            _footerMessageKey = "ButtonDefineWriteFailed";
            RefreshFooter();
        }

        // 由 HIDReceiver 收到 0x06 set result (status=0) 後呼叫
        public void NotifyWriteSucceeded()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(NotifyWriteSucceeded));
                return;
            }
            // This only consumes the snapshot. The model already holds the value that was written.
            _hasPendingWrite = false;
            // 若先前曾顯示「寫入失敗」訊息，現在排除以恢復預設 footer
            if (_footerMessageKey == "ButtonDefineWriteFailed")
            {
                // Only the write-failed message is cleared. A ButtonDefineUnsupported footer stays
                // in place.
                _footerMessageKey = "";
                RefreshFooter();
            }
        }

        // 底部資訊：有狀態訊息鍵時優先顯示，否則顯示預設說明
        private void RefreshFooter()
        {
            // Reads the current language from DataCenter, not from a parameter. If the key is
            // missing from that table, the label keeps its previous text.
            var t = DataCenter.Translations[DataCenter.CurrentLang];
            string key = string.IsNullOrEmpty(_footerMessageKey) ? "lblFooterInfo" : _footerMessageKey;
            if (t.ContainsKey(key))
                lblFooterInfo.Text = t[key];
        }

        // ==========================================
        //  外部資料交換與同步
        // ==========================================
        // 清空本頁資料與選取狀態（斷線或換 device 時呼叫，避免 stale data 被髒帶）
        public void ClearDeviceData()
        {
            if (InvokeRequired) { Invoke(new Action(ClearDeviceData)); return; }
            _buttons.Clear();
            _selectedButton = null;
            // Support is assumed again so that the next device gets its own check instead of
            // inheriting the read-only state.
            _buttonDefineSupported = true;
            _hasPendingWrite = false;
            // The next device's tiles stay grey until a new sync pass finishes.
            _isSyncComplete = false;
            _footerMessageKey = "";
            RefreshFooter();
            pnlActionPressed.Visible = false;
            pnlActionLongPressed.Visible = false;
            panelEmptyState.Visible = true;
        }

        // 韌體未實作 0x06（察覺 0x06 GET result=0xFF）：把按鍵定義區轉成唯讀空狀態。
        // 按鍵本體仍存在於裝置端，不刪除 _buttons，但鎖定所有寫入入口並顯示提示。
        public void NotifyButtonDefineUnsupported()
        {
            if (InvokeRequired) { Invoke(new Action(NotifyButtonDefineUnsupported)); return; }
            // Repeated calls return here, so the log entry and the footer update happen only once
            // per device.
            if (!_buttonDefineSupported) return; // 旗標已設定過，避免重複處理

            _buttonDefineSupported = false;
            DiagnosticLogger.Log("NotifyButtonDefineUnsupported: 韌體未實作 0x06，按鍵定義頁轉為唯讀灰階。", LogArea.HID);

            _footerMessageKey = "ButtonDefineUnsupported";
            RefreshFooter();
            // UpdateCardVisuals now takes the disabled branch. FunctionTile_Click also rejects
            // every click, because it checks the same flag.
            UpdateCardVisuals();
        }

        public void UpdateDeviceButtons(List<DeviceButton> newButtons)
        {
            if (InvokeRequired) { Invoke(new Action(() => UpdateDeviceButtons(newButtons))); return; }
            // An empty or null list is ignored and the current state is kept. Clearing the page
            // goes through ClearDeviceData.
            if (newButtons == null || newButtons.Count == 0) return;

            // 當外部傳入的 list 與 _buttons 是同一個 reference（CapabilityDetailUpdated 由
            // RuntimeDecoder/HIDReceiver 就地 mutate _buttons 時會發生）時，若再執行
            //   _buttons.Clear(); _buttons.AddRange(newButtons);
            // 會把剛寫入的 CapabilityMask 清空，導致此處永遠找不到帶 0x80 的自訂鍵 → _selectedButton=null，
            // 按鍵定義頁顯示空狀態。改成「就地更新」：保留已知 id 的既有項目（以其現有 Actions 為準，
            // 裝置端真實 button definition 由 SyncFromDevice 隨後重讀），移除裝置不再宣告的 id，
            // 並補齊新增 id。
            if (!ReferenceEquals(newButtons, _buttons))
            {
                // ToDictionary throws on a duplicate Id, so _buttons must hold each Id at most
                // once.
                var existing = _buttons.ToDictionary(b => b.Id);
                var newIds = new HashSet<string>(newButtons.Select(b => b.Id));
                // Example: _buttons holds [0_BTN, 1_BTN] and the new list holds [1_BTN with mask
                // 0x83, 2_BTN]. 0_BTN is removed, 1_BTN keeps its Actions and takes mask 0x83, and
                // 2_BTN is appended at the end, giving [1_BTN, 2_BTN].
                _buttons.RemoveAll(b => !newIds.Contains(b.Id));
                foreach (var newBtn in newButtons)
                {
                    if (existing.TryGetValue(newBtn.Id, out var cur))
                    {
                        cur.CapabilityMask = newBtn.CapabilityMask;
                    }
                    else
                    {
                        _buttons.Add(newBtn);
                    }
                }
            }
            // 按鍵定義頁使用者意圖僅針對可編程按鍵（capability mask bit 7 / 0x80）。
            // 若此清單中已無 0x80 按鍵（例如韌體 capability 只宣告 0x07——FW 舊版 AO=0x00 全部 bit 標 0x07），
            // 必須把 _selectedButton 設為 null 並刷新 UI 進入空狀態，否則頁面會保留上一個裝置的自訂鍵定義
            // （把其他裝置的自訂鍵顯示到本頁面上，導致使用者誤以為本頁面支援該裝置的自訂鍵）。
            var pick = _buttons.FirstOrDefault(b => (b.CapabilityMask & 0x80) != 0);
            if (pick == null)
            {
                DiagnosticLogger.Log($"UpdateDeviceButtons: 能力清單 {_buttons.Count} 個控制中沒有可編程 (0x80) 按鍵，按鍵定義頁不顯示。清單=[{string.Join(", ", _buttons.Select(b => $"{b.Id}/0x{b.CapabilityMask:X2}"))}]", LogArea.HID);
                _selectedButton = null;
                UpdateMainUI();
                return;
            }
            DiagnosticLogger.Log($"UpdateDeviceButtons: 選定自訂鍵 Id={pick.Id}, Mask=0x{pick.CapabilityMask:X2}, Press={(pick.CapabilityMask & 0x01) != 0}, LongPress={(pick.CapabilityMask & 0x02) != 0}", LogArea.HID);
            // Resetting this greys the tiles until the next SyncFromDevice pass finishes. A call
            // through RefreshUI therefore also greys them until the next sync.
            _isSyncComplete = false;

            SelectButton(pick);
        }

        private void SelectButton(DeviceButton button)
        {
            _selectedButton = button;
            UpdateMainUI();
        }

        private void UpdateMainUI()
        {
            bool hasSelection = _selectedButton != null;
            panelEmptyState.Visible = !hasSelection;

            if (!hasSelection)
            {
                pnlActionPressed.Visible = false;
                pnlActionLongPressed.Visible = false;
                return;
            }

            // For example, a mask of 0x81 shows only the single-press card, while 0x83 shows both
            // cards. A programmable control with neither bit shows no card and no empty state.
            uint mask = _selectedButton.CapabilityMask;
            bool hasPress = (mask & 0x01) != 0;
            bool hasLongPress = (mask & 0x02) != 0;
            pnlActionPressed.Visible = hasPress;
            pnlActionLongPressed.Visible = hasLongPress;

            UpdateCardVisuals();
            // Passing true invalidates the child controls too, so the rounded card borders are
            // repainted along with the tiles.
            Invalidate(true);
        }

        private void UpdateCardVisuals()
        {
            if (_selectedButton == null) return;

            // 韌體未實作 0x06：所有磚塊灰成 disabled 風格（不論使用者什麼狀態都無法編輯）
            if (!_buttonDefineSupported)
            {
                // Disabled takes priority over the sync check, so an unsupported device never
                // shows a selection, even after a sync.
                SetAllTilesDisabled();
                return;
            }
            // 沒從裝置收到任何 0x06 reply 前也灰掉（避免初次顯示顯示為「未選擇任何功能」造成誤解）
            if (!_isSyncComplete)
            {
                SetAllTilesDisabled();
                return;
            }

            // 點擊與選取狀態
            if (_selectedButton.Actions.ContainsKey(DeviceEventTrigger.Pressed))
            {
                var currentFn = _selectedButton.Actions[DeviceEventTrigger.Pressed].Function;

                // Exactly one of the four tiles matches the current function and is drawn in blue
                // with the selected icon. A function outside these four leaves all four tiles
                // unselected.
                UpdateTileVisual(pnlPressed_Screen, pbPressed_Screen, lblPressed_Screen, currentFn == DeviceActionValue.DisplayOnOff, _imgSelectedScreen, _imgUnselectedScreen);
                UpdateTileVisual(pnlPressed_Hotkey, pbPressed_Hotkey, lblPressed_Hotkey, currentFn == DeviceActionValue.HotKey, _imgSelectedHotkey, _imgUnselectedHotkey);
                UpdateTileVisual(pnlPressed_Screenshot, pbPressed_Screenshot, lblPressed_Screenshot, currentFn == DeviceActionValue.Screenshot, _imgSelectedScreenshot, _imgUnselectedScreenshot);
                UpdateTileVisual(pnlPressed_None, pbPressed_None, lblPressed_None, currentFn == DeviceActionValue.None, _imgSelectedNone, _imgUnselectedNone);
            }

            if (_selectedButton.Actions.ContainsKey(DeviceEventTrigger.LongPressed))
            {
                var currentFn = _selectedButton.Actions[DeviceEventTrigger.LongPressed].Function;
                UpdateTileVisual(pnlLongPressed_Screen, pbLongPressed_Screen, lblLongPressed_Screen, currentFn == DeviceActionValue.DisplayOnOff, _imgSelectedScreen, _imgUnselectedScreen);
                UpdateTileVisual(pnlLongPressed_Hotkey, pbLongPressed_Hotkey, lblLongPressed_Hotkey, currentFn == DeviceActionValue.HotKey, _imgSelectedHotkey, _imgUnselectedHotkey);
                UpdateTileVisual(pnlLongPressed_Screenshot, pbLongPressed_Screenshot, lblLongPressed_Screenshot, currentFn == DeviceActionValue.Screenshot, _imgSelectedScreenshot, _imgUnselectedScreenshot);
                UpdateTileVisual(pnlLongPressed_None, pbLongPressed_None, lblLongPressed_None, currentFn == DeviceActionValue.None, _imgSelectedNone, _imgUnselectedNone);
            }
        }

        private void UpdateTileVisual(Panel pnl, PictureBox pb, Label lbl, bool isSelected, Image selectedImg, Image unselectedImg)
        {
            pnl.BackColor = isSelected ? COLOR_PRIMARY : COLOR_TILE_UNSELECTED;
            // Assigning a null image from a failed resource load leaves the picture box empty. The
            // background and text colours are still applied.
            pb.Image = isSelected ? selectedImg : unselectedImg;
            lbl.ForeColor = isSelected ? Color.White : COLOR_TILE_TEXT_NORMAL;
        }

        private void SetAllTilesDisabled()
        {
            SetTileDisabled(pnlPressed_Screen, pbPressed_Screen, lblPressed_Screen, _imgUnselectedScreen);
            SetTileDisabled(pnlPressed_Hotkey, pbPressed_Hotkey, lblPressed_Hotkey, _imgUnselectedHotkey);
            SetTileDisabled(pnlPressed_Screenshot, pbPressed_Screenshot, lblPressed_Screenshot, _imgUnselectedScreenshot);
            SetTileDisabled(pnlPressed_None, pbPressed_None, lblPressed_None, _imgUnselectedNone);
            SetTileDisabled(pnlLongPressed_Screen, pbLongPressed_Screen, lblLongPressed_Screen, _imgUnselectedScreen);
            SetTileDisabled(pnlLongPressed_Hotkey, pbLongPressed_Hotkey, lblLongPressed_Hotkey, _imgUnselectedHotkey);
            SetTileDisabled(pnlLongPressed_Screenshot, pbLongPressed_Screenshot, lblLongPressed_Screenshot, _imgUnselectedScreenshot);
            SetTileDisabled(pnlLongPressed_None, pbLongPressed_None, lblLongPressed_None, _imgUnselectedNone);
        }

        private void SetTileDisabled(Panel pnl, PictureBox pb, Label lbl, Image unselectedImg)
        {
            pnl.BackColor = COLOR_TILE_DISABLED;
            pb.Image = unselectedImg;
            lbl.ForeColor = COLOR_TILE_TEXT_DISABLED;
        }

        // ==========================================
        // 裝置狀態同步 (Base Station 專屬)
        // ==========================================
        public async Task SyncFromDevice(bool forceRefreshCapacity = false)
        {
            if (!USBHIDManager.IsConnected)
            {
                return;
            }

            if (_isSyncing)
            {
                return;
            }

            _isSyncing = true;
            try
            {
                // This request only asks for the capability list and then returns. The per-trigger
                // reads happen in a later call, made after the capability reply has filled
                // _buttons.
                if (forceRefreshCapacity || _buttons == null || _buttons.Count == 0)
                {
                    DiagnosticLogger.Log("Requesting Device Capacity (0x04)...", LogArea.HID);
                    await HIDSender.GetDeviceInfo((byte)DataType.DeviceButtonDefine);
                    // 注意：接收到 0x04 Capacity 後會由 HIDReceiver 觸發後續的按鈕查詢
                    return;
                }

                // 依照按鈕的實際能力 (capability mask) 查詢按鍵行為，
                // 避免對不支援的 trigger 送請求導致 AA 05 00 06 FF 0C 9x（9x = 0x06 + 0x90: error in deviceType）。
                DiagnosticLogger.Log($"Syncing button definitions from device... ({_buttons.Count} controls)", LogArea.HID);
                // Iterates over a copy, so UpdateDeviceButtons can change _buttons during the
                // awaits without breaking this enumeration.
                foreach (var btn in _buttons.ToList())
                {
                    if (!byte.TryParse(btn.Id.Split('_').First(), out byte id)) { DiagnosticLogger.Log("SyncFromDevice: 無法從 Id \"" + btn.Id + "\" 解析 Control ID，略過。", LogArea.HID); continue; }
                    foreach (DeviceEventTrigger trig in (DeviceEventTrigger[])System.Enum.GetValues(typeof(DeviceEventTrigger)))
                    {
                        // Trigger values not listed in the switch keep requiredBit at 0, so the
                        // mask test below always skips them.
                        byte requiredBit = 0;
                        switch (trig)
                        {
                            case DeviceEventTrigger.Pressed:         requiredBit = 0x01; break;
                            case DeviceEventTrigger.LongPressed:     requiredBit = 0x02; break;
                            case DeviceEventTrigger.CW_Rotation:     requiredBit = 0x04; break;
                            case DeviceEventTrigger.CCW_Rotation:    requiredBit = 0x08; break;
                        }
                        // For example, a mask of 0x83 passes Pressed (0x01) and LongPressed (0x02)
                        // and skips both rotations. That makes two requests and about 400 ms of
                        // delay.
                        if ((btn.CapabilityMask & requiredBit) == 0)
                        {
                            DiagnosticLogger.Log($"SyncFromDevice: Skip ID=0x{id:X2}, Trigger={trig} (Mask=0x{btn.CapabilityMask:X2} 未宣告此能力)", LogArea.HID);
                            continue;
                        }
                        DiagnosticLogger.Log($"SyncFromDevice: Get ID=0x{id:X2}, Trigger={trig}", LogArea.HID);
                        await HIDSender.GetButtonDefinition(id, trig);
                        await System.Threading.Tasks.Task.Delay(200); // 避免 HID 封包碰撞
                    }
                }
            }
            finally
            {
                _isSyncing = false;
                // The finally block also runs after the capability-request return above, so the
                // tiles become live after that path as well.
                _isSyncComplete = true;
                // After an await this code can resume on a pool thread, so the tile update is sent
                // back to the UI thread when needed.
                if (InvokeRequired) Invoke(new Action(UpdateCardVisuals));
                else UpdateCardVisuals();
            }
        }
        // 接收從裝置端讀取到的按鍵設定
        public void UpdateButtonAction(byte controlId, DeviceEventTrigger action, DeviceActionValue function, string hotkey)
        {
            if (InvokeRequired) 
            { 
                Invoke(new Action(() => UpdateButtonAction(controlId, action, function, hotkey))); 
                return; 
            }

            // 優先匹配完整 Id（例如 "0_KNOB" 與 "0_BTN" 才能分辨旋鈕與按鈕）；
            // 韌體回應的 Control ID 起始自 0x00，故 Id.Split('_')[0].ToString() 直接對應 controlId。
            string targetId = controlId.ToString();
            // With controlId 0, an entry "0_BTN" matches through the _BTN branch and "0_KNOB"
            // matches through the _KNOB branch. A bare "0" matches directly, and the first
            // matching entry in list order is used.
            var btn = _buttons.FirstOrDefault(b => b.Id == targetId + (b.Id.EndsWith("_BTN") ? "_BTN" : "_KNOB") || b.Id == targetId);
            if (btn == null)
            {
                // 退化比對：Id 可能尚未含後綴
                btn = _buttons.FirstOrDefault(b => b.Id.StartsWith(targetId + "_"));
            }
            if (btn == null)
            {
                DiagnosticLogger.Log($"UpdateButtonAction: ControlId={controlId} 不在能力清單中，略過。清單=[{string.Join(", ", _buttons.Select(b => b.Id))}]", LogArea.HID);
                return;
            }

            // A reply for a trigger the control has no Actions entry for is dropped without a log
            // entry.
            if (btn.Actions.ContainsKey(action))
            {
                btn.Actions[action].Function = function;
                btn.Actions[action].HotKey = hotkey;

                // The UI is redrawn only when the reply is for the control shown on the page.
                // Replies for other controls only update the model.
                if (_selectedButton != null && _selectedButton.Id == btn.Id)
                {
                    UpdateMainUI();
                }
            }
        }

        // 供外部查詢特定按鈕設定 (用於同步)
        public DeviceActionValue? GetButtonFunction(byte controlId, DeviceEventTrigger action)
        {
            // 優先匹配完整 Id（例如 "0_KNOB" 與 "0_BTN" 才能分辨旋鈕與按鈕）；
            // 韌體回應的 Control ID 起始自 0x00，故 Id.Split('_')[0].ToString() 直接對應 controlId。
            string targetId = controlId.ToString();
            var btn = _buttons.FirstOrDefault(b => b.Id == targetId + (b.Id.EndsWith("_BTN") ? "_BTN" : "_KNOB") || b.Id == targetId);
            if (btn == null)
            {
                // 退化比對：Id 可能尚未含後綴
                btn = _buttons.FirstOrDefault(b => b.Id.StartsWith(targetId + "_"));
            }
            // Returns null both when no control matches and when the control has no entry for the
            // trigger. Callers cannot tell these two cases apart.
            if (btn != null && btn.Actions.ContainsKey(action))
            {
                return btn.Actions[action].Function;
            }
            return null;
        }

        public void RefreshUI()
        {
            if (InvokeRequired) { Invoke(new Action(RefreshUI)); return; }
            // Passing _buttons itself skips the merge step, so only the reselection and the reset
            // of _isSyncComplete take effect. An empty list makes that call return early, and only
            // UpdateMainUI runs.
            UpdateDeviceButtons(_buttons); // 保持原有邏輯
            UpdateMainUI();
        }

        public void ApplyLanguage(string lang)
        {
            // Indexing throws KeyNotFoundException if lang or one of the keys read directly below
            // is missing. Only the tile labels go through GetFuncText's fallback.
            var t = DataCenter.Translations[lang];

            // 底部資訊（狀態驅動：若有 _footerMessageKey 則優先顯示狀態訊息）
            RefreshFooter();

            lblEmptyTitle.Text = t["EmptyStateTitle"];
            lblEmptySubtitle.Text = t["EmptyStateSubtitle"];

            // 主卡片
            lblTitle_Pressed.Text = t["Action_Pressed"];
            lblSub_Pressed.Text = t["ActionDesc_Pressed"];
            lblTitle_LongPressed.Text = t["Action_LongPressed"];
            lblSub_LongPressed.Text = t["ActionDesc_LongPressed"];

            // 功能圖塊 — 優先使用語系檔提供的 Func_Display / Func_Hotkey / Func_Screenshot / Func_None 鍵值；
            // 因語系檔請勿編輯，若鍵不存在或空字串則退而求其次，採用繁簡體相對應的正確描述。
            lblPressed_Screen.Text       = GetFuncText(t, "Func_Display", lang, "外接显示器开关");
            lblPressed_Hotkey.Text       = GetFuncText(t, "Func_Hotkey", lang, "快捷键");
            lblPressed_Screenshot.Text   = GetFuncText(t, "Func_Screenshot", lang, "屏幕截图");
            lblPressed_None.Text         = GetFuncText(t, "Func_None", lang, "无");

            lblLongPressed_Screen.Text   = GetFuncText(t, "Func_Display", lang, "外接显示器开关");
            lblLongPressed_Hotkey.Text   = GetFuncText(t, "Func_Hotkey", lang, "快捷键");
            lblLongPressed_Screenshot.Text = GetFuncText(t, "Func_Screenshot", lang, "屏幕截图");
            lblLongPressed_None.Text     = GetFuncText(t, "Func_None", lang, "无");

            // Redraws the cards and tiles after the label texts have changed.
            UpdateMainUI(); // 語言更新後刷新
        }

        // 共用的功能標題取得輔助函式：
        //   1) 直接使用語系檔的 key（繁體 / 英文均有完整 Func_* 條目）；
        //   2) 若鍵不存在或空字串，依語言給出正確的預設值（特別是簡體中文必須回退原硬編碼文字）。
        private static string GetFuncText(Dictionary<string, string> t, string key, string lang, string defaultZhHans)
        {
            // A key whose value is empty or only whitespace counts as missing and falls through to
            // the built-in text.
            if (t.TryGetValue(key, out string? val) && !string.IsNullOrWhiteSpace(val))
                return val;

            // 簡體中文的硬編碼基線（與先前表現一致，確保回歸無虞）
            if (lang == "简体中文") return defaultZhHans;
            // 繁體中文的硬編碼基線
            if (lang == "繁體中文")
            {
                // For example, Func_Hotkey with a missing entry gives "快捷鍵" here. An unlisted key
                // falls back to the simplified text that the caller passed in.
                return key switch
                {
                    "Func_Display"     => "外接顯示器開關",
                    "Func_Hotkey"      => "快捷鍵",
                    "Func_Screenshot"  => "螢幕截圖",
                    "Func_None"        => "無",
                    "Func_MicMute"     => "麥克風靜音",
                    "Func_Speaker"     => "喇叭開關",
                    _                  => defaultZhHans,
                };
            }
            // 英文（或未知語言）
            return key switch
            {
                "Func_Display"     => "Display On/Off",
                "Func_Hotkey"      => "Hot Key",
                "Func_Screenshot"  => "Screenshot",
                "Func_None"        => "None",
                "Func_MicMute"     => "Mic Mute",
                "Func_Speaker"     => "Speaker On/Off",
                _                  => key,
            };
        }
        #region 工具方法

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            CenterActionCards();
        }

        private void CenterActionCards()
        {
            int w = Width;
            int h = Height;
            // The DPI comes from a Graphics object created for this control and disposed right
            // after use. For example, 96 DPI gives a scale of 1.0 and 144 DPI gives 1.5.
            float scale; using (var g = CreateGraphics()) scale = g.DpiX / 96f; // 計算縮放比例，供動態計算座標與尺寸

            int cardW = (int)(250 * scale);
            int cardH = (int)(445 * scale);
            int gap = (int)(30 * scale);

            // At scale 1.0 the cards are 250x445 with a gap of 30, so totalW is 530. At scale 1.5
            // they are 375x667 with a gap of 45.
            int totalW = cardW * 2 + gap;
            // At 534x520 with a 30-pixel footer, startX is (534−530)/2 = 2, which is raised to 10,
            // and startY is (520−445−30)/2 = 22.
            int startX = (w - totalW) / 2;
            int startY = (h - cardH - pnlFooter.Height) / 2;

            if (startX < 10) startX = 10;
            if (startY < 10) startY = 10;

            pnlActionPressed.Location = new Point(startX, startY);
            pnlActionPressed.Size = new Size(cardW, cardH);

            // The second card starts one card width plus the gap to the right of the first. With
            // the numbers above that is 10+250+30 = 290.
            pnlActionLongPressed.Location = new Point(startX + cardW + gap, startY);
            pnlActionLongPressed.Size = new Size(cardW, cardH);

            // 空狀態面板置中
            int emptyStateX = (w - panelEmptyState.Width) / 2;
            // At 534x520 the 534x190 panel gives X = 0, which is raised to 10, and Y = (520−190)/2
            // = 165.
            int emptyStateY = (h - panelEmptyState.Height) / 2;
            if (emptyStateX < 10) emptyStateX = 10;
            if (emptyStateY < 10) emptyStateY = 10;
            panelEmptyState.Location = new Point(emptyStateX, emptyStateY);
        }

        /// <summary>
        /// 從嵌入資源載入圖片
        /// </summary>
        private Image? LoadResourceImage(string fileName)
        {
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                // Resource names are the assembly's root namespace, "image", and the dotted path
                // of the file, so "Gen2.buttondefine.selected_none.png" becomes
                // "DralaNo.image.Gen2.buttondefine.selected_none.png".
                string resName = $"DralaNo.image.{fileName}";
                // Not disposed here: the image reads from its stream for as long as it lives.
                var stream = assembly.GetManifestResourceStream(resName);
                // A missing resource name returns null without logging. Only an exception, for
                // example from image data that cannot be decoded, is logged.
                if (stream != null) return Image.FromStream(stream);
            }
            catch (Exception ex)
            {
                DiagnosticLogger.Log($"Error loading embedded resource {fileName}: {ex.Message}", LogArea.General);
            }
            return null;
        }

        #endregion

    }
}
