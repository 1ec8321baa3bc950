namespace DralaNo.Forms
{
    partial class FormHidTest
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lblTitle = new Label();
            lblConnectionParams = new Label();
            btnConnect = new Button();
            btnDisconnect = new Button();
            lblStatus = new Label();
            gbGetInfo = new GroupBox();
            btnGetModel = new Button();
            btnGetSerial = new Button();
            btnGetDate = new Button();
            btnGetCapacity = new Button();
            gbControlState = new GroupBox();
            btnTakeControl = new Button();
            btnReleaseControl = new Button();
            gbLedColor = new GroupBox();
            btnLedRed = new Button();
            btnLedGreen = new Button();
            btnLedBlue = new Button();
            gbHostOs = new GroupBox();
            btnOsWindows = new Button();
            btnOsMac = new Button();
            gbButtonDef = new GroupBox();
            lblCmbControlId = new Label();
            cmbControlId = new ComboBox();
            lblCmbTrigger = new Label();
            cmbTrigger = new ComboBox();
            lblCmbFunc = new Label();
            cmbFunc = new ComboBox();
            lblHotkey = new Label();
            txtHotkeyInput = new TextBox();
            btnOpenKeyboard = new Button();
            btnSetDef = new Button();
            btnGetDef = new Button();
            gbMuteState = new GroupBox();
            btnMute = new Button();
            btnUnmute = new Button();
            gbHeartbeat = new GroupBox();
            btnKeepAlive = new Button();
            txtLogRaw = new TextBox();
            txtLogParsed = new TextBox();
            lblLogRaw = new Label();
            lblLogParsed = new Label();
            btnClearLog = new Button();
            lstCapacity = new ListBox();
            lblLstTitle = new Label();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            textBox_VID = new TextBox();
            textBox_PID = new TextBox();
            textBox_UsagePage = new TextBox();
            textBox_Usage = new TextBox();
            gbGetInfo.SuspendLayout();
            gbControlState.SuspendLayout();
            gbLedColor.SuspendLayout();
            gbHostOs.SuspendLayout();
            gbButtonDef.SuspendLayout();
            gbMuteState.SuspendLayout();
            gbHeartbeat.SuspendLayout();
            SuspendLayout();
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Font = new Font("Microsoft YaHei UI", 14.25F, FontStyle.Bold);
            lblTitle.Location = new Point(12, 9);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(291, 24);
            lblTitle.TabIndex = 0;
            lblTitle.Text = "GT Travel Dock HID Test Utility";
            // 
            // lblConnectionParams
            // 
            lblConnectionParams.AutoSize = true;
            lblConnectionParams.Location = new Point(15, 687);
            lblConnectionParams.Name = "lblConnectionParams";
            lblConnectionParams.Size = new Size(410, 15);
            lblConnectionParams.TabIndex = 1;
            lblConnectionParams.Text = "Params: VID=0x27C0, PID=0x0859, UsagePage=0xFF0A, Usage=0x00FF";
            // 
            // btnConnect
            // 
            btnConnect.Location = new Point(15, 99);
            btnConnect.Name = "btnConnect";
            btnConnect.Size = new Size(100, 30);
            btnConnect.TabIndex = 2;
            btnConnect.Text = "Connect";
            btnConnect.UseVisualStyleBackColor = true;
            btnConnect.Click += BtnConnect_Click;
            // 
            // btnDisconnect
            // 
            btnDisconnect.Location = new Point(121, 99);
            btnDisconnect.Name = "btnDisconnect";
            btnDisconnect.Size = new Size(100, 30);
            btnDisconnect.TabIndex = 3;
            btnDisconnect.Text = "Disconnect";
            btnDisconnect.UseVisualStyleBackColor = true;
            btnDisconnect.Click += BtnDisconnect_Click;
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = true;
            lblStatus.ForeColor = Color.Red;
            lblStatus.Location = new Point(235, 107);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(124, 15);
            lblStatus.TabIndex = 4;
            lblStatus.Text = "Status: Disconnected";
            // 
            // gbGetInfo
            // 
            gbGetInfo.Controls.Add(btnGetModel);
            gbGetInfo.Controls.Add(btnGetSerial);
            gbGetInfo.Controls.Add(btnGetDate);
            gbGetInfo.Controls.Add(btnGetCapacity);
            gbGetInfo.Location = new Point(15, 144);
            gbGetInfo.Name = "gbGetInfo";
            gbGetInfo.Size = new Size(380, 60);
            gbGetInfo.TabIndex = 5;
            gbGetInfo.TabStop = false;
            gbGetInfo.Text = "0x01 Get Device Info";
            // 
            // btnGetModel
            // 
            btnGetModel.Location = new Point(6, 22);
            btnGetModel.Name = "btnGetModel";
            btnGetModel.Size = new Size(85, 30);
            btnGetModel.TabIndex = 0;
            btnGetModel.Text = "Model";
            btnGetModel.UseVisualStyleBackColor = true;
            btnGetModel.Click += BtnGetModel_Click;
            // 
            // btnGetSerial
            // 
            btnGetSerial.Location = new Point(97, 22);
            btnGetSerial.Name = "btnGetSerial";
            btnGetSerial.Size = new Size(85, 30);
            btnGetSerial.TabIndex = 1;
            btnGetSerial.Text = "Serial";
            btnGetSerial.UseVisualStyleBackColor = true;
            btnGetSerial.Click += BtnGetSerial_Click;
            // 
            // btnGetDate
            // 
            btnGetDate.Location = new Point(188, 22);
            btnGetDate.Name = "btnGetDate";
            btnGetDate.Size = new Size(85, 30);
            btnGetDate.TabIndex = 2;
            btnGetDate.Text = "Date";
            btnGetDate.UseVisualStyleBackColor = true;
            btnGetDate.Click += BtnGetDate_Click;
            // 
            // btnGetCapacity
            // 
            btnGetCapacity.Location = new Point(279, 22);
            btnGetCapacity.Name = "btnGetCapacity";
            btnGetCapacity.Size = new Size(85, 30);
            btnGetCapacity.TabIndex = 3;
            btnGetCapacity.Text = "Capacity";
            btnGetCapacity.UseVisualStyleBackColor = true;
            btnGetCapacity.Click += BtnGetCapacity_Click;
            // 
            // gbControlState
            // 
            gbControlState.Controls.Add(btnTakeControl);
            gbControlState.Controls.Add(btnReleaseControl);
            gbControlState.Location = new Point(15, 214);
            gbControlState.Name = "gbControlState";
            gbControlState.Size = new Size(380, 60);
            gbControlState.TabIndex = 6;
            gbControlState.TabStop = false;
            gbControlState.Text = "0x02 Control State";
            // 
            // btnTakeControl
            // 
            btnTakeControl.Location = new Point(6, 22);
            btnTakeControl.Name = "btnTakeControl";
            btnTakeControl.Size = new Size(120, 30);
            btnTakeControl.TabIndex = 0;
            btnTakeControl.Text = "Take Control (0x01)";
            btnTakeControl.UseVisualStyleBackColor = true;
            btnTakeControl.Click += BtnTakeControl_Click;
            // 
            // btnReleaseControl
            // 
            btnReleaseControl.Location = new Point(132, 22);
            btnReleaseControl.Name = "btnReleaseControl";
            btnReleaseControl.Size = new Size(130, 30);
            btnReleaseControl.TabIndex = 1;
            btnReleaseControl.Text = "Release Control(0x00)";
            btnReleaseControl.UseVisualStyleBackColor = true;
            btnReleaseControl.Click += BtnReleaseControl_Click;
            // 
            // gbLedColor
            // 
            gbLedColor.Controls.Add(btnLedRed);
            gbLedColor.Controls.Add(btnLedGreen);
            gbLedColor.Controls.Add(btnLedBlue);
            gbLedColor.Location = new Point(15, 284);
            gbLedColor.Name = "gbLedColor";
            gbLedColor.Size = new Size(380, 60);
            gbLedColor.TabIndex = 7;
            gbLedColor.TabStop = false;
            gbLedColor.Text = "0x03 Set LED Color (Zone 0)";
            // 
            // btnLedRed
            // 
            btnLedRed.BackColor = Color.MistyRose;
            btnLedRed.Location = new Point(6, 22);
            btnLedRed.Name = "btnLedRed";
            btnLedRed.Size = new Size(85, 30);
            btnLedRed.TabIndex = 0;
            btnLedRed.Text = "Red";
            btnLedRed.UseVisualStyleBackColor = false;
            btnLedRed.Click += BtnLedRed_Click;
            // 
            // btnLedGreen
            // 
            btnLedGreen.BackColor = Color.Honeydew;
            btnLedGreen.Location = new Point(97, 22);
            btnLedGreen.Name = "btnLedGreen";
            btnLedGreen.Size = new Size(85, 30);
            btnLedGreen.TabIndex = 1;
            btnLedGreen.Text = "Green";
            btnLedGreen.UseVisualStyleBackColor = false;
            btnLedGreen.Click += BtnLedGreen_Click;
            // 
            // btnLedBlue
            // 
            btnLedBlue.BackColor = Color.AliceBlue;
            btnLedBlue.Location = new Point(188, 22);
            btnLedBlue.Name = "btnLedBlue";
            btnLedBlue.Size = new Size(85, 30);
            btnLedBlue.TabIndex = 2;
            btnLedBlue.Text = "Blue";
            btnLedBlue.UseVisualStyleBackColor = false;
            btnLedBlue.Click += BtnLedBlue_Click;
            // 
            // gbHostOs
            // 
            gbHostOs.Controls.Add(btnOsWindows);
            gbHostOs.Controls.Add(btnOsMac);
            gbHostOs.Location = new Point(15, 354);
            gbHostOs.Name = "gbHostOs";
            gbHostOs.Size = new Size(380, 60);
            gbHostOs.TabIndex = 8;
            gbHostOs.TabStop = false;
            gbHostOs.Text = "0x04 Set Host OS";
            // 
            // btnOsWindows
            // 
            btnOsWindows.Location = new Point(6, 22);
            btnOsWindows.Name = "btnOsWindows";
            btnOsWindows.Size = new Size(110, 30);
            btnOsWindows.TabIndex = 0;
            btnOsWindows.Text = "Windows (0x01)";
            btnOsWindows.UseVisualStyleBackColor = true;
            btnOsWindows.Click += BtnOsWindows_Click;
            // 
            // btnOsMac
            // 
            btnOsMac.Location = new Point(122, 22);
            btnOsMac.Name = "btnOsMac";
            btnOsMac.Size = new Size(110, 30);
            btnOsMac.TabIndex = 1;
            btnOsMac.Text = "macOS (0x02)";
            btnOsMac.UseVisualStyleBackColor = true;
            btnOsMac.Click += BtnOsMac_Click;
            // 
            // gbButtonDef
            // 
            gbButtonDef.Controls.Add(lblCmbControlId);
            gbButtonDef.Controls.Add(cmbControlId);
            gbButtonDef.Controls.Add(lblCmbTrigger);
            gbButtonDef.Controls.Add(cmbTrigger);
            gbButtonDef.Controls.Add(lblCmbFunc);
            gbButtonDef.Controls.Add(cmbFunc);
            gbButtonDef.Controls.Add(lblHotkey);
            gbButtonDef.Controls.Add(txtHotkeyInput);
            gbButtonDef.Controls.Add(btnOpenKeyboard);
            gbButtonDef.Controls.Add(btnSetDef);
            gbButtonDef.Controls.Add(btnGetDef);
            gbButtonDef.Location = new Point(15, 424);
            gbButtonDef.Name = "gbButtonDef";
            gbButtonDef.Size = new Size(380, 130);
            gbButtonDef.TabIndex = 9;
            gbButtonDef.TabStop = false;
            gbButtonDef.Text = "0x05 / 0x06 Button Definition";
            // 
            // lblCmbControlId
            // 
            lblCmbControlId.AutoSize = true;
            lblCmbControlId.Location = new Point(10, 25);
            lblCmbControlId.Name = "lblCmbControlId";
            lblCmbControlId.Size = new Size(67, 15);
            lblCmbControlId.TabIndex = 0;
            lblCmbControlId.Text = "Control ID:";
            // 
            // cmbControlId
            // 
            cmbControlId.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbControlId.FormattingEnabled = true;
            cmbControlId.Location = new Point(80, 22);
            cmbControlId.Name = "cmbControlId";
            cmbControlId.Size = new Size(90, 23);
            cmbControlId.TabIndex = 1;
            // 
            // lblCmbTrigger
            // 
            lblCmbTrigger.AutoSize = true;
            lblCmbTrigger.Location = new Point(180, 25);
            lblCmbTrigger.Name = "lblCmbTrigger";
            lblCmbTrigger.Size = new Size(46, 15);
            lblCmbTrigger.TabIndex = 2;
            lblCmbTrigger.Text = "Action:";
            // 
            // cmbTrigger
            // 
            cmbTrigger.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTrigger.FormattingEnabled = true;
            cmbTrigger.Location = new Point(230, 22);
            cmbTrigger.Name = "cmbTrigger";
            cmbTrigger.Size = new Size(135, 23);
            cmbTrigger.TabIndex = 3;
            // 
            // lblCmbFunc
            // 
            lblCmbFunc.AutoSize = true;
            lblCmbFunc.Location = new Point(10, 55);
            lblCmbFunc.Name = "lblCmbFunc";
            lblCmbFunc.Size = new Size(58, 15);
            lblCmbFunc.TabIndex = 4;
            lblCmbFunc.Text = "Function:";
            // 
            // cmbFunc
            // 
            cmbFunc.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbFunc.FormattingEnabled = true;
            cmbFunc.Location = new Point(80, 52);
            cmbFunc.Name = "cmbFunc";
            cmbFunc.Size = new Size(90, 23);
            cmbFunc.TabIndex = 5;
            // 
            // lblHotkey
            // 
            lblHotkey.AutoSize = true;
            lblHotkey.Location = new Point(180, 55);
            lblHotkey.Name = "lblHotkey";
            lblHotkey.Size = new Size(50, 15);
            lblHotkey.TabIndex = 6;
            lblHotkey.Text = "Hotkey:";
            // 
            // txtHotkeyInput
            // 
            txtHotkeyInput.Location = new Point(235, 52);
            txtHotkeyInput.Name = "txtHotkeyInput";
            txtHotkeyInput.Size = new Size(95, 23);
            txtHotkeyInput.TabIndex = 7;
            // 
            // btnOpenKeyboard
            // 
            btnOpenKeyboard.Location = new Point(335, 51);
            btnOpenKeyboard.Name = "btnOpenKeyboard";
            btnOpenKeyboard.Size = new Size(30, 25);
            btnOpenKeyboard.TabIndex = 10;
            btnOpenKeyboard.Text = "⌨";
            btnOpenKeyboard.UseVisualStyleBackColor = true;
            btnOpenKeyboard.Click += BtnOpenKeyboard_Click;
            // 
            // btnSetDef
            // 
            btnSetDef.Location = new Point(80, 85);
            btnSetDef.Name = "btnSetDef";
            btnSetDef.Size = new Size(110, 30);
            btnSetDef.TabIndex = 8;
            btnSetDef.Text = "Set Def";
            btnSetDef.UseVisualStyleBackColor = true;
            btnSetDef.Click += BtnSetDef_Click;
            // 
            // btnGetDef
            // 
            btnGetDef.Location = new Point(200, 85);
            btnGetDef.Name = "btnGetDef";
            btnGetDef.Size = new Size(110, 30);
            btnGetDef.TabIndex = 9;
            btnGetDef.Text = "Get Def";
            btnGetDef.UseVisualStyleBackColor = true;
            btnGetDef.Click += BtnGetDef_Click;
            // 
            // gbMuteState
            // 
            gbMuteState.Controls.Add(btnMute);
            gbMuteState.Controls.Add(btnUnmute);
            gbMuteState.Location = new Point(15, 559);
            gbMuteState.Name = "gbMuteState";
            gbMuteState.Size = new Size(380, 60);
            gbMuteState.TabIndex = 10;
            gbMuteState.TabStop = false;
            gbMuteState.Text = "0x07 Set Mute State";
            // 
            // btnMute
            // 
            btnMute.Location = new Point(6, 22);
            btnMute.Name = "btnMute";
            btnMute.Size = new Size(110, 30);
            btnMute.TabIndex = 0;
            btnMute.Text = "Muted (0x01)";
            btnMute.UseVisualStyleBackColor = true;
            btnMute.Click += BtnMute_Click;
            // 
            // btnUnmute
            // 
            btnUnmute.Location = new Point(122, 22);
            btnUnmute.Name = "btnUnmute";
            btnUnmute.Size = new Size(110, 30);
            btnUnmute.TabIndex = 1;
            btnUnmute.Text = "Unmuted (0x00)";
            btnUnmute.UseVisualStyleBackColor = true;
            btnUnmute.Click += BtnUnmute_Click;
            // 
            // gbHeartbeat
            // 
            gbHeartbeat.Controls.Add(btnKeepAlive);
            gbHeartbeat.Location = new Point(15, 624);
            gbHeartbeat.Name = "gbHeartbeat";
            gbHeartbeat.Size = new Size(380, 60);
            gbHeartbeat.TabIndex = 11;
            gbHeartbeat.TabStop = false;
            gbHeartbeat.Text = "0x70 Keep Alive";
            // 
            // btnKeepAlive
            // 
            btnKeepAlive.Location = new Point(6, 22);
            btnKeepAlive.Name = "btnKeepAlive";
            btnKeepAlive.Size = new Size(140, 30);
            btnKeepAlive.TabIndex = 0;
            btnKeepAlive.Text = "Send Heartbeat";
            btnKeepAlive.UseVisualStyleBackColor = true;
            btnKeepAlive.Click += BtnKeepAlive_Click;
            // 
            // txtLogRaw
            // 
            txtLogRaw.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtLogRaw.Location = new Point(410, 209);
            txtLogRaw.Multiline = true;
            txtLogRaw.Name = "txtLogRaw";
            txtLogRaw.ReadOnly = true;
            txtLogRaw.ScrollBars = ScrollBars.Vertical;
            txtLogRaw.Size = new Size(360, 190);
            txtLogRaw.TabIndex = 12;
            // 
            // txtLogParsed
            // 
            txtLogParsed.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left;
            txtLogParsed.Location = new Point(410, 424);
            txtLogParsed.Multiline = true;
            txtLogParsed.Name = "txtLogParsed";
            txtLogParsed.ReadOnly = true;
            txtLogParsed.ScrollBars = ScrollBars.Vertical;
            txtLogParsed.Size = new Size(360, 236);
            txtLogParsed.TabIndex = 18;
            // 
            // lblLogRaw
            // 
            lblLogRaw.AutoSize = true;
            lblLogRaw.Location = new Point(410, 189);
            lblLogRaw.Name = "lblLogRaw";
            lblLogRaw.Size = new Size(64, 15);
            lblLogRaw.TabIndex = 16;
            lblLogRaw.Text = "Raw Data:";
            // 
            // lblLogParsed
            // 
            lblLogParsed.AutoSize = true;
            lblLogParsed.Location = new Point(410, 404);
            lblLogParsed.Name = "lblLogParsed";
            lblLogParsed.Size = new Size(78, 15);
            lblLogParsed.TabIndex = 17;
            lblLogParsed.Text = "Parsed Data:";
            // 
            // btnClearLog
            // 
            btnClearLog.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClearLog.Location = new Point(670, 670);
            btnClearLog.Name = "btnClearLog";
            btnClearLog.Size = new Size(100, 30);
            btnClearLog.TabIndex = 13;
            btnClearLog.Text = "Clear Log";
            btnClearLog.UseVisualStyleBackColor = true;
            btnClearLog.Click += BtnClearLog_Click;
            // 
            // lstCapacity
            // 
            lstCapacity.FormattingEnabled = true;
            lstCapacity.Location = new Point(410, 89);
            lstCapacity.Name = "lstCapacity";
            lstCapacity.Size = new Size(360, 94);
            lstCapacity.TabIndex = 14;
            // 
            // lblLstTitle
            // 
            lblLstTitle.AutoSize = true;
            lblLstTitle.Location = new Point(410, 71);
            lblLstTitle.Name = "lblLstTitle";
            lblLstTitle.Size = new Size(125, 15);
            lblLstTitle.TabIndex = 15;
            lblLstTitle.Text = "Capacity Device Info:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(15, 43);
            label1.Name = "label1";
            label1.Size = new Size(27, 15);
            label1.TabIndex = 19;
            label1.Text = "VID";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(106, 43);
            label2.Name = "label2";
            label2.Size = new Size(26, 15);
            label2.TabIndex = 19;
            label2.Text = "PID";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(197, 45);
            label3.Name = "label3";
            label3.Size = new Size(72, 15);
            label3.TabIndex = 19;
            label3.Text = "UsagePage";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(288, 45);
            label4.Name = "label4";
            label4.Size = new Size(43, 15);
            label4.TabIndex = 19;
            label4.Text = "Usage";
            // 
            // textBox_VID
            // 
            textBox_VID.Location = new Point(15, 61);
            textBox_VID.Name = "textBox_VID";
            textBox_VID.Size = new Size(85, 23);
            textBox_VID.TabIndex = 20;
            textBox_VID.Text = "0x0000";
            // 
            // textBox_PID
            // 
            textBox_PID.Location = new Point(106, 61);
            textBox_PID.Name = "textBox_PID";
            textBox_PID.Size = new Size(85, 23);
            textBox_PID.TabIndex = 20;
            textBox_PID.Text = "0x0000";
            // 
            // textBox_UsagePage
            // 
            textBox_UsagePage.Location = new Point(197, 63);
            textBox_UsagePage.Name = "textBox_UsagePage";
            textBox_UsagePage.Size = new Size(85, 23);
            textBox_UsagePage.TabIndex = 20;
            textBox_UsagePage.Text = "0x0000";
            // 
            // textBox_Usage
            // 
            textBox_Usage.Location = new Point(288, 63);
            textBox_Usage.Name = "textBox_Usage";
            textBox_Usage.Size = new Size(85, 23);
            textBox_Usage.TabIndex = 20;
            textBox_Usage.Text = "0x0000";
            // 
            // FormHidTest
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(784, 707);
            Controls.Add(textBox_Usage);
            Controls.Add(textBox_UsagePage);
            Controls.Add(textBox_PID);
            Controls.Add(textBox_VID);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(lblLstTitle);
            Controls.Add(lstCapacity);
            Controls.Add(btnClearLog);
            Controls.Add(txtLogRaw);
            Controls.Add(txtLogParsed);
            Controls.Add(lblLogRaw);
            Controls.Add(lblLogParsed);
            Controls.Add(gbHeartbeat);
            Controls.Add(gbMuteState);
            Controls.Add(gbButtonDef);
            Controls.Add(gbHostOs);
            Controls.Add(gbLedColor);
            Controls.Add(gbControlState);
            Controls.Add(gbGetInfo);
            Controls.Add(lblStatus);
            Controls.Add(btnDisconnect);
            Controls.Add(btnConnect);
            Controls.Add(lblConnectionParams);
            Controls.Add(lblTitle);
            Font = new Font("Microsoft YaHei UI", 9F);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "FormHidTest";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "GT Travel Dock HID Test Utility";
            gbGetInfo.ResumeLayout(false);
            gbControlState.ResumeLayout(false);
            gbLedColor.ResumeLayout(false);
            gbHostOs.ResumeLayout(false);
            gbButtonDef.ResumeLayout(false);
            gbButtonDef.PerformLayout();
            gbMuteState.ResumeLayout(false);
            gbHeartbeat.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Label lblTitle;
        private Label lblConnectionParams;
        private Button btnConnect;
        private Button btnDisconnect;
        private Label lblStatus;
        private GroupBox gbGetInfo;
        private Button btnGetModel;
        private Button btnGetSerial;
        private Button btnGetDate;
        private Button btnGetCapacity;
        private GroupBox gbControlState;
        private Button btnTakeControl;
        private Button btnReleaseControl;
        private GroupBox gbLedColor;
        private Button btnLedRed;
        private Button btnLedGreen;
        private Button btnLedBlue;
        private GroupBox gbHostOs;
        private Button btnOsWindows;
        private Button btnOsMac;
        private GroupBox gbButtonDef;
        private Label lblCmbControlId;
        private ComboBox cmbControlId;
        private Label lblCmbTrigger;
        private ComboBox cmbTrigger;
        private Label lblCmbFunc;
        private ComboBox cmbFunc;
        private Label lblHotkey;
        private TextBox txtHotkeyInput;
        private Button btnOpenKeyboard;
        private Button btnSetDef;
        private Button btnGetDef;
        private GroupBox gbMuteState;
        private Button btnMute;
        private Button btnUnmute;
        private GroupBox gbHeartbeat;
        private Button btnKeepAlive;
        private TextBox txtLogRaw;
        private TextBox txtLogParsed;
        private Label lblLogRaw;
        private Label lblLogParsed;
        private Button btnClearLog;
        private ListBox lstCapacity;
        private Label lblLstTitle;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox textBox_VID;
        private TextBox textBox_PID;
        private TextBox textBox_UsagePage;
        private TextBox textBox_Usage;
    }
}
