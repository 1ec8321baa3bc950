namespace DralaNo.UserControls
{
    partial class UserControl_DeviceButtonDefine
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContentArea = new System.Windows.Forms.Panel();
            panelEmptyState = new System.Windows.Forms.Panel();
            picEmptyIcon = new System.Windows.Forms.PictureBox();
            lblEmptyTitle = new System.Windows.Forms.Label();
            lblEmptySubtitle = new System.Windows.Forms.Label();
            pnlActionLongPressed = new System.Windows.Forms.Panel();
            pnlLongPressed_None = new System.Windows.Forms.Panel();
            lblLongPressed_None = new System.Windows.Forms.Label();
            pbLongPressed_None = new System.Windows.Forms.PictureBox();
            pnlLongPressed_Screenshot = new System.Windows.Forms.Panel();
            lblLongPressed_Screenshot = new System.Windows.Forms.Label();
            pbLongPressed_Screenshot = new System.Windows.Forms.PictureBox();
            pnlLongPressed_Hotkey = new System.Windows.Forms.Panel();
            lblLongPressed_Hotkey = new System.Windows.Forms.Label();
            pbLongPressed_Hotkey = new System.Windows.Forms.PictureBox();
            pnlLongPressed_Screen = new System.Windows.Forms.Panel();
            lblLongPressed_Screen = new System.Windows.Forms.Label();
            pbLongPressed_Screen = new System.Windows.Forms.PictureBox();
            lblSub_LongPressed = new System.Windows.Forms.Label();
            lblTitle_LongPressed = new System.Windows.Forms.Label();
            pnlActionPressed = new System.Windows.Forms.Panel();
            pnlPressed_None = new System.Windows.Forms.Panel();
            lblPressed_None = new System.Windows.Forms.Label();
            pbPressed_None = new System.Windows.Forms.PictureBox();
            pnlPressed_Screenshot = new System.Windows.Forms.Panel();
            lblPressed_Screenshot = new System.Windows.Forms.Label();
            pbPressed_Screenshot = new System.Windows.Forms.PictureBox();
            pnlPressed_Hotkey = new System.Windows.Forms.Panel();
            lblPressed_Hotkey = new System.Windows.Forms.Label();
            pbPressed_Hotkey = new System.Windows.Forms.PictureBox();
            pnlPressed_Screen = new System.Windows.Forms.Panel();
            lblPressed_Screen = new System.Windows.Forms.Label();
            pbPressed_Screen = new System.Windows.Forms.PictureBox();
            lblSub_Pressed = new System.Windows.Forms.Label();
            lblTitle_Pressed = new System.Windows.Forms.Label();
            pnlFooter = new System.Windows.Forms.Panel();
            lblFooterInfo = new System.Windows.Forms.Label();
            pnlContentArea.SuspendLayout();
            panelEmptyState.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picEmptyIcon).BeginInit();
            pnlActionLongPressed.SuspendLayout();
            pnlLongPressed_None.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbLongPressed_None).BeginInit();
            pnlLongPressed_Screenshot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbLongPressed_Screenshot).BeginInit();
            pnlLongPressed_Hotkey.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbLongPressed_Hotkey).BeginInit();
            pnlLongPressed_Screen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbLongPressed_Screen).BeginInit();
            pnlActionPressed.SuspendLayout();
            pnlPressed_None.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbPressed_None).BeginInit();
            pnlPressed_Screenshot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbPressed_Screenshot).BeginInit();
            pnlPressed_Hotkey.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbPressed_Hotkey).BeginInit();
            pnlPressed_Screen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbPressed_Screen).BeginInit();
            pnlFooter.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContentArea
            // 
            pnlContentArea.BackColor = System.Drawing.SystemColors.ButtonFace;
            pnlContentArea.Controls.Add(panelEmptyState);
            pnlContentArea.Controls.Add(pnlActionLongPressed);
            pnlContentArea.Controls.Add(pnlActionPressed);
            pnlContentArea.Controls.Add(pnlFooter);
            pnlContentArea.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlContentArea.Location = new System.Drawing.Point(0, 0);
            pnlContentArea.Name = "pnlContentArea";
            pnlContentArea.Padding = new System.Windows.Forms.Padding(15);
            pnlContentArea.Size = new System.Drawing.Size(534, 520);
            pnlContentArea.TabIndex = 1;
            // 
            // panelEmptyState
            // 
            panelEmptyState.BackColor = System.Drawing.Color.White;
            panelEmptyState.Controls.Add(picEmptyIcon);
            panelEmptyState.Controls.Add(lblEmptyTitle);
            panelEmptyState.Controls.Add(lblEmptySubtitle);
            panelEmptyState.Location = new System.Drawing.Point(0, 165);
            panelEmptyState.Name = "panelEmptyState";
            panelEmptyState.Size = new System.Drawing.Size(534, 190);
            panelEmptyState.TabIndex = 3;
            // 
            // picEmptyIcon
            // 
            picEmptyIcon.BackColor = System.Drawing.Color.Transparent;
            picEmptyIcon.Location = new System.Drawing.Point(235, 20);
            picEmptyIcon.Name = "picEmptyIcon";
            picEmptyIcon.Size = new System.Drawing.Size(64, 64);
            picEmptyIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            picEmptyIcon.TabIndex = 0;
            picEmptyIcon.TabStop = false;
            // 
            // lblEmptyTitle
            // 
            lblEmptyTitle.Font = new System.Drawing.Font("Microsoft YaHei UI", 12F, System.Drawing.FontStyle.Bold);
            lblEmptyTitle.ForeColor = System.Drawing.Color.FromArgb(55, 65, 81);
            lblEmptyTitle.Location = new System.Drawing.Point(0, 98);
            lblEmptyTitle.Name = "lblEmptyTitle";
            lblEmptyTitle.Size = new System.Drawing.Size(534, 26);
            lblEmptyTitle.TabIndex = 1;
            lblEmptyTitle.Text = "未偵測到裝置";
            lblEmptyTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblEmptySubtitle
            // 
            lblEmptySubtitle.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblEmptySubtitle.ForeColor = System.Drawing.Color.Gray;
            lblEmptySubtitle.Location = new System.Drawing.Point(0, 136);
            lblEmptySubtitle.Name = "lblEmptySubtitle";
            lblEmptySubtitle.Size = new System.Drawing.Size(534, 50);
            lblEmptySubtitle.TabIndex = 2;
            lblEmptySubtitle.Text = "請使用 USB-C 連接線連接 Travel Dock 或配件";
            lblEmptySubtitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pnlActionLongPressed
            // 
            pnlActionLongPressed.BackColor = System.Drawing.Color.White;
            pnlActionLongPressed.Controls.Add(pnlLongPressed_None);
            pnlActionLongPressed.Controls.Add(pnlLongPressed_Screenshot);
            pnlActionLongPressed.Controls.Add(pnlLongPressed_Hotkey);
            pnlActionLongPressed.Controls.Add(pnlLongPressed_Screen);
            pnlActionLongPressed.Controls.Add(lblSub_LongPressed);
            pnlActionLongPressed.Controls.Add(lblTitle_LongPressed);
            pnlActionLongPressed.Location = new System.Drawing.Point(276, 18);
            pnlActionLongPressed.Name = "pnlActionLongPressed";
            pnlActionLongPressed.Size = new System.Drawing.Size(250, 445);
            pnlActionLongPressed.TabIndex = 1;
            pnlActionLongPressed.Visible = false;
            // 
            // pnlLongPressed_None
            // 
            pnlLongPressed_None.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            pnlLongPressed_None.Controls.Add(lblLongPressed_None);
            pnlLongPressed_None.Controls.Add(pbLongPressed_None);
            pnlLongPressed_None.Cursor = System.Windows.Forms.Cursors.Hand;
            pnlLongPressed_None.Location = new System.Drawing.Point(140, 240);
            pnlLongPressed_None.Name = "pnlLongPressed_None";
            pnlLongPressed_None.Size = new System.Drawing.Size(80, 120);
            pnlLongPressed_None.TabIndex = 0;
            // 
            // lblLongPressed_None
            // 
            lblLongPressed_None.BackColor = System.Drawing.Color.Transparent;
            lblLongPressed_None.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblLongPressed_None.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            lblLongPressed_None.Location = new System.Drawing.Point(0, 75);
            lblLongPressed_None.Name = "lblLongPressed_None";
            lblLongPressed_None.Size = new System.Drawing.Size(80, 30);
            lblLongPressed_None.TabIndex = 1;
            lblLongPressed_None.Text = "无功能";
            lblLongPressed_None.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbLongPressed_None
            // 
            pbLongPressed_None.BackColor = System.Drawing.Color.Transparent;
            pbLongPressed_None.Location = new System.Drawing.Point(20, 20);
            pbLongPressed_None.Name = "pbLongPressed_None";
            pbLongPressed_None.Size = new System.Drawing.Size(40, 40);
            pbLongPressed_None.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbLongPressed_None.TabIndex = 0;
            pbLongPressed_None.TabStop = false;
            // 
            // pnlLongPressed_Screenshot
            // 
            pnlLongPressed_Screenshot.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            pnlLongPressed_Screenshot.Controls.Add(lblLongPressed_Screenshot);
            pnlLongPressed_Screenshot.Controls.Add(pbLongPressed_Screenshot);
            pnlLongPressed_Screenshot.Cursor = System.Windows.Forms.Cursors.Hand;
            pnlLongPressed_Screenshot.Location = new System.Drawing.Point(30, 95);
            pnlLongPressed_Screenshot.Name = "pnlLongPressed_Screenshot";
            pnlLongPressed_Screenshot.Size = new System.Drawing.Size(80, 120);
            pnlLongPressed_Screenshot.TabIndex = 0;
            // 
            // lblLongPressed_Screenshot
            // 
            lblLongPressed_Screenshot.BackColor = System.Drawing.Color.Transparent;
            lblLongPressed_Screenshot.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblLongPressed_Screenshot.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            lblLongPressed_Screenshot.Location = new System.Drawing.Point(0, 75);
            lblLongPressed_Screenshot.Name = "lblLongPressed_Screenshot";
            lblLongPressed_Screenshot.Size = new System.Drawing.Size(80, 30);
            lblLongPressed_Screenshot.TabIndex = 1;
            lblLongPressed_Screenshot.Text = "截图";
            lblLongPressed_Screenshot.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbLongPressed_Screenshot
            // 
            pbLongPressed_Screenshot.BackColor = System.Drawing.Color.Transparent;
            pbLongPressed_Screenshot.Location = new System.Drawing.Point(20, 20);
            pbLongPressed_Screenshot.Name = "pbLongPressed_Screenshot";
            pbLongPressed_Screenshot.Size = new System.Drawing.Size(40, 40);
            pbLongPressed_Screenshot.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbLongPressed_Screenshot.TabIndex = 0;
            pbLongPressed_Screenshot.TabStop = false;
            // 
            // pnlLongPressed_Hotkey
            // 
            pnlLongPressed_Hotkey.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            pnlLongPressed_Hotkey.Controls.Add(lblLongPressed_Hotkey);
            pnlLongPressed_Hotkey.Controls.Add(pbLongPressed_Hotkey);
            pnlLongPressed_Hotkey.Cursor = System.Windows.Forms.Cursors.Hand;
            pnlLongPressed_Hotkey.Location = new System.Drawing.Point(140, 95);
            pnlLongPressed_Hotkey.Name = "pnlLongPressed_Hotkey";
            pnlLongPressed_Hotkey.Size = new System.Drawing.Size(80, 120);
            pnlLongPressed_Hotkey.TabIndex = 0;
            // 
            // lblLongPressed_Hotkey
            // 
            lblLongPressed_Hotkey.BackColor = System.Drawing.Color.Transparent;
            lblLongPressed_Hotkey.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblLongPressed_Hotkey.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            lblLongPressed_Hotkey.Location = new System.Drawing.Point(0, 75);
            lblLongPressed_Hotkey.Name = "lblLongPressed_Hotkey";
            lblLongPressed_Hotkey.Size = new System.Drawing.Size(80, 30);
            lblLongPressed_Hotkey.TabIndex = 1;
            lblLongPressed_Hotkey.Text = "快捷键";
            lblLongPressed_Hotkey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbLongPressed_Hotkey
            // 
            pbLongPressed_Hotkey.BackColor = System.Drawing.Color.Transparent;
            pbLongPressed_Hotkey.Location = new System.Drawing.Point(20, 20);
            pbLongPressed_Hotkey.Name = "pbLongPressed_Hotkey";
            pbLongPressed_Hotkey.Size = new System.Drawing.Size(40, 40);
            pbLongPressed_Hotkey.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbLongPressed_Hotkey.TabIndex = 0;
            pbLongPressed_Hotkey.TabStop = false;
            // 
            // pnlLongPressed_Screen
            // 
            pnlLongPressed_Screen.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            pnlLongPressed_Screen.Controls.Add(lblLongPressed_Screen);
            pnlLongPressed_Screen.Controls.Add(pbLongPressed_Screen);
            pnlLongPressed_Screen.Cursor = System.Windows.Forms.Cursors.Hand;
            pnlLongPressed_Screen.Location = new System.Drawing.Point(30, 240);
            pnlLongPressed_Screen.Name = "pnlLongPressed_Screen";
            pnlLongPressed_Screen.Size = new System.Drawing.Size(80, 120);
            pnlLongPressed_Screen.TabIndex = 0;
            // 
            // lblLongPressed_Screen
            // 
            lblLongPressed_Screen.BackColor = System.Drawing.Color.Transparent;
            lblLongPressed_Screen.Font = new System.Drawing.Font("Microsoft YaHei UI", 8F);
            lblLongPressed_Screen.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            lblLongPressed_Screen.Location = new System.Drawing.Point(0, 75);
            lblLongPressed_Screen.Name = "lblLongPressed_Screen";
            lblLongPressed_Screen.Size = new System.Drawing.Size(80, 30);
            lblLongPressed_Screen.TabIndex = 1;
            lblLongPressed_Screen.Text = "外接显示器开关";
            lblLongPressed_Screen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbLongPressed_Screen
            // 
            pbLongPressed_Screen.BackColor = System.Drawing.Color.Transparent;
            pbLongPressed_Screen.Location = new System.Drawing.Point(20, 20);
            pbLongPressed_Screen.Name = "pbLongPressed_Screen";
            pbLongPressed_Screen.Size = new System.Drawing.Size(40, 40);
            pbLongPressed_Screen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbLongPressed_Screen.TabIndex = 0;
            pbLongPressed_Screen.TabStop = false;
            // 
            // lblSub_LongPressed
            // 
            lblSub_LongPressed.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblSub_LongPressed.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblSub_LongPressed.ForeColor = System.Drawing.Color.FromArgb(108, 117, 125);
            lblSub_LongPressed.Location = new System.Drawing.Point(15, 52);
            lblSub_LongPressed.Name = "lblSub_LongPressed";
            lblSub_LongPressed.Size = new System.Drawing.Size(220, 20);
            lblSub_LongPressed.TabIndex = 1;
            lblSub_LongPressed.Text = "长按 3 秒";
            lblSub_LongPressed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTitle_LongPressed
            // 
            lblTitle_LongPressed.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblTitle_LongPressed.Font = new System.Drawing.Font("Microsoft YaHei UI", 12F, System.Drawing.FontStyle.Bold);
            lblTitle_LongPressed.ForeColor = System.Drawing.Color.FromArgb(33, 37, 41);
            lblTitle_LongPressed.Location = new System.Drawing.Point(15, 25);
            lblTitle_LongPressed.Name = "lblTitle_LongPressed";
            lblTitle_LongPressed.Size = new System.Drawing.Size(220, 25);
            lblTitle_LongPressed.TabIndex = 0;
            lblTitle_LongPressed.Text = "长按设置";
            lblTitle_LongPressed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlActionPressed
            // 
            pnlActionPressed.BackColor = System.Drawing.Color.White;
            pnlActionPressed.Controls.Add(pnlPressed_None);
            pnlActionPressed.Controls.Add(pnlPressed_Screenshot);
            pnlActionPressed.Controls.Add(pnlPressed_Hotkey);
            pnlActionPressed.Controls.Add(pnlPressed_Screen);
            pnlActionPressed.Controls.Add(lblSub_Pressed);
            pnlActionPressed.Controls.Add(lblTitle_Pressed);
            pnlActionPressed.Location = new System.Drawing.Point(18, 18);
            pnlActionPressed.Name = "pnlActionPressed";
            pnlActionPressed.Size = new System.Drawing.Size(250, 445);
            pnlActionPressed.TabIndex = 0;
            pnlActionPressed.Visible = false;
            // 
            // pnlPressed_None
            // 
            pnlPressed_None.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            pnlPressed_None.Controls.Add(lblPressed_None);
            pnlPressed_None.Controls.Add(pbPressed_None);
            pnlPressed_None.Cursor = System.Windows.Forms.Cursors.Hand;
            pnlPressed_None.Location = new System.Drawing.Point(85, 240);
            pnlPressed_None.Name = "pnlPressed_None";
            pnlPressed_None.Size = new System.Drawing.Size(80, 120);
            pnlPressed_None.TabIndex = 0;
            // 
            // lblPressed_None
            // 
            lblPressed_None.BackColor = System.Drawing.Color.Transparent;
            lblPressed_None.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblPressed_None.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            lblPressed_None.Location = new System.Drawing.Point(0, 75);
            lblPressed_None.Name = "lblPressed_None";
            lblPressed_None.Size = new System.Drawing.Size(80, 30);
            lblPressed_None.TabIndex = 1;
            lblPressed_None.Text = "无功能";
            lblPressed_None.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbPressed_None
            // 
            pbPressed_None.BackColor = System.Drawing.Color.Transparent;
            pbPressed_None.Location = new System.Drawing.Point(20, 20);
            pbPressed_None.Name = "pbPressed_None";
            pbPressed_None.Size = new System.Drawing.Size(40, 40);
            pbPressed_None.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbPressed_None.TabIndex = 0;
            pbPressed_None.TabStop = false;
            // 
            // pnlPressed_Screenshot
            // 
            pnlPressed_Screenshot.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            pnlPressed_Screenshot.Controls.Add(lblPressed_Screenshot);
            pnlPressed_Screenshot.Controls.Add(pbPressed_Screenshot);
            pnlPressed_Screenshot.Cursor = System.Windows.Forms.Cursors.Hand;
            pnlPressed_Screenshot.Location = new System.Drawing.Point(30, 95);
            pnlPressed_Screenshot.Name = "pnlPressed_Screenshot";
            pnlPressed_Screenshot.Size = new System.Drawing.Size(80, 120);
            pnlPressed_Screenshot.TabIndex = 0;
            // 
            // lblPressed_Screenshot
            // 
            lblPressed_Screenshot.BackColor = System.Drawing.Color.Transparent;
            lblPressed_Screenshot.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblPressed_Screenshot.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            lblPressed_Screenshot.Location = new System.Drawing.Point(0, 75);
            lblPressed_Screenshot.Name = "lblPressed_Screenshot";
            lblPressed_Screenshot.Size = new System.Drawing.Size(80, 30);
            lblPressed_Screenshot.TabIndex = 1;
            lblPressed_Screenshot.Text = "截图";
            lblPressed_Screenshot.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbPressed_Screenshot
            // 
            pbPressed_Screenshot.BackColor = System.Drawing.Color.Transparent;
            pbPressed_Screenshot.Location = new System.Drawing.Point(20, 20);
            pbPressed_Screenshot.Name = "pbPressed_Screenshot";
            pbPressed_Screenshot.Size = new System.Drawing.Size(40, 40);
            pbPressed_Screenshot.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbPressed_Screenshot.TabIndex = 0;
            pbPressed_Screenshot.TabStop = false;
            // 
            // pnlPressed_Hotkey
            // 
            pnlPressed_Hotkey.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            pnlPressed_Hotkey.Controls.Add(lblPressed_Hotkey);
            pnlPressed_Hotkey.Controls.Add(pbPressed_Hotkey);
            pnlPressed_Hotkey.Cursor = System.Windows.Forms.Cursors.Hand;
            pnlPressed_Hotkey.Location = new System.Drawing.Point(140, 95);
            pnlPressed_Hotkey.Name = "pnlPressed_Hotkey";
            pnlPressed_Hotkey.Size = new System.Drawing.Size(80, 120);
            pnlPressed_Hotkey.TabIndex = 0;
            // 
            // lblPressed_Hotkey
            // 
            lblPressed_Hotkey.BackColor = System.Drawing.Color.Transparent;
            lblPressed_Hotkey.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblPressed_Hotkey.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            lblPressed_Hotkey.Location = new System.Drawing.Point(0, 75);
            lblPressed_Hotkey.Name = "lblPressed_Hotkey";
            lblPressed_Hotkey.Size = new System.Drawing.Size(80, 30);
            lblPressed_Hotkey.TabIndex = 1;
            lblPressed_Hotkey.Text = "快捷键";
            lblPressed_Hotkey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbPressed_Hotkey
            // 
            pbPressed_Hotkey.BackColor = System.Drawing.Color.Transparent;
            pbPressed_Hotkey.Location = new System.Drawing.Point(20, 20);
            pbPressed_Hotkey.Name = "pbPressed_Hotkey";
            pbPressed_Hotkey.Size = new System.Drawing.Size(40, 40);
            pbPressed_Hotkey.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbPressed_Hotkey.TabIndex = 0;
            pbPressed_Hotkey.TabStop = false;
            // 
            // pnlPressed_Screen
            // 
            pnlPressed_Screen.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            pnlPressed_Screen.Controls.Add(lblPressed_Screen);
            pnlPressed_Screen.Controls.Add(pbPressed_Screen);
            pnlPressed_Screen.Cursor = System.Windows.Forms.Cursors.Hand;
            pnlPressed_Screen.Location = new System.Drawing.Point(30, 95);
            pnlPressed_Screen.Name = "pnlPressed_Screen";
            pnlPressed_Screen.Size = new System.Drawing.Size(80, 120);
            pnlPressed_Screen.TabIndex = 0;
            pnlPressed_Screen.Visible = false;
            // 
            // lblPressed_Screen
            // 
            lblPressed_Screen.BackColor = System.Drawing.Color.Transparent;
            lblPressed_Screen.Font = new System.Drawing.Font("Microsoft YaHei UI", 8F);
            lblPressed_Screen.ForeColor = System.Drawing.Color.FromArgb(80, 80, 80);
            lblPressed_Screen.Location = new System.Drawing.Point(0, 75);
            lblPressed_Screen.Name = "lblPressed_Screen";
            lblPressed_Screen.Size = new System.Drawing.Size(80, 30);
            lblPressed_Screen.TabIndex = 1;
            lblPressed_Screen.Text = "外接显示器开关";
            lblPressed_Screen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbPressed_Screen
            // 
            pbPressed_Screen.BackColor = System.Drawing.Color.Transparent;
            pbPressed_Screen.Location = new System.Drawing.Point(20, 20);
            pbPressed_Screen.Name = "pbPressed_Screen";
            pbPressed_Screen.Size = new System.Drawing.Size(40, 40);
            pbPressed_Screen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbPressed_Screen.TabIndex = 0;
            pbPressed_Screen.TabStop = false;
            // 
            // lblSub_Pressed
            // 
            lblSub_Pressed.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblSub_Pressed.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            lblSub_Pressed.ForeColor = System.Drawing.Color.FromArgb(108, 117, 125);
            lblSub_Pressed.Location = new System.Drawing.Point(15, 52);
            lblSub_Pressed.Name = "lblSub_Pressed";
            lblSub_Pressed.Size = new System.Drawing.Size(220, 20);
            lblSub_Pressed.TabIndex = 1;
            lblSub_Pressed.Text = "按一次";
            lblSub_Pressed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTitle_Pressed
            // 
            lblTitle_Pressed.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblTitle_Pressed.Font = new System.Drawing.Font("Microsoft YaHei UI", 12F, System.Drawing.FontStyle.Bold);
            lblTitle_Pressed.ForeColor = System.Drawing.Color.FromArgb(33, 37, 41);
            lblTitle_Pressed.Location = new System.Drawing.Point(15, 25);
            lblTitle_Pressed.Name = "lblTitle_Pressed";
            lblTitle_Pressed.Size = new System.Drawing.Size(220, 25);
            lblTitle_Pressed.TabIndex = 0;
            lblTitle_Pressed.Text = "点按设置";
            lblTitle_Pressed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlFooter
            // 
            pnlFooter.Controls.Add(lblFooterInfo);
            pnlFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlFooter.Location = new System.Drawing.Point(15, 475);
            pnlFooter.Name = "pnlFooter";
            pnlFooter.Size = new System.Drawing.Size(504, 30);
            pnlFooter.TabIndex = 2;
            // 
            // lblFooterInfo
            // 
            lblFooterInfo.AutoSize = true;
            lblFooterInfo.Font = new System.Drawing.Font("Microsoft YaHei UI", 7F);
            lblFooterInfo.ForeColor = System.Drawing.Color.FromArgb(108, 117, 125);
            lblFooterInfo.Location = new System.Drawing.Point(0, 8);
            lblFooterInfo.Name = "lblFooterInfo";
            lblFooterInfo.Size = new System.Drawing.Size(302, 13);
            lblFooterInfo.TabIndex = 0;
            lblFooterInfo.Text = "操作說明： ● Pressed — 單次點按    ● Long Press — 長按觸發";
            // 
            // UserControl_DeviceButtonDefine
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = System.Drawing.Color.White;
            Controls.Add(pnlContentArea);
            Name = "UserControl_DeviceButtonDefine";
            Size = new System.Drawing.Size(534, 520);
            pnlContentArea.ResumeLayout(false);
            panelEmptyState.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)picEmptyIcon).EndInit();
            pnlActionLongPressed.ResumeLayout(false);
            pnlLongPressed_None.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbLongPressed_None).EndInit();
            pnlLongPressed_Screenshot.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbLongPressed_Screenshot).EndInit();
            pnlLongPressed_Hotkey.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbLongPressed_Hotkey).EndInit();
            pnlLongPressed_Screen.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbLongPressed_Screen).EndInit();
            pnlActionPressed.ResumeLayout(false);
            pnlPressed_None.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbPressed_None).EndInit();
            pnlPressed_Screenshot.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbPressed_Screenshot).EndInit();
            pnlPressed_Hotkey.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbPressed_Hotkey).EndInit();
            pnlPressed_Screen.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbPressed_Screen).EndInit();
            pnlFooter.ResumeLayout(false);
            pnlFooter.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlContentArea;
        private System.Windows.Forms.Panel pnlActionPressed;
        private System.Windows.Forms.Panel pnlActionLongPressed;
        private System.Windows.Forms.Panel pnlFooter;
        private System.Windows.Forms.Label lblFooterInfo;
        private System.Windows.Forms.Panel panelEmptyState;
        private System.Windows.Forms.PictureBox picEmptyIcon;
        private System.Windows.Forms.Label lblEmptyTitle;
        private System.Windows.Forms.Label lblEmptySubtitle;
        private System.Windows.Forms.Label lblTitle_Pressed;
        private System.Windows.Forms.Label lblSub_Pressed;
        private System.Windows.Forms.Panel pnlPressed_Screen;
        private System.Windows.Forms.PictureBox pbPressed_Screen;
        private System.Windows.Forms.Label lblPressed_Screen;
        private System.Windows.Forms.Panel pnlPressed_Hotkey;
        private System.Windows.Forms.PictureBox pbPressed_Hotkey;
        private System.Windows.Forms.Label lblPressed_Hotkey;
        private System.Windows.Forms.Panel pnlPressed_Screenshot;
        private System.Windows.Forms.PictureBox pbPressed_Screenshot;
        private System.Windows.Forms.Label lblPressed_Screenshot;
        private System.Windows.Forms.Panel pnlPressed_None;
        private System.Windows.Forms.PictureBox pbPressed_None;
        private System.Windows.Forms.Label lblPressed_None;
        private System.Windows.Forms.Label lblTitle_LongPressed;
        private System.Windows.Forms.Label lblSub_LongPressed;
        private System.Windows.Forms.Panel pnlLongPressed_Screen;
        private System.Windows.Forms.PictureBox pbLongPressed_Screen;
        private System.Windows.Forms.Label lblLongPressed_Screen;
        private System.Windows.Forms.Panel pnlLongPressed_Hotkey;
        private System.Windows.Forms.PictureBox pbLongPressed_Hotkey;
        private System.Windows.Forms.Label lblLongPressed_Hotkey;
        private System.Windows.Forms.Panel pnlLongPressed_Screenshot;
        private System.Windows.Forms.PictureBox pbLongPressed_Screenshot;
        private System.Windows.Forms.Label lblLongPressed_Screenshot;
        private System.Windows.Forms.Panel pnlLongPressed_None;
        private System.Windows.Forms.PictureBox pbLongPressed_None;
        private System.Windows.Forms.Label lblLongPressed_None;
    }
}
