/*
 * Tests the HID dock library from three sides: command objects serialized into report byte frames,
 * reply frames parsed by HIDParser into typed events, and FwMerge's firmware signing and CRC32.
 * Every frame checked has a six-byte header, with the payload size in the second byte and the
 * class and command id in the third and fourth, followed by the payload. Commands are padded to 64
 * bytes or to whole 58-byte chunks, while an empty payload yields just the header. Replies come
 * from a local helper, so each case only states status, class, id and payload bytes.
 */
using System.Text;
using HIDCoreLibrary;

namespace HIDCoreLibrary.Tests;

public class CommandFrameTests
{
    [Fact]
    public void Commands_build_header_and_padded_payload()
    {
        // The firmware query is padded out to a full 64-byte report; only its header is checked,
        // with id 0x81 under class 0x00.
        byte[] fw = new GetFirmwareVersionCmd().ToByteArray();
        Assert.Equal(64, fw.Length);
        Assert.Equal(new byte[] { 0x00, 0x03, 0x00, 0x81, 0x00, 0x00 }, fw.Take(6));

        // The port control payload is the port id and then the control value, so the size is 2
        // under class 0x0E, id 0x03.
        byte[] port = new SetPortCtrlCmd((PortID)2, PortCtrl.On).ToByteArray();
        Assert.Equal(new byte[] { 0x00, 0x02, 0x0E, 0x03, 0x00, 0x00, 0x02, 0x01 }, port.Take(8));

        byte[] status = new GetPortStatusCmd((PortID)3).ToByteArray();
        Assert.Equal(new byte[] { 0x01, 0x00, 0x02, 0x00, 0x03, 0x00 }, status.Skip(6).Take(6));
    }

    [Fact]
    public void IoT_commands_carry_little_endian_length_and_offset()
    {
        byte[] data = Enumerable.Repeat((byte)'x', 300).ToArray();
        byte[] set = new SetDockIoTConfigureCmd(DockIoTCfg.WIFIRootCA, "", data).ToByteArray();
        // 305 payload bytes: the size byte wraps, and the payload runs over 6 chunks of 58.
        Assert.Equal((byte)(305 & 0xFF), set[1]);
        // Fragmented set layout: config byte, total data length as two little-endian bytes (300 =
        // 0x012C gives 0x2C, 0x01), a two-byte offset of 0, then the data.
        Assert.Equal(new byte[] { (byte)DockIoTCfg.WIFIRootCA, 0x2C, 0x01, 0x00, 0x00, (byte)'x' }, set.Skip(6).Take(6));
        // 354 = 6-byte header plus 305 payload bytes rounded up to 6 chunks of 58, since 5 chunks
        // would hold only 290.
        Assert.Equal(6 + 6 * 58, set.Length);

        // The third argument lands in header byte 5, and the offset 0x0102 is written
        // little-endian as 0x02, 0x01 after two zero bytes.
        byte[] get = new GetDockIoTConfigureCmd(DockIoTCfg.WIFISSID, 0x0102, 0x01).ToByteArray();
        Assert.Equal(0x01, get[5]);
        Assert.Equal(new byte[] { (byte)DockIoTCfg.WIFISSID, 0x00, 0x00, 0x02, 0x01 }, get.Skip(6).Take(5));

        // The byte array alone sizes the payload: "hé" is 3 UTF-8 bytes, and the string may be left out.
        byte[] url = new SetDockIoTConfigureCmd(DockIoTCfg.ProvisionURL_Base, "hé", Encoding.UTF8.GetBytes("hé"), ProvisionURLType.Provision).ToByteArray();
        // Provision URLs add a type byte (1 here) after the config byte, so the size is 1 + 1 + 2
        // + 2 + 3 = 9.
        Assert.Equal(9, url[1]);
        Assert.Equal(new byte[] { (byte)DockIoTCfg.ProvisionURL_Base, 1, 3, 0, 0, 0, (byte)'h', 0xC3, 0xA9 }, url.Skip(6).Take(9));
        // Connection type has no length or offset fields: size 2 is the config byte plus the
        // single value, and a null string is accepted.
        byte[] type = new SetDockIoTConfigureCmd(DockIoTCfg.ConnectionType, null, new byte[] { 1 }).ToByteArray();
        Assert.Equal(new byte[] { 2, (byte)DockIoTCfg.ConnectionType, 1 }, type.Skip(1).Take(1).Concat(type.Skip(6).Take(2)));
        // Flow control likewise sends the config byte plus its two raw bytes, giving size 3.
        Assert.Equal(3, new SetDockIoTConfigureCmd(DockIoTCfg.ProvisionFlowCtrl, "", new byte[] { 0, 0 }).ToByteArray()[1]);
    }

    [Fact]
    public void Payload_validation_and_empty_payloads()
    {
        // A 15-byte serial number is refused, as are empty or null IoT data and a config value
        // outside the enum.
        Assert.Throws<ArgumentException>(() => new SetSerialNumberCmd(new byte[15]));
        Assert.Throws<ArgumentException>(() => new SetDockIoTConfigureCmd(DockIoTCfg.WIFISSID, "", new byte[0]));
        Assert.Throws<ArgumentException>(() => new SetDockIoTConfigureCmd(DockIoTCfg.ProvisionPublickey, "", null));
        Assert.Throws<NotSupportedException>(() => new GetDockIoTConfigureCmd(DockIoTCfg.ProvisionURL_Base + 100));
        // No ports: header only. An unknown attribute type: header with size 0.
        Assert.Equal(6, new GetPortStatusCmd(PortID.None).ToByteArray().Length);
        // Attribute type 5 is not a named AttributeType member, yet the request still carries
        // class 0x0E and id 0x81.
        var para = new DockAttributePara { attributeType = (AttributeType)5 };
        Assert.Equal(new byte[] { 0x00, 0x00, 0x0E, 0x81, 0x00, 0x00 }, new GetDockAttributeCmd(para).ToByteArray());
        // A port attribute request sends the attribute type, the target port number and the port
        // type byte, in that order.
        var portPara = new DockAttributePara { attributeType = AttributeType.PortAttribute, targetPortNum = 4, portType = PortType.HDMI };
        Assert.Equal(new byte[] { 0x01, 0x04, 0x05 }, new GetDockAttributeCmd(portPara).ToByteArray().Skip(6).Take(3));
    }
}

public class ReplyParserTests
{
    /// <summary>
    /// Builds status, payload length, class, id and two zero bytes, then eight extra zero bytes
    /// past the declared size; the firmware case decoding exactly "123" shows the parser stops at
    /// the size byte.
    /// </summary>
    static byte[] Frame(byte status, byte cls, byte id, params byte[] payload)
        => new byte[] { status, (byte)payload.Length, cls, id, 0, 0 }.Concat(payload).Concat(new byte[8]).ToArray();

    [Fact]
    public void Replies_become_typed_events()
    {
        var fw = Assert.IsType<GetFirmwareVersionEvent>(HIDParser.ParseHIDResponseData(Frame(0, 0x00, 0x81, 1, 2, 3)));
        Assert.Equal("123", fw.Version);

        // Status byte 1 maps to CommandFailure even for a reply with no payload.
        var reset = Assert.IsType<SetDeviceResetEvent>(HIDParser.ParseHIDResponseData(Frame(1, 0x00, 0x09)));
        Assert.Equal(HIDStatus.CommandFailure, reset.Result);

        // The port status payload is (port, state) pairs; ports are keyed by hex strings such as
        // "0x01", and state 1 reads Connected, 0 Disconnected.
        var ports = Assert.IsType<GetPortStatusEvent>(HIDParser.ParseHIDResponseData(Frame(0, 0x0E, 0x82, 1, 1, 2, 0)));
        Assert.Equal("Connected", ports.PortStatuses["0x01"]);
        Assert.Equal("Disconnected", ports.PortStatuses["0x02"]);

        // The six bytes after the leading 0x01 form the address; the trailing 0x40 is not part of
        // it.
        var mac = Assert.IsType<GetMacAddrEvent>(HIDParser.ParseHIDResponseData(Frame(0, 0x0E, 0x88, 1, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF, 0x40)));
        Assert.Equal("AA:BB:CC:DD:EE:FF", mac.MACAddr);

        // Class 0x07, id 0x07 with no payload yields NoDataForTest; class 0x0E, id 0x84 yields the
        // connected-device event.
        Assert.IsType<NoDataForTest>(HIDParser.ParseHIDResponseData(Frame(0, 0x07, 0x07)));
        Assert.IsType<GetPortConnectedInforEvevt>(HIDParser.ParseHIDResponseData(Frame(0, 0x0E, 0x84, 1, (byte)ConnectedDeviceType.PD)));
    }

    [Fact]
    public void Fragmented_IoT_reply_finishes_when_total_is_reached()
    {
        // Total 8 bytes: "ABCDE" at offset 0, then "FGH" at offset 5.
        var first = Assert.IsType<GetDockIoTConfigureEvevt>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x86, (byte)DockIoTCfg.WIFISSID, 8, 0, 0, 0, 0x41, 0x42, 0x43, 0x44, 0x45)));
        // DataOffset is where the next fragment starts: offset 0 plus 5 bytes received gives 5,
        // short of the total of 8, so the reply is not finished.
        Assert.False(first.Finish);
        Assert.Equal(5, first.DataOffset);
        Assert.Equal("ABCDE", Encoding.ASCII.GetString(first.Payload_Data));

        var last = Assert.IsType<GetDockIoTConfigureEvevt>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x86, (byte)DockIoTCfg.WIFISSID, 8, 0, 5, 0, 0x46, 0x47, 0x48)));
        // Offset 5 plus 3 bytes reaches the total of 8, which sets Finish.
        Assert.True(last.Finish);
        Assert.Equal(8, last.DataOffset);
        Assert.Equal(DockIoTCfg.WIFISSID, last.dockIoTCfg);

        // Shorter than the fragment header: failure, no data.
        var shortReply = Assert.IsType<GetDockIoTConfigureEvevt>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x86, (byte)DockIoTCfg.ProvisionPublickey, 1, 0)));
        // Only two bytes follow the config byte, fewer than the four-byte total and offset fields,
        // so the reply is marked as failed.
        Assert.Equal(HIDStatus.CommandFailure, shortReply.Result);

        var state = Assert.IsType<GetDockIoTConfigureEvevt>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x86, (byte)DockIoTCfg.ProvisionStateGet, 2, 1, 1, 2)));
        // State replies skip the fragment fields and are decoded into provisioning and connection
        // enums.
        Assert.Equal(ProvisionStatus.Provisioned, state.provisionStatus);
        Assert.Equal(InternetConnectionType.WiFi, state.connectionType);
    }

    [Fact]
    public void Dock_and_port_attribute_replies()
    {
        var model = Assert.IsType<GetDockAttributeEvent>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x81, 0x00, 0x01, 0x00, 0x03, 0x00, (byte)'D', (byte)'1', (byte)'2')));
        // Dock attribute type 0x00 carries the model, and the last three payload bytes become the
        // string.
        Assert.Equal("D12", model.ModelString);

        var usb = Assert.IsType<GetDockAttributeEvent>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x81, 0x01, 0x02, (byte)PortType.USBA, 3, 0x33)));
        // The two bytes after the USBA type byte decode into a speed string and the DFP and
        // always-on flags.
        Assert.Equal("10Gbps", usb.USBPortAttributes[0].USBSpeed);
        Assert.True(usb.USBPortAttributes[0].USBDFPFlag);
        Assert.True(usb.USBPortAttributes[0].AlwaysOnFlag);

        var lan = Assert.IsType<GetDockAttributeEvent>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x81, 0x01, 0x03, (byte)PortType.LAN_vPro, 0xE8, 0x03, 0, 0)));
        // LAN speed is little-endian: 0xE8, 0x03 is 1000.
        Assert.Equal("1000 Mbps", lan.LANAttributes[0].SpeedValue);

        var dp = Assert.IsType<GetDockAttributeEvent>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x81, 0x01, 0x04, (byte)PortType.DisplayPort, 0x14, 0x2C, 0x01)));
        // The last two DisplayPort bytes read little-endian: 0x2C, 0x01 is 300.
        Assert.Equal(300, dp.DPHubAttributes[0].MaxFrequency);

        // A port type without its own parser keeps the raw attribute.
        var jack = Assert.IsType<GetDockAttributeEvent>(HIDParser.ParseHIDResponseData(
            Frame(0, 0x0E, 0x81, 0x01, 0x05, (byte)PortType.AudioJack, (byte)'A')));
        // Each payload byte becomes one char: attribute type 1, port 5, the AudioJack type byte
        // and 'A'.
        Assert.Equal("\u0001\u0005\u0007A", jack.Attribute);

        // ParsePortAttribute turns type byte 10 into the LAN (Wi-Fi) name inside its text output.
        Assert.Contains("Type=LAN (Wi-Fi)", HIDParser.ParsePortAttribute(new byte[] { 1, 2, 10, 0 }));
        Assert.Contains("Type=Audio Jack", HIDParser.ParsePortAttribute(new byte[] { 1, 2, (byte)PortType.AudioJack, 0 }));
    }

    [Fact]
    public void Short_frames_are_refused()
    {
        // Fewer than six bytes, a size byte of 4 with only one payload byte present, and null
        // input all throw ArgumentException.
        Assert.Throws<ArgumentException>(() => HIDParser.ParseHIDResponseData(new byte[5]));
        Assert.Throws<ArgumentException>(() => HIDParser.ParseHIDResponseData(new byte[] { 0, 4, 0, 0x81, 0, 0, 1 }));
        Assert.Throws<ArgumentException>(() => HIDParser.ParseHIDResponseData(null));
    }
}

public class FwMergeTests
{
    [Fact]
    public void Signs_image_and_computes_crc32()
    {
        // Each run writes into a fresh directory under the temp path, so the signed output name
        // cannot collide with an earlier run.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string bin = Path.Combine(dir, "fw.bin");
        File.WriteAllText(bin, "123456789");

        // The signed file is written beside the input as its name plus _Signed, holding the
        // signature bytes followed by the original content.
        Assert.True(FwMerge.Instance.SignedFWImage(new byte[] { 0xDE, 0xAD }, bin));
        byte[] signed = File.ReadAllBytes(Path.Combine(dir, "fw_Signed.bin"));
        Assert.Equal(new byte[] { 0xDE, 0xAD }.Concat(Encoding.ASCII.GetBytes("123456789")), signed);
        // 0xCBF43926 is the standard CRC-32 check value for the ASCII text 123456789.
        Assert.Equal(0xCBF43926u, FwMerge.Instance.CalculateFileCRC32(bin));

        // Signing returns false for a missing input or a null signature, while the CRC call throws
        // on a missing file.
        Assert.False(FwMerge.Instance.SignedFWImage(new byte[] { 1 }, Path.Combine(dir, "missing.bin")));
        Assert.False(FwMerge.Instance.SignedFWImage(null, bin));
        Assert.Throws<FileNotFoundException>(() => FwMerge.Instance.CalculateFileCRC32(Path.Combine(dir, "missing.bin")));
    }
}
