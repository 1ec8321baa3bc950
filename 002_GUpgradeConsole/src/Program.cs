/*
 * Console tool that writes a firmware image to flash through a cdc_com serial link found by USB
 * VID and PID, then reads it back to verify it. Main checks the arguments, opens the port and
 * hands the file bytes to Update. Update runs the device steps in a fixed order: enter_update,
 * flash ID and status reads, erase, page programming, read-back compare, exit_update. It stops at
 * the first step that returns false. Each failure prints through Fail and yields exit code 1, and
 * com.clear runs on every way out of Update, including exceptions.
 */
using System;
using System.IO;

namespace G_Upgrade_Console
{
    class Program
    {
        /// <summary>
        /// The program unit is 256 bytes.
        /// </summary>
        const int PageSize = 256;
        /// <summary>
        /// Read-back chunks are 255 bytes, the largest length a byte can hold; rd_flashdata takes
        /// its length as a byte.
        /// </summary>
        const int ReadChunk = 255;

        public static int Main(string[] args)
        {
            // Stays 0 when no address argument is given.
            uint start = 0;
            // Accepts three or four arguments, requires the file to exist, and rejects an address
            // that does not parse.
            if (args.Length < 3 || args.Length > 4 || !File.Exists(args[2])
                || (args.Length == 4 && !TryParseAddress(args[3], out start)))
            {
                Console.WriteLine("usage: GUpgradeConsole <VID> <PID> <firmware file> [start address, default 0]");
                Console.WriteLine("  e.g. GUpgradeConsole 1A86 7523 fw.bin 0x1000");
                return 1;
            }

            cdc_com com;
            try
            {
                com = new cdc_com(args[0], args[1]);
            }
            catch (Exception ex)
            {
                // The port lookup reads the Windows registry; elsewhere it cannot run.
                Console.WriteLine($"No serial port found for VID_{args[0]}&PID_{args[1]}: the registry lookup failed ({ex.GetType().Name}).");
                return 1;
            }
            // Construction can succeed without finding a port; a null _port means no match.
            if (com._port == null)
            {
                Console.WriteLine($"No serial port found for VID_{args[0]}&PID_{args[1]}.");
                return 1;
            }
            Console.WriteLine($"Port {com._port.PortName} opened.");
            return Update(com, File.ReadAllBytes(args[2]), start, Console.Out);
        }

        /// <summary>
        /// Accepts "0x1000" as hex (4096) and "4096" as decimal. Without the prefix, "1000" is read
        /// as decimal 1000, not hex.
        /// </summary>
        static bool TryParseAddress(string s, out uint value)
        {
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return uint.TryParse(s.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out value);
            return uint.TryParse(s, out value);
        }

        /// <summary>
        /// The whole update over an open cdc_com: unlock, identify, erase and program the image's
        /// page range, read it back and compare, exit. Returns the exit code.
        /// </summary>
        public static int Update(cdc_com com, byte[] image, uint start, TextWriter log)
        {
            // Rounds up to whole pages. A 1000-byte image gives (1000 + 255) / 256 = 4 pages, and
            // end = start + 1024, so erase and program cover the padded last page.
            int pages = (image.Length + PageSize - 1) / PageSize;
            uint end = start + (uint)(pages * PageSize);
            uint id = 0, crc = 0;
            byte sr = 0;

            try
            {
                if (!com.enter_update()) return Fail(log, "enter_update");
                if (!com.rd_flashid(ref id)) return Fail(log, "rd_flashid");
                log.WriteLine($"Flash ID: 0x{id:X6}");
                if (!com.rd_flashsr(ref sr)) return Fail(log, "rd_flashsr");
                log.WriteLine($"Flash status register: 0x{sr:X2}");

                if (!com.erase_flashblock(start, end)) return Fail(log, $"erase_flashblock 0x{start:X8}-0x{end:X8}");
                if (!com.enter_program_page(start, end)) return Fail(log, $"enter_program_page 0x{start:X8}-0x{end:X8}");
                byte[] page = new byte[PageSize];
                for (int p = 0; p < pages; p++)
                {
                    int offset = p * PageSize;
                    int n = Math.Min(PageSize, image.Length - offset);
                    // The last page is padded with the erased value.
                    for (int i = 0; i < PageSize; i++) page[i] = i < n ? image[offset + i] : (byte)0xFF;
                    if (!com.continue_program_page(page, ref crc)) return Fail(log, $"continue_program_page at 0x{start + offset:X8}");
                }
                log.WriteLine($"Programmed {pages} page(s), last page checksum 0x{crc:X8}");

                byte[] value = new byte[ReadChunk];
                // Verification covers only image.Length bytes, not the padding. For 1000 bytes,
                // chunks start at 0, 255, 510 and 765, with lengths 255, 255, 255 and 235.
                for (int offset = 0; offset < image.Length; offset += ReadChunk)
                {
                    // Never above 255, so the cast to byte keeps the value.
                    byte len = (byte)Math.Min(ReadChunk, image.Length - offset);
                    if (!com.rd_flashdata(start + (uint)offset, len, ref value)) return Fail(log, $"rd_flashdata at 0x{start + offset:X8}");
                    for (int i = 0; i < len; i++)
                    {
                        if (value[i] != image[offset + i])
                            return Fail(log, $"verify: 0x{start + offset + i:X8} reads 0x{value[i]:X2}, image has 0x{image[offset + i]:X2}");
                    }
                }

                if (!com.exit_update()) return Fail(log, "exit_update");
                log.WriteLine($"Update done: {image.Length} bytes at 0x{start:X8}-0x{end:X8} written and verified.");
                return 0;
            }
            finally
            {
                // Runs after success, after any failed step, and after an exception.
                com.clear();
            }
        }

        /// <summary>
        /// Always returns 1, so a caller can return the result directly as the exit code.
        /// </summary>
        static int Fail(TextWriter log, string step)
        {
            log.WriteLine($"Update failed at {step}.");
            return 1;
        }
    }
}
