using System.Security.Principal;
using DralaNo.Forms;
using DralaNo.UserControls;

namespace DralaNo;

internal static class Program
{
    /// <summary>
    /// Starts the HID test window, with the button-definition page in a window beside it, joined
    /// to the device through HIDReceiver.
    /// </summary>
    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        var form = new FormHidTest();
        var page = new UserControl_DeviceButtonDefine { Dock = DockStyle.Fill };
        var pageWindow = new Form { Text = "Button Definition", ClientSize = new Size(600, 540), StartPosition = FormStartPosition.Manual };
        pageWindow.Controls.Add(page);
        form.Load += (_, _) =>
        {
            pageWindow.Location = new Point(form.Right, form.Top);
            pageWindow.Show(form);
        };
        page.ApplyLanguage(DataCenter.CurrentLang);
        HIDReceiver.Attach(page);

        Application.Run(form);
    }

    public static bool IsRunningAsAdmin()
    {
        using var identity = WindowsIdentity.GetCurrent();
        return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
    }
}
