/*
 * Modal dialog for choosing a hotkey, with four modifier check boxes and a multi-select list of
 * the names in HIDManager.Keys. It is preset from the current hotkey text, which is split on '+'
 * like HIDManager.EncodeHotKey does. Only the OK button's click copies the controls into Result;
 * pressing Enter also clicks it, since it is the AcceptButton. After Cancel, Result keeps its
 * defaults: no modifiers and an empty MainKeys.
 */
namespace DralaNo.Forms;

/// <summary>
/// Modal hotkey picker: modifier check boxes and a list of main keys, started from the current
/// hotkey text ("Ctrl + Shift + A").
/// </summary>
public class FormVirtualKeyboard : Form
{
    public class KeyboardResult
    {
        public bool Ctrl { get; set; }
        public bool Shift { get; set; }
        public bool Alt { get; set; }
        public bool Win { get; set; }
        public List<string> MainKeys { get; set; } = new();
    }

    public KeyboardResult Result { get; } = new();

    private readonly CheckBox chkCtrl = new() { Text = "Ctrl", AutoSize = true };
    private readonly CheckBox chkShift = new() { Text = "Shift", AutoSize = true };
    private readonly CheckBox chkAlt = new() { Text = "Alt", AutoSize = true };
    private readonly CheckBox chkWin = new() { Text = "Win", AutoSize = true };
    private readonly ListBox lstKeys = new() { SelectionMode = SelectionMode.MultiExtended, Width = 300, Height = 200 };
    private readonly Button btnOK = new() { Text = "OK", DialogResult = DialogResult.OK };
    private readonly Button btnCancel = new() { Text = "Cancel", DialogResult = DialogResult.Cancel };

    public FormVirtualKeyboard(string currentHotKey)
    {
        Text = "Hotkey";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = MaximizeBox = false;
        ClientSize = new Size(320, 290);
        AcceptButton = btnOK;
        CancelButton = btnCancel;

        var modifiers = new FlowLayoutPanel { Location = new Point(10, 10), Size = new Size(300, 30) };
        modifiers.Controls.AddRange(new Control[] { chkCtrl, chkShift, chkAlt, chkWin });
        lstKeys.Location = new Point(10, 45);
        // Items are the plain name strings, so Contains below and SelectedItems.Cast<string> in
        // FillResult work on strings.
        lstKeys.Items.AddRange(HIDCore.HIDManager.Keys.Select(k => (object)k.Name).ToArray());
        btnOK.Location = new Point(150, 255);
        btnCancel.Location = new Point(235, 255);
        Controls.AddRange(new Control[] { modifiers, lstKeys, btnOK, btnCancel });

        // "Ctrl + Shift + A" checks Ctrl and Shift and selects A. Matching here is case-sensitive,
        // unlike EncodeHotKey, so "ctrl" is ignored. A null hotkey gives one empty part, which
        // matches nothing.
        foreach (string part in (currentHotKey ?? "").Split('+').Select(p => p.Trim()))
        {
            if (part == "Ctrl") chkCtrl.Checked = true;
            else if (part == "Shift") chkShift.Checked = true;
            else if (part == "Alt") chkAlt.Checked = true;
            else if (part == "Win") chkWin.Checked = true;
            else if (lstKeys.Items.Contains(part)) lstKeys.SelectedItems.Add(part);
        }
        // The handler runs within the click, before the modal loop closes the form with OK, so
        // Result is filled when ShowDialog returns.
        btnOK.Click += (_, _) => FillResult();
    }

    private void FillResult()
    {
        Result.Ctrl = chkCtrl.Checked;
        Result.Shift = chkShift.Checked;
        Result.Alt = chkAlt.Checked;
        Result.Win = chkWin.Checked;
        // Selected keys come back in list order, not in the order they were clicked.
        Result.MainKeys = lstKeys.SelectedItems.Cast<string>().ToList();
    }
}
