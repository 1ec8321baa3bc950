/*
 * Holds an asynchronous read's IAsyncResult alongside a byte buffer; both are required.
 */
using System;

namespace HIDCoreLibrary
{
    class HIDConnectionParam
    {
        public required IAsyncResult ReadResult { set; get; }
        public required byte[] Buffer { get; set; }
    }
}
