// Stand-in for the device's bootloader (a device, not to be had here): it serves the serial update
// protocol that 002_GUpgradeConsole's cdc_com speaks, on one end of a pty pair made with socat,
// over a flash memory array it really erases, programs and reads.
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace BootloaderStub
{
    public class BootloaderDevice
    {
        const byte Ack = 0xA0, Nak = 0x00;
        static readonly byte[] Unlock = { (byte)'Z', 0xA5, (byte)'U', 0xAA, (byte)'U', (byte)'P', (byte)'D', (byte)'T' };

        public byte[] Flash { get; }
        public uint FlashId { get; set; } = 0x1840EF;
        public byte StatusRegister { get; set; } = 0x00;
        /// <summary>Command codes the device answers with 0 (to test refusals).</summary>
        public byte[] RefusedCommands { get; set; } = new byte[0];
        /// <summary>Bytes read back are XORed with this (to test a read-back mismatch).</summary>
        public byte ReadCorruption { get; set; }

        readonly SerialPort _port;
        bool _unlocked;
        uint _progAddr, _progEnd;
        readonly byte[] _page = new byte[256];
        int _chunk;

        public BootloaderDevice(string portName, int flashSize = 64 * 1024)
        {
            Flash = Enumerable.Repeat((byte)0xFF, flashSize).ToArray();
            _port = new SerialPort(portName, 115200, Parity.None, 8) { ReadTimeout = 500 };
        }

        public void Start()
        {
            _port.Open();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() => _port.Close();

        byte[] Take(int n)
        {
            byte[] b = new byte[n];
            int got = 0;
            while (got < n)
            {
                try { got += _port.Read(b, got, n - got); }
                catch (TimeoutException) { if (!_port.IsOpen) throw; }
            }
            return b;
        }

        void Send(params byte[] b) => _port.Write(b, 0, b.Length);

        static bool SumOk(byte[] b) => (byte)b.Take(b.Length - 1).Sum(x => x) == b[b.Length - 1];

        static uint U32(byte[] b, int i) => (uint)(b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24);

        bool InFlash(uint start, uint end) => start <= end && end <= Flash.Length;

        void Serve()
        {
            try
            {
                while (_port.IsOpen)
                {
                    if (!_unlocked) { WaitUnlock(); continue; }
                    if (_progAddr < _progEnd) { ProgramChunk(); continue; }
                    Command();
                }
            }
            catch (Exception) { }
        }

        void WaitUnlock()
        {
            int matched = 0;
            while (matched < Unlock.Length)
            {
                byte b = Take(1)[0];
                matched = b == Unlock[matched] ? matched + 1 : (b == Unlock[0] ? 1 : 0);
            }
            _unlocked = true;
            Send(Ack);
        }

        void Command()
        {
            byte[] frame = Take(3);
            if (frame[0] != 0xCC || frame[2] != 0x33) { Send(Nak); return; }
            byte code = frame[1];
            if (RefusedCommands.Contains(code)) { Send(Nak); return; }
            switch (code)
            {
                case 1: // RD_FLASHID
                    Send(Ack, (byte)FlashId, (byte)(FlashId >> 8), (byte)(FlashId >> 16));
                    break;
                case 2: // RD_FLASHDATA: address and length, then the data without a status byte
                    {
                        Send(Ack);
                        byte[] a = Take(6);
                        uint addr = U32(a, 0);
                        if (!SumOk(a) || !InFlash(addr, addr + a[4])) { Send(Nak); break; }
                        Send(Flash.Skip((int)addr).Take(a[4]).Select(x => (byte)(x ^ ReadCorruption)).ToArray());
                        break;
                    }
                case 3: // RD_FLASHSR: one bare byte
                    Send(StatusRegister);
                    break;
                case 4: // WR_FLASHSR: the value is the frame's fourth byte
                    StatusRegister = Take(1)[0];
                    Send(Ack);
                    break;
                case 5: // ERASE_BLOCK [start, end)
                    {
                        Send(Ack);
                        byte[] a = Take(9);
                        uint start = U32(a, 0), end = U32(a, 4);
                        if (!SumOk(a) || !InFlash(start, end)) { Send(Nak); break; }
                        for (uint i = start; i < end; i++) Flash[i] = 0xFF;
                        Send(Ack);
                        break;
                    }
                case 6: // PROG_PAGE [start, end): 256-byte pages follow in 64-byte chunks
                    {
                        Send(Ack);
                        byte[] a = Take(10);
                        uint start = U32(a, 0), end = U32(a, 4);
                        if (!SumOk(a) || !InFlash(start, end)) { Send(Nak); break; }
                        _progAddr = start;
                        _progEnd = end;
                        _chunk = 0;
                        Send(Ack);
                        break;
                    }
                case 10: // EXIT
                    _unlocked = false;
                    Send(Ack);
                    break;
                default:
                    Send(Nak);
                    break;
            }
        }

        void ProgramChunk()
        {
            Buffer.BlockCopy(Take(64), 0, _page, _chunk * 64, 64);
            if (++_chunk < 4) { Send(Ack); return; }
            // Programming can only clear bits of erased flash, as on a NOR part.
            for (int i = 0; i < 256 && _progAddr + i < Flash.Length; i++) Flash[_progAddr + i] &= _page[i];
            uint sum = (uint)_page.Sum(x => x);
            _progAddr += 256;
            _chunk = 0;
            Send(Ack, (byte)sum, (byte)(sum >> 8), (byte)(sum >> 16), (byte)(sum >> 24));
        }

        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: BootloaderStub <pty path>   (the other end of: socat pty,raw,echo=0,link=A pty,raw,echo=0,link=B)");
                return;
            }
            var device = new BootloaderDevice(args[0]);
            device.Start();
            Console.WriteLine($"Bootloader stand-in serving on {args[0]}; Enter stops it.");
            Console.ReadLine();
            device.Stop();
        }
    }
}
