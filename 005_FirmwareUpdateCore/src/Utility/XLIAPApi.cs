/*
 * Exposes a native library's functions for reading firmware versions and flashing in IAP mode. The
 * static constructor registers a resolver for the whole assembly, and that resolver loads the
 * architecture-specific copy of the library from a fixed folder under the application directory.
 * The first call to any extern here runs the static constructor before the library is bound.
 * GetFwVersion is the one managed helper; it turns the version call's status code into a string or
 * null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace FirmwareUpdateCore.Utility;

/// <summary>
/// XLIAPApi.dll（原生）的韌體版本讀取與 IAP 刷寫封裝：
/// 1. ScanRunDevices → GetDeviceFwVersion（韌體版本）
/// 2. ScanIAPDevices → EnterIAPMode（進 IAP）→ ScanIAPDevices → DeviceFwUpgrade（刷寫）
/// </summary>
public static class XLIAPApi
{
    private const string _dll = "XLIAPApi.dll";

    // RetValue：0 = 成功
    public const int API_RET_OK = 0;

    /// <summary>依行程架構從 Resources\M30\XLIAPApi 載入 Win32 或 x64 的 XLIAPApi.dll。</summary>
    static XLIAPApi()
    {
        // Registration must happen before the first extern call binds. SetDllImportResolver can be
        // called only once per assembly and throws on a second call.
        NativeLibrary.SetDllImportResolver(typeof(XLIAPApi).Assembly, Resolve);
    }

    private static nint Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
    {
        if (!string.Equals(libraryName, _dll, StringComparison.OrdinalIgnoreCase))
        {
            // Returning zero hands any other library name back to the default search.
            return nint.Zero;
        }

        // Any architecture other than 32-bit x86, including Arm64, maps to the x64 folder.
        string arch = RuntimeInformation.ProcessArchitecture == Architecture.X86
                          ? "Win32" : "x64";
        string nativePath = Path.Combine(
            AppContext.BaseDirectory, "Resources", "M30", "XLIAPApi", arch, "Release", _dll);
        // NativeLibrary.Load throws if the file is missing, so that failure surfaces from the
        // first extern call rather than as a zero handle.
        return NativeLibrary.Load(nativePath);
    }

    // 刷寫進度回呼；執行緒安全由呼叫端決定
    public delegate void ProgressCallback(int percent);

    [DllImport(_dll, CallingConvention = CallingConvention.StdCall)]
    public static extern int ScanRunDevices();

    [DllImport(_dll, CallingConvention = CallingConvention.StdCall,
               CharSet = CharSet.Ansi)]
    public static extern int GetDeviceFwVersion(
        int idx,
        [Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder version,
        int version_len); // 0 = 成功；其餘＝API 錯誤碼

    [DllImport(_dll, CallingConvention = CallingConvention.StdCall)]
    public static extern int EnterIAPMode(int idx);

    [DllImport(_dll, CallingConvention = CallingConvention.StdCall)]
    public static extern int ScanIAPDevices();

    [DllImport(_dll, CallingConvention = CallingConvention.StdCall,
               CharSet = CharSet.Ansi)]
    public static extern int DeviceFwUpgrade(
        int idx,
        [MarshalAs(UnmanagedType.LPStr)] string fwFileName,
        ProgressCallback cb);

    /// <summary>
    /// 讀指定裝置的韌體版本。成功回版本字串（可能為空字串）；
    /// 傳回 null 表示讀版本失敗。
    /// </summary>
    public static string GetFwVersion(int idx)
    {
        // The buffer capacity and the length passed to the native call must stay equal. Changing
        // one without the other lets the native side write past the buffer or stop early.
        var sb = new StringBuilder(16);
        int err = GetDeviceFwVersion(idx, sb, 16);
        // Any non-zero code becomes null, so callers never see which error the API reported.
        return err == API_RET_OK ? sb.ToString() : null;
    }
}
