// Stand-in for Linearstar.Windows.RawInput.RawInputData from the RawInput.Sharp package, which the
// package registry here does not serve. It holds only what RawInputNativeWindow calls: FromHandle.
// Real raw input (WM_INPUT and GetRawInputData) exists only on Windows.
using System;

namespace Linearstar.Windows.RawInput;

public class RawInputData
{
    /// <summary>The WM_INPUT handle this data was read from.</summary>
    public IntPtr Handle { get; }

    private RawInputData(IntPtr handle) => Handle = handle;

    public static RawInputData FromHandle(IntPtr lParam) => new RawInputData(lParam);
}
