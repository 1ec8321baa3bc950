/*
 * Hosts a zero-sized native window whose message loop turns raw input messages into Input events
 * that carry parsed RawInputData.
 */
using System.Windows.Forms;

using Linearstar.Windows.RawInput;

namespace RawInput.Sharp.SimpleExample;
internal class RawInputEventArgs(RawInputData data) : EventArgs
{
    public RawInputData Data { get; } = data;
}

internal class RawInputReceiverWindow : NativeWindow
{
    public event EventHandler<RawInputEventArgs> Input;

    public RawInputReceiverWindow()
    {
        CreateHandle(new CreateParams
        {
            X = 0,
            Y = 0,
            Width = 0,
            Height = 0,
            Style = 0x800000
        });
    }

    protected override void WndProc(ref Message m)
    {
        // Messages 0x00FF are parsed from LParam and raised as Input. Every message, including
        // these, is still passed to base.WndProc for default handling.
        if (m.Msg == 0x00FF)
        {
            var input = RawInputData.FromHandle(m.LParam);
            Input?.Invoke(this, new(input));
        }

        base.WndProc(ref m);
    }
}
