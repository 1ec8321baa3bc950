/*
 * Sets up each DralaNo test: the stub device in its own device list, plugged into USBHIDManager,
 * and the test thread made to behave like the program's UI thread. Forms are shown and then driven
 * by pumping window messages in polling loops until a condition holds or a timeout passes. Dispose
 * unplugs the stub, waits for the disconnect and restores the previous synchronization context, so
 * the next test starts clean.
 */
using System.Diagnostics;
using System.Reflection;
using DralaNo.Forms;
using DralaNo.HIDCore;
using DralaNoStubDevice;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DralaNo.Tests;

/// <summary>
/// The device stand-in in its own device list, plugged into USBHIDManager as the launcher does,
/// with the test thread pumping window messages like the program's UI thread.
/// </summary>
public class Rig : IDisposable
{
    public readonly StubHidDevice Device = new();
    public readonly StubDeviceList List = new();
    /// <summary>
    /// Captured before the constructor replaces it, so Dispose can put it back.
    /// </summary>
    private readonly SynchronizationContext _previous = SynchronizationContext.Current;
    private readonly List<Form> _forms = new();

    public Rig()
    {
        // Continuations that are posted back to the UI context land on this thread and only run
        // inside Pump's DoEvents.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        List.Add(Device);
        // Devices is static, so every rig replaces the list that the previous test left there.
        USBHIDManager.Devices = List;
    }

    public T Show<T>(T form) where T : Form
    {
        _forms.Add(form);
        form.Show();
        // Waits up to 2 seconds for the window handle, because controls can't marshal calls before
        // it exists.
        Pump(() => form.IsHandleCreated, 2000);
        return form;
    }

    public void Connect() => USBHIDManager.StartUpHIDCore("0x27C0", "0x0859", "0xFF0A", "0x00FF");

    /// <summary>
    /// Checks the condition before pumping, so a condition that is already true returns at once. It
    /// gives false after ms milliseconds, handling messages every 10 ms in between.
    /// </summary>
    public static bool Pump(Func<bool> until, int ms = 5000)
    {
        var sw = Stopwatch.StartNew();
        while (!until())
        {
            if (sw.ElapsedMilliseconds > ms) return false;
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return true;
    }

    /// <summary>
    /// The condition is never true, so this always pumps for the full time.
    /// </summary>
    public static void Wait(int ms) => Pump(() => false, ms);

    public static T Field<T>(object owner, string name)
        => (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(owner);

    public static void Click(Control control)
        => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(control, new object[] { EventArgs.Empty });

    /// <summary>Answers the next keyboard dialog with these modifiers and main keys.</summary>
    public static void AnswerKeyboardDialog(bool ctrl, bool shift, params string[] keys)
    {
        // A WinForms timer ticks on this thread's message loop, which keeps running inside the
        // dialog's own modal loop.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            var dialog = Application.OpenForms.OfType<FormVirtualKeyboard>().FirstOrDefault(f => f.Visible);
            if (dialog == null) return;
            // Stopped once a visible dialog is found, so each call answers a single dialog.
            timer.Stop();
            Field<CheckBox>(dialog, "chkCtrl").Checked = ctrl;
            Field<CheckBox>(dialog, "chkShift").Checked = shift;
            var list = Field<ListBox>(dialog, "lstKeys");
            // Clears any earlier selection so that only the given keys end up chosen.
            list.ClearSelected();
            foreach (var k in keys) list.SelectedItems.Add(k);
            Field<Button>(dialog, "btnOK").PerformClick();
        };
        timer.Start();
    }

    public void Dispose()
    {
        HIDReceiver.Detach();
        foreach (var f in _forms) f.Close();
        List.Remove(Device);
        // Removing the device leads to a disconnect; waiting for it keeps IsConnected from leaking
        // into the next test.
        Pump(() => !USBHIDManager.IsConnected, 2000);
        Application.DoEvents();
        SynchronizationContext.SetSynchronizationContext(_previous);
    }
}
