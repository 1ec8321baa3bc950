/*
 * Turns the calling thread's last Win32 error into the system's message text and wraps it with the
 * API function name for logging, using a P/Invoke declaration of FormatMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GenericHid
{
  internal sealed class Debugging
  {
    internal String ResultOfApiCall(String functionName)
    {
      short bufferSize = 128;
      var stringBuilder = new StringBuilder(bufferSize + 1);            
      // This must run straight after the failing P/Invoke call, before any other call can
      // overwrite the thread's last error.
      var lastError = Marshal.GetLastWin32Error();      
      long errorMessage = 0;
      
      var charactersReturned = NativeMethods.FormatMessage(NativeMethods.FormatMessageFromSystem, ref errorMessage, lastError, 0, stringBuilder, bufferSize, IntPtr.Zero);
      
      // System messages end in CR LF. Dropping those two characters keeps an extra line break out
      // of "Result = ...".
      if (charactersReturned > 2) 
      {
        stringBuilder.Remove(charactersReturned - 2, 2);
      }
      
      return Environment.NewLine + functionName + Environment.NewLine + "Result = " + stringBuilder + Environment.NewLine;
    }

    internal static class NativeMethods
    {
      internal const short FormatMessageFromSystem = 0x1000;

      [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FormatMessage", SetLastError = true, CharSet = CharSet.Auto)]
      internal static extern int FormatMessage(
          int dwFlags,
          ref long lpSource,
          int dwMessageId,
          int dwLanguageId,
          System.Text.StringBuilder lpBuffer,
          int nSize,
          IntPtr arguments);
    }
  }
}
