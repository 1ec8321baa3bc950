/*
 * Finds a USB serial device by VID and PID through the Windows registry and drives a flash update
 * protocol over it. The constructor opens the port at 115200 baud, 8 data bits, no parity, and
 * hooks DataReceived, which appends incoming bytes to `buffer` at index `cnt`. Each command writes
 * through DataSend, which sets `cnt` to 0 so the reply starts at buffer[0]. It then spins on `cnt`
 * and buffer[0] until a deadline, reading 0xA0 as acceptance and 0 as refusal. Most commands start
 * with a three-byte header 0xCC, code, 0x33, and some follow an accepted header with a parameter
 * block ending in a byte-sum checksum.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace G_Upgrade_Console
{
    class cdc_com
    {

        /// <summary>
        /// Null when no matching port was found or opening failed; DataSend checks for null, so
        /// every command then returns false.
        /// </summary>
        public SerialPort _port;

        /// <summary>
        /// Receive accumulator shared between the serial event thread and the polling loops;
        /// replies are always read from index 0, so a reply is whole only if `cnt` was reset before
        /// it arrived.
        /// </summary>
        public byte[] buffer = new byte[4096];

        /// <summary>
        /// Staging array for each Read call before its bytes are copied into `buffer`.
        /// </summary>
        public byte[] data = new byte[1024];

        /// <summary>
        /// Number of bytes received since the last reset, which is also the next write index into
        /// `buffer`; DataSend and the polling loops set it back to 0.
        /// </summary>
        public int cnt=0;

        public bool is_receiver=false;
        /// <summary>
        /// The object is built even when no port opens; callers find out only through later
        /// commands returning false.
        /// </summary>
        public cdc_com(string vid,string pid)
        {
            string port_name = Find(vid, pid);
            // "no found" is the sentinel string that Find returns when nothing matches.
            if (port_name != "no found")
            {
                _port = new SerialPort(port_name, 115200, Parity.None, 8);
                // A threshold of 1 raises DataReceived as soon as any byte is waiting, so short
                // status replies are seen at once.
                _port.ReceivedBytesThreshold = 1;
                _port.WriteBufferSize = 300;
                _port.Encoding = System.Text.Encoding.ASCII; // 设置传输的编码格式为ASCII码
                // Open errors are swallowed here; the IsOpen check below decides whether the port
                // is kept.
                try
                {
                    _port.Open();
                }
                catch
                {
                }
                if (_port.IsOpen)
                {
                    // Drops stale bytes before the handler is attached, so the first reply lands
                    // at buffer[0].
                    _port.DiscardInBuffer();
                    _port.DiscardOutBuffer();

                    _port.DataReceived += DataReceived;
                }
                else
                {
                    // Errors while releasing a port that never opened are ignored, and the field
                    // is set to null.
                    try
                    {
                        _port.Close();
                        _port.Dispose();

                    }
                    catch { }

                    _port = null;
                }
                

            }
            else
            {
                _port = null;
            }
        }
        /// <summary>
        /// Disposes the port but leaves `_port` non-null, so later commands reach the IsOpen test
        /// in DataSend and return false there.
        /// </summary>
        public void clear()
        {
            if(_port!=null)
            {
                _port.Dispose();  
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns false when there is no port, the port is closed, or Write throws; true means
        /// only that the bytes were handed to the port.
        /// </summary>
        public bool DataSend(byte[] data)
        {
            if(_port == null)
            {
                return false;
            }
            if (_port.IsOpen)
            {
                try
                {
                    // Resetting before the write makes the reply to this write start at buffer[0],
                    // which every caller's poll depends on.
                    cnt = 0;
                    System.Threading.Thread.Sleep(5);//延迟等待
                    _port.Write(data, 0, data.Length);
                    return true;
                }
                catch
                {
                }
            }
            
            return false;
        }

        /// <summary>
        /// Runs on the serial port's event thread, concurrently with the polling loops that read
        /// `cnt` and `buffer`.
        /// </summary>
        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int i;

            int n = _port.BytesToRead;       //先记录下来，避免某种原因，人为的原因，操作几次之间时间长，缓存不一致

            _port.Read(data, 0, n);
            for (i = 0; i < n; i++)
            {
                buffer[cnt] = data[i];

                // Wraps the write index: the byte stored at index 4095 makes `cnt` 4096, which is
                // reset to 0, so the next byte overwrites buffer[0].
                if (++cnt > 4095)
                {
                    cnt = 0;
                }
                
            }
            
            
        }
        /// <summary>
        /// Returns the first name from SerialPort.GetPortNames that also appears in the registry
        /// list, so a registry entry only counts if the system currently reports that port name.
        /// </summary>
        protected virtual string Find(string vid,string pid)
        {
            List<string> names = ComPortNames(vid, pid);//获取指定VID_PID打头的com口号

            if (names.Count > 0)
            {
                foreach (string s in SerialPort.GetPortNames())
                {
                    if (names.Contains(s))
                        return s;
                }
            }

            return "no found";
        }

        /// <summary>
        /// Walks HKLM\SYSTEM\CurrentControlSet\Enum two levels down, matches device keys against
        /// the pattern, and reads PortName from each instance's Device Parameters key. For example,
        /// VID "1234" and PID "5678" give ^VID_1234.PID_5678, which matches "VID_1234&amp;PID_5678"
        /// because '.' matches any character, and IgnoreCase allows lowercase hex.
        /// </summary>
        private List<string> ComPortNames(String VID, String PID)
        {
            String pattern = String.Format("^VID_{0}.PID_{1}", VID, PID);
            Regex _rx = new Regex(pattern, RegexOptions.IgnoreCase);
            List<string> comports = new List<string>();

            RegistryKey rk1 = Registry.LocalMachine;
            using RegistryKey rk2 = rk1.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum");
            foreach (String s3 in rk2.GetSubKeyNames())
            {
                using RegistryKey rk3 = rk2.OpenSubKey(s3);
                foreach (String s in rk3.GetSubKeyNames())
                {
                    if (_rx.Match(s).Success)
                    {
                        using RegistryKey rk4 = rk3.OpenSubKey(s);
                        foreach (String s2 in rk4.GetSubKeyNames())
                        {
                            using RegistryKey rk_instance = rk4.OpenSubKey(s2);
                            using RegistryKey rk5 = rk_instance.OpenSubKey("Device Parameters");
                            comports.Add((string)rk5.GetValue("PortName"));
                        }
                    }
                }
            }
            return comports;
        }
        /// <summary>
        /// Command codes sent as the middle byte of the 0xCC, code, 0x33 header.
        /// </summary>
        public enum SYS_UPDT_MSGs:byte
        {
            GET_STATE=0,
            RD_FLASHID=1,
            RD_FLASHDATA =2,
            RD_FLASHSR=3,
            WR_FLASHSR=4,
            ERASE_BLOCK=5,
            PROG_PAGE=6,
            SET_CMDS=7,
            VERIFY_BLOCK=8,
            PROG_PAGE_COMTINUE=9,
            EXIT=10,
            TEST = 11,
            
        }
        /// <summary>
        /// Sends the fixed eight-byte entry sequence and polls for up to 1000 ms; any first reply
        /// byte other than 0xA0 or 0 keeps it waiting until the timeout.
        /// </summary>
        public bool enter_update()
        {
            int ts_key;
            byte []data=new byte[]{(byte)'Z',0xA5,(byte)'U',0xAA,(byte)'U',(byte)'P',(byte)'D',(byte)'T'};

            if(DataSend(data)==false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            // Busy-waits without sleeping; Math.Abs keeps the elapsed time positive when the
            // subtraction is negative.
            while(Math.Abs(Environment.TickCount-ts_key)<1000)
            {
                if (cnt > 0)
                {
                    if (buffer[0] == 0xA0)
                    {
                        return true;
                    }
                    if (buffer[0] == 0)
                    {
                        return false;
                    }
                }
            }
            // Prints both tick values when the wait times out.
            Console.WriteLine("1 = " + Environment.TickCount.ToString() + ", 2 = " + ts_key.ToString());
            return false;
        }
        /// <summary>
        /// Sends the same entry sequence as enter_update, but waits for at least 8 reply bytes and
        /// copies them raw into raw_key without checking a status byte, so raw_key must hold at
        /// least 8 bytes.
        /// </summary>
        public bool enter_protection_update(ref byte[] raw_key)
        {
            int ts_key;
            byte[] data = new byte[] { (byte)'Z', (byte)0xA5, (byte)'U', (byte)0xAA, (byte)'U', (byte)'P', (byte)'D', (byte)'T' };

            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            {
                if (cnt >= 8)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        raw_key[i] = buffer[i];
                    }
                    cnt = 0;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Spreads the key little-endian over the even positions and fills the odd positions with
        /// random bytes from 0 to 254. For example, key 0x11223344 gives data[0]=0x44,
        /// data[2]=0x33, data[4]=0x22, data[6]=0x11.
        /// </summary>
        public bool protection_update(uint key)
        {
            int ts_key;
            byte[] data=new byte[8];
            Random ran = new Random();
            

            data[0] = (byte)key;
            data[2] = (byte)(key >> 8);
            data[4] = (byte)(key >> 16);
            data[6] = (byte)(key >> 24);
            data[1] = (byte)ran.Next(255);
            data[3] = (byte)ran.Next(255);
            data[5] = (byte)ran.Next(255);
            data[7] = (byte)ran.Next(255);
            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            {
                if(cnt > 0)
                {
                    cnt = 0;
                    if (buffer[0] == 0xA0)
                    {
                        return true;
                    }
                    if (buffer[0] == 0)
                    {
                        return false;
                    }

                }
                
            } 
            return false;
        }


        /// <summary>
        /// Sends the EXIT header and waits up to 1000 ms for a one-byte status.
        /// </summary>
        public bool exit_update()
        {
            int ts_key;
            byte[] data = new byte[]{0xCC,(byte)SYS_UPDT_MSGs.EXIT,0x33};
            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            {
                if (cnt > 0)
                {
                cnt = 0;
                if (buffer[0] == 0xa0)
                {
                    return true;
                }
                if (buffer[0] == 0)
                {
                    return false;
                    
                }
            }
            }
            return false;
        }


        /// <summary>
        /// Waits for at least four bytes, a status followed by a three-byte little-endian ID, so
        /// the top byte of id is always 0. For example, the reply A0 01 02 03 gives id 0x030201.
        /// </summary>
        public bool rd_flashid(ref uint id)
        {
            int ts_key;

            byte[] data = new byte[]{0xCC,(byte)SYS_UPDT_MSGs.RD_FLASHID,0x33};
            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            {
                if (cnt > 3)
                {
                    if (buffer[0] == 0xa0)
                    {
                        id = buffer[1];
                        id |= (uint)buffer[2] << 8;
                        id |= (uint)buffer[3] << 16;
                        return true;
                    }
                    if (buffer[0] == 0)
                    {
                        return false;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Two stages: the RD_FLASHDATA header must be accepted, then a six-byte block of the
        /// offset in little-endian order, len, and a checksum asks for len raw bytes with no status
        /// byte. With len 0 it returns true after the header alone; value must hold at least len
        /// bytes.
        /// </summary>
        public bool rd_flashdata(uint offset,byte len,ref byte[] value)
        {
            int ts_key;
            byte[] data = new byte[]{0xCC,(byte)SYS_UPDT_MSGs.RD_FLASHDATA,0x33};
            bool cmd_ack = false;
            byte[] data2=new byte[6];


            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            {

                if (cnt > 0)
                {
                    cnt = 0;
                    if (buffer[0] ==0xa0)
                    {
                        cmd_ack = true;
                        break;
                    }
                    if (buffer[0] == 0)
                    {
                        return (false);
                    }
                }
            }
            if (cmd_ack == true)
            {
                if(len == 0)
                {
                    return true;
                }
                else
                {
                    // For offset 0x1000 and len 16 the block is 00 10 00 00 10, and the checksum
                    // is 0x20, the byte sum kept modulo 256 by the cast.
                    data2[0] = (byte)offset;
                    data2[1] = (byte)(offset>>8);
                    data2[2] = (byte)(offset >> 16);
                    data2[3] = (byte)(offset >> 24);
                    data2[4] = len;
                    data2[5] = (byte)(data2[0] + data2[1] + data2[2] + data2[3] + data2[4]);
                    if(DataSend(data2)==false)
                    {
                        return false;
                    }
                    ts_key = Environment.TickCount;
                    while (Math.Abs(Environment.TickCount - ts_key) < 1000)
                    {
                        {
                            // DataSend reset `cnt`, so reaching len means the data has arrived; a
                            // count above len means extra bytes were seen, which is reported as
                            // failure.
                            if (cnt >= len)
                            {
                                if (cnt == len)
                                {
                                    cnt = 0;
                                    for(int i=0;i<len;i++)
                                    {
                                        value[i]=buffer[i];
                                    }
                                    return true;
                                }
                                else
                                {
                                    cnt = 0;
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The reply is the status register value itself with no status byte, so exactly one byte
        /// must arrive; if more than one byte has arrived by the first poll that sees any, it
        /// fails.
        /// </summary>
        public bool rd_flashsr(ref byte sr)
        {
            int ts_key;

            byte[] data = new byte[]{0xCC,(byte)SYS_UPDT_MSGs.RD_FLASHSR,0x33};
            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            { 
                if (cnt > 0)
                {
                    if (cnt ==1)
                    {
                        sr = buffer[0];
                        return true;
                    }
                    else
                    {
                        cnt = 0;
                        return false;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike the other header commands, the new register value is sent as a fourth byte in the
        /// same write.
        /// </summary>
        public bool wr_flashsr(byte sr)
        {
            int ts_key;

            byte[] data = new byte[]{0xCC,(byte)SYS_UPDT_MSGs.WR_FLASHSR,0x33,sr};

            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            {
                if (cnt > 0)
                {
                    cnt = 0;
                    if (buffer[0] == 0xA0)
                    {
                        return true;
                    }
                    if (buffer[0] == 0)
                    {
                        return false;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// After the ERASE_BLOCK header is accepted, it sends a nine-byte block: the start and end
        /// addresses, each in little-endian order, plus a checksum of those eight bytes. It allows
        /// 3000 ms for the final status instead of 1000 ms.
        /// </summary>
        public bool erase_flashblock(uint offset, uint endaddr)
        {
            int ts_key;

            byte[] data = new byte[]{0xCC,(byte)SYS_UPDT_MSGs.ERASE_BLOCK,0x33};
            bool cmd_ack = false;
            byte[] data2 = new byte[]{(byte)offset,(byte)(offset>>8),(byte)(offset>>16),(byte)(offset >> 24),(byte)endaddr,(byte)(endaddr>>8),(byte)(endaddr>>16),(byte)(endaddr>>24),0};

            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            {
                if (cnt > 0)
                {
                    cnt = 0;
                    if (buffer[0] == 0xa0)
                    {
                        cmd_ack = true;
                        break;
                    }
                    if (buffer[0] == 0)
                    {
                        return false;
                    }
                }
            }
            if (cmd_ack == true)
            {
                data2[8] = (byte)(data2[0] + data2[1] + data2[2] + data2[3]+ data2[4] + data2[5] + data2[6] + data2[7]);

                if(DataSend(data2)==false)
                {
                    return false;
                }
                ts_key = Environment.TickCount;
                while (Math.Abs(Environment.TickCount - ts_key) < 3000)
                {
                    if (cnt > 0)
                    {
                        cnt = 0;
                        if (buffer[0] == 0xA0)
                        {
                            return true;
                        }
                        if (buffer[0] == 0)
                        {
                            return false;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same handshake as erase_flashblock with a PROG_PAGE header and a ten-byte block;
        /// data2[8] stays 0 and is still included in the checksum at data2[9].
        /// </summary>
        public bool enter_program_page(uint offset, uint endaddr)
        {
            int ts_key;

            byte[] data = new byte[]{0xCC,(byte)SYS_UPDT_MSGs.PROG_PAGE,0x33};
            bool cmd_ack = false;
            byte[] data2 = new byte[]{(byte)offset,(byte)(offset>>8),(byte)(offset>>16),(byte)(offset>>24),(byte)endaddr,(byte)(endaddr>>8),(byte)(endaddr>>16),(byte)(endaddr>>24),0,0};

            // Clears anything that arrived before the command, so the answer to it is kept.
            cnt = 0;
            if (DataSend(data) == false)
            {
                return false;
            }
            ts_key = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - ts_key) < 1000)
            {
                if (cnt > 0)
                {
                    cnt = 0;
                    if (buffer[0] == 0xa0)
                    {
                        cmd_ack = true;
                        break;
                    }
                    if (buffer[0] == 0)
                    {
                        return false;
                    }
                }
            }
            if (cmd_ack == true)
            {
                data2[9] = (byte)(data2[0] + data2[1] + data2[2] + data2[3] + data2[4] + data2[5] + data2[6] + data2[7] + data2[8]);

                if (DataSend(data2) == false)
                {
                    return false;
                }
                ts_key = Environment.TickCount;
                while (Math.Abs(Environment.TickCount - ts_key) < 3000)
                {
                    if (cnt > 0)
                    {
                        cnt = 0;
                        if (buffer[0] == 0xA0)
                        {
                            return true;
                        }
                        if (buffer[0] == 0)
                        {
                            return false;
                        }
                    }
                }
                
            }
            return false;
        }
        /// <summary>
        /// Sends 256 bytes of value as four 64-byte writes, so value must hold at least 256 bytes.
        /// Each write waits up to 2000 ms for acceptance, and after the last write the reply also
        /// carries a four-byte CRC.
        /// </summary>
        public bool continue_program_page(byte []value, ref uint crc)
        {
           int ts_key;
           byte [] data=new byte[64];
           bool cmd_ack = false;  //avoid the random data trigger
           for(int i=0;i<256;i+=64)
           {
                for(int j=0;j<64;j++)
                {
                    data[j] = value[j+i];
                }
                if(DataSend(data)==false)
                {
                    return false;
                }
                ts_key = Environment.TickCount;
                while (Math.Abs(Environment.TickCount - ts_key) < 2000)
                {
                    // For the writes at offsets 0, 64 and 128 one status byte is enough; for the
                    // last write at 192 it waits for more than four bytes, the status plus the
                    // CRC.
                    if((cnt>0 && i<192) || (cnt>4))
                    {
                        if(buffer[0]==0xA0)
                        {
                            cmd_ack = true;
                            break;

                        }
                        if (buffer[0] == 0)
                        {
                            return false;
                        }
                    }
                }
                if(cmd_ack == false)
                {
                    return false;
                }
                else
                {
                    // Cleared so the next chunk needs its own acceptance.
                    cmd_ack=false;
                }

           }                  

            // The CRC follows the status byte in little-endian order; for example, the reply A0 78
            // 56 34 12 gives crc 0x12345678.
            crc = buffer[1];
            crc |= (uint)buffer[2] << 8;
            crc |= (uint)buffer[3] << 16;
            crc |= (uint)buffer[4] << 24;

            return true;
        }
    }
}
