/*
 * Defines one command struct per device request. Each constructor sizes and fills a payload, then
 * freezes it into an HIDPacket through HIDCommandHelper, and ToByteArray serializes that packet
 * for sending. Root commands use command class 0x00, except the production timestamp pair, which
 * uses 0x0A; docking commands use 0x0E, and status is always 0x00. In every Get/Set pair here the
 * Get command ID is the Set ID with bit 0x80 set, for example 0x83 versus 0x03. Constructors that
 * call ValidatePayload throw ArgumentException when a payload has the wrong size.
 */
using System;
using System.Linq;
using System.Text;

namespace HIDCoreLibrary;
#region Root Commands
/// <summary>
/// Sends caller-supplied bytes as the payload, or three zero bytes when CMD is null; the length of
/// CMD is not checked.
/// </summary>
public struct GetSupportListCmd : IHIDCommand
{
    private readonly byte[] payload;
    /// <summary>
    /// Built once in the constructor; ToByteArray serializes this same packet on every call.
    /// </summary>
    private readonly HIDPacket packet;

    public GetSupportListCmd(byte[]? CMD = null)
    {
        payload = CMD ?? new byte[3];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x80, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct GetFirmwareVersionCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    public GetFirmwareVersionCmd()
    {
        payload = new byte[3];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x81, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct GetHardwareVersionCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    public GetHardwareVersionCmd()
    {
        payload = new byte[2];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x82, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct SetHardwareVersionCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    /// <summary>
    /// A null HWVer sends two zero bytes; a non-null array is sent as given, at any length.
    /// </summary>
    public SetHardwareVersionCmd(byte[]? HWVer = null)
    {
        payload = HWVer ?? new byte[2];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x02, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct GetSerialNumberCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    public GetSerialNumberCmd()
    {
        payload = new byte[20];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x83, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct SetSerialNumberCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    /// <summary>
    /// SN must be exactly 16 bytes or ValidatePayload throws; null sends 16 zero bytes. The Get
    /// counterpart sends a 20-byte buffer instead.
    /// </summary>
    public SetSerialNumberCmd(byte[]? SN = null)
    {
        payload = SN ?? new byte[16];
        HIDCommandHelper.ValidatePayload(payload, 16);
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x03, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct GetDeviceModeCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    public GetDeviceModeCmd()
    {
        // One zero byte, the same size as the payload that SetDeviceModeCmd sends.
        payload = new byte[1];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x84, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct SetDeviceModeCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    /// <summary>
    /// The payload is the mode value cast to a single byte, so only the low 8 bits of the enum
    /// value are kept.
    /// </summary>
    public SetDeviceModeCmd(DeviceMode mode)
    {
        payload = [(byte)mode];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x04, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct GetDeviceEditionCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    public GetDeviceEditionCmd()
    {
        payload = new byte[2]; // followed by 1 Byte Reserved
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x86, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}


public struct SetDeviceEditionCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    /// <summary>
    /// Same rule as SetHardwareVersionCmd: null sends two zero bytes, and otherwise the array is
    /// sent without a length check.
    /// </summary>
    public SetDeviceEditionCmd(byte[]? HWVer = null)
    {
        payload = HWVer ?? new byte[2];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x06, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct GetDeviceNameCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    public GetDeviceNameCmd()
    {
        payload = new byte[4]; // 2 bytes[0] = Byte Total No.[1] : Name present length[2-3]: Reserved 
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x88, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct SetDeviceNameCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    /// <summary>
    /// The payload is a length byte, a reserved zero byte, then the name bytes. Example: a 5-byte
    /// name gives 05 00 followed by the 5 bytes, 7 in all, and a null name gives just 00 00. The
    /// length byte keeps only the low 8 bits, so a 300-byte name records 44.
    /// </summary>
    public SetDeviceNameCmd(byte[]? DeviceName = null)
    {
        DeviceName ??= new byte[0]; // Omitted: an empty name
        byte byte0 = (byte)DeviceName.Length;  // Byte[0]: Number of bytes
        byte byte1 = 0x00;                     // Byte[1]: Reserved

        payload = new byte[2 + (DeviceName.Length)];
        payload[0] = byte0;
        payload[1] = byte1;

        // Copy actual data starting from index 2
        Array.Copy(DeviceName, 0, payload, 2, DeviceName.Length);
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x08, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct SetDeviceResetCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    /// <summary>
    /// Like SetDeviceModeCmd, this sends the reset value as one byte.
    /// </summary>
    public SetDeviceResetCmd(DeviceReset mode)
    {
        payload = [(byte)mode];
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x09, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();

}


public struct GetUUIDeCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// Sends 24 zero bytes, the same length that SetUUIDeCmd requires.
    /// </summary>
    public GetUUIDeCmd()
    {
        payload = new byte[24];
        HIDCommandHelper.ValidatePayload(payload, 24);
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x94, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct SetUUIDeCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// UUID must be exactly 24 bytes or ValidatePayload throws; null sends 24 zeros.
    /// </summary>
    public SetUUIDeCmd(byte[]? UUID = null)
    {
        payload = UUID ?? new byte[24];
        HIDCommandHelper.ValidatePayload(payload, 24);
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x00, commandId: 0x14, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct GetProductionTimestampCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    public GetProductionTimestampCmd()
    {
        payload = new byte[5];
        HIDCommandHelper.ValidatePayload(payload, 5);
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x0A, commandId: 0xC1, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

public struct SetProductionTimestampCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// Reads the local clock when the struct is constructed, not when the packet is sent, and
    /// stores five plain binary bytes: two-digit year, month, day, hour and minute, with seconds
    /// dropped. Example: 14:07 gives hour 0x0E and minute 0x07.
    /// </summary>
    public SetProductionTimestampCmd()
    {
        DateTime now = DateTime.Now;
        byte year = (byte)(now.Year % 100); // For year 2025, result = 25
        byte month = (byte)now.Month;
        byte day = (byte)now.Day;
        byte hour = (byte)now.Hour;
        byte minute = (byte)now.Minute;

        payload = [year, month, day, hour, minute];
        HIDCommandHelper.ValidatePayload(payload, 5);
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x0A, commandId: 0x41, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

#endregion Root Commands

#region Docking Commands
// 4.14.1 Dock Attribute Get   [0x00][0x09][0x0E][0x81]
public struct GetDockAttributeCmd : IHIDCommand
{
    private readonly byte[] payload;
    private readonly HIDPacket packet;

    /// <summary>
    /// The layout depends on attributeType. Device gives 6 bytes starting 0x00, totalPortNum and
    /// the FeatureSupport value. PortAttribute gives 12 bytes starting 0x01, targetPortNum and
    /// portType. The remaining bytes stay zero. For any other type the payload stays null, and
    /// CreatePacket then sends an empty payload with size 0.
    /// </summary>
    public GetDockAttributeCmd(DockAttributePara attributePara)
    {
        payload = null;
        if (attributePara.attributeType == AttributeType.Device)
        {
            payload = new byte[6];
            payload[0] = 0x00;
            payload[1] = attributePara.totalPortNum;
            payload[2] = (byte)attributePara.FeatureSupport;
        }
        else if (attributePara.attributeType == AttributeType.PortAttribute)
        {
            payload = new byte[12];
            payload[0] = 0x01;
            payload[1] = attributePara.targetPortNum;
            payload[2] = (byte)attributePara.portType;
        }
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x0E, commandId: 0x81, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}
// 4.14.4. Get Mac Address    [0x00][0x09][0x0E][0x88] 0x88  
public struct GetMacAddresseCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// The first byte carries the MAC type value; the other seven are zero.
    /// </summary>
    public GetMacAddresseCmd(MACType type)
    {
        payload = new byte[8];
        payload[0] = (byte)type;
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x0E, commandId: 0x88, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

//4.14.5. Port Status Get       [0x00][0x09][0x0E][0x82] 0x82
public struct GetPortStatusCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// The numeric value of portID is treated as a port count N, and ports 1 through N are
    /// requested in two-byte slots of ID then 0. Example: 3 yields 01 00 02 00 03 00, and 0 yields
    /// an empty payload. Values over 29 make the payload longer than 58 bytes, so ToByteArray
    /// writes it as more than one chunk.
    /// </summary>
    public GetPortStatusCmd(PortID portID)
    {
        if ((int)portID == 0)
        {
            payload = new byte[0]; // No ports to retrieve status for
        }
        else
        {
            int portNum = (int)portID;
            int len = portNum * 2;
            payload = new byte[len];
            for (int i = 0; i < portNum; i++)
            {
                payload[i * 2] = (byte)(i + 1); // PortID start from 0x01
                payload[i * 2 + 1] = 0x00;      // Blank set to 0
            }
        }
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x0E, commandId: 0x82, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

//4.14.6  Port Control Set [0x00][0x09][0x0E][0x03] 0x03  
public struct SetPortCtrlCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// Two bytes: the target port, then the control action, each being its enum value cast to a
    /// byte.
    /// </summary>
    public SetPortCtrlCmd(PortID portID, PortCtrl portCtrl)
    {
        payload = new byte[2];
        payload[0] = (byte)portID;
        payload[1] = (byte)portCtrl;
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x0E, commandId: 0x03, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

//4.14.12 Get Port Connected Information   [0x00][0x09][0x0E][0x84]  0x84 
public struct GetPortConnectedInforCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// The port comes first, then the connected device type to query.
    /// </summary>
    public GetPortConnectedInforCmd(PortID portID, ConnectedDeviceType deviceType)
    {
        payload = new byte[2];
        payload[0] = (byte)portID;
        payload[1] = (byte)deviceType;

        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x0E, commandId: 0x84, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}

//4.14.10	Set Dock IoT Configure -Document PA501_DOD_HID_Security_Commands_Specification
//Doc Screw Moudle IoT Cfg Set [0x00][0x09][0x0E][0x06] 0x06  
public struct SetDockIoTConfigureCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// The first payload byte is always cfgType; the rest depends on the type. Length-prefixed
    /// types store the data length low byte first, followed by two reserved zeros. Example: 300
    /// data bytes give length bytes 2C 01, then 00 00, then the data, for 305 bytes in total. Types
    /// not listed throw NotSupportedException.
    /// </summary>
    public SetDockIoTConfigureCmd(DockIoTCfg cfgType, string optionalData, byte[] optionalData_Byte, ProvisionURLType provisionURLType = ProvisionURLType.NA)
    {
        switch (cfgType)
        {
            // Copies optionalData_Byte verbatim after the type byte, with no length field and no
            // emptiness check, so an empty array sends only the type byte.
            case DockIoTCfg.ConnectionType:
                payload = new byte[1 + optionalData_Byte.Length];
                payload[0] = (byte)cfgType;
                Array.Copy(optionalData_Byte, 0, payload, 1, optionalData_Byte.Length);
                break;

            // These types require non-empty byte data and use the 5-byte header: type, length low,
            // length high and two reserved zeros.
            case DockIoTCfg.WIFISSID:
            case DockIoTCfg.WIFIPassword:
            case DockIoTCfg.WIFIRootCA:
            case DockIoTCfg.WIFIClientCA:
            case DockIoTCfg.WIFIClientKey:
            case DockIoTCfg.WIFIClientKeyPassword:
            case DockIoTCfg.ProvisionToken:
            case DockIoTCfg.EAPIdentify:
            case DockIoTCfg.EAPUserPassword:
                if (optionalData_Byte == null || optionalData_Byte.Length == 0)
                {
                    throw new ArgumentException($"{cfgType} requires a byte[] parameter.");
                }
                payload = new byte[1 + 2 + 2 + optionalData_Byte.Length];
                payload[0] = (byte)cfgType;
                payload[1] = (byte)(optionalData_Byte.Length & 0xFF);        // Buffer size Low Byte
                payload[2] = (byte)((optionalData_Byte.Length >> 8) & 0xFF); // Buffer size High Byte
                payload[3] = 0x00;  //Reserved
                payload[4] = 0x00;  //Reserved
                Array.Copy(optionalData_Byte, 0, payload, 5, optionalData_Byte.Length);
                break;
                
            // Takes the string argument instead of the byte array and copies its UTF-8 encoding
            // after the same 5-byte header.
            case DockIoTCfg.ProvisionPublickey:
                if (string.IsNullOrEmpty(optionalData))
                {
                    throw new ArgumentException($"{cfgType} requires a string parameter.");
                }
                payload = new byte[1 + 2 + 2 + optionalData.Length];
                payload[0] = (byte)cfgType;
                payload[1] = (byte)(optionalData.Length & 0xFF);        // Buffer size Low Byte
                payload[2] = (byte)((optionalData.Length >> 8) & 0xFF); // Buffer size High Byte
                payload[3] = 0x00;  //Reserved
                payload[4] = 0x00;  //Reserved
                Array.Copy(Encoding.UTF8.GetBytes(optionalData), 0, payload, 5, optionalData.Length);
                break;

            // Inserts provisionURLType as the second byte, which moves the length to bytes 2-3 and
            // the data to offset 6.
            case DockIoTCfg.ProvisionURL_Base:
                if (optionalData_Byte == null || optionalData_Byte.Length == 0)
                {
                    throw new ArgumentException($"{cfgType} requires a byte[] parameter.");
                }


                payload = new byte[1 + 1 + 2 + 2 + optionalData_Byte.Length];                
                payload[0] = (byte)cfgType;
                payload[1] = (byte)provisionURLType;
                payload[2] = (byte)(optionalData_Byte.Length & 0xFF);        // Buffer size Low Byte
                payload[3] = (byte)(optionalData_Byte.Length >> 8);          // Buffer size High Byte
                payload[4] = 0x00;
                payload[5] = 0x00;
                Array.Copy(optionalData_Byte, 0, payload, 6, optionalData_Byte.Length);
                
                break;
            // Sends the type byte followed by optionalData_Byte unchanged.
            case DockIoTCfg.ProvisionFlowCtrl:
                payload = new byte[1 + optionalData_Byte.Length];  // Optional Data: Reserved  
                payload[0] = (byte)cfgType;
                Array.Copy(optionalData_Byte, 0, payload, 1, optionalData_Byte.Length);
                break;
            default:
                throw new NotSupportedException($"Unsupported DockIoTCfg type: {cfgType}");
        }

        HIDCommandHelper.ValidatePayload(payload, payload.Length);
        packet = HIDCommandHelper.CreatePacket(status: 0x00, commandClass: 0x0E, commandId: 0x06, payload);

    }
    public byte[] ToByteArray() => packet.ToByteArray();
}



//Document PA501_DOD_HID_Security_Commands_Specification
// Doc Screw Module IoT Cfg Get [0x00][0x09][0x0E][0x86] 0x86  
public struct GetDockIoTConfigureCmd : IHIDCommand
{
    private byte[] payload;
    private HIDPacket packet;

    /// <summary>
    /// The offset is written low byte first into the partial-read requests, so 0x0123 is stored as
    /// 23 01. dMC_Read does not go into the payload; it goes into the header's reserved byte
    /// through CreatePacket_WithDMCReadFlag.
    /// </summary>
    public GetDockIoTConfigureCmd(DockIoTCfg cfgType, int offset = 0x00, byte dMC_Read=0x00)
    {

        int payloadLength;


        switch (cfgType)
        {
            // A single-byte query in which only the type byte is sent.
            case DockIoTCfg.ProvisionStateGet:
                payloadLength = 1;
                payload = new byte[payloadLength];
                payload[0] = (byte)cfgType;
                break;

            case DockIoTCfg.ConnectionType:
                payloadLength = 1;
                payload = new byte[payloadLength];
                payload[0] = (byte)cfgType;                
                break;

            // Partial-read layout: type, read mode 0x00, a reserved byte, then the 16-bit offset.
            case DockIoTCfg.WIFISSID:
            case DockIoTCfg.WIFIPassword:
            case DockIoTCfg.WIFIRootCA:
            case DockIoTCfg.WIFIClientCA:
            case DockIoTCfg.WIFIClientKey:
            case DockIoTCfg.WIFIClientKeyPassword:
            case DockIoTCfg.ProvisionToken:
            case DockIoTCfg.EAPIdentify:                
            case DockIoTCfg.ProvisionPublickey:
            case DockIoTCfg.EAPUserPassword:
                payloadLength = 5;
                payload = new byte[payloadLength];
                payload[0] = (byte)cfgType;
                payload[1] = 0x00; // 0xFF: Read all buffer, 0x00: Read partial
                payload[2] = 0x00; // Reserved
                payload[3] = (byte)(offset & 0xFF);        // offset Low Byte
                payload[4] = (byte)((offset >> 8) & 0xFF); // offset High Byte
                break;

            // One more reserved zero comes before the offset, so the offset sits at bytes 4-5.
            case DockIoTCfg.ProvisionURL_Base:
                payloadLength = 1+1 + 2 + 2;
                payload = new byte[1+payloadLength];
                payload[0] = (byte)cfgType;                
                payload[1] = 0x00; // 0xFF: Read all buffer, 0x00: Read partial
                payload[2] = 0x00; // Reserved
                payload[3] = 0x00;
                payload[4] = (byte)(offset & 0xFF);        // offset Low Byte
                payload[5] = (byte)((offset >> 8) & 0xFF); // offset High Byte
                break;

            // The type byte plus one reserved zero.
            case DockIoTCfg.ProvisionFlowCtrl:                
                payload = new byte[2]; //OptionalData: Reserved 
                payload[0] = (byte)cfgType;
                payload[1] = 0x00;
                break;
            // FW_Version, IoT_Module_SN and Mac_Addr_RSSI each send only the type byte.
            case DockIoTCfg.FW_Version:                
                payload = new byte[1];
                payload[0] = (byte)cfgType;
                break;
            case DockIoTCfg.IoT_Module_SN:                
                payload = new byte[1];
                payload[0] = (byte)cfgType;
                break;
            case DockIoTCfg.Mac_Addr_RSSI:
                payload = new byte[1];
                payload[0] = (byte)cfgType;
                break;
            // Types not listed throw before any packet is built.
            default:
                throw new NotSupportedException($"Unsupported DockIoTCfg type: {cfgType}");
        }

        HIDCommandHelper.ValidatePayload(payload, payload.Length);
        packet = HIDCommandHelper.CreatePacket_WithDMCReadFlag(status: 0x00, commandClass: 0x0E, commandId: 0x86, dMC_Read, payload);
    }

    public byte[] ToByteArray() => packet.ToByteArray();
}
#endregion Docking Commands
